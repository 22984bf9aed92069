/*
 * Backs a book management page. A SqlSugar jump helper pages books from the query that
 * QueryBookHelper builds, and the commands act on the list of selected items. Search, order and
 * reset commands edit QueryHelper's conditions and reload page 1. Editing opens a modal editor for
 * one book; for several books it shows a batch panel whose template, EditModelBook, is written
 * onto every selected row while skipping empty fields. Other commands delete the selected books,
 * open the first one's folder, or set the IsLove and IsPrivate flags in memory and in BookDb, each
 * long task running inside a wait dialog owned by View.
 */
using System.Collections;
using System.Windows;
using eVideo.Data.Enum;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using HandyControl.Controls;
using SqlSugar;
using eVideo.Tools.Extension;
using System.Windows.Input;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.Window;
using System.Collections.ObjectModel;
using eVideo.Data.Enum.Base;
using Dialog = eVideo.UserControl.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;
using eVideo.Server;
using eVideo.Server.QueryHelper;

namespace eVideo.Pages.ViewModel;

public class BookManageViewModel : ObservableRecipient
{
    FrameworkElement View;

    #region 构造方法

    public BookManageViewModel(FrameworkElement view)
    {
        View = view;
        // QueryHelper is set before the jump helper is built, so the helper's query factory never
        // meets a null QueryHelper.
        QueryHelper = new QueryBookHelper();
        InitializePageJumpHelper();
    }

    public QueryBookHelper QueryHelper { get; set; }

    #endregion

    #region 编辑保存操作

    /// <summary>
    /// 批量编辑时是否忽略空值，不替换原有数据
    /// </summary>
    public bool BatchEditSaveIgnoreNullValue { get; set; } = true;

    /// <summary>
    /// 统一编辑集合中的书籍对象
    /// </summary>
    private Book _EditModel;

