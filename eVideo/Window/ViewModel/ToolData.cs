
/*
 * Two view models with the same shape drive the cleanup windows, one for books and one for videos.
 * A WindowCleanMode fixed at construction chooses the search. Repeat lists rows whose path occurs
 * more than once, ignoring case. Invalid lists rows whose path fails IsNothing or no longer exists
 * on disk. StarCommand clears the grid and runs that search inside a wait or cancel dialog owned
 * by the given view; the results then replace the bound collection on the UI thread, and a message
 * box reports the count. DelSelectedItemsCommand deletes the chosen rows from both the database
 * and the collection, and stops early if the dialog is cancelled.
 */
namespace eVideo.Window.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using static eVideo.Server.Db;
    using eVideo.Server.Models;
    using eVideo.Tools.Extension;
    using SqlSugar;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using System.Windows;
    using eVideo.UserControl;
    using MessageBox = HandyControl.Controls.MessageBox;
    using System.Windows.Controls;
    using eVideo.Data.Enum.Base;

    public class ToolBookCleanViewModel : ObservableRecipient
    {
        /// <summary>
        /// Fixed at construction; it decides both which query SearchVideo runs and which word the
        /// result message uses.
        /// </summary>
        readonly WindowCleanMode WindowCleanModetype;
        /// <summary>
        /// Used as the owner of the dialogs shown during search and delete.
        /// </summary>
        readonly FrameworkElement View;

        private ObservableCollection<Book> _DataSource;

        public ToolBookCleanViewModel(WindowCleanMode windowType, FrameworkElement view)
        {
            WindowCleanModetype = windowType;
            View = view;
        }

        /// <summary>
        /// Clears the current rows before searching so old results do not stay visible while the
        /// new search runs; the ?. covers the first run, when Books is still null.
        /// </summary>
        public System.Windows.Input.ICommand StarCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            Books?.Clear();
            this.SearchVideo();
        })).Value;

        /// <summary>
        /// 删除选定条目
        /// </summary>
        public System.Windows.Input.ICommand DelSelectedItemsCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((items) =>
        {
            // Copies the selection into an array before the dialog starts, so the loop works on a
            // fixed snapshot rather than a list that can change as rows leave Books.
            Book[]? selectItems = new Book[items.Count];
            items.CopyTo(selectItems,0);
            Dialog.ShowCancelDialog((CancellationToken) =>
            {
                MainDb.TranInvoke(() =>
                {
                    if (selectItems != null)
                    {
                        foreach (Book item in selectItems)
                        {
                            // Cancelling ends the loop before the next book is handled.
                            if (CancellationToken.IsCancellationRequested)
                                break;
                            // The bound collection is changed through Dispatcher.Invoke so that
                            // the change happens on the UI thread; the row is matched by ID, not
                            // by reference.
                            Application.Current.Dispatcher.Invoke(() => Books.Remove(Books.First(i => i.ID == item.ID)));
                            BookDb.Delete(item);
                            Book.UpdateUI(item,true);
                        }
                    }
                });
            }, View, "正在清理，请稍后！");
        })).Value;

        /// <summary>
        /// ShowDialog blocks, so the command returns only after the path replace window closes.
        /// </summary>
        public System.Windows.Input.ICommand OpenPathFixToolWindowCommand => new Lazy<RelayCommand>(() => new RelayCommand(() => {
            Window page = new ToolBookPathReplaceWindow();
            page.ShowDialog();
        })).Value;

        public ObservableCollection<Book> Books
        {
            get { return _DataSource; }
            set { _DataSource = value; OnPropertyChanged("Books"); }
        }

        /// <summary>
        /// 查询视频
        /// </summary>
        private void SearchVideo()
        {
            // Filled by whichever branch runs, then copied into a new collection that replaces
            // Books.
            var Result = new List<Book>();
            switch (WindowCleanModetype)
            {
                case WindowCleanMode.Repeat:
                    Dialog.ShowWaitDialog(() =>
                    {
                        string tableName = BookDb.ORM.EntityMaintenance.GetTableName<Book>();
                        // COLLATE NOCASE makes both the grouping and the IN test ignore letter
                        // case. For example, D:\Books\a.epub and d:\books\A.EPUB count as one path
                        // seen twice, so both rows are returned. Only ID, Title and Path are read.
                        string r = $"SELECT ID, Title, Path FROM {tableName} tempTable WHERE(tempTable.Path) COLLATE NOCASE IN( SELECT Path FROM {tableName} GROUP BY Path COLLATE NOCASE HAVING count(Path) > 1 ORDER BY Path COLLATE NOCASE)";
                        Result = BookDb.ORM.Ado.SqlQuery<Book>(r).ToList();

                        // Assigning Books and showing the message go through Dispatcher.Invoke, so
                        // they run on the UI thread whatever thread the dialog work uses.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            Books = new ObservableCollection<Book>(Result);
                            ShowMessagebox();
                        });
                    }, View);
                    break;
                case WindowCleanMode.Invalid:
                    //表达式树
                    Dialog.ShowCancelDialog((CancellationToken) =>
                    {
                        // Takes every row with a positive ID and projects only ID, Title and Path,
                        // which is all the check and the grid need.
                        var b = BookDb.ORM.Queryable<Book>().Where(v => v.ID > 0);
                        var result = b.Select(v => new Book() { ID = v.ID, Title = v.Title, Path = v.Path });
                        result.Count();
                        // Each row is checked in this callback, with 300 and the token passed
                        // along. After cancellation the callback returns without adding, so the
                        // list keeps only rows checked before that point, and this partial list is
                        // still shown.
                        BookDb.ForEach(result, p =>
                        {
                            if (CancellationToken.IsCancellationRequested)
                                return;

                            // A book is left out only when it has a path and that file exists; a
                            // missing path or a deleted file marks it as invalid.
                            if (!p.Path.IsNothing() && File.Exists(p.Path))
                            {
                                return;
                            }

                            Result.Add(p);
                        }, 300, CancellationToken);

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            Books = new ObservableCollection<Book>(Result);
                            ShowMessagebox();
                        });
                    }, View, "请稍后！");

                    break;
                default:
                    break;
            }
        }
        private void ShowMessagebox()
        {
            // When nothing is found, the method shows a not-found message and returns. Otherwise
            // it reports the count labelled by mode; for example, three rows in Repeat mode give a
            // message counting three duplicate books, and in Invalid mode the same count is
            // labelled as invalid.
            if (Books.Count == 0)
            {
                MessageBox.Info("未找到相关图书！", null);
                return;
            }

            if (Books.Count > 0)
            {
                string s = WindowCleanModetype == WindowCleanMode.Repeat ? "重复" : "失效";
                MessageBox.Info($"共找到 {Books.Count} 个{s}图书！", null);
            }
        }

    }

    public class ToolVideoCleanViewModel : ObservableRecipient
    {
        /// <summary>
        /// Fixed at construction; it chooses both the query and the word used in the result
        /// message.
        /// </summary>
        readonly WindowCleanMode WindowCleanModetype;
        readonly FrameworkElement View;

        private ObservableCollection<Video> _DataSource;

        public ToolVideoCleanViewModel(WindowCleanMode windowType, FrameworkElement view)
        {
            WindowCleanModetype = windowType;
            View = view;
        }

        public System.Windows.Input.ICommand StarCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            // The list is cleared first so rows from an earlier search do not mix with the new
            // results; the ?. handles the first run, when Videos is null.
            Videos?.Clear();
            this.SearchVideo();
        })).Value;

        /// <summary>
        /// 删除选定条目
        /// </summary>
        public System.Windows.Input.ICommand DelSelectedItemsCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((items) =>
        {
            // An empty selection returns at once. Otherwise the selected videos are reduced to
            // their IDs before the dialog starts, so the loop does not depend on the live
            // selection.
            if (items != null && items.Count == 0) return;
            var videos = items.Cast<Video>().Select(i => i.ID).ToArray();
            Dialog.ShowCancelDialog((CancellationToken) =>
            {
                MainDb.TranInvoke(() =>
                {
                    foreach (var item in videos)
                    {
                        {
                            // Cancelling stops the loop before the next ID.
                            if (CancellationToken.IsCancellationRequested)
                                break;

                            // Each ID is looked up again in Videos to get the instance that is
                            // removed from the bound list and then passed to DeleteVideoAndData.
                            Video? video = Videos.FirstOrDefault(i => i.ID == item);
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                Videos.Remove(video);
                            });
                            MainDb.DeleteVideoAndData(video);
                        }
                    }
                });
            }, View, "正在清理，请稍后！");
        })).Value;

        public System.Windows.Input.ICommand OpenPathFixToolWindowCommand => new Lazy<RelayCommand>(() => new RelayCommand(() => {
            Window page = new ToolVideoPathReplaceWindow();
            // Owner is set only when the view is a Window; otherwise the as cast yields null and
            // the dialog has no owner.
            page.Owner = View as Window;
            page.ShowDialog();
        })).Value;

        public ObservableCollection<Video> Videos
        {
            get { return _DataSource; }
            set { _DataSource = value; OnPropertyChanged("Videos"); }
        }
        /// <summary>
        /// 查询视频
        /// </summary>
        private void SearchVideo()
        {
            var VideoResult = new List<Video>();
            switch (WindowCleanModetype)
            {
                case WindowCleanMode.Repeat:

                    Dialog.ShowWaitDialog(() =>
                    {
                        string tableName = MainDb.ORM.EntityMaintenance.GetTableName<Video>();
                        // Duplicates are judged on FilePath without regard to case, so two rows
                        // whose FilePath differs only in letter case are both listed. Only ID,
                        // Name and FilePath are read.
                        string r = $"SELECT ID, Name, FilePath FROM {tableName} tempTable WHERE (tempTable.FilePath) COLLATE NOCASE IN( SELECT FilePath FROM {tableName} GROUP BY FilePath COLLATE NOCASE HAVING count(FilePath) > 1 ORDER BY FilePath COLLATE NOCASE)";
                        VideoResult = MainDb.ORM.Ado.SqlQuery<Video>(r).ToList();

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            Videos = new ObservableCollection<Video>(VideoResult);
                            ShowMessagebox();
                        });
                    }, View);

                    break;
                case WindowCleanMode.Invalid:
                    //表达式树
                    Dialog.ShowCancelDialog((CancellationToken) =>
                    {
                        // Only movies and TV shows are checked. The projection keeps Path, not
                        // FilePath, and Path is what the existence check below tests.
                        var b = MainDb.ORM.Queryable<Video>().Where(v => v.ID > 0 && (v.VideoType == VideoDBType.Movie || v.VideoType == VideoDBType.TVShow));

                        var result = b.Select(v => new Video() { ID = v.ID, Name = v.Name, VideoType = v.VideoType, Path = v.Path });


                        MainDb.ForEach(result, p =>
                        {
                            // A movie must point at an existing file and a TV show at an existing
                            // directory. For example, a TV show whose Path names a folder that has
                            // been removed falls through to Add. Any other type would reach Add
                            // without a check, but the query already excludes other types.
                            switch (p.VideoType)
                            {
                                case VideoDBType.Movie:
                                    if (!p.Path.IsNothing() && File.Exists(p.Path))
                                    {
                                        return;
                                    }
                                    break;
                                case VideoDBType.TVShow:
                                    if (!p.Path.IsNothing() && Directory.Exists(p.Path))
                                    {
                                        return;
                                    }
                                    break;
                            }
                            VideoResult.Add(p);
                        }, 300, CancellationToken);

                        // Replacing Videos and showing the count run on the UI thread through
                        // Dispatcher.Invoke.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            Videos = new ObservableCollection<Video>(VideoResult);
                            ShowMessagebox();
                        });
                    }, View, "请稍后！");

                    break;
                default:
                    break;
            }
        }
        private void ShowMessagebox()
        {
            // A zero count shows a not-found message and returns; otherwise the count is reported
            // with the duplicate or invalid label that matches the mode.
            if (Videos.Count == 0)
            {
                MessageBox.Info("未找到相关影视！", null);
                return;
            }

            if (Videos.Count > 0)
            {
                string s = WindowCleanModetype == WindowCleanMode.Repeat ? "重复" : "失效";
                MessageBox.Info($"共找到 {Videos.Count} 个{s}影视！", null);
            }
        }
    }
}
