/*
 * A tab page that shows the details of one series. When it is navigated to, it turns the
 * navigation argument into a series ID or name, loads that series from the main database behind a
 * wait dialog, and stores it in the shared view model with its background and related videos.
 * Asking again for the series already shown only reapplies the background. A lookup that finds
 * nothing shows an error and goes back. Page changes in the pagination control go to the view
 * model's page-jump command.
 */
using System;
using System.Windows;
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using System.Windows.Controls;
using HandyControl.Controls;
using eVideo.Server.Models;
using static eVideo.Server.Db;
using SqlSugar;
using WpfToolkit.Controls;
using HandyControl.Data;
using HandyControl.Themes;
using eVideo.ViewModel;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Pages
{
    /// <summary>
    /// PageSeriesDetailsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PageSeriesDetailsInfo : global::HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name => nameof(PageSeriesDetailsInfo);

        Action<object>? ITabPage.NavigateContinueWithInvoke
        {
            get
            {
                // The argument is narrowed step by step: a Video becomes its GroupName and a
                // Series becomes its Name, and then the int or string branch handles it. Any other
                // argument leaves series null and ends in the error branch.
                return new Action<object>(async (param) =>
                {
                    int id;
                    Series? series = null;
                    if (param is Video posVideo)
                        param = posVideo.GroupName;
                    if (param is Series posSeries)
                        param = posSeries.Name;
                    if (param is int posInt)
                    {
                        id = posInt;
                        // Matching the series already shown skips the database query and only
                        // refreshes the window background.
                        if (id == ViewModelLocator.Instance.PageSeriesDetailsInfo?.CurrentSeries?.ID)
                        {
                            //重复访问相同链接
                            GlobalData.SetMainWindowBackgroud(ViewModelLocator.Instance.PageSeriesDetailsInfo?.CurrentSeries.Image, false, true);
                            return;
                        }
                        else
                            await Dialog.ShowWaitDialogAsync(() =>
                            {
                                // The query runs inside the wait dialog's callback, so series
                                // holds its result once the await returns.
                                series = MainDb.ORM.Queryable<Series>()
                                .Where(i => i.ID.Equals(id))
                                .First();
                            }, System.Windows.Application.Current.MainWindow, "");
                    }
                    else if (param is string posChar)
                    {
                        string name = posChar;
                        // A name lookup gets the same duplicate check as the ID lookup above.
                        if (name == ViewModelLocator.Instance.PageSeriesDetailsInfo?.CurrentSeries?.Name)
                        {
                            //重复访问相同链接
                            GlobalData.SetMainWindowBackgroud(ViewModelLocator.Instance.PageSeriesDetailsInfo?.CurrentSeries.Image, false, true);
                            return;
                        }
                        else
                            await Dialog.ShowWaitDialogAsync(() =>
                            {
                                series = MainDb.ORM.Queryable<Series>()
                                .Where(i => i.Name == name)
                                .First();
                            }, System.Windows.Application.Current.MainWindow, "");
                    }
                    // series is non-null only when a lookup ran and found a record.
                    if (series != null)
                    {
                        ViewModelLocator.Instance.PageSeriesDetailsInfo.CurrentSeries = series;
                        GlobalData.SetMainWindowBackgroud(series.Image, false, true);
                        ViewModelLocator.Instance.PageSeriesDetailsInfo.GetAboutVideo();
                    }
                    else
                    {
                        // A missing series shows an error, and the tab then goes back instead of
                        // staying on this page.
                        GlobalData.ShowMainWindowGrowlMessage("系列不存在或已删除！", Data.Enum.Base.MessageboxImageType.Error);
                        GlobalTabPage.Instance.GoBackWithNoGoForward();
                        return;
                    }
                });
            }
        }

        public PageSeriesDetailsInfo()
        {
            InitializeComponent();
        }

        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // The pagination event arguments go to the view model command unchanged.
            ViewModelLocator.Instance.PageSeriesDetailsInfo.PageJumpHelper.PageUpdatedCmd.Execute(e);
        }
    }
}
