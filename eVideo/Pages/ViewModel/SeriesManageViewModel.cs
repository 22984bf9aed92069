/*
 * Backs a window for managing video series: a SqlSugarJumpHelper pages Series rows into
 * PageJumpHelper.Collection, using the query built by QueryHelper and the PageSize value, and the
 * commands change that query or edit the selected rows. Sort and search commands only change
 * QueryHelper and then reload page 1. Delete, attribute, add and edit commands write to MainDb and
 * then patch the loaded collection in place instead of reloading it. Deleting also removes
 * matching items from the PageSeriesMainPanel collection, so both views drop the same series. The
 * duplicate cleanup touches only the database and leaves the loaded page as it was.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.QueryHelper;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.UserControl;
using eVideo.ViewModel;
using eVideo.Window;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace eVideo.Pages.ViewModel
{
    /// <summary>
    /// 系列管理视图模型
    /// </summary>
    public class SeriesManageViewModel : ObservableRecipient
    {

        #region 属性

        /// <summary>
        /// 所属视图
        /// </summary>
        private System.Windows.Window View { get; set; }

        /// <summary>
        /// 分页Page条数
        /// </summary>
        public int PageSize { get; set; } = 60;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="view"></param>
        public SeriesManageViewModel(System.Windows.Window view)
        {
            // QueryHelper and PageSize reach the paging helper only through lambdas that read the
            // properties on each call, so a later change to either is used by the next jump.
            View = view;
            QueryHelper = new QuerySeriesHelper();
            InitializePageJumpHelper();
        }

        /// <summary>
        /// 系列查询助手
        /// </summary>
        public QuerySeriesHelper QueryHelper { get; set; }





        #endregion

        #region 命令
        /// <summary>
        /// 设置排序方式
        /// </summary>
        public ICommand SetOrderCommand => new Lazy<RelayCommand<bool?>>(() =>
        {
            // Each read of a command property builds a new Lazy and a new RelayCommand, so
            // commands hold no state between reads.
            return new RelayCommand<bool?>((bool? p) =>
            {
                // The parameter must be a non-null bool: true sorts ascending and false sorts
                // descending.
                QueryHelper.OrderByType = p.Value ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
                // A new order changes which rows fall on every page, so the view goes back to page
                // 1.
                JumpAsync(1);
            });
        }).Value;

        /// <summary>
        /// 删除指定系列
        /// </summary>
        public ICommand DeleteCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                // A null or empty selection does nothing and shows no prompt.
                if (list == null || list.Count < 1)
                {
                    return;
                }
                // Any answer other than OK cancels the whole deletion.
                if (HandyControl.Controls.MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != System.Windows.MessageBoxResult.OK)
                {
                    return;
                }
                Dialog.ShowWaitDialog(() =>
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        // All database deletes for the selection run inside one MainDb.TranInvoke
                        // call, which runs on the UI dispatcher behind the wait dialog owned by
                        // View.
                        MainDb.TranInvoke(() =>
                        {
                            // The loop walks from the end, so the indices still to visit stay
                            // valid even if removing an item from the collection also shrinks the
                            // passed list, as a bound selection does.
                            for (int i = list.Count; i > 0; i--)
                            {
                                Series item = list[i - 1] as Series;
                                MainDb.DeleteSeriesAndData(item);
                                // This nested Invoke is already on the dispatcher thread, so it
                                // runs at once, and each row leaves the screen right after its
                                // delete.
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    PageJumpHelper.Collection?.Remove(item);
                                    // The main panel holds its own Series instances, so its item
                                    // is found by ID rather than by reference.
                                    var findSeries = ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.FirstOrDefault(i => i.ID == item.ID);
                                    if (findSeries != null)
                                    {
                                        ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Remove(findSeries);
                                    }
                                }, System.Windows.Threading.DispatcherPriority.Background);
                            }
                        });
                    });
                    // The success message appears only after the dispatcher work has returned.
                    HandyControl.Controls.MessageBox.Success("已将选中的数据删除！", "删除成功！");
                }, View);
            });
        }).Value;

        /// <summary>
        /// 清理重复系列（保留最后一个）
        /// </summary>
        public ICommand DeleteRepeatCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                if (HandyControl.Controls.MessageBox.Ask("清理重复系列将会保留最后一个系列，是否继续？", "提示！") != System.Windows.MessageBoxResult.OK)
                {
                    return;
                }
                Dialog.ShowWaitDialog(() =>
                {
                    MainDb.TranInvoke(() =>
                    {
                        string tableName = MainDb.ORM.EntityMaintenance.GetTableName<Series>();
                        // In each Name group, the row with the smallest rowid is kept and every
                        // other row is returned. For example, rows with rowid 3, 7 and 9 all named
                        // A return 7 and 9.
                        string repeatSeriesSql = $"select ID, Name from {tableName} where rowid not in(select min(rowid) from {tableName} group by Name)";
                        // Only ID and Name are selected, so each Series passed on to
                        // DeleteSeriesAndData carries just those two fields.
                        List<Series> repeatSeriesList = MainDb.ORM.Ado.SqlQuery<Series>(repeatSeriesSql)!;
                        // A null or empty result shows a notice and leaves the database unchanged.
                        if (repeatSeriesList is null || !repeatSeriesList.Any())
                        {
                            HandyControl.Controls.MessageBox.Info("未发现重复的系列！", "提示！");
                            return;
                        }
                        foreach (var item in repeatSeriesList)
                        {
                            // A delete that throws is skipped silently, so the remaining
                            // duplicates are still processed.
                            try
                            {
                                //复用单个删除的逻辑
                                MainDb.DeleteSeriesAndData(item);
                            }
                            catch { }
                        }
                        // The reported count is the size of the query result and includes any
                        // entry whose delete threw.
                        HandyControl.Controls.MessageBox.Success($"删除了{repeatSeriesList.Count}个重复系列。\n\n操作完成，请手动刷新页面查看！", "提示！");
                    });
                }, View);
            });
        }).Value;

        /// <summary>
        /// 设置为私有
        /// </summary>
        public ICommand SetAttributeIsPrivateCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                if (list == null || list.Count < 1)
                {
                    return;
                }
                // The four attribute commands differ only in which flag they set and whether it
                // becomes true or false.
                SetAttribute(list, SeriesAttribute.IsPrivate, true);
            });
        }).Value;

        /// <summary>
        /// 设置为喜爱
        /// </summary>
        public ICommand SetAttributeIsLoveCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                if (list == null || list.Count < 1)
                {
                    return;
                }
                SetAttribute(list, SeriesAttribute.IsLove, true);
            });
        }).Value;

        /// <summary>
        /// 取消私有
        /// </summary>
        public ICommand SetAttributeNoIsPrivateCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                if (list == null || list.Count < 1)
                {
                    return;
                }
                SetAttribute(list, SeriesAttribute.IsPrivate, false);
            });
        }).Value;

        /// <summary>
        /// 取消喜爱
        /// </summary>
        public ICommand SetAttributeNoIsLoveCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                if (list == null || list.Count < 1)
                {
                    return;
                }
                SetAttribute(list, SeriesAttribute.IsLove, false);
            });
        }).Value;

        /// <summary>
        /// 修改系列属性
        /// </summary>
        /// <param name="items"></param>
        /// <param name="attribute"></param>
        /// <param name="value"></param>
        private void SetAttribute(IList items, SeriesAttribute attribute, bool value)
        {
            // The flag is first set on the selected objects themselves and then written with one
            // batched update.
            Dialog.ShowWaitDialog(() =>
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    List<Series> upvideolist = new List<Series>();
                    // Reverse order here only affects the order of upvideolist, which does not
                    // matter to the update.
                    for (int i = items.Count; i > 0; i--)
                    {
                        Series item = items[i - 1] as Series;
                        switch (attribute)
                        {
                            case SeriesAttribute.IsLove: item.IsLove = value; break;
                            case SeriesAttribute.IsPrivate: item.IsPrivate = value; break;
                        }
                        // Invoke from the dispatcher thread runs inline, so every item is in
                        // upvideolist before the update runs.
                        App.Current.Dispatcher.Invoke(() =>
                        {
                            upvideolist.Add(item);
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                    //批量更新
                    MainDb.ORM.Updateable(upvideolist)
                        .UpdateColumnsIF(attribute == SeriesAttribute.IsLove, it => new { it.IsLove })
                         .UpdateColumnsIF(attribute == SeriesAttribute.IsPrivate, it => new { it.IsPrivate })
                         .ExecuteCommand();
                });
                HandyControl.Controls.MessageBox.Success("已将选中的数据更新成功！", "更新成功！");
            }, View);
        }

        /// <summary>
        /// 添加新数据
        /// </summary>
        public ICommand AddCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                //显示保存窗口
                VideoSeriesAddOrEditWindow window = new VideoSeriesAddOrEditWindow(EditMode.Add, new Series());
                // Owning the dialog with View keeps it modal over this window.
                window.Owner = View;
                window.ShowDialog();
                // The dialog's view model reports Save only when the series was saved, and any
                // other mode leaves the list as it is.
                if (window.VM.EditMode == EditMode.Save)
                {
                    // The clone is put at index 0 without a reload, so it shows first whatever the
                    // sort order, and the page can then hold PageSize + 1 items.
                    PageJumpHelper.Collection?.Insert(0, window.VM.CurrentSeries.Clone() as Series);
                }
            });
        }).Value;

        /// <summary>
        /// 编辑选中的数据
        /// </summary>
        public ICommand EditCommand => new Lazy<RelayCommand<IList>>(() =>
        {
            return new RelayCommand<IList>((IList list) =>
            {
                if (list == null || list.Count < 1)
                {
                    return;
                }
                Series? editSeries = list[0] as Series;
                if (editSeries != null)
                {
                    // The dialog edits a clone, so a cancelled edit leaves the listed item
                    // unchanged.
                    VideoSeriesAddOrEditWindow window = new VideoSeriesAddOrEditWindow(EditMode.Edit, editSeries.Clone() as Series);
                    window.ShowDialog();
                    if (window.VM.EditMode == EditMode.Save)
                    {
                        UpVideoUI(window.VM.CurrentSeries);
                        HandyControl.Controls.MessageBox.Success("保存成功！", "更新成功！");
                    }
                }
            });
        }).Value;

        /// <summary>
        /// 手动更新系列UI
        /// </summary>
        private void UpVideoUI(Series Series)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                // Items are matched by ID, and the first match is replaced with a fresh clone. If
                // the series is not on the loaded page, nothing changes.
                for (int i = 0; i < PageJumpHelper.Collection.Count; i++)
                {
                    if (PageJumpHelper.Collection[i].ID == Series.ID)
                    {
                        PageJumpHelper.Collection[i] = Series.Clone() as Series;
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// 重置查询条件并刷新
        /// </summary>
        public ICommand ReSetAndReFreshCommand => new Lazy<RelayCommand>(() =>
        {
            return new RelayCommand(() =>
            {
                //重置查询条件
                QueryHelper.ReSetWhere();
                // After the conditions are cleared, the view reloads from page 1.
                JumpAsync(1);
            });
        }).Value;

        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand SearchCommand => new Lazy<RelayCommand<string>>(() =>
        {
            return new RelayCommand<string>((string name) =>
            {
                // A keyword that IsNothing reports as empty is rejected with a message, and the
                // query stays as it was.
                if (name.IsNothing())
                {
                    HandyControl.Controls.MessageBox.Info("关键词不能为空！");
                    return;
                }
                // Only the Name condition is replaced, and any other condition held by WhereObj
                // stays in force.
                QueryHelper.WhereObj.Name = name;
                JumpAsync(1);
            });
        }).Value;


        #endregion

        #region 分页助手

        /// <summary>
        /// 获取到的翻页助手
        /// </summary>
        public SqlSugarJumpHelper<Series> PageJumpHelper { get; set; }

        /// <summary>
        /// 执行执行跳页
        /// </summary>
        /// <param name="index">页码</param>
        public void JumpAsync(int index)
        {
            // The jump is started and not awaited, so the method returns before the page is
            // loaded.
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        /// <summary>
        /// 初始化翻页助手
        /// </summary>
        private void InitializePageJumpHelper()
        {
            //初始化PageJumpHelper
            PageJumpHelper = new SqlSugarJumpHelper<Series>(() => { return QueryHelper.GetSugarQueryable(); }, () => { return PageSize; }, View);
            //重置系列封面（如果指定目录没有存在封面，则从视频选择第一个封面进行保存）：在后台加入每一项时检查
            PageJumpHelper.ContinueWithByJumpingAddItem = item =>
            {
                // File.Exists is false for a null or empty path too, so such items also get a
                // poster taken from their videos.
                if (!File.Exists(item.Image))
                {
                    VideoSeriesCenter.SaveSeriesPosterByHasVideoPoster(item);
                }
            };
        }

        #endregion

        /// <summary>
        /// Selects which Series flag SetAttribute changes and which single column the batched
        /// update writes.
        /// </summary>
        private enum SeriesAttribute
        {
            IsLove , //是否红星
            IsPrivate //是否私有
        }


    }
}
