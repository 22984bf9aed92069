// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 Pagination（分页条）。
// 外观（上一页、页码输入框、总页数、下一页）在 Themes/Generic.xaml。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>
    /// 分页条：页码改变时引发 <see cref="PageUpdated"/>
    /// </summary>
    [TemplatePart(Name = PrevPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = NextPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PagePartName, Type = typeof(System.Windows.Controls.TextBox))]
    [TemplatePart(Name = MaxPartName, Type = typeof(TextBlock))]
    public class Pagination : Control
    {
        /// <summary>
        /// This stub's template has only a previous button, a next button, a typed page box and a
        /// total label. HandyControl's Pagination lays out numbered page buttons with ellipses, and
        /// it also has DataCountPerPage, MaxPageInterval and IsJumpEnabled, none of which exist
        /// here.
        /// </summary>
        private const string PrevPartName = "PART_Prev";
        private const string NextPartName = "PART_Next";
        private const string PagePartName = "PART_Page";
        private const string MaxPartName = "PART_Max";

        private ButtonBase _prev;
        private ButtonBase _next;
        private System.Windows.Controls.TextBox _page;
        private TextBlock _max;

        static Pagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pagination), new FrameworkPropertyMetadata(typeof(Pagination)));
        }

        public static readonly RoutedEvent PageUpdatedEvent = EventManager.RegisterRoutedEvent(
            nameof(PageUpdated), RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<int>>), typeof(Pagination));

        /// <summary>
        /// 页码改变（Info 为新页码）
        /// </summary>
        public event EventHandler<FunctionEventArgs<int>> PageUpdated
        {
            add => AddHandler(PageUpdatedEvent, value);
            remove => RemoveHandler(PageUpdatedEvent, value);
        }

        public static readonly DependencyProperty MaxPageCountProperty = DependencyProperty.Register(
            nameof(MaxPageCount), typeof(int), typeof(Pagination),
            new FrameworkPropertyMetadata(1, OnMaxPageCountChanged, (d, v) => Math.Max(1, (int)v)));

        /// <summary>
        /// 总页数（至少 1）
        /// </summary>
        public int MaxPageCount
        {
            get => (int)GetValue(MaxPageCountProperty);
            set => SetValue(MaxPageCountProperty, value);
        }

        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(
            nameof(PageIndex), typeof(int), typeof(Pagination),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPageIndexChanged, CoercePageIndex));

        /// <summary>
        /// 当前页码（1 到 <see cref="MaxPageCount"/>）
        /// </summary>
        public int PageIndex
        {
            get => (int)GetValue(PageIndexProperty);
            set => SetValue(PageIndexProperty, value);
        }

        private static void OnMaxPageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pagination = (Pagination)d;
            pagination.CoerceValue(PageIndexProperty);
            pagination.UpdateView();
        }

        private static object CoercePageIndex(DependencyObject d, object value)
        {
            int index = (int)value;
            int max = ((Pagination)d).MaxPageCount;
            return index < 1 ? 1 : index > max ? max : index;
        }

        private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pagination = (Pagination)d;
            pagination.UpdateView();
            pagination.RaiseEvent(new FunctionEventArgs<int>(PageUpdatedEvent, pagination) { Info = (int)e.NewValue });
        }

        public override void OnApplyTemplate()
        {
            if (_prev != null) _prev.Click -= Prev_Click;
            if (_next != null) _next.Click -= Next_Click;
            if (_page != null) { _page.KeyDown -= Page_KeyDown; _page.LostKeyboardFocus -= Page_LostKeyboardFocus; }

            base.OnApplyTemplate();

            _prev = GetTemplateChild(PrevPartName) as ButtonBase;
            _next = GetTemplateChild(NextPartName) as ButtonBase;
            _page = GetTemplateChild(PagePartName) as System.Windows.Controls.TextBox;
            _max = GetTemplateChild(MaxPartName) as TextBlock;

            if (_prev != null) _prev.Click += Prev_Click;
            if (_next != null) _next.Click += Next_Click;
            if (_page != null) { _page.KeyDown += Page_KeyDown; _page.LostKeyboardFocus += Page_LostKeyboardFocus; }
            UpdateView();
        }

        private void Prev_Click(object sender, RoutedEventArgs e) => PageIndex--;

        private void Next_Click(object sender, RoutedEventArgs e) => PageIndex++;

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            JumpToTypedPage();
            e.Handled = true;
        }

        private void Page_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => JumpToTypedPage();

        /// <summary>
        /// 跳到页码框里输入的页，输入无效时恢复显示当前页
        /// </summary>
        private void JumpToTypedPage()
        {
            if (_page != null && int.TryParse(_page.Text.Trim(), out int index))
            {
                PageIndex = index;
            }
            UpdateView();
        }

        private void UpdateView()
        {
            int index = PageIndex, max = MaxPageCount;
            if (_prev != null) _prev.IsEnabled = index > 1;
            if (_next != null) _next.IsEnabled = index < max;
            if (_page != null) _page.Text = index.ToString();
            if (_max != null) _max.Text = "/ " + max;
        }
    }
}
