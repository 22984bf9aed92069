/*
 * Scans every enabled book folder for files with book extensions and adds each new file to the
 * book database, all inside a cancellable dialog whose title shows progress. Folders are scanned
 * one after another, each with its own ScanClient; every file it reports goes to Insert, which
 * skips paths already stored, reads metadata, saves the record and copies its cover to a poster
 * path keyed by the new ID. A message shown at the end says whether the scan was cancelled or
 * finished.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server;
using static eVideo.Server.Db;
using eVideo.Server.LiteDb;
using eVideo.Server.Models;
using eVideo.Tools;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.Dialogs.Controls;
using System;
using System.IO;
using System.Linq;

namespace eVideo.MediaCenter
{
    public class ScanBook
    {
        internal void Star()
        {
            Dialog.ShowCancelDialog((cancelToken, title) =>
            {
                title.SetTitle("正在加载图书目录！");


                var folders = FolderManager.GetFolderManagerItems(MediaType.Book);
                // With no folder list, or no enabled folder, the user is told and nothing is
                // scanned.
                if (folders == null || !folders.Any(i => i.IsEnable))
                {
                    GlobalData.ShowMainWindowGrowlMessage("请添加或启用目录后进行扫描！", MessageboxImageType.Info);

                    return;
                }


                if (folders != null && folders.Count > 0)
                {
                    // One option object serves every folder; its per-file action is set inside the
                    // loop.
                    var scanClientOption = new ScanClientOption(MediaType.Book, ScanMode.File, null, GlobalConstValue.BookExtend, cancelToken);
                    foreach (var item in folders)
                    {
                        if (cancelToken.IsCancellationRequested)
                            break;

                        if (item.IsEnable)
                        {
                            // Reassigned for each enabled folder so the closure captures that
                            // folder's IsPrivate flag.
                            scanClientOption.ScanedContinueWithAction = (p) =>
                            {
                                title.SetTitle("正在加载：" + Path.GetFileName(p));

                                Insert(p, item.IsPrivate);
                            };
                            using var scanClient = new ScanClient(scanClientOption);
                            // Blocks the dialog's worker until the whole tree under this folder
                            // has been walked.
                            scanClient.Star(new string[] { item.FolderPath }).Wait();
                        }
                    }
                }

                if (cancelToken.IsCancellationRequested)
                    GlobalData.ShowMainWindowGrowlMessage("扫描已取消！", MessageboxImageType.Info);
                else
                    GlobalData.ShowMainWindowGrowlMessage("扫描完成，手动刷新页面后查看！", MessageboxImageType.Success);

            }, System.Windows.Application.Current.MainWindow);
        }

        private void Insert(string path, bool isPrivate)
        {
            lock (BookDb.locker)
                if (BookDb.GetQueryable().Where(i => i.Path == path).Any())
                    return;

            Book book = new()
            {
                Path = path,
                IsPrivate = isPrivate,
            };
            try
            {
                // Metadata failures are ignored, so the book is still stored with just its path
                // and privacy flag.
                BookCenter.GetFileInfoByFile(book, false);
            }
            catch
            {

            }
            lock (BookDb.locker)
            {
                // The Image read before the insert is put back onto the entity returned by
                // ExecuteReturnEntity.
                var img = book.Image;
                book = BookDb.GetInsertable(book).ExecuteReturnEntity();
                book.Image = img;
                if (!string.IsNullOrWhiteSpace(book.Image))
                {
                    try
                    {
                        // The poster path depends on the ID assigned by the insert, so this must
                        // follow it; the image is only copied when it is not already at that path.
                        var savepath = AppPathInfo.GetBookItemPosterPathByID(book.ID);
                        if (savepath != book.Image)
                            ImageHelper.SaveToSkia(book.Image, savepath, GlobalData.Config.IsZipCover, false);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
