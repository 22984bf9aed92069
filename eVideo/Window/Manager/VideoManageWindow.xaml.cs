/*
 * Hosts the library management grid. The view model is created only on first render, and then the
 * filter panel, the sort order and page 1 are set up. Paging, double-click playback and batch
 * editing all go through VM, so the handlers that can fire earlier return while it is still null.
 * The multi-value batch-edit boxes write split lists into EditModelVideo as the user types. They
 * are blanked whenever the view model replaces EditModelVideo, so values from one batch do not
 * carry over into the next.
 */
using eVideo.Data;
using eVideo.Pages.ViewModel;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eVideo.Window
{
    /// <summary>
    /// 影视管理窗口
    /// </summary>
    public partial class VideoManageWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        VideoManageViewModel VM;

        public VideoManageWindow()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            UIVideoScreenWherePanel.Content = new ControlVideoWhereScreenPanel();
            // VM is built here rather than in the constructor. The page and text handlers that
            // fire before this point see VM as null and return.
            VM = new(this);
            //排序命令按 ID 升序/降序
            VM.QueryVideoHelper.IsOrder = true;
            // Blanking a non-empty box raises TextChanged. UIBatchEditCollection_TextChanged then
            // writes the split of the empty text into the new EditModelVideo, so the model matches
            // the cleared boxes.
            VM.PropertyChanged += (s, a) =>
            {
                //开始新的批量编辑时清空多值项
                if (a.PropertyName == nameof(VideoManageViewModel.EditModelVideo))
                {
                    foreach (var textBox in new[] { UIGenresTxt, UIRegionsTxt, UILanguagesTxt, UIActorsTxt, UIDirectorsTxt, UIWritersTxt })
                    {
                        textBox.Text = "";
                    }
                }
            };
            DataContext = VM;
            // The first page is loaded after DataContext is set, so its results land in a view
            // model that is already bound.
            VM.Jump(1);
        }

        /// <summary>
        /// 翻页导航
        /// </summary>
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            //跳转后回写页码时也会触发，此时已是当前页
            if (VM == null || e.Info == VM.PageJumpHelper.PageInfo.PageIndexBeFore)
            {
                return;
            }
            VM.Jump(e.Info);
            // This scrolls back to the first row so a new page starts at the top; the count check
            // avoids indexing an empty page.
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
        }

        /// <summary>
        /// 双击播放
        /// </summary>
        private void UIDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The OriginalSource check limits playback to double-clicks on an element bound to a
            // Video, such as a cell. A double-click elsewhere does nothing, even if a row is
            // selected.
            if (UIDataGrid.SelectedItem is Server.Models.Video video && e.OriginalSource is FrameworkElement { DataContext: Server.Models.Video })
            {
                video.PlayCommand.Execute(null);
            }
        }

        /// <summary>
        /// 批量编辑：多个值的项（类型、演员等）按分隔符拆分后写入编辑模型
        /// </summary>
        private void UIBatchEditCollection_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each box names its target property in Tag. A Tag that matches no case falls through
            // the switch and changes nothing. Without an edit model, typing is ignored.
            if (sender is not TextBox { Tag: string name } textBox || VM?.EditModelVideo is not { } video)
            {
                return;
            }
            // The whole text is split again on every change, so the property is replaced with the
            // full current list rather than appended to.
            var values = ConvertHelper.StringSplitMultiCollection(textBox.Text);
            switch (name)
            {
                case "Genres": video.Genres = values; break;
                case "Regions": video.Regions = values; break;
                case "Languages": video.Languages = values; break;
                case "Actors": video.Actors = values; break;
                case "Directors": video.Directors = values; break;
                case "Writers": video.Writers = values; break;
            }
        }

        /// <summary>
        /// 取消批量编辑
        /// </summary>
        private void UICanceBatchEditBtn_Click(object sender, RoutedEventArgs e)
        {
            // This only hides the batch-edit panel; EditModelVideo and any values already written
            // to it are left as they are.
            VM.UIBatchEditVideoVisibility = Visibility.Collapsed;
        }

        private void UIOpenVideoWhereScreenPanelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The filter panel is a popup that closes on its own; this handler only opens it.
            UIVideoWhereScreenPanelPopup.IsOpen = true;
        }

        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }
    }
}
