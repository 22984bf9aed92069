// 全局引用：System.IO（WPF 项目的隐式引用不含它，程序代码却未写出），以及视图模型的基类（ObservableObject、ObservableRecipient）与命令（RelayCommand）
global using System.IO;
global using CommunityToolkit.Mvvm.ComponentModel;
global using CommunityToolkit.Mvvm.Input;
