/*
 * Backs a window for creating or editing a photo album. SaveCommand trims and validates the title,
 * then inserts or updates through PhotoDb depending on the window's EditMode. DeleteCommand
 * removes the album after confirmation. Each command writes its outcome (Delete, Save or Cancel)
 * into the window's EditMode before closing it, so that mode records how the window was left.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.ViewModel;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window.ViewModel;

public class PhotoAlbumAddOrEditWindowViewModel : ObservableObject
{
    private PhotoAlbum _CurrentAlbum;

    public PhotoAlbum CurrentAlbum
    {
        get => _CurrentAlbum;
        set
        {
            _CurrentAlbum = value;
            OnPropertyChanged(nameof(CurrentAlbum));
        }
    }

    private PhotoAlbumAddOrEditWindow View { get; set; }

    public PhotoAlbumAddOrEditWindowViewModel(PhotoAlbum album, PhotoAlbumAddOrEditWindow view)
    {
        View         = view;
        CurrentAlbum = album;
    }

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(
                                                                                   () =>
                                                                                   {
                                                                                       // Declining the prompt returns before anything
                                                                                       // changes.
                                                                                       if (MessageBox.Ask("确定删除该相册？") != MessageBoxResult.OK) return;

                                                                                       // The album is removed first, then the window is
                                                                                       // marked Delete and views are told it was deleted.
                                                                                       PhotoDb.DeletePhotoAlbum(CurrentAlbum);

                                                                                       View.EditMode = EditMode.Delete;

                                                                                       PhotoAlbum.UpdateUI(CurrentAlbum, true);

                                                                                       View.Close();
                                                                                   }
                                                                                  )).Value;

    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(CurrentAlbum.Title))
        {
            MessageBox.Error("相册名称不能为空！");
            return;
        }

        CurrentAlbum.Title = CurrentAlbum.Title.Trim();

        // Only a create checks for an equal trimmed title, and the check only warns: confirming
        // still adds a second album with that title, while an edit never checks.
        if (View.EditMode == EditMode.Create)
            if (PhotoDb.ORM.Queryable<PhotoAlbum>().Any(i => i.Title == CurrentAlbum.Title))
                if (MessageBox.Ask("相册名称已存在，是否继续添加？") != MessageBoxResult.OK)
                    return;

        if (View.EditMode == EditMode.Create)
        {
            // The insert result replaces CurrentAlbum and always goes to the top of the main panel
            // list, with no check that the list holds items.
            CurrentAlbum = PhotoDb.InsertPhotoAlbum(CurrentAlbum);

            ViewModelLocator.Instance.PhotoAlbumMainPanelViewModel.PageJumpHelper.Collection.Insert(0, CurrentAlbum);

        }
        else if (View.EditMode == EditMode.Edit)
        {
            PhotoDb.UpdatePhotoAlbum(CurrentAlbum);
            PhotoAlbum.UpdateUI(CurrentAlbum);
        }

        // A mode other than Create or Edit saves nothing to the database, yet the window still
        // ends as Save and closes.
        View.EditMode = EditMode.Save;

        View.Close();
    })).Value;

    public ICommand CancelCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // Cancelling does not undo edits already applied to the bound album object; it only marks
        // the window and closes it.
        View.EditMode = EditMode.Cancel;
        View.Close();
    })).Value;
}
