/*
 * Settings dialog that binds a cloned copy of GlobalData.Config as its DataContext, so edits touch
 * the global config only when Save succeeds. The clone is made in OnContentRendered, and every
 * handler that reads or writes Config relies on that having run. Save checks the proxy, the custom
 * player, reader and photo viewer paths and the API key, and the first failing check stops it. It
 * then maps the startup combo label back to a PageCode, swaps in a fresh clone, applies it against
 * the previous config and persists it. The other handlers pick executables, zip the data folder,
 * open child dialogs and edit the working copy's book custom-open list.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Per-window Dialog token, so HandyControl dialogs raised with it attach to this window
        /// and not to another open one.
        /// </summary>
        private string token;
        /// <summary>
        /// Working copy of the settings. Cancel or Close discards edits simply because they never
        /// leave this object.
        /// </summary>
        private AppConfig Config;

        public SettingWindow()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Cloning means the bindings change a private copy. The global config stays as it was
            // until Save copies this back.
            DataContext = Config = (AppConfig)GlobalData.Config.Clone();
            token = Guid.NewGuid().ToString();
            Dialog.SetToken(this, token);
            // When the private lock is active and private-only play is on, the checkbox is
            // disabled so the option cannot be switched off here.
            if (GlobalData.IsPrivateLock && Config.IsPrivateOnlyPlay)
            {
                UIIsPrivateOnlyPlay.IsEnabled = false;
            }
            // Display labels for the startup page. Each one must match a case in Save's reverse
            // mapping for the choice to be stored.
            UIStartUpLibSelectComboBox.ItemsSource = new List<string>() { "主页", "影视库", "音乐库", "图书库", "照片库" };
            // Any PageCode without its own case, such as Home or WebVideoLib, falls to the default
            // and shows the home label.
            switch (Config.StartupPage)
            {
                case Data.Enum.Base.PageCode.VideoLib:
                    UIStartUpLibSelectComboBox.SelectedItem = "影视库";
                    break;
                case Data.Enum.Base.PageCode.MusicLib:
                    UIStartUpLibSelectComboBox.SelectedItem = "音乐库";
                    break;
                case Data.Enum.Base.PageCode.BookLib:
                    UIStartUpLibSelectComboBox.SelectedItem = "图书库";
                    break;
                case Data.Enum.Base.PageCode.PhotoLib:
                    UIStartUpLibSelectComboBox.SelectedItem = "照片库";
                    break;
                default:
                    UIStartUpLibSelectComboBox.SelectedItem = "主页";
                    break;
            }
        }

        private void OpenDataFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns early when GlobalData.IsLockOnlyPlayAndTips reports the play-only lock.
            if (GlobalData.IsLockOnlyPlayAndTips()) return;
            OpenFileOrFolderPathHelper.OpenPath(AppPathInfo.AppDataFolder);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order, and the first failure shows an error and returns. In that case
            // GlobalData.Config is untouched and the window stays open.
            if (Config.IsUseProxy && String.IsNullOrWhiteSpace(Config.ProxyAddress))
            {
                MessageBox.Error("启用网络代理需设置对应的地址及端口！", "错误");
                return;
            }
            // Diy mode needs an existing file. For example, an empty PlayerFile makes File.Exists
            // false and blocks the save.
            if (Config.PlayerDefault == ConfigUserPlayer.Diy && !File.Exists(Config.PlayerFile))
            {
                MessageBox.Error("指定的播放器不存在，请检查设置！", "错误");
                return;
            }
            if (Config.ReaderDefault == ConfigUserPlayer.Diy && !File.Exists(Config.ReaderFile))
            {
                MessageBox.Error("指定的阅读器不存在，请检查设置！", "错误");
                return;
            }
            if (Config.PhotoViewerDefault == ConfigUserPlayer.Diy && !File.Exists(Config.PhotoViewerFile))
            {
                MessageBox.Error("指定的在照片查看器不存在，请检查设置！", "错误");
                return;
            }
            if (Config.AutoGuaXiaoPersonMode == AutoGuaXiaoPersonMode.Tian && String.IsNullOrWhiteSpace(Config.APIKEYtianapi))
            {
                MessageBox.Error("您选择了自动刮削明星方式为天行明星档案，需在 API KEY 中填入有效的APIKEY才能生效！", "错误");
                return;
            }
            // Reverse of the label mapping. An unrecognised label leaves StartupPage at its loaded
            // value.
            switch (UIStartUpLibSelectComboBox.SelectedItem.ToString())
            {
                case "主页":
                    Config.StartupPage = Data.Enum.Base.PageCode.Home;
                    break;
                case "影视库":
                    Config.StartupPage = Data.Enum.Base.PageCode.VideoLib;
                    break;
                case "网络影视库":
                    Config.StartupPage = Data.Enum.Base.PageCode.WebVideoLib;
                    break;
                case "音乐库":
                    Config.StartupPage = Data.Enum.Base.PageCode.MusicLib;
                    break;
                case "图书库":
                    Config.StartupPage = Data.Enum.Base.PageCode.BookLib;
                    break;
                case "照片库":
                    Config.StartupPage = Data.Enum.Base.PageCode.PhotoLib;
                    break;
                default:
                    break;
            }
            // Snapshot of the current global config, taken before it is replaced, so
            // ApplyConfigAsync can compare the old values with the new ones.
            var oldConfig = (AppConfig)GlobalData.Config.Clone();
            // A second clone keeps later edits in this still-open window from reaching the global
            // config until the next Save.
            GlobalData.Config = (AppConfig)Config.Clone();
            // The new config is applied before it is written. If Save throws, the new values stay
            // in GlobalData.Config and only the error box reports it.
            GlobalData.ApplyConfigAsync(oldConfig);
            try
            {
                GlobalData.Save();
                MessageBox.Success("配置保存成功！", "成功");
            }
            catch (Exception ee)
            {
                MessageBox.Error("配置保存失败！\n" + ee.GetAllMessages(), "失败");
            }
        }

        private void UISelectPlayerBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = SelectExeFile("播放器");
            // SelectExeFile returns an empty string on cancel or a wrong extension. File.Exists is
            // false for that, so the text box and Config keep their previous values.
            if (File.Exists(result))
            {
                UISelectPlayerTxt.Text = result;
                Config.PlayerFile = result;
            }
        }
        private void UISelectReaderBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = SelectExeFile("阅读器");
            if (File.Exists(result))
            {
                UISelectReaderTxt.Text = result;
                Config.ReaderFile = result;
            }
        }
        private void UISelectPhotoViewerBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = SelectExeFile("照片查看器");
            if (File.Exists(result))
            {
                UISelectPhotoViewerTxt.Text = result;
                Config.PhotoViewerFile = result;
            }
        }

        /// <summary>
        /// Opens a file dialog filtered to exe. The extension check lowercases the path, so
        /// "Player.EXE" passes. The title is used only in the error message.
        /// </summary>
        private string SelectExeFile(string title)
        {
            if (DialogHelper.ShowOpenFileDialog(out string path, new string[] { "exe" }, "选择文件", ""))
            {
                if (!path.ToLower().EndsWith(".exe"))
                {
                    MessageBox.Error($"请选择正确的{title}文件！", "错误");
                    return "";
                }
                else
                {
                    return path;
                }
            }
            else
            {
                return "";
            }
        }

        private void BackupButton_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalData.IsLockOnlyPlayAndTips()) return;
            if (DialogHelper.ShowFolderDialog(out string path, "选择文件夹", ""))
            {
                // The zip runs inside a wait dialog. Any exception is caught and shown in full
                // through ToString.
                UserControl.Dialog.ShowWaitDialog(() =>
                {
                    try
                    {
                        // The file name ends in a 14-digit local timestamp (yyyyMMddHHmmss), and
                        // the folder is joined with a backslash.
                        var exportFile = path + "\\" + $"易影视数据库备份{DateTime.Now.ToString("yyyyMMddHHmmss")}.zip";
                        SharpZipHelper.ZipFolder(exportFile, AppPathInfo.AppDataFolder);
                        MessageBox.Success("导出成功，备份文件路径：" + exportFile);
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Error(ee.ToString());
                    }
                }, this, "正在导出数据，请稍后！");
            }
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Window window = new AboutWindow();
            window.Owner = this;
            window.ShowDialog();
        }

        private void UICoustomLyricStyleBtn_Click(object sender, RoutedEventArgs e)
        {
            //音乐页还没打开过时音乐配置尚未读取
            GlobalData.MusicConfig ??= MediaCenter.MusicCenter.ReadMusicConfig();
            // The lyric settings dialog opens modally only after the line above has ensured
            // MusicConfig is loaded.
            System.Windows.Window window = new LyricSettingWindow();
            window.Owner = this;
            window.ShowDialog();
        }

        /// <summary>
        /// Passing an item opens the dialog to edit it, and null opens it for a new entry. The
        /// method returns null unless the dialog's VM reports IsSave.
        /// </summary>
        CustomFileOpenTypeItem AddOrEditCustomFileOpenTypeItem(CustomFileOpenTypeItem? customFileOpenTypeItem = null)
        {
            var w = new AddOrEditCustomFileOpenTypeWindow(customFileOpenTypeItem) { Owner = this };
            w.ShowDialog();
            if (!w.VM.IsSave)
                return null;
            return w.VM.CurrentObject;
        }

        private void UIAddBookReadCustomOpenItem_Clike(object sender, RoutedEventArgs e)
        {
            var result = AddOrEditCustomFileOpenTypeItem();
            if (result != null)
                Config.BookCustomOpenTypeList.Add(result);
        }

        private void UIEditBookReadCustomOpenItem_Clike(object sender, RoutedEventArgs e)
        {
            if (UIBookCustomOpenTypeDataGrid.SelectedItem is CustomFileOpenTypeItem item)
            {
                var result = AddOrEditCustomFileOpenTypeItem(item);
                if (result != null)
                {
                    // The old entry is removed and the result is inserted at index 0, so an edited
                    // entry moves to the top of the list.
                    Config.BookCustomOpenTypeList.Remove(item);
                    Config.BookCustomOpenTypeList.Insert(0, result);
                }
            }
        }

        private void UIDeleteBookReadCustomOpenItem_Clike(object sender, RoutedEventArgs e)
        {
            if (UIBookCustomOpenTypeDataGrid.SelectedItem is CustomFileOpenTypeItem item)
            {
                // Does nothing when no row is selected or the selection is not a
                // CustomFileOpenTypeItem.
                Config.BookCustomOpenTypeList.Remove(item);
            }
        }
    }
}
