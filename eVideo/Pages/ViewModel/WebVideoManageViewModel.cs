/*
 * View model for the web video management page. It pages WebVideo rows from the database, searches
 * and sorts them, runs bulk delete, privacy and favorite updates, and handles single-item edits.
 * QueryHelper holds the filter and sort state, and PageJumpHelper turns that state into a paged
 * query through delegates, so each command that changes the state ends with Jump(1) to reload from
 * the first page. Bulk operations run inside a wait dialog attached to View, write through
 * WebVideoDb, and then update the page collection that is already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Server;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.UserControl;
using eVideo.Data.Enum;
using eVideo.Data.Enum.Base;
using eVideo.Window;
using HandyControl.Controls;
using SqlSugar;
using eVideo.Data;
using TMDbLib.Client;
using eVideo.Tools.Helper.PaginationPageJumpHelper;

using eVideo.Data.Model;
using eVideo.Tools.Helper;
using System.Windows.Threading;
using Newtonsoft.Json;
using eVideo.Tools.Extension;
using eVideo.Tools;
using eVideo.Server.QueryHelper;
using Application = System.Windows.Application;
using MessageBox = HandyControl.Controls.MessageBox;
using eVideo.MediaCenter;

namespace eVideo.Pages.ViewModel;

public class WebVideoManageViewModel:ObservableRecipient
{
     /// <summary>
     /// The page element, used as the owner of wait dialogs and passed to the paging helper.
     /// </summary>
     private FrameworkElement View;
    public WebVideoManageViewModel(FrameworkElement view)
    {
        View = view;
        // QueryHelper is created before the paging helper, whose query delegate reads it.
        QueryHelper= new QueryWebVideoHelper();
        InitializePageJumpHelper(); 
    }
    /// <summary>
    /// 查询条件辅助类
    /// </summary>
    public QueryWebVideoHelper QueryHelper{ get; set; }
    /// <summary>
    /// 编辑模式下绑定的数据模型
    /// </summary>
    private WebVideo _EditModel;
   
    /// <summary>
    /// Raises change notification by name so the edit form rebinds whenever a new model is
    /// assigned.
    /// </summary>
    public WebVideo EditModelWebVideo
    {
        get => _EditModel; 
        set
        {
            _EditModel = value;
            OnPropertyChanged("EditModelWebVideo");
        }
    }
    /// <summary>
    /// 批量编辑保存时忽略空值
    /// </summary>
    public bool BatchEditSaveIgnoreNullValue { get; set; } = true;
    /// <summary>
    /// 批量更新/更新 绑定值Visibility
    /// </summary>
    private Visibility _UIBatchEditVideoVisibility = Visibility.Collapsed;

      
    #region 视频的增删改查
    #region 删除视频
    /// <summary>
    /// 删除视频
    /// </summary>
    public ICommand DeleteVideoCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        // Nothing is deleted unless the user confirms with OK.
        if (MessageBox.Ask($"确定要删除选中的{list.Count}条数据吗？", "删除确认") != MessageBoxResult.OK)
            return;
        IList items = list;
        UserControl.Dialog.ShowWaitDialog(() =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                WebVideoDb.TranInvoke(() =>
                {
                    // Walks from the last index down, so that if removing a row from the page
                    // collection also shrinks the bound selection list, the indexes not yet
                    // visited still point at valid items.
                    for (int i = items.Count; i > 0; i--)
                    {
                        var item = items[i-1] as WebVideo;
                        WebVideoDb.Delete(item!);     //根据id 删除                  
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PageJumpHelper.Collection?.Remove(item); //删除集合
                            WebVideo.UpdateUI(item, true);
                        }, DispatcherPriority.ContextIdle);
                    }
                });
            });
            MessageBox.Success("已将选中的数据删除！", "删除成功！");
        }, View);
    })).Value;
    #endregion

    #region 批量设置选中权限
    /// <summary>
    /// 设置视频为隐私
    /// </summary>
    public ICommand SetVideoAttributeIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        // This command and the ones below differ only in the attribute and value they forward to
        // SetVideoAttribute; a null or empty selection does nothing.
        SetVideoAttribute(list, VideoAttribute.IsPrivate, true);
    })).Value;
    /// <summary>
    /// 设置视频为喜爱
    /// </summary>
    public ICommand SetVideoAttributeIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        SetVideoAttribute(list, VideoAttribute.IsLove, true);
    })).Value;
    /// <summary>
    /// 取消视频的为隐私
    /// </summary>
    public ICommand SetVideoAttributeNoIsPrivateCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        SetVideoAttribute(list, VideoAttribute.IsPrivate,false);
    })).Value;
    /// <summary>
    /// 取消视频看过
    /// </summary>
    public ICommand SetVideoAttributeNoIsSeenCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        SetVideoAttribute(list, VideoAttribute.IsSeen, false);
    })).Value;
    /// <summary>
    /// 取消视频喜爱
    /// </summary>
    public ICommand SetVideoAttributeNoIsLoveCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        SetVideoAttribute(list, VideoAttribute.IsLove, false);
    })).Value;
      
    /// <summary>
    /// Sets the flag on each selected object in memory, then saves them all in one update limited
    /// to that flag's column, so other fields are not overwritten with values that may be stale.
    /// </summary>
    private void SetVideoAttribute(IList items, VideoAttribute attribute,bool value)
    {
        UserControl.Dialog.ShowWaitDialog(() =>
        {
            List<WebVideo> list=new List<WebVideo>();
            // Iterates in reverse, so the update list holds the items in the opposite order of the
            // selection.
            for (int i = items.Count; i>0; i--)
            {
                var item = items[i-1] as WebVideo;
                switch (attribute)
                {
                    case VideoAttribute.IsLove: item.IsLove =value; break;
                    case VideoAttribute.IsPrivate: item.IsPrivate = value; break;
                    default: break;
                }
                list.Add(item!);
            }
            // UpdateColumnsIF adds a column only when its condition holds, so for IsLove or
            // IsPrivate exactly that one column is written.
            WebVideoDb.ORM.Updateable(list)
                .UpdateColumnsIF(attribute==VideoAttribute.IsLove,it=>new {it.IsLove})
                .UpdateColumnsIF(attribute==VideoAttribute.IsPrivate,it=> new { it.IsPrivate })
                .ExecuteCommand();

            MessageBox.Success("已将选中的数据更新成功！", "更新成功！");
        }, View);
    }
    #endregion

    #endregion
    #region 视频编辑
    /// <summary>
    /// 编辑按钮
    /// </summary>
    public ICommand EditCommand => new Lazy<RelayCommand<IList>>(() => new RelayCommand<IList>((list) =>
    {
        if (list is null || list.Count < 1) return;
        // Only the first selected item is edited, however many are selected.
        WebVideo t = list[0] as WebVideo;
        WebVideoAddOrEditWindow w = new WebVideoAddOrEditWindow(EditMode.Edit, t);
        w.ShowDialog();
        // The page row is replaced only if the window's view model ends in Save mode after the
        // dialog closes; a cancelled edit leaves the page untouched.
        if (w.VM.EditMode == EditMode.Save)
            UpdateUI(w.VM.CurrentWebVideo);
       
        w = null;

    })).Value;
    /// <summary>
    /// 批量更新UI绑定值Visibility
    /// </summary>
    public Visibility UIBatchEditVideoVisibility
    {
        get => _UIBatchEditVideoVisibility;
        set
        {
            _UIBatchEditVideoVisibility = value;
            OnPropertyChanged("UIBatchEditVideoVisibility");
        }
    }
    /// <summary>
    /// 更新页面的视频数据
    /// </summary>
    /// <param name="webVideo"></param>
    private void UpdateUI(WebVideo webVideo)
    {
       // Matches rows by ID and swaps in a clone, so the page row is a separate object from the
       // one the edit window held; only the first match is replaced, and nothing happens if the
       // video is no longer on the loaded page.
       Application.Current.Dispatcher.Invoke(() =>
        {
            for (int i = 0; i < PageJumpHelper.Collection.Count; i++)
            {
                if (PageJumpHelper.Collection[i].ID == webVideo.ID)
                {
                    PageJumpHelper.Collection[i] = webVideo.Clone();
                    break;
                }
            }
        });
      
    }
    #endregion

    #region 排序控制

    /// <summary>
    /// 设置排序方式
    /// </summary>
    public ICommand SetOrderCommand => new Lazy<RelayCommand<bool?>>(() => new RelayCommand<bool?>(p =>
    {
        // The parameter must not be null: true sorts ascending, false sorts descending, and null
        // makes p.Value throw; the page then reloads from page 1 in the new order.
        QueryHelper.OrderByType = p.Value ? OrderByType.Asc : OrderByType.Desc;
        Jump(1);
    })).Value;
    #endregion

    #region 条件查询

    /// <summary>
    ///重新筛选和页面刷新
    /// </summary>
    public ICommand ReSetAndReFreshCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // Clears the filter state and reloads from the first page.
        QueryHelper.ReSetWhere();
        Jump(1);
    })).Value;
    /// <summary>
    /// 搜索
    /// </summary>
    public ICommand SearchVideoCommand => new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(name =>
    {
        // The same search text filters both the title and the episodes key.
        QueryHelper.WhereObj.Title = name;
        QueryHelper.WhereEpisodesKey = name;
        Jump(1);
    })).Value;
    #endregion

    #region 分页
   
    /// <summary>
    /// 分页
    /// </summary>
    public SqlSugarJumpHelper<WebVideo> PageJumpHelper { get; set; }
    /// <summary>
    /// 跳转页面
    /// </summary>
    /// <param name="index"></param>
    public void Jump(int index)
    {
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    /// <summary>
    /// 页面大小
    /// </summary>
    public int PageSize { get; set; } = 60;
    /// <summary>
    /// 初始化页面帮助类
    /// </summary>
    private void InitializePageJumpHelper()
    {
        // Passing delegates instead of values lets the helper read the current QueryHelper query
        // and PageSize each time it calls them, so later changes apply to the next Jump without
        // rebuilding the helper.
        PageJumpHelper = new SqlSugarJumpHelper<WebVideo>(() =>

          QueryHelper.GetSugarQueryable()
        , () => PageSize, View);
    }
    #endregion

    /// <summary>
    /// 视频属性
    /// </summary>
    private enum VideoAttribute
    {
        /// <summary>
        /// Selects which flag SetVideoAttribute sets and writes.
        /// </summary>
        IsSeen = 0,
        IsLove = 1,
        IsPrivate = 2,
    }
}
