/*
 * Searches an online music scraper and downloads lyrics and album covers through one lazily
 * created shared instance. Every request to the scraper client is made under one lock, so manual
 * searches and automatic downloads never overlap. SearchFirstMusic builds a query from a local
 * song, picks the best match, and passes it to SaveAlbumCover and SaveLyric. Those two fetch the
 * song's details only when the search result lacks the cover address or the lyric.
 */
using eVideo.Data;
using eVideo.MediaCenter;
using ScraperLib.Model.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ScraperMusic = ScraperLib.Model.General.Object.Music;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 音乐刮削帮助类：搜索歌曲，下载歌词与专辑封面（手动搜索窗口与播放时自动下载共用一个刮削客户端）
    /// </summary>
    public class ScraperMusicHelper
    {
        private static readonly object _InstanceLocker = new object();
        private static ScraperMusicHelper _Instance;

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static ScraperMusicHelper Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists.
                // The inner ??= stops two threads that both saw null from creating two instances.
                if (_Instance == null)
                {
                    lock (_InstanceLocker)
                    {
                        _Instance ??= new ScraperMusicHelper();
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 请求锁：刮削客户端的请求头随刮削器切换，同一时间只发一个请求
        /// </summary>
        private readonly object _Locker = new object();

        private ScraperMusicHelper()
        {
            // The cast converts by numeric value, so ScraperLibMusicProvider values must line up
            // with ScraperServerProvider values. NetEasy is used when there is no config.
            ScraperClient = new ScraperLib.ScraperClient(ScraperMediaType.Music);
            //默认使用设置中自动下载所用的服务提供者
            ScraperClient.ScraperServerProvider = (ScraperServerProvider)(GlobalData.Config?.AutoScraperLibMusicDefulatProvider ?? ScraperLibMusicProvider.NetEasy);
        }

        /// <summary>
        /// 音乐刮削客户端（其 ScraperServerProvider 为当前使用的服务提供者）
        /// </summary>
        public ScraperLib.ScraperClient ScraperClient { get; }

        /// <summary>
        /// 搜索歌曲
        /// </summary>
        /// <param name="keyword">关键词（歌名、歌手）</param>
        /// <param name="isThrow">出错时是否抛出异常；为 false 时出错返回 null</param>
        /// <returns>搜索结果，没有结果时为 null</returns>
        public List<ScraperMusic> SearchMusic(string keyword, bool isThrow)
        {
            // A blank keyword returns null without a request. An empty result list is also turned
            // into null, so callers only test for null.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                return null;
            }

            try
            {
                lock (_Locker)
                {
                    var result = ScraperClient.SearchMusic(keyword.Trim());
                    return result is { Count: > 0 } ? result : null;
                }
            }
            catch
            {
                // With isThrow false, every error, network failures included, looks the same as
                // having no result.
                if (isThrow)
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// 按本地歌曲搜索，取最匹配的一首，下载其封面与歌词到临时文件
        /// </summary>
        /// <param name="music">本地歌曲</param>
        /// <param name="isGetPic">是否下载封面</param>
        /// <param name="isGetLrc">是否下载歌词</param>
        /// <param name="pic">下载到的封面文件，没有时为空</param>
        /// <param name="lrc">下载到的歌词文件，没有时为空</param>
        /// <returns>封面或歌词至少下载到一个时返回 true</returns>
        public bool SearchFirstMusic(Server.Models.Music music, bool isGetPic, bool isGetLrc, out string pic, out string lrc)
        {
            pic = "";
            lrc = "";
            if (music == null || (!isGetPic && !isGetLrc))
            {
                return false;
            }

            // Without a title, the file name is used: Path "D:\m\Hello.mp3" gives "Hello". A song
            // with neither title nor path is skipped.
            string title = string.IsNullOrWhiteSpace(music.Title)
                ? Path.GetFileNameWithoutExtension(music.Path ?? "")
                : music.Title.Trim();
            if (string.IsNullOrWhiteSpace(title))
            {
                return false;
            }

            // Blank artist names are dropped and the rest are joined by spaces: ["A", "", "B"]
            // gives "A B". Null Artists gives "".
            string artist = string.Join(" ", music.Artists?.Where(i => !string.IsNullOrWhiteSpace(i)) ?? Enumerable.Empty<string>());

            //先按“歌名 歌手”搜索，没有结果再只按歌名搜索
            var result = string.IsNullOrWhiteSpace(artist) ? null : SearchMusic($"{title} {artist}", false);
            // Searches by title alone when the title-and-artist query found nothing, or when there
            // was no artist query at all.
            result ??= SearchMusic(title, false);
            if (result == null)
            {
                return false;
            }

            // Match preference, in order: same title (ignoring case and outer spaces) with one of
            // the result's artists contained in the joined local artist string; then same title
            // only; then the first result. result is never empty here, so First cannot throw.
            // Containment lets "B" match "A B".
            var item = result.FirstOrDefault(i => string.Equals(i.Title?.Trim(), title, StringComparison.OrdinalIgnoreCase)
                                                  && (string.IsNullOrWhiteSpace(artist) || i.Artists?.Any(a => artist.Contains(a ?? "\0", StringComparison.OrdinalIgnoreCase)) == true))
                       ?? result.FirstOrDefault(i => string.Equals(i.Title?.Trim(), title, StringComparison.OrdinalIgnoreCase))
                       ?? result.First();

            if (isGetPic)
            {
                // Each part gets a fresh temporary path. The returned value is "" when that part
                // fails.
                pic = SaveAlbumCover(item, AppPathInfo.GetTempCustomExtFilePath("png"));
            }

            if (isGetLrc)
            {
                lrc = SaveLyric(item, AppPathInfo.GetTempCustomExtFilePath("lrc"));
            }

            // File.Exists("") is false, so a part that failed or was not requested counts as
            // missing. If only the lyric was saved, the method still returns true.
            return File.Exists(pic) || File.Exists(lrc);
        }

        /// <summary>
        /// 下载歌词并保存为 lrc 文件
        /// </summary>
        /// <param name="music">搜索到的歌曲</param>
        /// <param name="path">保存路径</param>
        /// <returns>保存成功返回文件路径，否则为空</returns>
        public string SaveLyric(ScraperMusic music, string path)
        {
            if (music == null || string.IsNullOrWhiteSpace(path))
            {
                return "";
            }

            // Details are fetched only when the search result has no lyric. GetMusic never throws
            // and returns the original song if the lookup fails.
            if (string.IsNullOrWhiteSpace(music.OriginalLyric))
            {
                music = GetMusic(music);
            }

            if (string.IsNullOrWhiteSpace(music?.OriginalLyric))
            {
                return "";
            }

            // The path is returned only when MusicCenter reports the write succeeded.
            return MusicCenter.WriteLrcStringToFile(music.OriginalLyric, path) ? path : "";
        }

        /// <summary>
        /// 下载专辑封面
        /// </summary>
        /// <param name="music">搜索到的歌曲</param>
        /// <param name="path">保存路径</param>
        /// <returns>保存成功返回文件路径，否则为空</returns>
        public string SaveAlbumCover(ScraperMusic music, string path)
        {
            if (music == null || string.IsNullOrWhiteSpace(path))
            {
                return "";
            }

            //有的服务提供者在取详情时才给出封面地址
            if (string.IsNullOrWhiteSpace(music.PosterUrl))
            {
                music = GetMusic(music);
            }

            // The image is first downloaded wherever ImageHelper stores it, then copied to path,
            // overwriting any existing file.
            if (string.IsNullOrWhiteSpace(music?.PosterUrl) || !ImageHelper.TryDownLoadImage(music.PosterUrl, out var file) || !File.Exists(file))
            {
                return "";
            }

            try
            {
                // A missing parent folder is created. Any IO error becomes "", matching the
                // method's other failure returns.
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.Copy(file, path, true);
                return path;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 取歌曲详情（歌词、封面），出错时返回原对象
        /// </summary>
        private ScraperMusic GetMusic(ScraperMusic music)
        {
            try
            {
                lock (_Locker)
                {
                    // Runs under the same lock as searches. A null detail result keeps the search
                    // item.
                    return ScraperClient.GetMusic(music) ?? music;
                }
            }
            catch
            {
                return music;
            }
        }
    }
}
