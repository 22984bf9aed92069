/*
 * A Button whose content is an IconTextPresenter; the change callbacks of the Icon and Text
 * dependency properties push each new value into that presenter, which hides any part left empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace EControl.Controls;

/// <summary>
/// 带图标与文字的按钮
/// </summary>
public class ButtonIconText : Button
{
    /// <summary>
    /// The callback runs only when the value actually changes from the empty default, so an Icon
    /// that is never set leaves the presenter's icon collapsed as it was created.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(string), typeof(ButtonIconText), new PropertyMetadata("", (d, e) => ((ButtonIconText)d)._presenter.SetIcon((string)e.NewValue)));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text), typeof(string), typeof(ButtonIconText), new PropertyMetadata("", (d, e) => ((ButtonIconText)d)._presenter.SetText((string)e.NewValue)));

    private readonly IconTextPresenter _presenter = new();

    public ButtonIconText()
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
