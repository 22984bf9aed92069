/*
 * View model for a dialog that picks a photo album and returns its Guid through Result. Albums are
 * loaded from the photo database once, in the constructor. CreateCommand adds a new album through
 * a modal edit window, SaveCommand returns the selected album's Guid, and CloseCommand returns an
 * unsaved result. Result stays null until Save or Close runs, so callers must check it before use.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EControl.Controls;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Window;
using HandyControl.Controls;
using SqlSugar;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace eVideo.UserControl.Dialogs.Controls
{
    using Dialog = EControl.Controls.Dialog;
    public class PhotoAlbumSelectDialogVM : ObservableObject, IDialogGetResultViewModel<string>
    {
        public PhotoAlbumSelectDialogVM()
        {
            // The query projects only Title and Guid, so every other PhotoAlbum field in the
            // listed items keeps its default. If the table is empty, CurrentAlbum ends up null and
            // SaveCommand refuses to close.
            List<PhotoAlbum> items = PhotoDb.ORM.Queryable<PhotoAlbum>().Select(i => new PhotoAlbum() { Title = i.Title, Guid = i.Guid }).ToList();
            if (items != null)
            {
                AlbumList = new ObservableCollection<PhotoAlbum>(items);
                this.CurrentAlbum = AlbumList.FirstOrDefault();
            }
            else
            {
                AlbumList = new();
            }
        }
        public Dialog Dialog { get; set; }
        public DialogResult<string> Result { get; set; }

        public ObservableCollection<PhotoAlbum> AlbumList
        {
            get { return _AlbumList; }
            set { _AlbumList = value; OnPropertyChanged("AlbumList"); }
        }
        public PhotoAlbum CurrentAlbum
        {
            get { return _CurrentAlbum; }
            set { _CurrentAlbum = value; OnPropertyChanged("CurrentAlbum"); }
        }

        /// <summary>
        /// The edit window is modal and owned by the main window, so this code resumes only after
        /// the window closes. An EditMode of Save means an album was stored. Its clone is inserted
        /// at index 0 and becomes the selection, so the new album appears first and is ready to
        /// save.
        /// </summary>
        public ICommand CreateCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                PhotoAlbumAddOrEditWindow w = new PhotoAlbumAddOrEditWindow(EditMode.Add);
                w.Owner = System.Windows.Application.Current.MainWindow;
                w.ShowDialog();
                if (w.EditMode == EditMode.Save)
                {
                    var copy = w.VM.CurrentAlbum.Clone();
                    AlbumList.Insert(0, copy);
                    CurrentAlbum = copy;
                }
            });
        }).Value;
        /// <summary>
        /// A fresh Result replaces any earlier one. Dialog must be set, because Close is called on
        /// it without a null check.
        /// </summary>
        public ICommand SaveCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (CurrentAlbum == null)
                {
                    MessageBox.Info("未选择相册");
                    return;
                }
                Result = new DialogResult<string>();
                Result.IsSave = true;
                Result.ResultContent = CurrentAlbum.Guid;
                Dialog.Close();
            });
        }).Value;

        /// <summary>
        /// Closing still creates a Result, with IsSave false, so a caller that reads Result after a
        /// cancel gets an object instead of null.
        /// </summary>
        public ICommand CloseCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                Result = new DialogResult<string>();
                Result.IsSave = false;
                Dialog.Close();
            });
        }).Value;

        private ObservableCollection<PhotoAlbum> _AlbumList;
        private PhotoAlbum _CurrentAlbum;
    }
}
