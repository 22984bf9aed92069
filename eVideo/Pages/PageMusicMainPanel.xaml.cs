/*
 * Code-behind for the music library tab, which sets up the player once on first navigation and
 * then handles the song grid's double-click, paging, batch-selection and context-menu actions.
 * Most menu handlers copy the grid's selection into a list, then run their database writes inside
 * MusicDb.TranInvoke behind a wait dialog, using Application.Current.Dispatcher.Invoke wherever
 * bound Music objects or the view model's PageJumpHelper.Collection are changed. Shared state
 * lives in GlobalData (MusicConfig, Config, OrderByConfig) and in the ViewModelLocator instances
 * for this panel, the player and the details view. InitializeMusicLib must run before playback,
 * because it creates the player control and loads MusicConfig, which the remove-from-play-list
 * handler later reads.
 */
using eVideo.Data;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Pages;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.ViewModel;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Pages
{
    /// <summary>
    /// PageMusicMainPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PageMusicMainPanel : EControl.Controls.TabFrame.Interface.ITabPage
    {
        /// <summary>
        /// The tab's name is simply the class name, returned through the explicit interface member.
        /// </summary>
        string EControl.Controls.TabFrame.Interface.ITabPage.Name => nameof(PageMusicMainPanel);
        /// <summary>
        /// The tab frame calls this after navigation. The argument is ignored; the library is set
        /// up only on the first call, but the view model's Initialize runs every time.
        /// </summary>
        Action<object> EControl.Controls.TabFrame.Interface.ITabPage.NavigateContinueWithInvoke => (p) =>
        {
            GlobalData.SetMainWindowBackgroud("", true, false);
            InitializeMusicLib();
            ViewModelLocator.Instance.PageMusicMainPanel.Initialize();
        };
        public PageMusicMainPanel()
        {
            InitializeComponent();
            // The row header stays hidden in single-select mode; batch mode widens it to 45 so
            // rows can be ticked.
            UIDataGrid.RowHeaderWidth = 0;
        }

        //是否初始化音乐库
        public bool IsInitializeMusicLib { get; private set; } = false;

        public void InitializeMusicLib()
        {
            // Guard flag that makes repeated navigations cheap: the player control, the config
            // load and the hook start happen only once per page instance.
            if (IsInitializeMusicLib)
            {
                return;
            }
            // The flag is set before any step runs, so a later call returns at once even if an
            // earlier call threw partway through.
            IsInitializeMusicLib = true;

            //初始化音乐播放引擎
            GlobalData.GetMianWindow().UIControlMusicPlayer.Content = GlobalData.GetMianWindow().MusicPlayer = new UserControl.MusicPlayer.ControlMusicPlayer();

            //加载音乐库配置 
            GlobalData.MusicConfig ??= MusicCenter.ReadMusicConfig();
            //设置播放模式
            ViewModelLocator.Instance.PageMusicPlayer.SetAutoPlayerMode(GlobalData.MusicConfig.MusicListAutoPlayerMode);
            //设置音量
            ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Volume = GlobalData.MusicConfig.Volume;

            //加载播放列表
            ViewModelLocator.Instance.PageMusicMainPanel.PlayList = GlobalData.MusicConfig.PlayList;

            //加载歌单
            ViewModelLocator.Instance.PageMusicMainPanel.GetMusicFolderListByJson();

            // Auto-resume only when the global config asks for it; otherwise the play list is
            // loaded but nothing starts.
            if (GlobalData.Config.IsInitMuiscLibAutoPlay)
            {
                //从上次播放开始继续播放，将自动继续上一次播放的播放路径
                if (GlobalData.MusicConfig.LastPlayMusic != null)
                {
                    // The last played song takes precedence; the first play-list entry is used
                    // only when there is no last song and the list has at least one item.
                    ViewModelLocator.Instance.PageMusicPlayer.LoadMusic(GlobalData.MusicConfig.LastPlayMusic);
                }
                else if (GlobalData.MusicConfig.PlayList != null && GlobalData.MusicConfig.PlayList.Count > 0)
                {
                    ViewModelLocator.Instance.PageMusicPlayer.LoadMusic(GlobalData.MusicConfig.PlayList.FirstOrDefault());
                }

                //如果音乐已加载，则显示播放器
                if (ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsOpen)
                {
                    // The player panel is shown only if loading actually opened the media, so a
                    // missing or unreadable file leaves it hidden.
                    GlobalData.GetMianWindow().UIMusicPlayerPanel.Visibility = Visibility.Visible;
                }
            }


            // A failed hook start is reported in a message box without undoing the rest of the
            // setup, and the initialized flag stays true.
            try
            {
                GlobalHook.Instance.RunAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Error($"HOOK 初始化失败：\n\r{ex.Message}");
            }
        }

        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // Paging is forwarded unchanged to the view model's command, which receives the whole
            // event args including the new page number.
            ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.PageUpdatedCmd.Execute(e);
        }

        /// <summary>
        /// 音乐列表 双击播放
        /// </summary>
        private void UIDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is expected to be a grid cell; a double-click on the header or on empty
            // space matches no cell and plays nothing.
            if (sender is DataGridCell dataGridCell)
            {
                if (dataGridCell.DataContext is Music music)
                {
                    Player(music);
                }
            }
        }
        /// <summary>
        /// 播放歌曲
        /// </summary>
        /// <param name="music"></param>
        private void Player(Music music)
        {
            // File.Exists returns false for a null path, so a null song, a null path or a deleted
            // file all end in the info message instead of a load attempt.
            if (!File.Exists(music?.Path))
            {
                // Shows the notice and skips LoadMusic, which leaves the current playback
                // untouched.
                GlobalData.ShowMainWindowGrowlMessage("无法播放，文件不存在", Data.Enum.Base.MessageboxImageType.Info);
                return;
            }
            ViewModelLocator.Instance.PageMusicPlayer.LoadMusic(music);
        }

        /// <summary>
        /// 音乐列表 右键切换批量操作
        /// </summary>
        private void UIBatchOperationChecked_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; comparing with true treats the indeterminate state the same
            // as unchecked.
            if (UIBatchOperationChecked.IsChecked == true)
            {
                // Extended selection allows Ctrl/Shift multi-select for the batch menu actions,
                // and the widened row header shows the selection markers.
                UIDataGrid.SelectionMode = DataGridSelectionMode.Extended;
                UIDataGrid.RowHeaderWidth = 45;
            }
            else
            {
                UIDataGrid.SelectionMode = DataGridSelectionMode.Single;
                UIDataGrid.RowHeaderWidth = 0;
            }
        }
        /// <summary>
        /// 获取当前右键点击的DataGrid
        /// </summary>
        /// <param name="menuItemSender"></param>
        /// <returns></returns>
        private DataGrid GetCurrentRightClickDataGrid(object menuItemSender)
        {
            // Walks up from the clicked menu item to its ContextMenu and returns the control that
            // menu was opened on. It returns null when the sender is not a MenuItem or the target
            // is not a DataGrid, so every caller checks for null.
            if (menuItemSender is MenuItem menuItem)
            {
                if (EControl.Tools.Helper.VisualHelper.GetParent<ContextMenu>(menuItem) is ContextMenu contextMenu)
                {
                    if (contextMenu.PlacementTarget is DataGrid dataGrid)
                    {
                        return dataGrid;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 菜单=》歌曲：右键菜单 "播放" 音乐。播放单首歌曲
        /// </summary>
        private void UIRightMenuPlayer_Click(object sender, RoutedEventArgs e)
        {
            var dataGrid = GetCurrentRightClickDataGrid(sender);
            if (dataGrid != null)
            {
                // Only the single SelectedItem is played, even when batch mode has several rows
                // selected.
                if (dataGrid.SelectedItem is Music selectMusic)
                {
                    Player(selectMusic);
                }
            }
        }


        /// <summary>
        /// 菜单=》歌曲：列表歌曲加入我的最爱
        /// </summary>
        private void UIRightMenuAddLoveSongList_Click(object sender, RoutedEventArgs e)
        {
            // When the lock check returns true, the handler exits without changing anything.
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            // Acts on the main song grid directly rather than resolving the right-clicked grid.
            var dataGrid = UIDataGrid;
            if (dataGrid == null)
            {
                return;
            }

            //如果是当前在我的最爱歌单，则不允许继续添加，让我的最爱不为空
            if (ViewModelLocator.Instance.PageMusicMainPanel.CurrentSongList?.Title == "我的最爱")
            {
                return;
            }

            //如果是多选
            if (dataGrid.SelectedItems?.Count > 0)
            {
                // The selection is copied into a list first, so later changes to the grid's
                // selection do not affect the loop.
                var musics = dataGrid.SelectedItems.Cast<Music>().ToList();
                Dialog.ShowWaitDialog(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MusicDb.TranInvoke(() =>
                        {
                            foreach (var music in musics)
                            {
                                // Songs already marked as loved are skipped, so only the songs
                                // that change are written again.
                                if (music.IsLove != true)
                                {
                                    //影响范围有：列表勾选我的最爱，数据库，音乐播放器标题的勾选我的最爱
                                    music.SetIsLoveCommand.Execute(true);
                                }
                            }
                        });
                        // Shown once after the loop, even when every selected song was already a
                        // favourite.
                        GlobalData.ShowMainWindowGrowlMessage("已将歌曲添加到我的最爱", Data.Enum.Base.MessageboxImageType.Success);
                    }, DispatcherPriority.Background);
                }, Application.Current.MainWindow, "请稍后！");
            }
        }
        /// <summary>
        /// 菜单=》歌曲：加入歌单
        /// </summary>
        /// <returns></returns>
        private void UIRightMenuAddMusicToSongList_PreviewMouseDownAsync(object sender, MouseButtonEventArgs e)
        {

            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            // Each song-list menu entry carries its SongList as DataContext. This is a direct
            // cast, so a sender whose DataContext is not a SongList throws InvalidCastException.
            var item = (SongList)((FrameworkElement)sender).DataContext;

            var dataGrid = UIDataGrid;
            if (dataGrid == null)
            {
                return;
            }

            //如果是多选
            if (dataGrid.SelectedItems?.Count > 0)
            {
                // The selection is copied into a list before the wait dialog runs.
                var musics = dataGrid.SelectedItems.Cast<Music>().ToList();
                Dialog.ShowWaitDialog(() =>
                {
                    MusicDb.TranInvoke(() =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var music in musics)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Membership is a substring test on the concatenated GUID
                                    // string, so a song already in this list is left unchanged.
                                    if (music.SongListColleciton?.Contains(item.Guid) == true)
                                    {
                                        return;
                                    };
                                    // GUIDs are appended with no separator. For example, an empty
                                    // value becomes "A" after adding list A, and "A" becomes "AB"
                                    // after adding list B.
                                    music.SongListColleciton = !string.IsNullOrWhiteSpace(music.SongListColleciton) ? music.SongListColleciton += item.Guid : item.Guid;
                                }, DispatcherPriority.Background);

                                // Runs after the dispatcher call for this song has returned, so
                                // the row written to the database includes the new list GUID.
                                MusicDb.GetUpdateable(music).ExecuteCommand();
                            }
                            // The displayed page collection may hold different Music objects from
                            // the selected ones, so the new string is copied to the item with the
                            // same Path.
                            foreach (var music in musics)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection.FirstOrDefault(i => i.Path == music.Path).SongListColleciton = music.SongListColleciton;
                                }, DispatcherPriority.Background);
                            }

                            // The message names the target list and is shown once, after every
                            // selected song has been processed.
                            GlobalData.ShowMainWindowGrowlMessage("已将歌曲添加到歌单" + item.Title, Data.Enum.Base.MessageboxImageType.Success);
                        });
                    });
                }, Application.Current.MainWindow, "请稍后！");
            }
        }

        /// <summary>
        /// 菜单=》歌曲：打开文件位置
        /// </summary>
        private void UIRightMenuOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            // Opening the file location acts only on the single selected song and only if its file
            // still exists on disk.
            var dataGrid = GetCurrentRightClickDataGrid(sender);

            if (dataGrid != null)
            {
                if (dataGrid.SelectedItem is Music music)
                {
                    if (File.Exists(music.Path))
                    {
                        OpenFileOrFolderPathHelper.OpenPath(music.Path);
                    }
                    else
                    {
                        GlobalData.ShowMainWindowGrowlMessage("文件不存在或已删除！", Data.Enum.Base.MessageboxImageType.Error);
                    }
                }
            }
        }
        /// <summary>
        /// 菜单=》歌曲：右键菜单 编辑ID3标签
        /// </summary>
        private void UIRightMenuEditTag_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            var dataGrid = GetCurrentRightClickDataGrid(sender);

            if (dataGrid == null)
            {
                return;
            }
            //如果是多选
            if (dataGrid.SelectedItems?.Count > 0)
            {
                var musics = dataGrid.SelectedItems.Cast<Music>().ToList();
                // The tag editor receives only the file paths and edits the files themselves.
                System.Windows.Window window = new eVideo.Window.MusicFileTagEditWindow(musics.Select(i => i.Path).ToArray())
                {
                    Owner = Application.Current.MainWindow
                };
                var dg = window.ShowDialog();
                // Only a dialog result of true refreshes the database entries. Cancelling leaves
                // the stored data as it was, whatever the editor did.
                if (dg == true)
                {
                    MusicDb.TranInvoke(() =>
                    {
                        foreach (var item in musics)
                        {
                            // Each edited song is re-read from its file into the database, then
                            // its displayed values are refreshed.
                            MusicDb.UpdateReGetFileInfo(item);
                            Music.UpdateUI(item, false);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 菜单=》歌曲：移除歌曲 不删除文件
        /// </summary>
        private void UIRightMenuDeleteMusicBySongList_Click(object sender, RoutedEventArgs e)
        {
            // Removal only makes sense while a song list is open. With no current list the handler
            // does nothing, and the files are never touched.
            if (ViewModelLocator.Instance.PageMusicMainPanel.CurrentSongList != null)
            {

                var dataGrid = GetCurrentRightClickDataGrid(sender);

                if (dataGrid == null)
                {
                    return;
                }
                //如果是多选
                if (dataGrid.SelectedItems?.Count > 0)
                {
                    // The favourites list gets its own prompt, because removing a song there
                    // clears its love flag rather than editing a list string.
                    if (ViewModelLocator.Instance.PageMusicMainPanel.CurrentSongList.Title == "我的最爱")
                    {
                        if (MessageBox.Ask("移除我的最爱将会取消最爱状态，是否继续？") != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (MessageBox.Ask("确定从歌单中移除选中的歌曲吗？") != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }

                    // The selection is copied into a list after confirmation, so only the songs
                    // selected when the user answered are removed.
                    var musics = dataGrid.SelectedItems.Cast<Music>().ToList();
                    Dialog.ShowWaitDialog(() =>
                    {
                        MusicDb.TranInvoke(() =>
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {

                                // Favourites membership is the IsLove flag, so setting it to false
                                // is what removes a song from that list.
                                if (ViewModelLocator.Instance.PageMusicMainPanel.CurrentSongList.Title == "我的最爱")
                                {
                                    //移除我的最爱
                                    foreach (var item in musics)
                                    {
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            item.SetIsLoveCommand.Execute(false);
                                        }, DispatcherPriority.Background);
                                    }
                                }
                                else
                                {
                                    foreach (var music in musics)
                                    {
                                        // Strips this list's GUID from the concatenated string.
                                        // For example, with lists A and B, "AB" minus A leaves
                                        // "B"; an empty or whitespace value becomes "".
                                        music.SongListColleciton = string.IsNullOrWhiteSpace(music.SongListColleciton) ? "" : music.SongListColleciton.Replace(ViewModelLocator.Instance.PageMusicMainPanel.CurrentSongList.Guid, "");
                                        MusicDb.GetUpdateable(music).ExecuteCommand();
                                    }
                                }
                                // Both branches finish by dropping the same songs, matched by
                                // Path, from the displayed collection, so the open list updates
                                // without a reload.
                                foreach (var item in musics)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        var findItemById = ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection.FirstOrDefault(i => i.Path == item.Path);
                                        ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection.Remove(findItemById);
                                    }, DispatcherPriority.Background);
                                }

                            });
                        });
                    }, Application.Current.MainWindow, "请稍后！");
                }
            }
        }
        /// <summary>
        /// 播放列表==》歌曲：右键菜单 移除选中的歌曲
        /// </summary>
        private void UIRightMenuDeletePlayList_Click(object sender, RoutedEventArgs e)
        {
            var dataGrid = GetCurrentRightClickDataGrid(sender);
            if (dataGrid != null)
            {
                // Each pass removes the currently selected song from the play list. The loop ends
                // once the grid no longer reports a Music as its SelectedItem.
                while (dataGrid.SelectedItem is Music music)
                {
                    GlobalData.MusicConfig.PlayList.Remove(music);
                }
            }
        }
        /// <summary>
        /// 菜单=》歌曲、播放列表：右键菜单 定位当前播放歌曲
        /// </summary>
        private void UIShowCurrentMusic_Click(object sender, RoutedEventArgs e)
        {
            // Finds the playing song by Path in the currently loaded page only; a song on another
            // page is not located.
            var currentMusic = ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic;
            if (currentMusic != null)
            {
                var music = ViewModelLocator.Instance.PageMusicMainPanel.PageJumpHelper.Collection?.FirstOrDefault(i => i.Path == currentMusic.Path);
                if (music != null)
                {
                    // Selecting, scrolling and focusing together bring the row into view and
                    // highlight it.
                    UIDataGrid.SelectedItem = music;
                    UIDataGrid.ScrollIntoView(music);
                    UIDataGrid.Focus();
                }
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dataGrid"></param>
        private void DeleteMusic(DataGrid dataGrid, bool isDeleteFile)
        {
            //如果是多选
            if (dataGrid != null && dataGrid.SelectedItems.Count > 0)
            {
                // The selection is copied into a list before the confirmation prompt.
                var musics = dataGrid.SelectedItems.Cast<Music>().ToList();
                if (isDeleteFile)
                {
                    // The prompt wording and icon depend on whether files will be deleted from
                    // disk; any answer other than Yes cancels.
                    if (MessageBox.Show("确定要从磁盘中删除选中的本地文件吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.None) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    if (MessageBox.Show("确定要从列表中移除选中的歌曲吗？", "删除", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                Dialog.ShowWaitDialog(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MusicDb.TranInvoke(() =>
                        {
                            MusicDb.TranInvoke(() =>
                            {
                                foreach (var item in musics)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // When the song being deleted is the one playing, the
                                        // details view is cleared and the media is closed before
                                        // anything else, so the file is released before a possible
                                        // delete.
                                        if (ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic?.Path == item.Path)
                                        {
                                            ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic = null;
                                            ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Close();
                                        }
                                        Music.UpdateUI(item, true);

                                        // The database row is removed by ID before the file delete
                                        // is tried, so a failed file delete still leaves the song
                                        // gone from the library.
                                        MusicDb.GetDeleteable().Where(i => i.ID == item.ID).ExecuteCommand();
                                        if (isDeleteFile)
                                        {
                                            // A file that cannot be deleted is reported with its
                                            // name and the error, and the loop goes on with the
                                            // remaining songs.
                                            try
                                            {
                                                File.Delete(item.Path);
                                            }
                                            catch (Exception ex)
                                            {
                                                GlobalData.ShowMainWindowGrowlMessage($"删除{item.FileName}失败。\n错误：{ex.Message}。\n请手动删除！", Data.Enum.Base.MessageboxImageType.Info);
                                            }
                                        }
                                    }, DispatcherPriority.Background);
                                }
                            });
                        });
                    });
                }, Application.Current.MainWindow, "");
            }
        }

        /// <summary>
        /// 菜单=》歌曲：右键菜单 删除
        /// </summary>
        private void UIRightMenuDeleteList_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            var dataGrid = GetCurrentRightClickDataGrid(sender);
            // false removes the selected songs from the library only; their files stay on disk.
            DeleteMusic(dataGrid, false);
        }
        /// <summary>
        /// 菜单=》歌曲：右键菜单 删除文件
        /// </summary>
        private void UIRightMenuDeleteFile_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }

            var dataGrid = GetCurrentRightClickDataGrid(sender);
            // true also deletes each selected song's file from disk after its library entry is
            // removed.
            DeleteMusic(dataGrid, true);
        }
        /// <summary>
        /// 菜单=》歌曲：排序
        /// </summary>
        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup that holds the sort-field buttons handled by UISelectOrder_Click.
            UISortPopup.IsOpen = true;
        }
        /// <summary>
        /// 菜单=》歌曲：选择排序字段（再次选择同一字段时切换升序/降序）
        /// </summary>
        private void UISelectOrder_Click(object sender, RoutedEventArgs e)
        {
            var config = GlobalData.OrderByConfig.OrderConfigMusic;
            // The sort field name comes from the Tag of the clicked button.
            var field = (string)((FrameworkElement)sender).Tag;
            // Order becomes Asc only when the same field is clicked again while it is Desc;
            // anything else gives Desc. For example, Title/Desc clicked again becomes Title/Asc, a
            // third click goes back to Desc, and clicking a new field always starts at Desc.
            config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
            config.OrderField = field;
            UISortPopup.IsOpen = false;
            // The order change is written into the shared config object, and the reload reads it
            // from there.
            ViewModelLocator.Instance.PageMusicMainPanel.ReLoadCommand.Execute(false);
        }
    }
}
