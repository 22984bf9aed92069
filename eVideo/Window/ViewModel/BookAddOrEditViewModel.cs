/*
 * Backs the window for adding or editing one book. The constructor either reloads the stored book
 * in edit mode or starts an empty one. The commands then fill CurrentBook from the file, a
 * scraper, a chosen or cropped image, or tag dialogs. The database is touched only when loading,
 * saving and deleting. Saving checks the title and path, inserts or updates the row, writes the
 * cover into the per-ID poster cache, and for a new book puts a copy at the top of the book list
 * before closing.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using ScraperLib.Model.General.Object;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using System.Windows;
using System.Windows.Input;
using eVideo.Data;
using static eVideo.Server.Db;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.ImageClipControl;
using HandyControl.Controls;
using eVideo.MediaCenter;
using eVideo.ViewModel;
using ScraperLib.Model.Enums;
using FileObj = System.IO.File;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;

// ReSharper disable once CheckNamespace
namespace eVideo.Window.ViewModel;

public class BookAddOrEditViewModel : ObservableRecipient
{
	#region --属性--

	private BookAddOrEditWindow View { get; set; }

	private Server.Models.Book _CurrentBook;

	/// <summary>
	/// Replacing the object raises a notification so all bindings refresh, which is why
	/// GetInfoByFile and Save assign a new instance.
	/// </summary>
	public Server.Models.Book CurrentBook
	{
		get => _CurrentBook;
		set
		{
			_CurrentBook = value;
			OnPropertyChanged("CurrentBook");
		}
	}

	/// <summary>
	/// Chooses insert or update in SaveCommand and becomes Save once a save succeeds.
	/// </summary>
	public EditMode EditMode { get; set; }

	private bool _IsEditModel;

	/// <summary>
	/// Set only in the constructor, so it keeps its value after EditMode later turns to Save.
	/// </summary>
	public bool IsEditModel
	{
		get => _IsEditModel;
		set
		{
			_IsEditModel = value;
			OnPropertyChanged("IsEditModel");
		}
	}

	#endregion

	public BookAddOrEditViewModel(Server.Models.Book book, EditMode mode, BookAddOrEditWindow AddOrEditWindow)
	{
		View = AddOrEditWindow;
		EditMode = mode;
		IsEditModel = EditMode == EditMode.Edit;
		// In edit mode the row is reloaded by ID, so the form edits a fresh copy. A null book ends
		// in an error and the window closing.
		if (mode == EditMode.Edit)
		{
			CurrentBook = book != null? BookDb.GetQueryable().Where(i => i.ID == book.ID).First() : null;
			if (CurrentBook == null)
			{
				MessageBox.Error("图书已不存在，无法编辑。");
				View.Close();
				return;
			}
		}
		else
		{
			CurrentBook = new ();
		}
	}

	#region --命令--

	public ICommand GetInfoByFileCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
	{
		// Works on a clone, so a failed read leaves the bound book untouched.
		var temppbook = CurrentBook.Clone();
		Dialog.ShowWaitDialog(() =>
		{
			try
			{
				BookCenter.GetFileInfoByFile(temppbook, true);
				// Assigned through the application dispatcher so the change notification is raised
				// on the UI thread.
				global::System.Windows.Application.Current.Dispatcher.Invoke(() => { CurrentBook = temppbook; });
			}
			catch (Exception ex)
			{
				MessageBox.Error(ex.GetAllMessages());
			}
		}, View, "正在获取信息，请稍后！");
	})).Value;

	public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
	    //检查图书标题是否为空
	    if (string.IsNullOrWhiteSpace(CurrentBook.Title))
	    {
		    MessageBox.Show($"图书标题不能为空！");
		    return;
	    }

	    // Trimmed only after the blank check, so a title of only spaces is rejected.
	    CurrentBook.Title = CurrentBook.Title.Trim();

	    //检查是否已经存在该图书
	    if (EditMode == EditMode.Create)
	    {
		    var existVideo = BookDb.GetQueryable().Any(i => i.Path == CurrentBook.Path);
		    if (existVideo)
		    {
			    MessageBox.Info(CurrentBook.Title + " 图书已存在！");
			    return;
		    }
	    }

	    // File.Exists is false for a null or empty path, so this also rejects a missing path.
	    if (!FileObj.Exists(CurrentBook.Path))
	    {
		    MessageBox.Info("图书文件路径不能为空！");
		    return;
	    }

	    // Keeps the image path chosen in the form before CurrentBook may be replaced by the
	    // inserted entity.
	    string oldPoster = CurrentBook.Image;

	    if (EditMode == EditMode.Create)
	    {
		    // ExecuteReturnEntity returns the inserted row with its new ID, which the poster cache
		    // path below depends on.
		    CurrentBook = BookDb.GetInsertable(CurrentBook).ExecuteReturnEntity();
	    }
	    else
	    {
		    BookDb.Update(CurrentBook);
		    Server.Models.Book.UpdateUI(CurrentBook);
	    }

	    //如果封面路径不为空，则将新的图片保存到封面缓存文件
	    if (!string.IsNullOrWhiteSpace(CurrentBook.Image))
	    {
		    // Any error while writing the cache is swallowed, so a bad image never undoes the
		    // saved row.
		    try
		    {
			    // The cache file is keyed by book ID. Nothing is copied when the image already
			    // points there; otherwise it is re-saved with the IsZipCover setting.
			    string poster = AppPathInfo.GetBookItemPosterPathByID(CurrentBook.ID);
			    if (poster != oldPoster)
				    ImageHelper.SaveToSkia(oldPoster,poster,GlobalData.Config.IsZipCover);
		    }
		    catch (Exception)
		    {
		    }
	    }


	    if (EditMode == EditMode.Create)
	    {
		    // Inserts a clone so later edits to this instance do not change the list item. The
		    // null checks skip this when no list is loaded.
		    ViewModelLocator.Instance.PageBookMainPanel.PageJumpHelper?.Collection?.Insert(0, CurrentBook.Clone());
	    }

	    EditMode = EditMode.Save;

	    View.Close();
    })).Value;

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
	    if (MessageBox.Ask($"是否删除{CurrentBook.Title}？", "删除") == MessageBoxResult.OK)
	    {
		    // The row is removed and the UI updated before the optional file deletion. A failed
		    // file delete is ignored and leaves the book already gone.
		    BookDb.Delete(CurrentBook);
		    Server.Models.Book.UpdateUI(CurrentBook,true);
		    if (GlobalData.Config.IsDeleteBookWithFile)
		    {
			    if (MessageBox.Ask($"是否删除文件{CurrentBook.Path}？", "删除") == MessageBoxResult.OK)
			    {
				    try
				    {
					    System.IO.File.Delete(CurrentBook.Path);
				    }
				    catch
				    {
				    }
			    }
		    }

		    View.Close();
	    }
    })).Value;

    public ICommand ClipPosterCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
	    ImageClipWindow imageClipWindow = new ImageClipWindow();
	    // Cropping starts from the image currently shown. The result goes to a temp file, which
	    // reaches the poster cache only on save.
	    imageClipWindow.SetImage(View.UIImagePoster.Source);
	    imageClipWindow.ShowDialog();
	    if (imageClipWindow.IsSave)
	    {
		    var path = AppPathInfo.GetTempEMPFilePath();
		    ImageHelper.SaveImage(imageClipWindow.Result, path);
		    CurrentBook.Image = path;
	    }
    })).Value;

    public ICommand ScraperCommand => new Lazy<RelayCommand>(() => new RelayCommand(() => Scraper(ScraperMediaType.Book))).Value;

    public ICommand ScraperComicCommand => new Lazy<RelayCommand>(() => new RelayCommand(() => Scraper(ScraperMediaType.Comic))).Value;
    
    /// <summary>
    /// Maps a result only when the dialog returns true with a Book, and downloads a poster only
    /// when it has a URL.
    /// </summary>
    private async void Scraper(ScraperMediaType scraperMediaType)
    {
	    ScraperWindow scraperWindow = new (CurrentBook.Title,scraperMediaType) {Owner = View};
	    scraperWindow.ShowDialog();
		    
	    if (scraperWindow.DialogResult == true)
	    {
		    if (scraperWindow.Result is Book book)
		    {
			    ScraperWindow.ConvertBookOrComic(CurrentBook,book);
			    await Dialog.ShowWaitDialogAsync(() =>
			    {
				    if (!book.PosterUrl.IsNothing())
				    {
					    if (ImageHelper.TryDownLoadImage(
						        book.PosterUrl,
						        out var posterPath
					        ))
					    {
						    CurrentBook.Image = posterPath;
					    }
				    }
			    }, View,"正在下载海报，请稍后！");
		    }
	    }
    }

    public ICommand CloseCommand =>
	    new Lazy<RelayCommand>(() => new RelayCommand(() => { View.Close(); })).Value;

    // 选择封面
    public ICommand SelectImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
	    if (ImageHelper.SelectLocalImageFile(out string imagePath))
	    {
		    CurrentBook.Image = imagePath;
	    }
    })).Value;

    // 从输入框URL选择封面
    public ICommand GetImageByInputBoxUrlCommand =>
	    new Lazy<RelayCommand>(() => new RelayCommand(GetImageByInputBoxUrl)).Value;

    public async void GetImageByInputBoxUrl()
    {
	    // Leaves the image unchanged when the dialog returns nothing.
	    var imagePath = await VideoCenter.ShowGetImageByInputBoxUrlDialog(View);
	    if (!imagePath.IsNothing())
	    {
		    CurrentBook.Image = imagePath;
	    }
    }

    //从剪贴板中选择图片
    public ICommand GetClipBoardImageCommand => new Lazy<RelayCommand>(() => new RelayCommand(GetClipBoardImage)).Value;

    private void GetClipBoardImage()
    {
	    var path = ImageHelper.GetImagePathByClipBorad();
	    // A path with no existing file means nothing usable came from the clipboard.
	    if (FileObj.Exists(path))
	    {
		    CurrentBook.Image = path;
	    }
	    else
	    {
		    global::HandyControl.Controls.MessageBox.Info("未能加载剪贴板图片！");
	    }
    }

    public ICommand SelectPathCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
	    if (BookCenter.OpenSelectFileDialog(out var path))
	    {
		    CurrentBook.Path = path;
		    // Picking a file also overwrites the title, for example C:\books\Dune.epub gives Dune.
		    CurrentBook.Title = System.IO.Path.GetFileNameWithoutExtension(path);
	    }
    })).Value;

    public ICommand EditTypeCommand => new Lazy<RelayCommand<EditTagType>>(() => new RelayCommand<EditTagType>(async (EditTagType type) =>
    {
	    // Name edits the subtitle and BookGenre the genre. Any other tag type does nothing.
	    switch (type)
	    {
		    case EditTagType.Name:
			    CurrentBook.SubTitle = await
				    Dialog.ShowTagEditStringDialogAsync(CurrentBook.SubTitle, View, type,false);
			    break;
		    case EditTagType.BookGenre:
			    CurrentBook.Genre = await
				    Dialog.ShowTagEditStringDialogAsync(CurrentBook.Genre, View, type);
			    break;
	    }
    })).Value;

    #endregion
}
