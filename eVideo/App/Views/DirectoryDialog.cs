using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using MessageBox = HandyControl.Controls.MessageBox;

namespace App.Views
{
    public sealed class DirectoryDialog : HandyControl.Controls.GlowWindow, IComponentConnector
    {
        public DirectoryDialog(bool isCollection)
        {
            this.InitializeComponent();
            this.viewModel = new DialogViewModel(false, string.Empty) { IsCollection = isCollection };
            base.DataContext = this.viewModel;
            this.viewModel.rs = Guid.NewGuid().ToString();
            HandyControl.Controls.Dialog.SetToken(this, this.viewModel.rs);
            base.Title = isCollection ? ResourceStrings.pj(-1785818806) : ResourceStrings.pj(-1785818697);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            WindowManager.bnx();
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ValidatePath())
            {
                return;
            }

            this.viewModel.sh();
        }

        private bool ValidatePath()
        {
            if (Directory.Exists(this.viewModel.Path))
            {
                return true;
            }

            MessageBox.Error(ResourceStrings.pj(-1785818791), ResourceStrings.pj(-1785811262));
            return false;
        }

        private void ClosePopupButton_Click(object sender, RoutedEventArgs e)
        {
            this.FolderPopup.IsOpen = false;
        }

        private void ShowPopupButton_Click(object sender, RoutedEventArgs e)
        {
            this.FolderPopup.IsOpen = true;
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
                = new Uri(ResourceStrings.pj(-1785818878), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.ShowPopupButton = (Button)target;
                    this.ShowPopupButton.Click += this.ShowPopupButton_Click;
                    return;
                case 2:
                    this.FolderPopup = (Popup)target;
                    return;
                case 3:
                    this.ContentPanel = (HandyControl.Controls.SimplePanel)target;
                    return;
                case 4:
                    ((Button)target).Click += this.ClosePopupButton_Click;
                    return;
                case 5:
                    this.ConfirmButton = (Button)target;
                    this.ConfirmButton.Click +=
                        this.ConfirmButton_Click;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        private DialogViewModel viewModel;

        internal Button ShowPopupButton;

        internal Popup FolderPopup;

        internal HandyControl.Controls.SimplePanel ContentPanel;

        internal Button ConfirmButton;

        private bool contentLoaded;
    }
}
