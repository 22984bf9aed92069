/*
 * View model for a video management page. It shows a paged list of videos that SqlSugarJumpHelper
 * loads from the query built by QueryVideoHelper. Context-menu commands receive the selected rows
 * as an IList and delete them, set flags, match person names, export Nfo files and images, or edit
 * one or many videos. Most commands run their database work inside a wait or cancel dialog, and
 * update the bound collection through the UI dispatcher. The search, sort and reset commands
 * change the query conditions and then reload page 1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.QueryHelper;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.UserControl;
using eVideo.ViewModel;
using eVideo.Window;
using HandyControl.Data;
using HandyControl.Tools;
using SqlSugar;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Pages.ViewModel
{
    public class VideoManageViewModel : ObservableRecipient
    {
        /// <summary>
        /// EditSaveBatchCommand reads this list by ABCDESelectIndex, so index 0 writes "N/A" and
        /// index 2 writes "B" to every selected row.
        /// </summary>
        public ObservableCollection<string> ComboBoxABCDEList { get; set; } = new ObservableCollection<string>() { "N/A", "A", "B", "C", "D", "E" };
        /// <summary>
        /// EditSaveBatchCommand reads this list by AgeSelectIndex, so even the first entry at index
        /// 0 is written to the rows as a value.
        /// </summary>
        public ObservableCollection<string> ComboBoxAgeList { get; set; } = new ObservableCollection<string>() { "全部", "0-3岁", "4-6岁", "7-9岁", "10-15岁", "16-18岁", "18岁以上" };
        public bool BatchEditSaveIgnoreNullValue { get; set; } = true;
        /// <summary>
        /// Passed as the host element to every wait or cancel dialog and to the page jump helper.
        /// </summary>
        private FrameworkElement View { get; set; }
        private Server.Models.Video _EditModelVideo;
        /// <summary>
        /// Starts collapsed, EditCommand shows it when more than one row is selected, and
        /// EditSaveBatchCommand hides it again after saving.
        /// </summary>
        private Visibility _UIBatchEditVideoVisibility = Visibility.Collapsed;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="view"></param>
        public VideoManageViewModel(FrameworkElement view)
        {
            View = view;
            QueryVideoHelper = new QueryVideoHelper();
            InitializePageJumpHelper();
        }
        #region 查询助手相关
        public QueryVideoHelper QueryVideoHelper { get; set; }
        #endregion
        #region 编辑视频属性相关
        /// <summary>
        /// In batch mode this is a fresh Video used as a template, and only its filled-in fields
        /// are copied onto each selected row.
        /// </summary>
        public Server.Models.Video EditModelVideo
        {
            get { return _EditModelVideo; }
            set
            {
                _EditModelVideo = value;
                OnPropertyChanged("EditModelVideo");
            }
        }
        /// <summary>
        /// 选中的ABCDE类
        /// </summary>
        public int ABCDESelectIndex { get; set; }
        /// <summary>
        /// 选中的年龄级索引
        /// </summary>
        public int AgeSelectIndex { get; set; }
        #endregion
        #region [命令] 右键菜单 - 删除
        /// <summary>
        /// 菜单 - 删除
        /// </summary>
        public ICommand DeleteVideoCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) => DeleteVideo(list))).Value;
        /// <summary>
        /// Does nothing for a null or empty selection, or if the user does not confirm with OK.
        /// </summary>
        private void DeleteVideo(IList list)
        {
            if(list is null || list.Count < 1)
                return;
            if (MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != MessageBoxResult.OK)
                return;
            IList items = list;
            Dialog.ShowWaitDialog(() =>
            {
                MainDb.TranInvoke(() =>
                {
                    /***
                     * 修复Bug：倒序删除，否则从1开始删除的话删除到第2项时会因为少了1项导致无法找到第2项
                     */
                    for (int i = items.Count; i > 0; i--)
                    {
                        // With three selected rows the loop reads indexes 2, 1 and then 0.
                        Server.Models.Video item = items[i - 1] as Server.Models.Video;
                        // The database delete works on a copy, so the original instance stays
                        // available to remove by reference from this page's collection.
                        var cloneitem = item.CloneVideo();
                        MainDb.DeleteVideoAndData(cloneitem);
                        // Changes to the bound collections are marshalled onto the UI thread
                        // through the dispatcher.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PageJumpHelper.Collection?.Remove(item);
                            // The main panel page holds its own instances, so the row there is
                            // found by ID rather than by reference and is removed only if present.
                            var vmitem = ViewModelLocator.Instance.PageVideoMainPanelViewModel
                            .PageJumpHelper.Collection.FirstOrDefault(i => i.ID == item.ID);
                            if (vmitem is not null)
                            {
                                ViewModelLocator.Instance.PageVideoMainPanelViewModel
                                .PageJumpHelper.Collection.Remove(vmitem);
                            }
                        });
                    }
                    // Shown once, after every selected row has been deleted, from inside the
                    // transaction callback.
                    MessageBox.Success($"已将选中的数据删除！", "删除成功！");
                });
            }, View);
        }
        #endregion
        #region [命令] 右键菜单 - 打开所在的文件夹
        /// <summary>
        /// 菜单 - 打开所在的文件夹
        /// </summary>
        public ICommand OpenVideoFolderCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            // Only the first selected row's folder is opened, even when several rows are selected.
            if (list[0] is Server.Models.Video item)
            {
                item?.OpenFolder();
            }
        })).Value;
        #endregion
        #region [命令] 右键菜单 - 标记为
        /// <summary>
        /// 设置我的隐私
        /// </summary>
        public ICommand SetVideoAttributeIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsPrivate, true);
        })).Value;
        /// <summary>
        /// 设置看过了
        /// </summary>
        public ICommand SetVideoAttributeIsSeenCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsSeen, true);
        })).Value;
        /// <summary>
        /// 设置喜欢
        /// </summary>
        public ICommand SetVideoAttributeIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsLove, true);
        })).Value;
        /// <summary>
        /// 设置特征状态
        /// </summary>
        /// <param name="items">视频数据集</param>
        /// <param name="attribute">要设置的特征类别</param>
        /// <param name="value">要设置的标记值</param>
        private void SetVideoAttribute(IList items, VideoAttribute attribute, bool value)
        {
            Dialog.ShowWaitDialog(() =>
            {
                MainDb.TranInvoke(() =>
                {
                    /***
                     * 修复Bug: 倒序遍历，否则会出现UI刷新混乱问题
                     */
                    for (int i = items.Count; i > 0; i--)
                    {
                        Server.Models.Video item = items[i - 1] as Server.Models.Video;
                        //修改标记值
                        switch (attribute)
                        {
                            // VideoAttribute has exactly these three members, so every value is
                            // handled by this switch.
                            case VideoAttribute.IsSeen:
                                item.IsSeen = value;
                                break;
                            case VideoAttribute.IsLove:
                                item.IsLove = value;
                                break;
                            case VideoAttribute.IsPrivate:
                                item.IsPrivate = value;
                                break;
                        }
                        //数据库更新
                        MainDb.ORM.Updateable<Server.Models.Video>()
                        .SetColumnsIF(attribute == VideoAttribute.IsSeen, it => it.IsSeen == value)
                        .SetColumnsIF(attribute == VideoAttribute.IsLove, it => it.IsLove == value)
                        .SetColumnsIF(attribute == VideoAttribute.IsPrivate, it => it.IsPrivate == value)
                        .Where(i => i.ID == item.ID).ExecuteCommand();
                    }
                    MessageBox.Success($"已将选中的数据更新成功！", "更新成功！");
                });
            }, View);
        }
        #endregion
        #region [命令] 右键菜单 - 标记取消 - 暂时隐藏掉
        /// <summary>
        /// 设置非我的隐私
        /// </summary>
        public ICommand SetVideoAttributeNoIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsPrivate, false);
        })).Value;
        /// <summary>
        /// 设置没看过
        /// </summary>
        public ICommand SetVideoAttributeNoIsSeenCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsSeen, false);
        })).Value;
        /// <summary>
        /// 设置不喜欢
        /// </summary>
        public ICommand SetVideoAttributeNoIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            if (list is null || list.Count < 1)
                return;
            SetVideoAttribute(list, VideoAttribute.IsLove, false);
        })).Value;
        #endregion


        #region [命令] 右键菜单 - 批量刮削
        /// <summary>
        /// 菜单 - 匹配人物的数据库Name
        /// </summary>
        public ICommand MatchPersonDbMainNameCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList param) =>
        {
            if (param is null || param.Count == 0)
                return;
            // The cancel dialog supplies a cancellation token and a title setter. Here the token
            // is only handed on to the name-matching calls.
            Dialog.ShowCancelDialog((cancel, title) =>
            {
                // Only IDs are taken from the selection, and each video is then reloaded from the
                // database before matching.
                var query = from i in param.Cast<Server.Models.Video>() select i.ID;
                // The transaction is opened and committed by hand around the whole loop.
                // Exceptions for a single video are swallowed, so the remaining videos are still
                // processed.
                MainDb.ORM.BeginTran();
                foreach (var id in query)
                {
                    try
                    {
                        Server.Models.Video item = MainDb.GetQueryable().Where(i => i.ID == id).First();
                        if (item is not null)
                        {
                            ScraperWindow.MatchPersonNameInPersonLib(item.Actors, cancel);
                            ScraperWindow.MatchPersonNameInPersonLib(item.Directors, cancel);
                            ScraperWindow.MatchPersonNameInPersonLib(item.Writers, cancel);
                            // Writes back only the Actors, Directors and Writers columns after the
                            // three matching calls have been given those lists.
                            MainDb.GetUpdateable(item)
                                .UpdateColumns(i => new { i.Actors, i.Directors, i.Writers })
                                .ExecuteCommand();
                        }
                    }
                    catch
                    {
                    }
                }
                MainDb.ORM.CommitTran();
                MessageBox.Info("操作完成！", null);
            }, View);
        })).Value;
        /// <summary>
        /// 菜单 - 导出Nfo图片（批量）
        /// </summary>
        public ICommand ExportNfoWithImagesCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList param) =>
        {
            if (param is null || param.Count == 0)
                return;
            // The meaning is inverted: answering OK chooses title-based file names, so the default
            // name is used on any other answer.
            bool isUseDefualtFileName = !(MessageBox.Ask("是否使用默认文件名？否则为影视标题文件名。", null) == MessageBoxResult.OK);
            // All four questions are asked up front, before the cancel dialog opens.
            bool isNfo = MessageBox.Ask("是否导出Nfo文件？", null) == MessageBoxResult.OK;
            bool isPoster = MessageBox.Ask("是否导出图片？", null) == MessageBoxResult.OK;
            bool isOverwirte = MessageBox.Ask("是否允许覆盖已存在的文件？", null) == MessageBoxResult.OK;
            // The export continues if at least one of Nfo or images was chosen. For example, Nfo
            // yes and images no still exports.
            if (!isPoster && !isNfo)
            {
                MessageBox.Info("操作已取消！", null);
                return;
            }
            Dialog.ShowCancelDialog((cancel, title) =>
            {
                foreach (var item in param.Cast<Server.Models.Video>())
                {
                    // Cancellation is checked only between videos, so an export that has already
                    // started runs to completion.
                    if (cancel.IsCancellationRequested)
                        break;
                    if (string.IsNullOrWhiteSpace(item.Path))
                        continue;
                    // A Movie needs an existing file at Path and a TVShow needs an existing
                    // directory. Other types skip this check.
                    switch (item.VideoType)
                    {
                        case VideoDBType.Movie:
                            if (!File.Exists(item.Path))
                                continue;
                            break;
                        case VideoDBType.TVShow:
                            if (!Directory.Exists(item.Path))
                                continue;
                            break;
                    }
                    try
                    {
                        title.SetTitle("正在导出：" + item.Name);
                        // The isPoster and isUseDefualtFileName pair is passed three times, so
                        // every image option follows the single answer about images.
                        MediaCenter.VideoNfoCenter.ExportNfoWithImages(item, isNfo, isUseDefualtFileName
                        , isPoster, isUseDefualtFileName, isPoster, isUseDefualtFileName, isPoster, isUseDefualtFileName
                        , isOverwirte);
                    }
                    catch
                    {
                    }
                }
                MessageBox.Info("操作已完成，请到影视目录查看！", null);
            }, View);
        })).Value;
        #endregion
        /// <summary>
        /// 显示批量修改的界面
        /// </summary>
        public Visibility UIBatchEditVideoVisibility
        {
            get { return _UIBatchEditVideoVisibility; }
            set
            {
                _UIBatchEditVideoVisibility = value;
                OnPropertyChanged("UIBatchEditVideoVisibility");
            }
        }
        #region [命令] 右键菜单 - 编辑保存
        /// <summary>
        /// First makes sure the typed series exists, outside the transaction, then updates each
        /// selected row from the EditModelVideo template.
        /// </summary>
        public ICommand EditSaveBatchCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            Dialog.ShowWaitDialog(() =>
            {
                //显示队列不必写入，因为统一执行了搜索命令刷新
                string seriesName = EditModelVideo.GroupName?.Trim() ?? "";
                // Only a non-empty trimmed group name creates a Series, and it is inserted with
                // both Name and Include set to that name.
                if (!seriesName.IsNothing())
                {
                    //检索是否吧存在
                    bool isExist = MainDb.ORM.Queryable<Series>()
                        .Where(i => i.Name == seriesName)
                        .Any();
                    //不存在则新建
                    if (!isExist)
                        MainDb.ORM.Insertable<Series>(new Series() { Name = seriesName, Include = seriesName }).ExecuteCommand();
                }
                MainDb.TranInvoke(() =>
                {
                    // Walks the selection from the end, as the other batch commands do.
                    for (int i = list.Count; i > 0; i--)
                    {
                        Server.Models.Video item = list[i - 1] as Server.Models.Video;
                        // The template's ID, ABCDE and Age are reassigned on each pass, with the
                        // same combo values for every row.
                        EditModelVideo.ID = item.ID;
                        EditModelVideo.ABCDE = ComboBoxABCDEList[ABCDESelectIndex];
                        EditModelVideo.Age = ComboBoxAgeList[AgeSelectIndex];
                        // Text fields are written only when not blank and list fields only when
                        // non-empty, while ABCDE, Age, IsLove, IsPrivate and IsSeen are always
                        // written. For example, a blank Name with ABCDE index 0 keeps each Name
                        // but sets ABCDE to "N/A".
                        MainDb.ORM.Updateable<Server.Models.Video>()
                .SetColumnsIF(!string.IsNullOrWhiteSpace(EditModelVideo.Name), i => new Server.Models.Video { Name = EditModelVideo.Name })
                .SetColumnsIF(!string.IsNullOrWhiteSpace(EditModelVideo.Year), i => new Server.Models.Video { Year = EditModelVideo.Year })
                .SetColumnsIF(!string.IsNullOrWhiteSpace(EditModelVideo.Text), i => new Server.Models.Video { Text = EditModelVideo.Text })
                .SetColumnsIF(EditModelVideo.Genres is not null && EditModelVideo.Genres.Any(), i => new Server.Models.Video { Genres = EditModelVideo.Genres })
                .SetColumnsIF(EditModelVideo.Regions is not null && EditModelVideo.Regions.Any(), i => new Server.Models.Video { Regions = EditModelVideo.Regions })
                .SetColumnsIF(EditModelVideo.Languages is not null && EditModelVideo.Languages.Any(), i => new Server.Models.Video { Languages = EditModelVideo.Languages })
                .SetColumnsIF(EditModelVideo.Actors is not null && EditModelVideo.Actors.Any(), i => new Server.Models.Video { Actors = EditModelVideo.Actors })
                .SetColumnsIF(EditModelVideo.Directors is not null && EditModelVideo.Directors.Any(), i => new Server.Models.Video { Directors = EditModelVideo.Directors })
                .SetColumnsIF(EditModelVideo.Writers is not null && EditModelVideo.Writers.Any(), i => new Server.Models.Video { Writers = EditModelVideo.Writers })
                .SetColumns(i => new Server.Models.Video { ABCDE = EditModelVideo.ABCDE
                    , Age = EditModelVideo.Age
                    , IsLove = EditModelVideo.IsLove
                    , IsPrivate = EditModelVideo.IsPrivate
                    , IsSeen = EditModelVideo.IsSeen })
                .Where(i => i.ID == item.ID).ExecuteCommand();
                    }
                });

                // Runs after the transaction. It hides the batch panel, then clears the query
                // conditions and reloads page 1. Execute(0) passes an argument that the
                // parameterless command ignores.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Success("保存成功！", "更新成功！");
                    UIBatchEditVideoVisibility = Visibility.Collapsed;
                    ReSetAndReFreshCommand.Execute(0);
                });
            }, View);
        })).Value;
        /// <summary>
        /// 菜单 - 编辑保存
        /// </summary>
        public ICommand EditCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((IList list) =>
        {
            // Several selected rows open the batch panel with an empty template. A single row goes
            // through the item's own Edit dialog.
            if (list is null || list.Count < 1)
                return;
            //多个视频编辑（批量修改）
            if (list.Count > 1)
            {
                EditModelVideo = new Server.Models.Video();
                UIBatchEditVideoVisibility = Visibility.Visible;
                return;
            }
            //单个视频编辑
            Server.Models.Video item = list[0] as Server.Models.Video;
            // The null-conditional keeps a non-Video row from reaching Edit. Only a true result
            // reloads the video and refreshes the list.
            if (item?.Edit() == true)
            {
                // Reloaded from the database so that the list shows the saved values, with the
                // poster path fetched again.
                Server.Models.Video video = MainDb.GetVideo(item.ID);
                video.FetchVideoImage(VideoGetImagePathMode.Poster);
                UpVideoUI(video);
                MessageBox.Success("保存成功！", "更新成功！");
            }
        })).Value;
        /// <summary>
        /// 更新界面影视数据
        /// </summary>
        /// <param name="video"></param>
        private void UpVideoUI(Server.Models.Video video)
        {
            // Replaces the element instead of changing it in place, so the collection raises a
            // change for that slot. It stops at the first matching ID, and does nothing if the ID
            // is not on the current page.
            Application.Current.Dispatcher.Invoke(() =>
            {
                for (int i = 0; i < PageJumpHelper.Collection.Count; i++)
                {
                    if (PageJumpHelper.Collection[i].ID == video.ID)
                    {
                        PageJumpHelper.Collection[i] = video.CloneVideo();
                        return;
                    }
                }
            });
        }
        #endregion
        #region [命令] 设置排序方式
        /// <summary>
        /// 菜单 - 设置排序方式
        /// </summary>
        public ICommand SetOrderCommand => new Lazy<RelayCommand<bool?>>(() => new RelayCommand<bool?>((p) =>
        {
            // True sorts ascending and false sorts descending, and the list then restarts at page
            // 1.
            QueryVideoHelper.OrderByType = (bool)p ? OrderByType.Asc : OrderByType.Desc;
            Jump(1);
        })).Value;
        #endregion
        #region [命令] 重置并刷新
        /// <summary>
        /// 重设相关条件并刷新
        /// </summary>
        public ICommand ReSetAndReFreshCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
        {
            // Clears the conditions held in QueryVideoHelper before reloading from page 1.
            QueryVideoHelper.ReSetWhere();
            Jump(1);
        })).Value;
        #endregion
        #region [命令] 搜索关键词
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public ICommand SearchVideoCommand => new Lazy<RelayCommand<string>>(() => new RelayCommand<string>((string name) =>
        {
            // A new keyword changes the result set, so the list goes back to page 1.
            QueryVideoHelper.WhereKeytword = name;
            Jump(1);
        })).Value;
        #endregion
        #region [助手] 分页跳转助手

        /// <summary>
        /// 跳转助手
        /// </summary>
        public SqlSugarJumpHelper<Server.Models.Video> PageJumpHelper { get; set; }
        /// <summary>
        /// Read through a delegate on every jump, so a change takes effect on the next load.
        /// </summary>
        public int PageSize { get; set; } = 60;
        /// <summary>
        /// The page index is passed straight to the helper, and every caller here passes 1 for the
        /// first page.
        /// </summary>
        public void Jump(int index)
        {
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }
        /// <summary>
        /// 初始化跳转助手
        /// </summary>
        private void InitializePageJumpHelper()
        {
            // Both delegates are evaluated when a jump runs, so each load uses the current
            // conditions and page size in QueryVideoHelper.
            PageJumpHelper = new SqlSugarJumpHelper<Server.Models.Video>(() => QueryVideoHelper.GetSugarQueryable()
            , () => PageSize, View);
            // Runs for each video that a jump adds to the collection, and fills in that video's
            // poster image path.
            PageJumpHelper.ContinueWithByJumpingAddItem = item =>
            {
                item.FetchVideoImage(VideoGetImagePathMode.Poster);
            };
        }
        #endregion

        /// <summary>
        /// Selects which flag field and which database column SetVideoAttribute changes.
        /// </summary>
        private enum VideoAttribute
        {
            IsSeen,
            IsLove,
            IsPrivate,
        }
    }
}
