/*
 * Backs the directory picker dialog. It loads the folders for one media type, keeps only the
 * enabled ones and preselects the first. It fills Result when the user saves or closes. Dialog
 * must be assigned before either command runs, since both close through it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using HandyControl.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 选择媒体库目录对话框模型：列出该媒体类型已启用的目录
    /// </summary>
    public class FolderManagerItemSelectDialogViewModel : ObservableObject, IDialogGetResultViewModel<FolderManagerItem>
    {
        public FolderManagerItemSelectDialogViewModel(MediaType mediaType)
        {
            var items = FolderManager.GetFolderManagerItems(mediaType);
            // A null folder list gives an empty collection rather than an exception.
            FolderList = new ObservableCollection<FolderManagerItem>(items?.Where(i => i.IsEnable) ?? Enumerable.Empty<FolderManagerItem>());
            // When no folder is enabled this is null, and Save then only shows a notice.
            CurrentFolder = FolderList.FirstOrDefault();
            Result = new DialogResult<FolderManagerItem>();
        }

        public EControl.Controls.Dialog Dialog { get; set; }
        public DialogResult<FolderManagerItem> Result { get; set; }

        /// <summary>
        /// 目录列表
        /// </summary>
        public ObservableCollection<FolderManagerItem> FolderList { get; }

        /// <summary>
        /// 选中的目录
        /// </summary>
        public FolderManagerItem CurrentFolder
        {
            get { return _CurrentFolder; }
            set { _CurrentFolder = value; OnPropertyChanged("CurrentFolder"); }
        }

        public ICommand SaveCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (CurrentFolder == null)
                {
                    MessageBox.Info("未选择目录");
                    return;
                }
                // IsSave and ResultContent are filled before closing, so code that reads Result
                // after Close sees the choice.
                Result.IsSave = true;
                Result.ResultContent = CurrentFolder;
                Dialog.Close();
            });
        }).Value;

        public ICommand CloseCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                // Closing without saving leaves ResultContent as it was.
                Result.IsSave = false;
                Dialog.Close();
            });
        }).Value;

        private FolderManagerItem _CurrentFolder;
    }
}
