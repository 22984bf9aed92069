// 替身（stand-in）：VirtualizingWrapPanel 包（程序集 VirtualizingWrapPanel，命名空间 WpfToolkit.Controls）。
// 控件的默认样式在本程序集的 Themes/Generic.xaml 中。
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
