/*
 * Backs a WPF window for managing person records. Commands take the items selected in the view as
 * an IList, confirm where needed, and change or delete them through PersonDb inside TranInvoke
 * under a wait dialog. They then patch the loaded page in place rather than reloading it. Filter
 * conditions, keyword and sort order live in QueryPersonHelper, and each list refresh goes through
 * JumpAsync to SqlSugarJumpHelper, which rebuilds the query from that helper and from PageSize on
 * each jump. Sorting, searching and resetting go back to page 1, and add and edit open
 * PersonAddOrEditWindow modally, touching the list only when its view model reports EditMode.Save.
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
using eVideo.Window;
using HandyControl.Controls;
using LiteDB;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using static eVideo.Pages.ViewModel.PhotoAlbumManageViewModel;
using System.Windows;
using static eVideo.Pages.ViewModel.PersonManageViewModel;

namespace eVideo.Pages.ViewModel
{
    public class PersonManageViewModel : ObservableRecipient
    {
        /// <summary>
        /// Owner window handed to the wait dialogs, the paging helper and the add dialog so they
        /// open over this window.
        /// </summary>
        System.Windows.Window View;
        /// <summary>
        /// Assigns QueryPersonHelper before building the paging helper, whose query delegate reads
        /// that property on every jump.
        /// </summary>
        public PersonManageViewModel(System.Windows.Window view)
        {
            View = view;
            QueryPersonHelper = new QueryPersonHelper();
            InitializePageJumpHelper();
        }

        private Server.Models.Person _EditModelPerson;

        /// <summary>
        /// Rows per page; the paging helper reads it through a delegate at each jump, so a change
        /// applies from the next page load.
        /// </summary>
        public int PageSize { get; set; } = 60;

        public Server.Models.Person EditModelPerson
        {
            get { return _EditModelPerson; }
            set { _EditModelPerson = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// 排序
        /// </summary>
        public ICommand SetOrderCommand
        {
            get
            {
                // Each read of the property builds a new Lazy and reads its Value at once, so
                // every read returns a new command.
                return new Lazy<RelayCommand<bool?>>(() =>
                {
                    return new RelayCommand<bool?>(p =>
                    {
                        // A true parameter sorts ascending and false descending; the order is
                        // stored on QueryPersonHelper and the list reloads from page 1, since the
                        // old page position no longer fits the new order.
                        QueryPersonHelper.OrderByType = p.Value ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
                        JumpAsync(1);
                    });
                }).Value;
            }
        }


        public QueryPersonHelper QueryPersonHelper { get; set; }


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
                        // With nothing selected the command returns before any prompt is shown.
                        if (list == null || list.Count < 1)
                        {
                            return;
                        }

                        // Shows the selected count in the confirmation; any answer other than OK
                        // cancels the delete.
                        if (HandyControl.Controls.MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != MessageBoxResult.OK)
                        {
                            return;
                        }
                        var items = list;
                        eVideo.UserControl.Dialog.ShowWaitDialog((Action)delegate
                        {
                            // The database work runs on the UI thread through a synchronous
                            // Dispatcher.Invoke, so the success box below appears only after it
                            // has returned.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                // All deletions for the selection run inside one
                                // PersonDb.TranInvoke call.
                                PersonDb.TranInvoke(() =>
                                {
                                    // If the passed list is the view's selection and shrinks as
                                    // people leave the collection, walking from the last index
                                    // down keeps the remaining lower indexes valid.
                                    for (int i = items.Count; i > 0; i--)
                                    {
                                        var item = items[i - 1] as Server.Models.Person;
                                        // The database delete comes first, so an item leaves the
                                        // page only after DeletePersonAndData has returned for it.
                                        PersonDb.DeletePersonAndData(item);
                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            // Collection may be null if no page has been loaded
                                            // yet, hence the null-conditional remove.
                                            PageJumpHelper.Collection?.Remove(item);
                                            Server.Models.Person.UpdateUI(item, true);
                                        }, System.Windows.Threading.DispatcherPriority.Background);
                                    }
                                });
                            });
                            HandyControl.Controls.MessageBox.Success("已将选中的数据删除！", "删除成功！");
                        }, View);
                    });
                }).Value;
            }
        }





        public ICommand SetAttributeIsPrivateCommand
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
                        var items = list;
                        // Marks every selected person private; the three sibling commands differ
                        // only in the attribute and value passed.
                        SetAttribute(items, PersonAttribute.IsPrivate, true);
                    });
                }).Value;
            }
        }


        public ICommand SetAttributeIsLoveCommand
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

                        var items = list;

                        SetAttribute(items, PersonAttribute.IsLove, true);
                    });
                }).Value;
            }
        }



        public ICommand SetAttributeNoIsPrivateCommand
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

                        var items = list;
                        SetAttribute(items, PersonAttribute.IsPrivate, false);
                    });
                }).Value;
            }
        }


        public ICommand SetAttributeNoIsLoveCommand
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
                        var items = list;
                        SetAttribute(items, PersonAttribute.IsLove, false);
                    });
                }).Value;
            }
        }

        /// <summary>
        /// Selects which boolean column SetAttribute changes and writes.
        /// </summary>
        enum PersonAttribute
        {
            IsLove,
            IsPrivate,
        }
        /// <summary>
        /// Sets one boolean attribute to value on each selected person and saves just that column
        /// for all of them in a single update, under the wait dialog and inside
        /// PersonDb.TranInvoke. For example, IsLove with true over three selected rows sets IsLove
        /// on the three objects, collects them into upvideolist, and issues one update of the
        /// IsLove column.
        /// </summary>
        private void SetAttribute(IList items, PersonAttribute attribute, bool value)
        {
            eVideo.UserControl.Dialog.ShowWaitDialog(() =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PersonDb.TranInvoke(() =>
                    {
                        List<Server.Models.Person> upvideolist = new List<Server.Models.Person>();


                        // Runs from the last index down; each bound item is changed on the UI
                        // thread at Background priority and collected for the batch update.
                        for (int i = items.Count; i > 0; i--)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                var item = items[i - 1] as Server.Models.Person;
                                switch (attribute)
                                {
                                    case PersonAttribute.IsLove:
                                        item.IsLove = value;
                                        break;
                                    case PersonAttribute.IsPrivate:
                                        item.IsPrivate = value;
                                        break;
                                }
                                upvideolist.Add(item);
                            }, System.Windows.Threading.DispatcherPriority.Background);

                        }

                        // UpdateColumnsIF adds a column only when its condition holds, so only the
                        // column matching attribute is written: IsLove or IsPrivate, never both.
                        PersonDb.GetUpdateable(upvideolist)
                        .UpdateColumnsIF(attribute == PersonAttribute.IsLove, it => new
                        {
                            IsLove = it.IsLove
                        })
                        .UpdateColumnsIF(attribute == PersonAttribute.IsPrivate, it => new
                        {
                            IsPrivate = it.IsPrivate
                        })
                        .ExecuteCommand();
                    });
                });
                // Shown once the dispatcher work, including the update, has returned.
                HandyControl.Controls.MessageBox.Success("已将选中的数据更新成功！", "更新成功！");
            }, View);
        }

        public ICommand AddCommand
        {
            get
            {
                return new Lazy<RelayCommand>(() =>
                {
                    return new RelayCommand(delegate ()
                    {
                        // Opens the editor modally over this window with a new empty Person;
                        // ShowDialog blocks until it closes.
                        PersonAddOrEditWindow VideoAdd = new PersonAddOrEditWindow(EditMode.Add, new Server.Models.Person() { })
                        {
                            Owner = View
                        };
                        VideoAdd.ShowDialog();
                        // Only a save adds to the list: a clone of the saved person is inserted at
                        // the top of the loaded page without re-querying, so the page can hold one
                        // more row than PageSize until the next jump.
                        if (VideoAdd.VM.EditMode == EditMode.Save)
                        {
                            PageJumpHelper.Collection?.Insert(0, (Server.Models.Person)VideoAdd.VM.CurrentPerson.Clone());
                        }
                    });
                }).Value;
            }
        }



        /// <summary>
        /// 查看/编辑详情
        /// </summary>
        public ICommand EditCommand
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
                        // Only the first selected item is edited, even when several are selected.
                        var item = list[0] as Server.Models.Person;

                        if (item != null)
                        {
                            // The editor works on a clone, so edits that are cancelled never reach
                            // the object shown in the list.
                            PersonAddOrEditWindow VideoAdd = new PersonAddOrEditWindow(EditMode.Edit, item.Clone() as Server.Models.Person);

                            VideoAdd.ShowDialog();
                            if (VideoAdd.VM.EditMode == EditMode.Save)
                            {
                                // After a save, the list entry with the same ID is swapped for the
                                // edited copy.
                                UpVideoUI(VideoAdd.VM.CurrentPerson);
                                HandyControl.Controls.MessageBox.Success("保存成功！", "更新成功！");
                            }


                        }
                    });
                }).Value;
            }
        }


        private Visibility _UIBatchEditVideoVisibility = Visibility.Collapsed;
        /// <summary>
        /// Bound visibility for a batch edit area; it starts collapsed.
        /// </summary>
        public Visibility UIBatchEditVideoVisibility
        {
            get { return _UIBatchEditVideoVisibility; }
            set { _UIBatchEditVideoVisibility = value; OnPropertyChanged(); }
        }




        /// <summary>
        /// Scans the loaded page on the UI thread and replaces the first entry whose ID equals
        /// Person.ID with a clone of Person. If no entry matches, for instance when the person sits
        /// on another page, the collection is left as it is.
        /// </summary>
        private void UpVideoUI(Server.Models.Person Person)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                for (int i = 0; i < PageJumpHelper.Collection.Count; i++)
                {
                    if (PageJumpHelper.Collection[i].ID == Person.ID)
                    {
                        PageJumpHelper.Collection[i] = Person.Clone() as Server.Models.Person;
                        break;
                    }
                }
            });

        }


        /// <summary>
        /// 重置并刷新
        /// </summary>
        public ICommand ReSetAndReFreshCommand
        {
            get
            {
                return new Lazy<RelayCommand>(() =>
                {
                    return new RelayCommand(delegate ()
                    {
                        // Clears the query conditions held by QueryPersonHelper and reloads from
                        // page 1.
                        QueryPersonHelper.ReSetWhere();
                        JumpAsync(1);
                    });
                }).Value;
            }
        }

        #region 搜索
        public ICommand SearchCommand
        {
            get
            {
                return new Lazy<RelayCommand<string>>(() =>
                {
                    return new RelayCommand<string>(delegate (string name)
                    {
                        // A blank keyword is refused with an info box and the current page is
                        // kept.
                        if (name.IsNothing())
                        {
                            HandyControl.Controls.MessageBox.Info("关键词不能为空！", null);
                            return;
                        }
                        // The keyword is stored on QueryPersonHelper and applied when the query is
                        // rebuilt for page 1.
                        QueryPersonHelper.Keytword = name;
                        JumpAsync(1);
                    });
                }).Value;
            }
        }
        #endregion


        #region 分页跳转辅助类
        /// <summary>
        /// Holds the loaded page in Collection; the commands edit that collection directly after
        /// their database changes.
        /// </summary>
        public SqlSugarJumpHelper<Server.Models.Person> PageJumpHelper { get; set; }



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
            // Query and page size are passed as delegates, so each jump rebuilds the SqlSugar
            // query from QueryPersonHelper's current conditions, keyword and order, and reads
            // PageSize at that moment.
            PageJumpHelper = new SqlSugarJumpHelper<Server.Models.Person>(() =>
            {
                return QueryPersonHelper.GetSugarQueryable();
            }, () => PageSize, View);
        }
        #endregion

    }
}
