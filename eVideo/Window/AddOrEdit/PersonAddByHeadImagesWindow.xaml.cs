/*
 * Bulk import and export of person head images, each run inside a cancellable dialog. Import scans
 * a chosen folder for .jpg and .png files and treats each file name as a person name. Export walks
 * the stored persons and copies their existing poster files out under each person's name. A third
 * button opens the head image folder.
 */
using eVideo.Data;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.Dialogs.Controls;
using HandyControl.Controls;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    public partial class PersonAddByHeadImagesWindow : HandyControl.Controls.Window
    {
        public PersonAddByHeadImagesWindow()
        {
            InitializeComponent();
        }

        private void UIImportHeadImageWithAdd_Click(object sender, RoutedEventArgs e)
        {
            if (!DialogHelper.ShowFolderDialog(out string folder, "选择文件夹", ""))
            {
                return;
            }
            eVideo.UserControl.Dialog.ShowCancelDialog(async (cancel, title) =>
            {
                string headImageFolder = AppPathInfo.PersonImageHeadFolder;
                // The callback handles each matched file. The name without extension, e.g. Name
                // from D:\in\Name.png, is resolved through PersonDb, the image is copied over that
                // person's poster path, and a copy is kept in the head image folder.
                ScanClient c = new ScanClient(new ScanClientOption(Data.Enum.Base.ScanMode.File, (t) =>
                {
                    // A failure for one file is swallowed so the scan moves on to the next.
                    try
                    {
                        string f1 = Path.GetFileNameWithoutExtension(t);
                        title.SetTitle("正在加载：" + f1);
                        string f2 = AppPathInfo.GetPersonItemPosterPathByID(PersonDb.GetPersonByName(f1, true, "演员").ID);
                        File.Copy(t, f2, true);
                        string f3 = headImageFolder + Path.GetFileName(t);
                        // Comparing full paths skips the second copy when importing from the head
                        // image folder itself, where File.Copy would target its own source.
                        if (Path.GetFullPath(f3) != Path.GetFullPath(t))
                        {
                            File.Copy(t, f3, true);
                        }
                    }
                    catch
                    {

                    }
                }, new string[] { ".jpg", ".png" }, cancel));
                await c.Star(new string[] { folder });
                HandyControl.Controls.MessageBox.Info("操作完成！");
            }, this);
        }

        private void UIExportHeadImages_Click(object sender, RoutedEventArgs e)
        {
            if (!PersonDb.GetQueryable().Any())
            {
                HandyControl.Controls.MessageBox.Info("没有可以导出的内容！");
                return;
            }
            if (!DialogHelper.ShowFolderDialog(out string folder, "选择文件夹", ""))
            {
                return;
            }
            eVideo.UserControl.Dialog.ShowCancelDialog((cancel, ui) =>
            {
                // Names are appended directly to this path, so it must end with a separator.
                // Exports land in a fixed subfolder of the chosen folder.
                string f1 = Directory.CreateDirectory(folder + "\\明星图像包\\").FullName;
                PersonDb.ForEach<Person>((p) =>
                {
                    try
                    {
                        ui.SetTitle("正在导出：" + p.Name);
                        string fn1 = AppPathInfo.GetPersonItemPosterPathByID(p.ID);
                        if (File.Exists(fn1))
                        {
                            // Every export is named .jpg whatever the stored format, and
                            // overwriting is allowed, so two people with the same name leave only
                            // the later copy.
                            File.Copy(fn1, f1 + p.Name + ".jpg", true);
                        }
                    }
                    catch
                    {

                    }
                }, 300, cancel);
                HandyControl.Controls.MessageBox.Success("导出完成！");
            }, this);
        }

        private void UIOpenHeadFolder_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartHelper.Run(AppPathInfo.PersonImageHeadFolder, true);
        }
    }
}
