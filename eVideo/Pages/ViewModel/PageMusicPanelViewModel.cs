/*
 * Backs the local music library page: it holds the song lists, current album or song list, folder
 * menu and detail-panel visibility, and exposes commands that change them. Nearly every browsing
 * command ends in ResetSQLWhereAndJump. That method stores a SqlSugar filter in SQLWhereExpression
 * and calls Jump(1), which refreshes MusicCount and asks PageJumpHelper to load page one. The
 * helper's query factory reads SQLWhereExpression and the global sort and page-size settings at
 * the moment it runs. Initialize must run once to load folders, song lists and the first page.
 * Until then, SetAlbumCommand only records the album, and the first query picks it up.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.ViewModel;
using eVideo.Window;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel
{
    /// <summary>
    /// 本地音乐面板的ViewModel类
    /// </summary>
    public class PageMusicPanelViewModel : ObservableRecipient
    {
        /// <summary>
        /// Only builds the pagination helper; no query runs until Jump is first called.
        /// </summary>
        public PageMusicPanelViewModel()
        {
            InitializePageJumpHelper();
        }

        /// <summary>
        /// Set in Jump from MusicDb.GetMusicCount() before each page load. SearchCommand uses zero
        /// to skip searching.
        /// </summary>
        private int _MusicCount;
        public int MusicCount
        {
            get { return _MusicCount; }
            set
            {
                _MusicCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 是否已经进行初始化
        /// </summary>
        public bool IsInitialized { get; set; }

        #region 公开属性绑定
        private ObservableCollection<Music> _PlayList;
        /// <summary>
        /// 播放列表
        /// </summary>
        public ObservableCollection<Music> PlayList
        {
            get { return _PlayList; }
            set
            {
                _PlayList = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<MusicMenuClassItem> _MusicMenuFolders;
        /// <summary>
        /// 菜单目录列表项
        /// </summary>
        public ObservableCollection<MusicMenuClassItem> MusicMenuFolders
        {
            get { return _MusicMenuFolders; }
            set
            {
                _MusicMenuFolders = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// BuilderExpressionable reads this only when CurrentSongList is null, so a song list takes
        /// precedence over an album.
        /// </summary>
        private Album _CurrentAlbum;
        /// <summary>
        /// 当前专辑
        /// </summary>
        public Album CurrentAlbum
        {
            get { return _CurrentAlbum; }
            set { _CurrentAlbum = value; OnPropertyChanged(nameof(CurrentAlbum)); }
        }

        /// <summary>
        /// When non-null, BuilderExpressionable restricts results to this list. The title "我的最爱"
        /// switches the filter to the IsLove flag instead of list membership.
        /// </summary>
        private SongList _CurrentSongList;
        /// <summary>
        /// 当前歌单
        /// </summary>
        public SongList CurrentSongList
        {
            get { return _CurrentSongList; }
            set { _CurrentSongList = value; OnPropertyChanged(nameof(CurrentSongList)); }
        }

        /// <summary>
        /// 我的最爱
        /// </summary>
        private SongList _LoveSongList;
        /// <summary>
        /// Created in Initialize with only the title "我的最爱" set; that title is what the filters
        /// test.
        /// </summary>
        public SongList LoveSongList
        {
            get { return _LoveSongList; }
            set { _LoveSongList = value; OnPropertyChanged(nameof(LoveSongList)); }
        }


        private ObservableCollection<SongList> _SongListCollection;
        /// <summary>
        /// 歌单集合
        /// </summary>
        public ObservableCollection<SongList> SongListCollection
        {
            get { return _SongListCollection; }
            set
            {
                _SongListCollection = value;
                OnPropertyChanged();
            }
        }


        private Visibility _SongListDetailsVisibility;
        /// <summary>
        /// 歌单详情面板的可见性
        /// </summary>
        public Visibility SongListDetailsVisibility
        {
            get { return _SongListDetailsVisibility; }
            set
            {
                _SongListDetailsVisibility = value;
                OnPropertyChanged();
            }
        }

        private Visibility _AlbumDetailsVisibility;
        /// <summary>
        /// 专辑详情面板的可见性
        /// </summary>
        public Visibility AlbumDetailsVisibility
        {
            get { return _AlbumDetailsVisibility; }
            set
            {
                _AlbumDetailsVisibility = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// 矛盾的解决方案，将播放控制ViewModel放到这里调用
        /// 不这样做会导致 PageMusicPlayer 类和 PageMusicPanel 类互相引用了
        /// </summary>
        public PageMusicPlayerViewModel PlayContronlVM
        {
            // Resolved through the locator on every read rather than stored, so no reference is
            // held between the two page view models.
            get
            {
                return ViewModelLocator.Instance.PageMusicPlayer;
            }
        }


        #endregion

        #region 命令

        /// <summary>
        /// 添加歌单RelayCommand
        /// </summary>
        public ICommand AddSongListCommand => new Lazy<RelayCommand>(() =>
        {
            // These command properties are expression-bodied, so each read creates a new Lazy and
            // a new RelayCommand; the Lazy caches nothing across reads. When IsLockOnlyPlayAndTips
            // returns true, the command stops before opening the dialog.
            return new RelayCommand(() =>
            {
                if (GlobalData.IsLockOnlyPlayAndTips())
                {
                    return;
                }

                MusicSongListAddOrEditWindow window = new MusicSongListAddOrEditWindow(new SongList(), EditMode.Add);
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.ShowDialog();
                // The dialog reports the outcome through its EditMode. Only Save inserts the new
                // list at the top and persists the whole collection.
                if (window.EditMode == EditMode.Save)
                {
                    SongListCollection.Insert(0, window.VM.CurrentSongList);
                    MusicCenter.SaveSongListCollection(SongListCollection);
                }
            });
        }).Value;

        /// <summary>
        /// 编辑歌单RelayCommand<SongList>
        /// </summary>
        public ICommand EditSongListCommand => new Lazy<RelayCommand<SongList>>(() =>
        {
            return new RelayCommand<SongList>((param) =>
            {
                if (param == null)
                {
                    throw new Exception("传入了空歌单");
                }

                if (GlobalData.IsLockOnlyPlayAndTips())
                {
                    return;
                }

                // The dialog edits a clone, so cancelling leaves the list item in the collection
                // untouched.
                MusicSongListAddOrEditWindow window = new MusicSongListAddOrEditWindow(param.Clone(), EditMode.Edit);
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.ShowDialog();
                if (window.EditMode == EditMode.Save)
                {
                    // param must be an element of SongListCollection, because its index is used to
                    // remove and re-insert the edited copy in place.
                    int index = SongListCollection.IndexOf(param);
                    SongListCollection.RemoveAt(index);
                    // After removal, index equals Count only when the edited item was last. For
                    // example, with three lists and index 2, Count becomes 2, so the copy is
                    // appended; otherwise it goes back at the same position.
                    if (SongListCollection.Count == index)
                    {
                        SongListCollection.Add(window.VM.CurrentSongList.Clone());
                    }
                    else
                    {
                        SongListCollection.Insert(index, window.VM.CurrentSongList.Clone());
                    }

                    // The old object has just been replaced, so CurrentSongList is re-pointed to
                    // the new element with the same Guid. This keeps the details panel bound to
                    // the saved copy.
                    if (CurrentSongList?.Guid == param.Guid)
                    {
                        CurrentSongList = SongListCollection?.FirstOrDefault(i => i.Guid == param.Guid);
                    }

                    MusicCenter.SaveSongListCollection(SongListCollection);
                }
                else
                if (window.EditMode == EditMode.Delete)
                {
                    MusicCenter.DeleteSongList(param);
                    // Switching to the All menu clears the current list and album and reloads, so
                    // the deleted list no longer drives the filter.
                    SetMenuClassCommand.Execute(MusicMenuType.All);
                }

            });
        }).Value;

        /// <summary>
        /// 删除歌单RelayCommand<SongList>
        /// </summary>
        public ICommand DeleteSongListCommand => new Lazy<RelayCommand<SongList>>(() =>
        {
            return new RelayCommand<SongList>((param) =>
            {
                if (param == null)
                {
                    throw new Exception("传入了空歌单");
                }

                if (GlobalData.IsLockOnlyPlayAndTips())
                {
                    return;
                }

                // Deletion needs the user's OK in the confirmation box; any other answer leaves
                // the list in place.
                if (HandyControl.Controls.MessageBox.Ask($"确定要删除 {param.Title} 吗？", null) == System.Windows.MessageBoxResult.OK)
                {
                    MusicCenter.DeleteSongList(param);
                    SetMenuClassCommand.Execute(MusicMenuType.All);
                }
            });
        }).Value;


        /// <summary>
        /// 设置歌单RelayCommand<SongList>
        /// </summary>
        public ICommand SetSongListCommand => new Lazy<RelayCommand<SongList>>(() =>
        {
            return new RelayCommand<SongList>((param) =>
            {
                if (param == null)
                {
                    throw new Exception("传入了空歌单");
                }

                // Shows the song-list panel, hides the album panel, selects the first tab, and
                // clears the album so BuilderExpressionable sees only the list.
                SongListDetailsVisibility = Visibility.Visible;
                AlbumDetailsVisibility = Visibility.Collapsed;
                GlobalTabPage.Instance.MusicMainPanelPage.UITabControl.SelectedIndex = 0;
                CurrentSongList = param;
                CurrentAlbum = null;

                if (CurrentSongList?.Title == "我的最爱")
                {
                    ResetSQLWhereAndJump(new Expressionable<Music>().And(i => i.IsLove == true));
                }
                else
                {
                    // The Guid is copied to a local so the query expression captures a plain value
                    // rather than the property path.
                    var guid = CurrentSongList.Guid;
                    ResetSQLWhereAndJump(new Expressionable<Music>().And(i => i.SongListColleciton.Contains(guid)));
                }
            });
        }).Value;

        /// <summary>
        /// 编辑专辑RelayCommand
        /// </summary>
        public ICommand EditAlbumCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (GlobalData.IsLockOnlyPlayAndTips())
                {
                    return;
                }

                // Requires CurrentAlbum to be set, since it is cloned for the dialog. The UpdateUI
                // flag is false on save and true on delete; delete also returns the page to the
                // All menu.
                MusicAlbumAddOrEditWindow window = new MusicAlbumAddOrEditWindow(EditMode.Edit, CurrentAlbum.Clone());
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
                if (window.EditMode == EditMode.Save)
                {
                    Album.UpdateUI(window.VM.CurrentAlbum, false);
                }
                if (window.EditMode == EditMode.Delete)
                {
                    Album.UpdateUI(window.VM.CurrentAlbum, true);
                    SetMenuClassCommand.Execute(MusicMenuType.All);
                }

            });
        }).Value;

        /// <summary>
        /// 设置专辑面板RelayCommand<Album>
        /// </summary>
        public ICommand SetAlbumCommand => new Lazy<RelayCommand<Album>>(() =>
        {
            return new RelayCommand<Album>((param) =>
            {
                CurrentAlbum = param;
                // Navigation always happens. The filter and panels change only after
                // initialization. Before that, CurrentAlbum stays set, and Initialize's
                // BuilderExpressionable call applies it to the first page.
                GlobalTabPage.Instance.NavigatePage(PageCode.MusicLib);

                if (IsInitialized)
                {
                    GlobalTabPage.Instance.MusicMainPanelPage.UIMenuAll.IsChecked = true;
                    SongListDetailsVisibility = Visibility.Collapsed;
                    AlbumDetailsVisibility = Visibility.Visible;
                    GlobalTabPage.Instance.MusicMainPanelPage.UITabControl.SelectedIndex = 0;
                    CurrentSongList = null;
                    if (CurrentAlbum != null)
                    {
                        ResetSQLWhereAndJump(BuilderExpressionable());
                    }
                }
            });
        }).Value;

        /// <summary>
        /// 通过音乐跳转到专辑的歌曲列表RelayCommand<Music>
        /// </summary>
        public ICommand SetAlbumByMusicCommand => new Lazy<RelayCommand<Music>>(() =>
        {
            return new RelayCommand<Music>((param) =>
            {
                // Looks up the album for this track and creates one from the track when none
                // exists. The poster is fetched before the album panel opens.
                CurrentAlbum = MusicDb.GetAlbum(param);
                if (CurrentAlbum == null)
                {
                    CurrentAlbum = MusicDb.InsertAlbum(param);
                }

                if (CurrentAlbum != null)
                {
                    MusicCenter.FetchAlbumPoster(CurrentAlbum);
                    SetAlbumCommand.Execute(CurrentAlbum);
                }

            });
        }).Value;

        /// <summary>
        /// 播放歌单RelayCommand<SongList>
        /// </summary>
        public ICommand PlaySongListCommand => new Lazy<RelayCommand<SongList>>(() =>
        {
            return new RelayCommand<SongList>((param) =>
            {
                if (param == null)
                {
                    throw new Exception("传入了空歌单");
                }

                // If the database has no music for the list, the user gets a message and the
                // current play list is kept.
                if (!MusicDb.IsMusicDbHaveSongList(param))
                {
                    GlobalData.ShowMainWindowGrowlMessage($"歌单 {param.Title} 没有可播放的音乐", MessageboxImageType.Info);
                    return;
                }

                // The play list is replaced, not appended to, and playback loads its first entry.
                // FirstOrDefault yields null when the list ends up empty.
                GlobalData.MusicConfig.PlayList.Clear();
                List<Music> musicList = MusicDb.GetSongListMusicList(param);
                GlobalData.MusicConfig.AddRangePlayList(musicList);
                PlayContronlVM.LoadMusic(GlobalData.MusicConfig.PlayList.FirstOrDefault());
            });
        }).Value;

        /// <summary>
        /// 设置当前菜单类型RelayCommand<MusicMenuType>
        /// </summary>
        public MusicMenuType CurrentMusicMenuType { get; set; }

        public ICommand SetMenuClassCommand => new Lazy<RelayCommand<MusicMenuType>>(() =>
        {
            return new RelayCommand<MusicMenuType>((param) =>
            {
                // Both detail panels are hidden for any menu type. All selects tab 0 and Folder
                // selects tab 1.
                SongListDetailsVisibility = Visibility.Collapsed;
                AlbumDetailsVisibility = Visibility.Collapsed;
                CurrentMusicMenuType = param;

                switch (param)
                {
                    case MusicMenuType.All:
                        GlobalTabPage.Instance.MusicMainPanelPage.UITabControl.SelectedIndex = 0;
                        // A reload runs only when a song list or album was narrowing the view. If
                        // neither was set, the current page is kept as it is.
                        if (CurrentSongList != null || CurrentAlbum != null)
                        {
                            CurrentSongList = null;
                            CurrentAlbum = null;
                            ReLoadCommand.Execute(false);
                        }
                        break;
                    case MusicMenuType.Folder:
                        {
                            GlobalTabPage.Instance.MusicMainPanelPage.UITabControl.SelectedIndex = 1;
                        }
                        break;
                    default:
                        break;
                }
            });
        }).Value;

        /// <summary>
        /// 查看当前菜单类型
        // 的详情RelayCommand<MusicMenuClass>
        /// </summary>
        public ICommand ViewMusicMenuClassItemDetailsCommand => new Lazy<RelayCommand<MusicMenuClassItem>>(() =>
        {
            return new RelayCommand<MusicMenuClassItem>((param) =>
            {
                if (param == null)
                {
                    throw new Exception("传入了空菜单 MusicMenuClassItem");
                }

                // Resets the page to the All tab and clears list and album, then filters on exact
                // equality with the folder path stored on each track.
                GlobalTabPage.Instance.MusicMainPanelPage.UITabControl.SelectedIndex = 0;
                GlobalTabPage.Instance.MusicMainPanelPage.UIMenuAll.IsChecked = true;
                CurrentSongList = null;
                CurrentAlbum = null;

                SongListDetailsVisibility = Visibility.Collapsed;
                AlbumDetailsVisibility = Visibility.Collapsed;

                var folder = param.Folder;
                ResetSQLWhereAndJump(new Expressionable<Music>().And(i => i.Folder == folder));
            });
        }).Value;


        /// <summary>
        /// 打开文件夹管理窗口RelayCommand
        /// </summary>
        public ICommand OpenFolderManagerWindowCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                System.Windows.Window window = new MusicFolderManagerWindow();
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.ShowDialog();

                // ShowDialog blocks until the window closes, so the folder lists are reread after
                // any changes made there.
                GetMusicFolderListByJson();
            });
        }).Value;

        /// <summary>
        /// 搜索命令SearchCommand
        /// </summary>
        public ICommand SearchCommand => new Lazy<RelayCommand<string>>(() =>
        {
            return new RelayCommand<string>((param) =>
            {
                // Searching is skipped when the library count is zero or when param.IsNothing()
                // reports true.
                if (MusicCount == 0)
                {
                    return;
                }

                if (param.IsNothing())
                {
                    return;
                }

                var value = param;

                // Matches the text against title, album and file name, and against Artists and
                // CueTracks converted to their stored string form.
                var where = new Expressionable<Music>();
                where.And(i => i.Title.Contains(value) || SqlFunc.ToString(i.Artists).Contains(value) || SqlFunc.ToString(i.CueTracks).Contains(value) || i.Album.Contains(value) || i.FileName.Contains(value));
                where.And(BuilderExpressionable().ToExpression());


                // The filter is replaced only when at least one row matches. A search with no
                // results keeps the current page, shows a message and returns focus to the search
                // bar.
                if (MusicDb.GetQueryable().Any(where.ToExpression()))
                {
                    ResetSQLWhereAndJump(where);
                }
                else
                {
                    GlobalData.ShowMainWindowGrowlMessage($"未找到与“{param}”相关的歌曲", MessageboxImageType.Info);
                    GlobalTabPage.Instance.MusicMainPanelPage.UISearchBar.Focus();
                }
            });
        }).Value;

        /// <summary>
        /// 读取音乐文件夹集合和歌词文件夹集合
        /// </summary>
        public void GetMusicFolderListByJson()
        {
            // A null result from the folder manager becomes an empty list, so callers can
            // enumerate these lists without null checks.
            MusicFolderList = FolderManager.GetFolderManagerItems(MediaType.Music)?.ToList() ?? new List<FolderManagerItem>();
            MusicLrcFolderList = FolderManager.GetFolderManagerItems(MediaType.Lyric)?.ToList() ?? new List<FolderManagerItem>();
        }

        public List<FolderManagerItem> MusicFolderList { get; set; }

        public List<FolderManagerItem> MusicLrcFolderList { get; set; }
        /// <summary>
        /// 重新加载Musics命令RelayCommand<bool?>
        /// </summary>
        public ICommand ReLoadCommand => new Lazy<RelayCommand<bool?>>(() =>
        {
            return new RelayCommand<bool?>((param) =>
            {
                // Only true also rebuilds the folder menu; false or null just reapplies the
                // current scope and returns to page one.
                if (param == true)
                {
                    GetMusicMenuFolders();
                }

                ResetSQLWhereAndJump(BuilderExpressionable());
            });
        }).Value;

        /// <summary>
        /// 重新加载目录菜单命令RelayCommand
        /// </summary>
        public ICommand ReLoadMusicMenuFoldersCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                GetMusicMenuFolders();
            });
        }).Value;

        /// <summary>
        /// 添加音乐列表到播放列表RelayCommand
        /// </summary>
        public ICommand AddMusicListToPlayListCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                // Appends clones of the items currently held by the pagination helper. No
                // duplicate check is made against entries already in the play list.
                if (PageJumpHelper.Collection != null && PageJumpHelper.Collection.Count > 0)
                {

                    foreach (var item in PageJumpHelper.Collection)
                    {
                        GlobalData.MusicConfig.PlayList.Add(item.Clone());
                    }

                    GlobalData.ShowMainWindowGrowlMessage($"已添加到播放列表！", MessageboxImageType.Success);
                }
            });
        }).Value;

        /// <summary>
        /// 播放音乐列表到播放列表RelayCommand
        /// </summary>
        public ICommand PlayCurrentListMusicCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (PageJumpHelper.Collection == null || PageJumpHelper.Collection.Count == 0)
                {
                    return;
                }

                // The confirmation appears only when something would be replaced and the setting
                // asks for it; answering No leaves the play list as it is.
                if (GlobalData.MusicConfig.PlayList.Count > 0 && GlobalData.Config.IsReplaceMusicListTips)
                {
                    if (HandyControl.Controls.MessageBox.Show($"播放全部将会替换当前的播放列表，是否继续？", "替换播放列表", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                    {
                        return;
                    }
                }

                // Clears, fills with the current page's items, then loads the first one. The order
                // matters so playback starts from the new list.
                GlobalData.MusicConfig.PlayList?.Clear();
                GlobalData.MusicConfig.AddRangePlayList(PageJumpHelper.Collection);
                PlayContronlVM.LoadMusic(GlobalData.MusicConfig.PlayList?.FirstOrDefault());
            });
        }).Value;

        /// <summary>
        /// 清除播放列表RelayCommand
        /// </summary>
        public ICommand ClearPlayListCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                // Only the play list is cleared; the track already loaded in the player is not
                // touched here.
                GlobalData.MusicConfig.PlayList?.Clear();
                GlobalData.ShowMainWindowGrowlMessage($"播放列表已清空！", MessageboxImageType.Success);
            });
        }).Value;

        #endregion

        #region 分页助手

        /// <summary>
        /// 分页助手
        /// </summary>
        public SqlSugarJumpHelper<Music> PageJumpHelper { get; set; }

        public void Jump(int index)
        {
            // Counts every row through MusicDb.GetMusicCount(), not only those matching the
            // current filter, then starts the page load with a wait dialog.
            MusicCount = MusicDb.GetMusicCount();
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        private void InitializePageJumpHelper()
        {
            // The first delegate builds the query each time a page is requested, so it uses
            // whatever SQLWhereExpression holds then. The second supplies the page size from
            // MusicOnceLoadNumber.
            PageJumpHelper = new SqlSugarJumpHelper<Music>(() =>
            {

                var queryable = MusicDb.GetQueryable()
                .Where(SQLWhereExpression.ToExpression());
                // The sort comes from the music order-by settings as an order string.
                queryable.OrderBy(GlobalData.OrderByConfig.OrderConfigMusic.GetOrderByString());
                return queryable;
            }, () =>
            {
                return GlobalData.Config.MusicOnceLoadNumber;
            }, System.Windows.Application.Current.MainWindow);

        }

        #endregion

        #region SQlwhere

        /// <summary>
        /// Set by ResetSQLWhereAndJump before any jump, because the query factory dereferences it.
        /// </summary>
        public Expressionable<Music> SQLWhereExpression { get; set; }

        public void ResetSQLWhereAndJump(Expressionable<Music> expressionable = null)
        {
            // A null argument becomes the ID > 0 filter, and every reset starts from page 1.
            SQLWhereExpression = expressionable == null ? new Expressionable<Music>().And(i => i.ID > 0) : expressionable;
            Jump(1);
        }

        private Expressionable<Music> BuilderExpressionable()
        {
            // Starts from ID > 0 so later clauses can always be ANDed. With no list and no album,
            // this is the whole filter.
            var where = new Expressionable<Music>().And(i => i.ID > 0);
            if (CurrentSongList != null)
            {
                if (CurrentSongList.Title == "我的最爱")
                {
                    where.And(i => i.IsLove == true);
                }
                else
                {
                    where.And(i => i.SongListColleciton.Contains(CurrentSongList.Guid));
                }
            }
            else if (CurrentAlbum != null)
            {
                var whereAlbum = new Expressionable<Music>();
                // Album titles are compared after trimming both sides, so surrounding spaces on
                // either side do not break the match.
                whereAlbum.And(i => i.Album.Trim().Equals(CurrentAlbum.Title.Trim()));


                // When the album has no artists, it is matched by title alone. Otherwise at least
                // one artist must also match.
                if (CurrentAlbum.Artists.Any())
                {
                    var whereArtist = new Expressionable<Music>();
                    foreach (var item in CurrentAlbum.Artists)
                    {
                        // Each artist name is wrapped in double quotes before the substring test.
                        // The stored text must then contain the whole quoted name, so "A" does not
                        // match a stored "A B".
                        var name = $"\"{item.Trim()}\"";
                        whereArtist.Or(i => SqlFunc.ToString(i.Artists).Contains(name));
                    }
                    whereAlbum.And(whereArtist.ToExpression());
                }

                where.And(whereAlbum.ToExpression());
            }
            // Priority is song list, then album, then nothing. The result is both the normal
            // browsing filter and the scope added to searches.
            return where;
        }

        #endregion

        #region 方法

        /// <summary>
        /// 初始化执行
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            // Both detail panels start hidden. The folder lists, folder menu and first page load
            // before the song lists are read.
            SongListDetailsVisibility = Visibility.Collapsed;
            AlbumDetailsVisibility = Visibility.Collapsed;

            GetMusicFolderListByJson();
            GetMusicMenuFolders();
            ResetSQLWhereAndJump(BuilderExpressionable());


            SongListCollection = MusicCenter.GetSongListCollection();
            // A new marker list whose title triggers the IsLove filter in SetSongListCommand and
            // BuilderExpressionable.
            LoveSongList = new SongList() { Title = "我的最爱" };
        }

        /// <summary>
        /// 设置目录Menu
        /// </summary>
        private void GetMusicMenuFolders()
        {
            // The collection is replaced on the UI thread, so the bound menu starts empty before
            // folders are added.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                MusicMenuFolders?.Clear();
                MusicMenuFolders = null;
                MusicMenuFolders = new ObservableCollection<MusicMenuClassItem>();
            });

            // Reads the folder paths of all music rows from the database.
            var tmpMenuFolders = MusicDb.GetQueryable().Distinct().Select(i => i.Folder).ToList();
            if (tmpMenuFolders != null && tmpMenuFolders.Count > 0)
            {
                foreach (var item in tmpMenuFolders)
                {
                    // Invoke waits for each add. Every folder is added on the UI thread at
                    // Background priority, one at a time, and each runs its own count query.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // If building an item throws, for example when the path cannot form a
                        // DirectoryInfo, that folder is left out and the loop continues.
                        try
                        {
                            MusicMenuFolders.Add(new MusicMenuClassItem()
                            {
                                Title = new DirectoryInfo(item).Name ?? "未知",
                                Count = MusicDb.GetQueryable().Count(i => i.Folder == item),
                                Folder = item,
                                IconFont = "\xE7D1",
                                MusicMenuType = MusicMenuType.Folder,
                            });
                        }
                        catch
                        {

                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        #endregion
    }
}
