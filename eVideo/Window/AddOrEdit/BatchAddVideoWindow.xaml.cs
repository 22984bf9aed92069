/*
 * Dialog that scans folders for movies or TV shows. The constructor titles it by media type, hides
 * the file-size filter for TV shows, and binds a view model that holds the folder list the buttons
 * below edit.
 */
using eVideo.Data.Enum.Base;
using eVideo.Tools.Helper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// BatchAddVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BatchAddVideoWindow : HandyControl.Controls.Window
    {
        private readonly BatchAddVideoWindowViewModel VM;

        public BatchAddVideoWindow(MediaType mediaType)
        {
            InitializeComponent();
            // Any media type other than Movie or TvShow throws NotSupportedException before the
            // view model is created.
            switch (mediaType)
            {
                case MediaType.Movie:
                    this.Title = "扫描电影目录";
                    break;
                case MediaType.TvShow:
                    this.Title = "扫描剧集目录";
                    this.UIIgnoreFileSize.Visibility = Visibility.Collapsed;
                    break;
                default:
                    throw new NotSupportedException();
            }

            this.DataContext = VM = new BatchAddVideoWindowViewModel(this, mediaType);
        }

        private void UICourseBtn_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartHelper.OpenUrl("https://faq.example/scan-directory", true);
        }

        private void UIOnlyScanFolder_Click(object sender, RoutedEventArgs e)
        {
            // The selection is captured before Clear, so it can be re-added as the only folder
            // once the list is emptied.
            var tmp = this.UIFolderListDataGrid.SelectedItem;

            VM.Folders.Clear();
            VM.Folders.Add((Data.Model.FolderManagerItem)tmp);
        }

        private void UIRemoveScanFolder_Click(object sender, RoutedEventArgs e)
        {
            VM.Folders.Remove((Data.Model.FolderManagerItem)this.UIFolderListDataGrid.SelectedItem);
        }
    }
}
