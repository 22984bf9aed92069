// 替身（stand-in）：HandyControl 包（程序集 HandyControl）的程序集特性。
// XAML 命名空间 https://handyorg.github.io/handycontrol 映射到 HandyControl.Controls；
// 各控件的默认外观在本程序集的 Themes/Generic.xaml 中。
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
[assembly: XmlnsPrefix("https://handyorg.github.io/handycontrol", "hc")]
