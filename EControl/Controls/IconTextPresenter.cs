/*
 * A horizontal pair of TextBlocks, icon then text, shared as button content. Each block stays
 * collapsed while its value is empty, so a button with only text or only an icon has no stray
 * 4-unit margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace EControl.Controls;

/// <summary>
/// 图标加文字的按钮内容：图标字体取资源“IconFont”（未定义时用继承的字体），为空的部分不显示
/// </summary>
internal sealed class IconTextPresenter : StackPanel
{
    private readonly TextBlock _icon = new() { Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };
    private readonly TextBlock _text = new() { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

    public IconTextPresenter()
    {
        Orientation = Orientation.Horizontal;
        // A resource reference rather than a fixed value, so the icon font follows the IconFont
        // resource if it is defined or replaced later.
        _icon.SetResourceReference(TextBlock.FontFamilyProperty, "IconFont");
        Children.Add(_icon);
        Children.Add(_text);
    }

    public void SetIcon(string icon) => Set(_icon, icon);

    public void SetText(string text) => Set(_text, text);

    private static void Set(TextBlock block, string value)
    {
        block.Text = value ?? "";
        // Null and empty both collapse the block; whitespace-only text stays visible.
        block.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
    }
}
