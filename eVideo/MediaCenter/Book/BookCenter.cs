/*
 * Helper routines for book records: picking a book file, filling a Book from the metadata the
 * reader library extracts, and opening a book in a custom app, a configured reader or the shell
 * default. They also load and save the list of bookcase names as JSON. GetFileInfoByFile writes
 * directly into the Book it is given, so callers see the changes on their own instance. The
 * bookcase list lives in a single JSON file whose path comes from AppPathInfo, and both its load
 * and its save swallow any exception.
 */
using EBookReader;
using eVideo.Server;
using eVideo.Server.Models;
using System.Collections.ObjectModel;
using eVideo.Tools.Helper;
using EBookReader.Model;
using EBookReader.Entish;
using System;
using eVideo;
using eVideo.Data.Model;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using TMDbLib.Client;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using eVideo.Tools.Extension;
using eVideo.Tools;
using CommunityToolkit.Mvvm.Input;
using System.Web;
using static eVideo.Server.Db;
using SqlSugar;
using System.Text;
using Encoding = System.Text.Encoding;
using Application = System.Windows.Application;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.MediaCenter;
/// <summary>
/// 图书中心静态类
/// </summary>
static class BookCenter
{
    /// <summary>
    /// 打开文件选取对话框
    /// </summary>
    /// <returns></returns>
    internal static bool OpenSelectFileDialog(out string path)
    {
        return DialogHelper.ShowOpenFileDialog(out path, GlobalConstValue.BookExtend, "选择文件", "");
    }

    /// <summary>
    /// 通过文件读取图书文件信息
    /// </summary>
    /// <param name="book"></param>
    /// <param name="showTipsMsgBox"></param>
    /// <exception cref="Exception"></exception>
    internal static void GetFileInfoByFile(Book book, bool showTipsMsgBox)
    {
        // Throws unless the file exists, so every later step can rely on a path that is really
        // there.
        if (!File.Exists(book.Path)) throw new Exception("图书文件路径不能为空！");
        // A read error comes back through ex instead of being thrown, and it is only shown to the
        // user when showTipsMsgBox is true.
        BookInfo info = Reader.GetFileInfo(book.Path, out Exception ex);
          
        book.FileExtension = info.FileExtension;
        book.Title = info.Title;
        book.FileLength = info.FileLength;
        book.LastReadTime = info.LastAccessTime;
        book.Press=info.Press;
        book.Author = info.Author;
        book.ISBN = info.ISBN;
        book.Translator=info.Translator;
        // Semicolons and commas become slashes so every genre uses the same '/' separator, e.g.
        // "Fiction;History,Art" becomes "Fiction/History/Art"; a null genre becomes an empty
        // string.
        book.Genre = info.Genre?.Replace(";","/").Replace(",","/")??""; 
        book.Image = info.PosterUrl;
        book.Intro=info.Intro;
        book.Year = info.Year; 
        // Archive and comic-archive formats are tagged as comics by appending 漫画, or by using it
        // alone when the genre is blank, e.g. "Action" becomes "Action/漫画". The labels are
        // uppercase, so they only match an extension stored in that form.
        switch (book.FileExtension)      //漫画
        {
            case "ZIP":
            case "RAR":
            case "TAR":
            case "7Z":
            case "CB7":
            case "CBT":
            case "CBR":
            case "CBZ":
                book.Genre = string.IsNullOrWhiteSpace(book.Genre) ? "漫画" : book.Genre + "/漫画";
                break;
        }
        if (showTipsMsgBox)
        {
            if (ex != null)
                MessageBox.Error(ex.GetAllMessages());
            else
                MessageBox.Success("已从文件获取数据！");
        }
    }
    /// <summary>
    /// 调用系统默认程序阅读
    /// </summary>
    /// <param name="book"></param>
    /// <param name="showThrowMsgBox"></param>
    public static void ReaderUseDefaultApp(Book book,bool showThrowMsgBox=true)
    {
        try
        {
            var path = book.Path;
            // Relative paths are resolved against the current working directory so the external
            // program receives an absolute path.
            if (!Path.IsPathRooted(path))
                path = Path.GetFullPath(path);
            //优先自定义app打开
            if (GlobalData.Config.BookCustomOpenTypeList.Any())
            {
                // Path.GetExtension keeps the leading dot, so a configured extension must include
                // it to match; the comparison ignores case, e.g. ".EPUB" matches ".epub".
                var v= Path.GetExtension(path);
                var item = GlobalData.Config.BookCustomOpenTypeList
                    .FirstOrDefault(i => i.Extends.Any(a => a.Equals(v, StringComparison.OrdinalIgnoreCase)));
                // If no rule matches or the rule's app is missing, control falls through to the
                // normal reader choice below; the path is quoted so a path with spaces arrives as
                // one argument.
                if (item!=null && File.Exists(item.AppPath))
                {
                    ProcessStartHelper.Run(item.AppPath, $"\"{path}\"", true);
                    return;
                }
            }
            if (File.Exists(path))
            {
                // A user-chosen reader is used only when the setting is Diy and its executable
                // exists; otherwise the file is opened through the shell's file association.
                if (GlobalData.Config.ReaderDefault == ConfigUserPlayer.Diy && File.Exists(GlobalData.Config.ReaderFile))   
                    ProcessStartHelper.Run(GlobalData.Config.ReaderFile, $"\"{path}\"", true);
                else
                    ProcessStartHelper.Run($"\"{path}\"", true);
            }
            else
            {
                // A path longer than 256 characters is still handed to the shell instead of being
                // reported as missing.
                if (path.Length > 256)
                    ProcessStartHelper.Run($"\"{path}\"", true);
                else
                    MessageBox.Error("图书文件不存在或已删除！", "打开失败");
            }
        }
        catch (Exception ex)
        {
            // Errors from starting a process are shown only when showThrowMsgBox is true;
            // otherwise they are dropped silently.
            if(showThrowMsgBox)
               MessageBox.Error(ex.ToString());
        }
    }
    /// <summary>
    /// 获取本地书架配置
    /// </summary>
    /// <returns></returns>
    public static ObservableCollection<string> GetBookCase()
    {
        try
        {
            return JsonConvert.DeserializeObject<ObservableCollection<string>>(File.ReadAllText(AppPathInfo.GetBookCaseJsonPath()));

        }
        catch (Exception e)
        { }
        // A missing or unparsable file falls back to the default bookcase names, split on '/' into
        // eight entries.
        return new ObservableCollection<string>("文学/小说/课程/历史/科学/艺术/设计/漫画".Split('/'));
    }
    /// <summary>
    /// 保存本地书架配置
    /// </summary>
    /// <param name="bookCase"></param>
    public static void SaveBookCase(ObservableCollection<string> bookCase)
    {
        try
        {
            var v= JsonConvert.SerializeObject(bookCase);
            // Write errors are swallowed, so the caller gets no sign that the save failed.
            File.WriteAllText(AppPathInfo.GetBookCaseJsonPath(), v);
        }
        catch (Exception e)
        { }

    }
}
