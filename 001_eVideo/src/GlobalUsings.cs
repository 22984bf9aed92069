// 全局引用：视图模型的基类（ObservableObject、ObservableRecipient）与命令（RelayCommand）
global using CommunityToolkit.Mvvm.ComponentModel;
global using CommunityToolkit.Mvvm.Input;
