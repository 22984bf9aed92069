/*
 * Shows a dialog for adding or editing a book. The constructor loads the layout and registers the
 * window with the shared size settings. It then builds a view model from the book, the mode and
 * the window, and makes it the data context. Last, it sets the title and visible controls by mode.
 * Add hides the delete panel. Edit builds its title from the view model's current book.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// BookAddOrEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BookAddOrEditWindow : HandyControl.Controls.Window
    {
        public ViewModel.BookAddOrEditViewModel VM { get; set; }

        public BookAddOrEditWindow(EditMode mode, Server.Models.Book book)
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            // The view model is assigned before the switch because the Edit title reads
            // VM.CurrentBook.
            DataContext = VM = new BookAddOrEditViewModel(book, mode, this);
            switch (mode)
            {
                case EditMode.Add:
                    Title = "添加图书信息";
                    UIDeletePanel.Visibility = Visibility.Collapsed;
                    break;
                case EditMode.Edit:
                    Title = $"编辑 {VM.CurrentBook.Title} 信息";
                    // OnClosing switches on VM.EditMode, so this is the mode it later sees.
                    VM.EditMode = EditMode.Edit;
                    
                    break;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            switch (VM.EditMode)
            {
                case EditMode.Add:
                    break;
                case EditMode.Edit:

                    break;
                case EditMode.Save:
                    break;
                case EditMode.Delete:
                    break;
            }
        }


    }
}