    /// <summary>
    /// Template for batch editing. When the batch is saved, its non-empty text fields and nonzero
    /// Year and Rating are copied onto each selected book, and a fresh instance is created each
    /// time the batch panel opens.
    /// </summary>
    public Book EditModelBook
    {
        get => _EditModel;
        set
        {
            _EditModel = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// When false, the batch save leaves IsPrivate untouched on every row, whatever EditModelBook
    /// holds; the batch panel opens with it cleared.
    /// </summary>
    public bool IsSetPrivate
    {
        get => _IsSetPrivate;
        set
        {
            _IsSetPrivate = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Follows the same rule as IsSetPrivate, for the IsLove column.
    /// </summary>
    public bool IsSetLove
    {
        get => _IsSetLove;
        set
        {
            _IsSetLove = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region 删除操作

    /// <summary>
    /// 删除选中书籍
    /// </summary>
    public ICommand DeleteVideoCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        // Anything other than OK cancels the delete.
        if (MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != MessageBoxResult.OK)
        {
            return;
        }

        Dialog.ShowWaitDialog(() =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The database deletes for every selected book run inside a single
                // BookDb.TranInvoke call.
                BookDb.TranInvoke(() =>
                {
                    // Runs from the last selected index down. If removal from the shown collection
                    // also shrinks the selection, the lower indices still to visit stay valid.
                    for (int i = list.Count; i > 0; i--)
                    {
                        Book video = list[i - 1] as Book;
                        BookDb.Delete(video);
                        // The database row is removed first; the list entry and UpdateUI follow in
                        // a ContextIdle dispatcher call that Invoke waits for.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PageJumpHelper.Collection?.Remove(video);
                            Book.UpdateUI(video, true);
                        }, priority: System.Windows.Threading.DispatcherPriority.ContextIdle);
                    }
                });
            });
            MessageBox.Success("已将选中的数据删除！", "删除成功！");
        }, View);
    })).Value;

    #endregion

    #region 修改书籍属性

    /// <summary>
    /// 是否标识为隐私
    /// </summary>
    private bool _IsSetPrivate;

    /// <summary>
    /// 是否标识为喜爱
    /// </summary>
    private bool _IsSetLove;


    #endregion


    #region 打开本地书籍所在的文件夹

    /// <summary>
    /// 打开选中书籍所在的文件夹
    /// </summary>
    public ICommand OpenVideoFolderCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        // Only the first selected item is used, and an item that is not a Book gives null, so
        // nothing happens.
        Book model = list[0] as Book;
        if (model != null)
        {
            model?.OpenFolderCommand.Execute(null);
        }
    })).Value;

    #endregion

    #region 设置选中书籍的属性

    public ICommand SetVideoAttributeIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        SetVideoAttribute(list, VideoAttribute.IsPrivate, true);
    })).Value;

    public ICommand SetVideoAttributeIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        SetVideoAttribute(list, VideoAttribute.IsLove, true);
    })).Value;

    public ICommand SetVideoAttributeNoIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        SetVideoAttribute(list, VideoAttribute.IsPrivate, false);
    })).Value;

    public ICommand SetVideoAttributeNoIsSeenCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        SetVideoAttribute(list, VideoAttribute.IsSeen, false);
    })).Value;

    public ICommand SetVideoAttributeNoIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        if (list == null || list.Count < 1)
        {
            return;
        }

        SetVideoAttribute(list, VideoAttribute.IsLove, false);
    })).Value;

    private enum VideoAttribute
    {
        IsSeen,
        IsLove,
        IsPrivate,
    }

    /// <summary>
    /// Worked example: three selected books with IsLove and true give three in-memory objects with
    /// IsLove set, followed by one update that writes only the IsLove column of those three rows.
    /// </summary>
    private void SetVideoAttribute(IList items, VideoAttribute attribute, bool value)
    {
        Dialog.ShowWaitDialog(() =>
        {
            List<Book> list = new List<Book>();
            for (int i = items.Count; i > 0; i--)
            {
                Book video = items[i - 1] as Book;
                // Only IsLove and IsPrivate have a branch here. The flag is set on the selected
                // objects themselves, so those same objects carry the new value without a reload.
                switch (attribute)
                {
                    case VideoAttribute.IsLove:
                        video.IsLove = value;
                        break;
                    case VideoAttribute.IsPrivate:
                        video.IsPrivate = value;
                        break;
                }

                list.Add(video);
            }

            // UpdateColumnsIF limits the update to the chosen attribute's column, so other
            // properties of these objects are not written.
            BookDb.ORM.Updateable<Book>(list).UpdateColumnsIF(attribute == VideoAttribute.IsLove,
                    it => new { IsLove = it.IsLove })
                .UpdateColumnsIF(attribute == VideoAttribute.IsPrivate, it => new { IsPrivate = it.IsPrivate })
                .ExecuteCommand();
            MessageBox.Success("已将选中的数据更新成功！", "更新成功！");
        }, View);
    }

    #endregion

    #region 修改选中文档的属性

    /// <summary>
    /// 保存批量编辑的结果
    /// </summary>
    public ICommand EditSaveBatchCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        Dialog.ShowWaitDialog(() =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BookDb.TranInvoke(() =>
                {
                    // The single EditModelBook instance is reused for every row. Its ID is
                    // overwritten with each selected book's ID before the update, so the same
                    // field values go to every row.
                    for (int i = list.Count; i > 0; i--)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Book book = list[i - 1] as Book;
                            EditModelBook.ID = book.ID;
                            // Fields left empty (IsNothing) or zero in the template are ignored,
                            // and IsPrivate and IsLove are written only when their flags are set.
                            // IgnoreColumns(true, false, false) also skips null columns, and Path,
                            // LastReadTime, FileLength, FileExtension, Guid and ISBN are never
                            // written. Example: a template with only Author and Year 2020 set,
                            // applied to two books, changes just those two columns in both rows.
                            BookDb.ORM.Updateable(EditModelBook)
                                .IgnoreColumnsIF(EditModelBook.Title.IsNothing(), i => new { Title = i.Title })
                                .IgnoreColumnsIF(EditModelBook.SubTitle.IsNothing(), i => new { SubTitle = i.SubTitle })
                                .IgnoreColumnsIF(EditModelBook.Author.IsNothing(), i => new { Author = i.Author })
                                .IgnoreColumnsIF(EditModelBook.Press.IsNothing(), i => new { Press = i.Press })
                                .IgnoreColumnsIF(EditModelBook.Genre.IsNothing(), i => new { Genre = i.Genre })
                                .IgnoreColumnsIF(EditModelBook.Language.IsNothing(), i => new { Language = i.Language })
                                .IgnoreColumnsIF(EditModelBook.Year == 0, i => new { Year = i.Year })
                                .IgnoreColumnsIF(EditModelBook.Rating == 0, i => new { Rating = i.Rating })
                                .IgnoreColumnsIF(EditModelBook.Translator.IsNothing(),
                                    i => new { Translator = i.Translator })
                                .IgnoreColumnsIF(EditModelBook.Intro.IsNothing(), i => new { Intro = i.Intro })
                                .IgnoreColumnsIF(!IsSetPrivate, i => new { IsPrivate = i.IsPrivate })
                                .IgnoreColumnsIF(!IsSetLove, i => new { IsLove = i.IsLove })
                                .IgnoreColumns(true, false, false).IgnoreColumns(it => new
                                {
                                    Path = it.Path,
                                    LastReadTime = it.LastReadTime,
                                    FileLength = it.FileLength,
                                    FileExtension = it.FileExtension,
                                    Guid=it.Guid,
                                    ISBN=it.ISBN
                                }).ExecuteCommand();
                        }, priority: System.Windows.Threading.DispatcherPriority.ContextIdle);
                    }
                });
                // Runs after every row has been updated, still on the dispatcher.
                MessageBox.Success("保存成功！", "更新成功！");
                // The update does not change the in-memory books, so the panel is hidden and the
                // reset command reloads page 1 from the database. This also clears the current
                // search and order conditions.
                UIBatchEditVideoVisibility = Visibility.Collapsed;
                ReSetAndReFreshCommand.Execute(null);
            });
        }, View);
    })).Value;


    /// <summary>
    /// 编辑选中的书籍
    /// </summary>
    public ICommand EditCommand => new Lazy<RelayCommand<IList>>(() => new(list =>
    {
        //没有选中数据时不处理
        if (list == null || list.Count < 1)
        {
            return;
        }

        //编辑多条数据时进行批量编辑处理
        if (list.Count > 1)
        {
            // With several items, a blank template and cleared flags mean nothing changes until
            // fields are filled in; the batch panel then handles saving.
            EditModelBook = new();
            IsSetLove = false;
            IsSetPrivate = false;
            UIBatchEditVideoVisibility = Visibility.Visible;
            return;
        }

        Book video = list[0] as Book;
        // With one item, the editor runs modally, and only if it ends in EditMode.Save is its
        // CurrentBook copied into the list.
        BookAddOrEditWindow videoAddOrEditWindow = new BookAddOrEditWindow(EditMode.Edit, video);
        videoAddOrEditWindow.ShowDialog();
        if (videoAddOrEditWindow.VM.EditMode == EditMode.Save)
        {
            UpdateUI(videoAddOrEditWindow.VM.CurrentBook);
        }
    })).Value;

    /// <summary>
    /// 批量编辑框的可视性
    /// </summary>
    private Visibility _UIBatchEditVideoVisibility = Visibility.Collapsed;


    public Visibility UIBatchEditVideoVisibility
    {
        get => _UIBatchEditVideoVisibility;
        set
        {
            _UIBatchEditVideoVisibility = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// 同步更新UI数据
    /// </summary>
    /// <param name="book"></param>
    private void UpdateUI(Book book)
    {
        // Replaces the first list entry whose ID matches with a clone of book; if none matches,
        // the list is left as it is.
        Application.Current.Dispatcher.Invoke(() =>
        {
            for (int i = 0; i < PageJumpHelper.Collection.Count; i++)
            {
                if (PageJumpHelper.Collection[i].ID == book.ID)
                {
                    PageJumpHelper.Collection[i] = book.Clone();
                    break;
                }
            }
        });
    }

    #endregion

    #region 页码跳转操作帮助类

    public PaginationPageJumpHelper.SqlSugarJumpHelper<Book> PageJumpHelper
    {
        get;
        set;
    }

    /// <summary>
    /// 页面数据显示数量
    /// </summary>
    public int PageSize { get; set; } = 60;

    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // The factory is called on each jump, so the current WhereObj and ordering in QueryHelper
        // apply; the page size is read through PageSize in the same way.
        PageJumpHelper = new(() => { return QueryHelper.GetSugarQueryable(); },
            () => PageSize,
            View
        );
    }

    #endregion

    #region 查询和排序条件

    /// <summary>
    /// 设置排序
    /// </summary>
    public ICommand SetOrderCommand => new Lazy<RelayCommand<bool?>>(() => new(p =>
        {
            // IsOrder is set along with the direction. A true argument gives ascending, false
            // gives descending, and the argument must carry a value.
            QueryHelper.IsOrder = true;
            QueryHelper.OrderByType = p.Value ? OrderByType.Asc : OrderByType.Desc;
            Jump(1);
        }))
        .Value;

    /// <summary>
    /// 重置查询和排序条件，并刷新集合
    /// </summary>
    public ICommand ReSetAndReFreshCommand => new Lazy<RelayCommand>(() => new(() =>
    {
        // Besides direct use, this is also how a batch save reloads the list.
        QueryHelper.ReSetWhere();
        Jump(1);
    })).Value;

    public ICommand SearchVideoCommand => new Lazy<RelayCommand<string>>(() => new(name =>
    {
        // Only the title condition changes; any other conditions already in WhereObj stay and
        // apply to the new search.
        QueryHelper.WhereObj.Title = name;
        Jump(1);
    })).Value;

    #endregion
}
