/*
 * Hosts items in a uniform grid inside a scroll viewer, storing both controls as they initialize.
 * The grid's column count follows its width, and the view jumps back to the top whenever a pager
 * reports a new page.
 */
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace App.Views
{
    /// <summary>
    /// 按宽度自动调整列数的分页网格面板
    /// </summary>
    public sealed partial class AdaptiveGridPanel2 : SimplePanel
    {
        /// <summary>
        /// Set by PanelScrollViewer_Initialized and null until then, which is why Pager_PageUpdated
        /// uses a null-conditional call.
        /// </summary>
        public HandyControl.Controls.ScrollViewer ScrollHost;
        public UniformGrid ItemGrid;

        public AdaptiveGridPanel2()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Fits one column per 187 units of width, rounded down: a width of 600 gives 3 columns
        /// (600 / 187 ≈ 3.2). A width below 187 gives 0.
        /// </summary>
        private void ItemGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (sender as UniformGrid).Columns = (int)Math.Floor(e.NewSize.Width / 187d);
        }

        private void Pager_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            ScrollHost?.ScrollToVerticalOffset(0);
        }

        private void PanelScrollViewer_Initialized(object sender, EventArgs e)
        {
            ScrollHost = sender as HandyControl.Controls.ScrollViewer;
        }

        private void ItemGrid_Initialized(object sender, EventArgs e)
        {
            ItemGrid = sender as UniformGrid;
        }
    }
}
