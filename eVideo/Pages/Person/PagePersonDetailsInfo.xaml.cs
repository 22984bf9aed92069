/*
 * Shows one person's details in a tab. The navigation handler works out from the parameter which
 * person is meant, and does not reload when that person is already shown. Otherwise it looks the
 * person up inside a wait dialog, stores a copy in the shared view model and asks the view model
 * for related content. The video list and the album list page separately, each with its own
 * PageJumpHelper.
 */
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Pages.ViewModel;
using eVideo.Server.Models;
using eVideo.ViewModel;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Input;
using static eVideo.Server.Db;

namespace eVideo.Pages
{
    /// <summary>
    /// 明星详情页面：人物信息、相关影视与相关专辑
    /// </summary>
    public partial class PagePersonDetailsInfo : HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name => nameof(PagePersonDetailsInfo);

        private static PagePersonDetailsInfoViewModel VM => ViewModelLocator.Instance.PagePersonDetailsInfo;

        /// <summary>
        /// 导航参数：人物对象、人物ID或人物名字（明星库中没有该名字时按设置刮削或新建）
        /// </summary>
        Action<object> ITabPage.NavigateContinueWithInvoke => async (param) =>
        {
            Person person = param as Person;
            // Example: a long 42 gives id 42, and a long outside int range makes Convert.ToInt32
            // throw. A string gives id 0 plus a name. A Person with ID 0 gives neither, so no
            // lookup runs below and that object is shown as passed.
            int id = person?.ID ?? (param is int or long ? Convert.ToInt32(param) : 0);
            string name = param as string;

            //重复访问同一人物
            if (VM.CurrentPerson != null && ((id > 0 && VM.CurrentPerson.ID == id) || (!string.IsNullOrWhiteSpace(name) && VM.CurrentPerson.Name == name.Trim())))
            {
                // Same person again: only the background is set, and the scroll position and
                // loaded lists stay as they were.
                GlobalData.SetMainWindowBackgroud(VM.CurrentPerson.Image, false, true);
                return;
            }

            UIMainScrollViewer.ScrollToTop();
            await UserControl.Dialog.ShowWaitDialogAsync(() =>
            {
                // An id takes precedence over a name.
                if (id > 0)
                {
                    person = PersonDb.GetQueryable().Where(i => i.ID == id).First();
                }
                else if (!string.IsNullOrWhiteSpace(name))
                {
                    person = PersonDb.GetPersonIfNullWithScraper(name);
                }
            }, Application.Current.MainWindow, "");

            if (person == null)
            {
                GlobalData.ShowMainWindowGrowlMessage("人物不存在或已删除！", MessageboxImageType.Error);
                GlobalTabPage.Instance.GoBackWithNoGoForward();
                return;
            }

            // The view model keeps a clone, not the object passed in or returned by the query;
            // GetAboutContent runs only after that clone is set.
            VM.CurrentPerson = person.Clone();
            GlobalData.SetMainWindowBackgroud(VM.CurrentPerson.Image, false, true);
            VM.GetAboutContent();
        };

        public PagePersonDetailsInfo()
        {
            InitializeComponent();
        }

        private void UIVideoPagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            //跳转后回写页码时也会触发，此时已是当前页
            if (e.Info != VM.PageJumpHelper.PageInfo.PageIndexBeFore)
            {
                VM.Jump(e.Info);
            }
        }

        private void UIAlbumPagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            if (e.Info != VM.PageJumpHelperAlbum.PageInfo.PageIndexBeFore)
            {
                VM.JumpAlbum(e.Info);
            }
        }

        /// <summary>
        /// 打开专辑的歌曲列表
        /// </summary>
        private void UIAlbumItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: Album album })
            {
                ViewModelLocator.Instance.PageMusicMainPanel.SetAlbumCommand.Execute(album);
            }
        }
    }
}
