/*
 * A button that toggles between list and grid views. Each left-button release flips the ViewMode
 * property, which updates the button's glyph and tooltip and raises a bubbling ViewModeChanged
 * event for parent elements.
 */
using eVideo.Data.Enum.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eVideo.UserControl
{
    /// <summary>
    /// ViewModeSelector.xaml 的交互逻辑
    /// </summary>
    public partial class ViewModeSelector : Button
    {
        /// <summary>
        /// The default is Grid, but the glyph and tooltip are set only inside the CLR setter, so
        /// the button has no glyph until ViewMode is first assigned.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(
                        nameof(ViewMode),
                        typeof(ViewMode),
                        typeof(ViewModeSelector),
                        new PropertyMetadata(ViewMode.Grid));

        public event RoutedEventHandler ViewModeChanged
        {
            add => AddHandler(ViewModeChangedRoutedEvent, value);
            remove => RemoveHandler(ViewModeChangedRoutedEvent, value);
        }

        /// <summary>
        /// With the bubble strategy, any ancestor can handle the change without a direct reference
        /// to this button.
        /// </summary>
        public static readonly RoutedEvent ViewModeChangedRoutedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(ViewModeChanged),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ViewModeSelector)
            );

        public ViewMode ViewMode
        {
            get => (ViewMode)GetValue(ViewModeProperty);
            set
            {
                // Content and tooltip describe the view a click will switch to, not the current
                // one.
                switch (value)
                {
                    case ViewMode.List:
                        Content = "\ue731";
                        ToolTip = "切换到网格视图";
                        break;
                    case ViewMode.Grid:
                        Content = "\ue732";
                        ToolTip = "切换到列表视图";
                        break;
                }
                SetValue(ViewModeProperty, value);
                // The new ViewMode value is passed as the event's Source, so handlers read the
                // mode from e.Source.
                RaiseEvent(new RoutedEventArgs(ViewModeChangedRoutedEvent, value));
            }
        }

        public ViewModeSelector()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The value goes through the ViewMode setter, so the glyph, tooltip and event all
            // update before the base handling runs.
            ViewMode = ViewMode == ViewMode.List ? ViewMode.Grid : ViewMode.List;
            base.OnMouseLeftButtonUp(e);
        }
    }
}
