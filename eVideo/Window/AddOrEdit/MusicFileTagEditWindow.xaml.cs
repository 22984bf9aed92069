/*
 * Edits music file tags, either for one file or for a batch. The constructor only stores the
 * paths. After the content is first rendered, the view model is built, loaded with the single file
 * or the whole batch, bound as DataContext and given this window, and the tabs are shown or
 * collapsed to match the mode. The save handler closes with a true result only when the view
 * model's Save does not throw, and the other handler closes with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Data.Enum.Base;
using eVideo.Tools;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using SharpHook;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace eVideo.Window
{
    public partial class MusicFileTagEditWindow : HandyControl.Controls.Window
    {
        private MusicFileTagEditViewModel vm;

        /// <summary>
        /// Paths passed to the constructor. Exactly one selects single-file mode; any other count,
        /// zero included, goes through batch editing.
        /// </summary>
        private string[] filePath;

        public MusicFileTagEditWindow(params string[] paramFilePath)
        {
            InitializeComponent();
            filePath = paramFilePath;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            vm = new MusicFileTagEditViewModel();
            if (filePath.Length == 1)
            {
                try
                {
                    // A missing file is reported up front, and setting DialogResult closes the
                    // dialog before the DataContext is ever assigned.
                    if (!File.Exists(filePath[0]))
                    {
                        HandyControl.Controls.MessageBox.Error("文件不存在");
                        DialogResult = false;
                        return;
                    }
                    vm.LoadFile(filePath[0]);
                    vm.CurrentEditModel = SingleOrMulti.Single;
                }
                catch (Exception ex)
                {
                    HandyControl.Controls.MessageBox.Error("文件打开失败：\n\r" + ex.Message);
                    DialogResult = false;
                    return;
                }

            }
            else
            {
                vm.BatchEditTag(filePath);
                vm.CurrentEditModel = SingleOrMulti.Multi;
            }

            this.DataContext = vm;
            Title = filePath.Length > 1 ? "批量修改音乐标签" : "音乐标签修改";
            UILabelTipsBatchEdit.Visibility = filePath.Length > 1 ? Visibility.Visible : Visibility.Collapsed;
            vm.View = this;
            // Batch mode shows only the batch tab, while single mode hides the batch tab and opens
            // on the tag tab.
            if (vm.CurrentEditModel == SingleOrMulti.Multi)
            {
                UIAttributeTabItem.Visibility = Visibility.Collapsed;
                UILrcTabItem.Visibility = Visibility.Collapsed;
                UITagLibTabItem.Visibility = Visibility.Collapsed;
                UITabControl.SelectedItem = UIBatchEditTabItem;
            }
            else
            {
                UITabControl.SelectedItem = UITagLibTabItem;
                UIBatchEditTabItem.Visibility = Visibility.Collapsed;
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                vm.Save();
            }
            catch (Exception ex)
            {
                // On a failed save the message is shown and DialogResult is left unset, so the
                // window stays open.
                HandyControl.Controls.MessageBox.Error(ex.Message);
                return;
            }
            DialogResult = true;
            return;
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }
}
