/*
 * Code-behind for a HandyControl window that builds its XAML content and registers itself so its
 * size is remembered.
 */
using System.Windows;

namespace eVideo.Window;

/// <summary>
/// VideoMediaManagerWindow.xaml 的交互逻辑
/// </summary>
public partial class VideoMediaManagerWindow : HandyControl.Controls.Window
{
	public VideoMediaManagerWindow()
	{
		InitializeComponent();
		// 注册窗口大小记录
		Data.GlobalData.RegisterWindowSizeConfig(this);
	}
}
