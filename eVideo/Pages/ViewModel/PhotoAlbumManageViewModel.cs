/*
 * Backs a WPF window listing photo albums page by page. A SqlSugarJumpHelper loads pages from
 * PhotoDb using a query rebuilt on each jump from the current SearchKeyt title filter and the ID
 * sort direction. The search, reset and sort commands only change that state and jump to page 1.
 * The delete command removes the selected albums from both the loaded collection and the database,
 * and the window passed in owns the wait dialogs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper.PaginationPageJumpHelper;
using eVideo.UserControl;
using HandyControl.Controls;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using eVideo.Server;

namespace eVideo.Pages.ViewModel
{
    public class PhotoAlbumManageViewModel : ObservableRecipient
    {
        System.Windows.Window View { get; set; }

        public int PageSize { get; set; } = 60;

        /// <summary>
        /// Sort direction for album IDs; it starts descending, so higher IDs come first until
        /// SetOrderCommand changes it.
        /// </summary>
        SqlSugar.OrderByType OrderByType = SqlSugar.OrderByType.Desc;
        public PhotoAlbumManageViewModel(System.Windows.Window view)
        {
            View = view;
            InitializePageJumpHelper();
        }




        /// <summary>
        /// 排序命令
        /// </summary>
        public ICommand SetOrderCommand
        {
            get
            {
                return new Lazy<RelayCommand<bool?>>(() =>
                {
                    return new RelayCommand<bool?>(p =>
                    {
                        // True sorts ascending and false descending; the list reloads from page 1
                        // in the new order.
                        OrderByType = p.Value ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
                        JumpAsync(1);
                    });
                }).Value;
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Lazy<RelayCommand<IList>>(() =>
                {
                    return new RelayCommand<IList>(delegate (IList list)
                    {
                        if (list == null || list.Count < 1)
                        {
                            return;
                        }
                        
                        // Deletion goes ahead only on OK in the confirmation, which shows the
                        // selected count.
                        if (HandyControl.Controls.MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != System.Windows.MessageBoxResult.OK)
                        {
                            return;
                        }
                        eVideo.UserControl.Dialog.ShowWaitDialog((Action)delegate
                        {
                            // Inside PhotoDb.TranInvoke the loop runs on the UI thread, since it
                            // edits the bound collection as well as the database.
                            PhotoDb.TranInvoke(() =>
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // If the passed list is the view's selection and shrinks as
                                    // albums leave Collection, working from the end keeps the
                                    // remaining lower indexes valid.
                                    for (int i = list.Count; i > 0; i--)
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            var item = list[i - 1] as PhotoAlbum;
                                            PageJumpHelper.Collection.Remove(item);
                                            // Here the album leaves the loaded page before its
                                            // database delete runs, the reverse of the person
                                            // list.
                                            PhotoDb.DeletePhotoAlbum(item);
                                            PhotoAlbum.UpdateUI(item, true);
                                        },
                                        System.Windows.Threading.DispatcherPriority.Background);
                                    }
                                });
                            });
                            HandyControl.Controls.MessageBox.Success("已将选中的数据删除！", "删除成功！");
                        }, View);

                    });
                }).Value;
            }
        }


        /// <summary>
        /// 重置并刷新命令
        /// </summary>
        public ICommand ReSetAndReFreshCommand
        {
            get
            {
                return new Lazy<RelayCommand>(() =>
                {
                    return new RelayCommand(delegate ()
                    {
                        // Clears the keyword and reloads page 1; the sort direction is kept.
                        SearchKeyt = "";
                        JumpAsync(1);
                    });
                }).Value;
            }
        }


        /// <summary>
        /// 查询关键词
        /// </summary>
        public string SearchKeyt { get; set; }


        /// <summary>
        /// 查询 命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new Lazy<RelayCommand<string>>(() =>
                {
                    return new RelayCommand<string>(delegate (string name)
                    {
                        // A blank keyword is refused and the current page stays as it is.
                        if (name.IsNothing())
                        {
                            HandyControl.Controls.MessageBox.Info("关键词不能为空！", null);
                            return;
                        }
                        // The stored keyword filters album titles by substring on the next query.
                        SearchKeyt = name;
                        JumpAsync(1);
                    });
                }).Value;
            }
        }


        #region 分页跳转辅助类
        public SqlSugarJumpHelper<PhotoAlbum> PageJumpHelper { get; set; }



        /// <summary>
        /// Loads the given page through the helper's wait-dialog jump; sort, search and reset all
        /// pass 1.
        /// </summary>
        public void JumpAsync(int index)
        {
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        private void InitializePageJumpHelper()
        {
            // Each jump rebuilds the query: the title Contains filter applies only when SearchKeyt
            // is not blank, and rows are ordered by ID in the current direction; PageSize is also
            // read at jump time.
            PageJumpHelper = new SqlSugarJumpHelper<PhotoAlbum>(() =>
            {
                return PhotoDb.ORM.Queryable<PhotoAlbum>().WhereIF(!SearchKeyt.IsNothing(), i => i.Title.Contains(SearchKeyt)).OrderBy(i => i.ID, OrderByType);
            }, () => PageSize, View);
        }
        #endregion




    }
}
