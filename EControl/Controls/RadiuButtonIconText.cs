/*
 * A radio button built the same way as ButtonIconText: its content is an IconTextPresenter, and
 * the Icon and Text properties forward their changes to it. RadioButton itself supplies the rule
 * that only one button in a group is checked.
 */
using System.Windows;
using System.Windows.Controls;

namespace EControl.Controls;

/// <summary>
/// 带图标与文字的单选按钮（同组中只有一个选中，用作菜单项）
/// </summary>
public class RadiuButtonIconText : RadioButton
{
    /// <summary>
    /// Registered separately from ButtonIconText's properties because the owner type differs; the
    /// callback runs only when the value changes from the empty default.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(string), typeof(RadiuButtonIconText), new PropertyMetadata("", (d, e) => ((RadiuButtonIconText)d)._presenter.SetIcon((string)e.NewValue)));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text), typeof(string), typeof(RadiuButtonIconText), new PropertyMetadata("", (d, e) => ((RadiuButtonIconText)d)._presenter.SetText((string)e.NewValue)));

    private readonly IconTextPresenter _presenter = new();

    public RadiuButtonIconText()
    {
        Content = _presenter;
    }

    /// <summary>
    /// 图标（图标字体字符）
    /// </summary>
    public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }

    /// <summary>
    /// 文字
    /// </summary>
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
}
