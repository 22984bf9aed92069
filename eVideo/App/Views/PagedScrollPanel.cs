using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;
using HandyControl.Controls;
using HandyControl.Data;
using ScrollViewer = HandyControl.Controls.ScrollViewer;

namespace App.Views
{
    public sealed class PagedScrollPanel : SimplePanel, IComponentConnector
    {
        public PagedScrollPanel()
        {
            this.InitializeComponent();
        }

        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            ((System.Windows.Controls.ScrollViewer)this.ContentScrollViewer).ScrollToVerticalOffset(0.0);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator
                = new Uri(ResourceStrings.pj(-1785817900), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.ContentScrollViewer = (ScrollViewer)target;
                    return;
                case 2:
                    ((Pagination)target).PageUpdated +=
                        this.Pagination_PageUpdated;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        internal ScrollViewer ContentScrollViewer;

        private bool contentLoaded;
    }
}
