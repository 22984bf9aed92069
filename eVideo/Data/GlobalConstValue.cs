/*
 * Holds the application's fixed defaults: slash-separated tag lists for videos and books,
 * lowercase extension lists without dots used to classify files by media kind, the growl token for
 * main-window messages, and two computed values. The tag strings use '/' as separator, so
 * GlobalData.Init splits BookGenreDefault on '/' to seed the book genre history file. The year
 * list is built once when the class initializes: the current year Y, then Y-1 and Y-2, followed by
 * fixed decade ranges. Some extensions appear in more than one list, such as mp4 in both video and
 * music, and webm in both video and photo, so one file can match several kinds.
 */
using System;

namespace eVideo.Data
{
    /// <summary>
    /// GlobalConstValue
    /// </summary>
    class GlobalConstValue
    {

        #region Tags

        /// <summary>
        /// 默认视频类型
        /// </summary>
        internal const string VideoTypeDefault = "剧情/动作/喜剧/奇幻/动画/冒险/科幻/恐怖/犯罪/悬疑/爱情/惊悚/纪录/历史/战争/古装/武侠/情色/灾难/传记/短片/家庭/音乐/西部";
        /// <summary>
        /// 默认视频地区
        /// </summary>
        internal const string VideoRegionDefault = "中国/美国/日本/香港/英国/法国/韩国/意大利/台湾/加拿大/印度/俄罗斯/德国/泰国";
        /// <summary>
        /// 默认视频语言
        /// </summary>
        internal const string VideoLanguageDefault = "普通话/粤语/英语/日语/韩语/法语/意大利语/德语/俄罗斯语/印度语";
        /// <summary>
        /// 默认视频上映年份
        /// </summary>
        internal static readonly string VideoYearDefault = $"{DateTime.Now.Year}/{DateTime.Now.Year - 1}/{DateTime.Now.Year - 2}/2010-2020/2000-2010/1990-2000/1980-1990";
        /// <summary>
        /// 默认图书类型
        /// </summary>
        internal const string BookGenreDefault = "文学/小说/课程/历史/科学/艺术/设计/漫画";

        #endregion

        #region Const Value

        #region File

        /// <summary>
        /// 非法文件名字符
        /// </summary>
        internal const string InvalidFileNameSymbol = "\\/:*?\"<>|";
        /// <summary>
        /// 视频文件拓展名
        /// </summary>
        internal static readonly string[] VideoExtend = { "iso", "avi", "wmv", "wmp", "wm", "asf", "mpg", "mpeg", "mpe", "m1v", "m2v", "mpv2", "mp2v", "ts", "tp", "tpr", "trp", "vob", "ifo", "ogm", "ogv", "mp4", "m4v", "m4p", "m4b", "3gp", "3gpp", "3g2", "3gp2", "mkv", "rm", "ram", "rmvb", "rpm", "flv", "swf", "mov", "qt", "amr", "nsv", "dpg", "m2ts", "m2t", "mts", "dvr-ms", "k3g", "skm", "evo", "nsr", "amv", "divx", "webm", "wtv", "f4v", "mxf", "qsv", "qlv", "kux", "bdmv" };
        /// <summary>
        /// 视频播放列表文件拓展名
        /// </summary>
        internal static readonly string[] VideoPlayListExtend = { "dpl", "m3u8", "m3u" };
        /// <summary>
        /// 书籍文件拓展名
        /// </summary>
        internal static readonly string[] BookExtend = { "txt", "exe", "fb2", "html", "xml", "xhtml", "htm", "chm", "md", "rtf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "tiff", "pdf", "djvu", "ofd", "azw3", "azw4", "mobi", "epub", "cbr", "cbz", "cbt", "cb7", "rar", "zip", "tar", "7z" };
        /// <summary>
        /// 图片文件拓展名
        /// </summary>
        internal static readonly string[] ImageExtend = { "jpg", "jpeg", "png", "webp" };
        /// <summary>
        /// 相册文件拓展名
        /// </summary>
        internal static readonly string[] PhotoExtend = { "jpg", "jfif", "jpeg", "png", "webp", "webm", "bmp", "gif", "tiff", "bigtiff", "arw", "cr2", "nef", "orf", "rw2", "rwl", "srw", "psd", "psb", "svg", "svgz" };
        /// <summary>
        /// 音乐文件拓展名
        /// </summary>
        internal static readonly string[] MusicExtend = { "ape", "wav", "aac", "mp4", "m4a", "m4b", "caf", "aax", "aa", "aif", "aiff", "aifc", "dts", "dsd", "dsf", "ac3", "flac", "mid", "midi", "mp1", "mp2", "mp3", "mpc", "mpp", "mod", "ogg", "oga", "opus", "s3m", "spc", "tak", "tta", "vqf", "bwav", "bwf", "vgm", "vgz", "wv", "wma", "asf" };
        #endregion

        #region GrowlToken

        /// <summary>
        /// 主窗口弹窗消息Token
        /// </summary>
        internal const string MainWindowGrowlMsgToken = "MainWindowGrowlMsgToken";

        #endregion

        #endregion

        #region Static Variable

        /// <summary>
        /// 随机Token
        /// </summary>
        internal static string RandomToken
        {
            // Returns a new GUID on every read, formatted with "N" as 32 hexadecimal digits
            // without hyphens, so each read yields a different token.
            get { return Guid.NewGuid().ToString("N"); }
        }

        /// <summary>
        /// 视频集封面大小
        /// </summary>
        internal static System.Drawing.Size VideoItemSize
        {
            // A fresh size of 155 wide by 250 high is built on each access.
            get { return new System.Drawing.Size(155, 250); }
        }

        #endregion

    }
}
