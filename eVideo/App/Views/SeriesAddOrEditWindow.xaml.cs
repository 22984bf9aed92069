/*
 * Dialog for creating or editing a video series. The constructor sets the dialog token, view model
 * and title from the mode. Save validates the name, and in add mode it rejects duplicates and
 * requires synced video data. It then inserts or updates the row, moves the cover image to a path
 * based on the series ID, and renames the video groups if the series name changed. Finally it
 * pushes clones into the series list page and the details page and closes the window. Other
 * handlers delete the series or run the view model's CD data update.
 */
using HandyControl.Controls;
using System;
using System.Linq;
using System.Windows;
using eVideo.Server.Models;
using Window = HandyControl.Controls.Window;
using eVideo.Window.ViewModel;

namespace App.Views
{
    /// <summary>
    /// SeriesAddOrEditWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class SeriesAddOrEditWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Created in the constructor and used as DataContext; every handler reads and changes
        /// CurrentSeries through it.
        /// </summary>
        VideoSeriesAddOrEditViewModel viewModel = null;
        /// <summary>
        /// Chooses the title, the save branch and the duplicate and sync checks; Save sets it to
        /// 关闭窗口 just before closing.
        /// </summary>
        public EditMode Mode;
        private string WindowToken;
        public SeriesAddOrEditWindow(EditMode mode, eVideo.Server.Models.Series series)
        {
            InitializeComponent();
            // The same token is registered on the window and passed to the view model.
            this.WindowToken = TokenFactory.GenerateHash();
            Dialog.SetToken(this, WindowToken);
            this.Mode = mode;
            this.DataContext = viewModel = new VideoSeriesAddOrEditViewModel(series, WindowToken);
            switch (this.Mode)
            {
                case EditMode.系列新增: { this.Title = $"系列新增"; break; }
                // The edit title includes the series name and marks the view model as editing; any
                // other mode keeps the title from the markup.
                case EditMode.系列编辑: { this.Title = $"系列编辑-->{this.viewModel.CurrentSeries.Name}"; viewModel.IsEditModel = true; break; }
                default: { break; }
            }

        }
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        /// <summary>
        /// 窗口添加或者修改的验证
        /// </summary>
        /// <returns></returns>
        private bool InputAdditionalSeriesVerification()
        {
            /// 名称的校验
            if (StringHelper.IsNullOrWhiteSpac(viewModel.CurrentSeries.Name))
            {
                // Names that are null, empty or only whitespace are rejected with a message.
                HandyControl.Controls.MessageBox.Info("系列名称不能为空！");
                return false;
            }
            else
            {
                // Trimming changes CurrentSeries in place, so the duplicate check and the save use
                // the trimmed name: "  Foo  " is stored as "Foo".
                viewModel.CurrentSeries.Name = viewModel.CurrentSeries.Name.Trim();
            }
            return true;
        }
        #region 窗口模式：系列添加与修改
        /// <summary>
        /// 保存按钮：保存当前系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// 新增或者更新当前系列
        /// </summary>
        public void Save()
        {
            if (InputAdditionalSeriesVerification() == false)
            {
                return;
            }
            if (this.Mode == EditMode.系列新增)
            {
                // Only add mode looks for an existing series with exactly the same name.
                var series = AppContext.GetDatabase().SugarClient.Queryable<Series>().Where(v => v.Name == this.viewModel.CurrentSeries.Name).Any();
                if (series)
                {
                    HandyControl.Controls.MessageBox.Info($"系列名称{viewModel.CurrentSeries.Name}已存在，请更换名称");
                    return;
                }
            }
            // Add mode also requires the view model's sync flag before anything is written.
            if (this.Mode == EditMode.系列新增 && !viewModel.IsSycnVideoDB)
            {
                HandyControl.Controls.MessageBox.Info("请先同步视频数据！");
                return;
            }

            //新增与编辑路径要同步
            string sourthImage = viewModel.CurrentSeries.Image;
            // The image path is read before saving because, for a new series, the ID-based target
            // path exists only after the insert returns its ID.
            if (this.Mode == EditMode.系列新增)
            {
                // ExecuteReturnEntity replaces CurrentSeries with the inserted row, which carries
                // the database-generated ID used for the image path.
                viewModel.CurrentSeries = AppContext.GetDatabase().SugarClient.Insertable(viewModel.CurrentSeries).ExecuteReturnEntity();
            }
            else
            {
                AppContext.GetDatabase().SugarClient.Updateable(viewModel.CurrentSeries).ExecuteCommand();
            }
            // The cover is moved only when its path differs from the ID-based one; any error while
            // resolving or moving is caught, so the saved row keeps the old path.
            if (string.IsNullOrWhiteSpace(viewModel.CurrentSeries.Image) == false)
            {
                try
                {
                    string afterImage = ImagePathResolver.GetSeriesImageToPath((int)(viewModel.CurrentSeries.ID));
                    if (sourthImage != afterImage)
                    {
                        // After the move, a second update stores the new path so the row matches
                        // the file location.
                        ImageFileManager.FileMove(sourthImage, afterImage, true);
                        viewModel.CurrentSeries.Image = afterImage;
                        AppContext.GetDatabase().SugarClient.Updateable(viewModel.CurrentSeries).ExecuteCommand();
                    }
                }
                catch (Exception)
                {

                }
            }
            // When an edit changes the name, every video whose GroupName equals the previous name
            // gets the new name.
            if (this.Mode != EditMode.系列新增 && viewModel.CurrentSeries.Name != viewModel.historySeriesName)
            {
                AppContext.GetDatabase().SugarClient.Updateable<eVideo.Server.Models.Video>().Where(v => v.GroupName == viewModel.historySeriesName).SetColumns(v => v.GroupName == viewModel.CurrentSeries.Name).ExecuteCommand();
            }

            // The matching list entry is replaced with a clone, so the list does not share the
            // instance this window edits; if no entry has this ID, the list stays unchanged.
            if (AppHost.Instance.PageSeriesMainPnael.SeriesCollection != null)
            {
                for (int i = 0; i < AppHost.Instance.PageSeriesMainPnael.SeriesCollection.Count; i++)
                {
                    if (AppHost.Instance.PageSeriesMainPnael.SeriesCollection[i].ID == viewModel.CurrentSeries.ID)
                    {
                        AppHost.Instance.PageSeriesMainPnael.SeriesCollection[i] = viewModel.CurrentSeries.Clone() as Series;
                        break;
                    }
                }
            }
            // The details page is refreshed only when it is showing this series.
            if (AppHost.Instance.PageSeriesDetailsInfo.CurrentSeries?.ID == viewModel.CurrentSeries.ID)
            {
                AppHost.Instance.PageSeriesDetailsInfo.CurrentSeries = viewModel.CurrentSeries.Clone() as Series;
                AppHost.Instance.PageSeriesDetailsInfo.UIReflesh();
            }
            // Set before Close, so OnClosing takes its default branch.
            this.Mode = EditMode.关闭窗口;
            this.Close();
        }
       
