/*
 * Shows content over part of a window as an overlay with a half-transparent black background. Show
 * chooses the element to cover, which is the window's content, the owner itself, or a parent
 * dialog's host. It puts the dialog in that element's adorner layer, or adds it as a child
 * spanning a Panel when there is no adorner layer. Close undoes whichever placement was used and
 * raises Closed once. ShowGetResult wraps this in a task that completes with the view model's
 * result when Closed fires.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace EControl.Controls;

/// <summary>
/// 对话框：在所属窗口之上盖一层遮罩，居中显示内容，直到 <see cref="Close"/>
/// </summary>
public class Dialog : ContentControl
{
    /// <summary>
    /// One sealed template is shared by every instance; it draws Background and places the content
    /// according to the content alignment properties.
    /// </summary>
    private static readonly ControlTemplate DialogTemplate = CreateTemplate();

    private UIElement _host;
    private AdornerLayer _layer;
    private DialogAdorner _adorner;

    public Dialog()
    {
        Template = DialogTemplate;
        // Alpha 0x80 is about half opacity over the covered element.
        Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
        HorizontalContentAlignment = HorizontalAlignment.Center;
        VerticalContentAlignment = VerticalAlignment.Center;
        Focusable = false;
        // Cycling tab and arrow-key navigation keeps keyboard focus inside the dialog rather than
        // letting it move onto the covered controls.
        KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
        KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Cycle);
        // The dialog itself is not focusable, so once loaded, focus moves to the first focusable
        // element inside it.
        Loaded += (_, _) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
    }

    /// <summary>
    /// 是否已关闭
    /// </summary>
    public bool IsClosed { get; private set; }

    /// <summary>
    /// 对话框关闭后发生
    /// </summary>
    public event EventHandler Closed;

    /// <summary>
    /// 在 <paramref name="owner"/> 所在窗口上显示对话框
    /// </summary>
    /// <param name="owner">所属元素：窗口、窗口中的元素或另一个对话框（显示在它之上）</param>
    /// <param name="content">对话框内容</param>
    /// <returns>显示中的对话框，用 <see cref="Close"/> 关闭</returns>
    public static Dialog Show(FrameworkElement owner, object content)
    {
        ArgumentNullException.ThrowIfNull(owner);
        var dialog = new Dialog { Content = content };
        // A nested dialog reuses its parent's host, so it covers the same area and is added to the
        // same layer after, and therefore above, the parent.
        var host = owner is Dialog { _host: not null } parent ? parent._host : GetHost(owner);

        var layer = AdornerLayer.GetAdornerLayer(host);
        if (layer != null)
        {
            dialog._adorner = new DialogAdorner(host, dialog);
            dialog._layer = layer;
            layer.Add(dialog._adorner);
        }
        else if (host is Panel panel)
        {
            // Spans of int.MaxValue cover every row and column when the panel is a Grid, and the
            // z-index draws the dialog above its siblings.
            Grid.SetRowSpan(dialog, int.MaxValue);
            Grid.SetColumnSpan(dialog, int.MaxValue);
            Panel.SetZIndex(dialog, int.MaxValue);
            panel.Children.Add(dialog);
        }
        else
        {
            throw new InvalidOperationException("找不到显示对话框的位置：所属元素不在窗口中，也不是面板。");
        }
        // _host is set only after placement succeeds; dialogs nested on this one read it.
        dialog._host = host;
        return dialog;
    }

    /// <summary>
    /// 显示对话框并等待它关闭，返回内容的视图模型（<see cref="IDialogGetResultViewModel{T}"/>）给出的结果。
    /// 显示时把对话框赋给视图模型的 <see cref="IDialogGetResultViewModel{T}.Dialog"/>，视图模型保存或取消时关闭它
    /// </summary>
    /// <param name="owner">所属元素</param>
    /// <param name="content">对话框内容，DataContext 为 <see cref="IDialogGetResultViewModel{T}"/></param>
    /// <returns>对话框结果，从不为 null；视图模型没有给出结果时 IsSave 为 false</returns>
    public static Task<DialogResult<T>> ShowGetResult<T>(FrameworkElement owner, FrameworkElement content)
    {
        ArgumentNullException.ThrowIfNull(content);
        // The task does not fault; it completes only when Closed fires, so a dialog that is never
        // closed leaves it pending.
        var completion = new TaskCompletionSource<DialogResult<T>>();
        var dialog = Show(owner, content);

        void Attach()
        {
            // The assignment is repeated whenever DataContext changes, so a view model set after
            // Show still receives the dialog.
            if (content.DataContext is IDialogGetResultViewModel<T> vm) vm.Dialog = dialog;
        }

        Attach();
        content.DataContextChanged += (_, _) => Attach();
        // The result is read from the DataContext at the moment of closing; a missing view model
        // or a null Result gives a new DialogResult whose IsSave is false.
        dialog.Closed += (_, _) =>
            completion.TrySetResult((content.DataContext as IDialogGetResultViewModel<T>)?.Result ?? new DialogResult<T>());
        return completion.Task;
    }

    /// <summary>
    /// 关闭对话框（可重复调用，可在任意线程调用）
    /// </summary>
    public void Close()
    {
        // A call from another thread is sent synchronously to the dialog's UI thread, where Close
        // runs again.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(Close);
            return;
        }
        // IsClosed turns repeat calls into no-ops, so Closed is raised at most once.
        if (IsClosed) return;
        IsClosed = true;

        // _layer is set only by the adorner placement; otherwise the dialog was added to a panel.
        if (_layer != null)
            _layer.Remove(_adorner);
        else if (Parent is Panel panel)
            panel.Children.Remove(this);
        Closed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// 取对话框要覆盖的元素：所属窗口的内容，不在窗口中时为所属元素自身
    /// </summary>
    private static UIElement GetHost(FrameworkElement owner)
    {
        var window = owner as Window ?? Window.GetWindow(owner);
        // A window whose Content is not a UIElement, or an owner outside any window, falls back to
        // the owner itself.
        return window?.Content as UIElement ?? owner;
    }

    private static ControlTemplate CreateTemplate()
    {
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        presenter.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
        presenter.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
        border.AppendChild(presenter);
        var template = new ControlTemplate(typeof(Dialog)) { VisualTree = border };
        template.Seal();
        return template;
    }

    /// <summary>
    /// 承载对话框的装饰器，大小与被覆盖的元素一致
    /// </summary>
    private sealed class DialogAdorner : Adorner
    {
        private readonly Dialog _dialog;

        public DialogAdorner(UIElement adornedElement, Dialog dialog) : base(adornedElement)
        {
            _dialog = dialog;
            AddVisualChild(dialog);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _dialog;

        protected override Size MeasureOverride(Size constraint)
        {
            // Measure and arrange use the adorned element's rendered size, so the overlay matches
            // the covered element rather than the size offered by the layer.
            var size = AdornedElement.RenderSize;
            _dialog.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _dialog.Arrange(new Rect(AdornedElement.RenderSize));
            return finalSize;
        }
    }
}