        #endregion
        #region 窗口的关闭
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            switch (this.Mode)
            {
                case EditMode.系列新增:
                    {

                        break;
                    }
                case EditMode.系列编辑:
                    {

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #endregion

        #region 删除系列
        /// <summary>
        /// 删除当前系列并回到系列主页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Only OK goes ahead; the row is deleted, removed from the list page, and the app goes
            // back to the series main page scrolled to the top before this window closes.
            if (HandyControl.Controls.MessageBox.Ask($"确定要删除系列:《{viewModel.CurrentSeries.Name}》吗？删除后无法恢复！", "提示") == MessageBoxResult.OK)
            {
                AppContext.GetDatabase().Delete(viewModel.CurrentSeries);
                AppHost.Instance.PageSeriesMainPnael.SeriesCollection.Remove(AppHost.Instance.PageSeriesMainPnael.SeriesCollection.Where(v => v.ID == viewModel.CurrentSeries.ID).FirstOrDefault());
                
                // The casts require the main window to be MainWindow2 and the history page's sv to
                // be a ScrollViewer; anything else throws.
                MainWindow2 main = (MainWindow2)System.Windows.Application.Current.MainWindow;
                main.NavigateTo(PageNavigator.PageKind.SeriesMain);
                System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)(main.GetHistoryPage().sv);
                scrollViewer.ScrollToVerticalOffset(0);
                this.Close();
            }

        }
        #endregion
        /// <summary>
        /// 系列新增或者编辑界面：点击修改数据模式使用当前的视频生成CD数据库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_InPutUserSql_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same name check as Save. Then Include, once trimmed, must start with "CD1"
            // in a case-sensitive match: "CD1,CD2" passes, "cd1" fails.
            if (InputAdditionalSeriesVerification() == false)
            {
                return;
            }

            if (StringHelper.IsNullOrWhiteSpac(viewModel.CurrentSeries.Include) || !viewModel.CurrentSeries.Include.Trim().StartsWith("CD1"))
            {
                HandyControl.Controls.MessageBox.Info("系列包含CD标题，不能为空,且标题需要CD1起始！");
                return;
            }
            viewModel.UpdateInfoToVideoCommand();
        }
    }
}
