// 替身（stand-in）：z440.atl.core 包（程序集 ATL，命名空间 ATL）的 Track 与 LyricsInfo。
// 读写交给 TagLibSharp：构造时读出标签与音频属性，Save 时重新打开文件，只写回被改过的字段。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ATL
{
    /// <summary>
    /// 歌词
    /// </summary>
    public class LyricsInfo
    {
        /// <summary>不带时间轴的歌词文本（LRC 文本也存放在这里）</summary>
        public string UnsynchronizedLyrics { get; set; } = "";
    }

    /// <summary>
    /// 一个音轨：音频文件的标签与属性，或 CUE 索引中的一轨
    /// </summary>
    public class Track
    {
        private const string LyricsField = "LYRICS";

        private readonly string path;
        private Snapshot loaded;

        /// <summary>
        /// 读取音频文件的标签与属性；TagLib 不认识的格式得到空标签
        /// </summary>
        public Track(string path)
        {
            this.path = path;
            try
            {
                using var file = TagLib.File.Create(path);
                Read(file);
            }
            catch (TagLib.UnsupportedFormatException)
            {
            }
            catch (TagLib.CorruptFileException)
            {
            }
            loaded = TakeSnapshot();
        }

        /// <summary>CUE 索引中的一轨（不对应单独的文件）</summary>
        internal Track()
        {
        }

        public string Title { get; set; } = "";
        public string Album { get; set; } = "";
        public string Artist { get; set; } = "";
        public string AlbumArtist { get; set; } = "";
        public string Composer { get; set; } = "";
        public string Genre { get; set; } = "";
        /// <summary>注释</summary>
        public string Description { get; set; } = "";
        public int Year { get; set; }
        public int? TrackNumber { get; set; }

        /// <summary>比特率（kbps）</summary>
        public int Bitrate { get; internal set; }
        /// <summary>采样率（Hz）</summary>
        public double SampleRate { get; internal set; }
        /// <summary>时长（秒）</summary>
        public int Duration { get; internal set; }

        /// <summary>歌词</summary>
        public LyricsInfo Lyrics { get; } = new LyricsInfo();

        /// <summary>嵌入的图片；增删后 Save 写回文件</summary>
        public IList<PictureInfo> EmbeddedPictures { get; } = new List<PictureInfo>();

        /// <summary>其他字段；文件有歌词时含 "LYRICS"，移除它后 Save 会清除文件中的歌词</summary>
        public IDictionary<string, string> AdditionalFields { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 把改过的字段写回文件；写入失败时抛出异常
        /// </summary>
        public bool Save()
        {
            if (path == null)
                throw new InvalidOperationException("CUE 索引中的音轨没有可写的文件");

            string lyrics = Lyrics.UnsynchronizedLyrics ?? "";
            if (loaded.HadLyricsField && !AdditionalFields.ContainsKey(LyricsField) && lyrics == loaded.Lyrics)
                lyrics = "";

            using (var file = TagLib.File.Create(path))
            {
                // 没有可写标签的格式（如 WAV、MP3）先建 ID3v2 标签
                if (file is TagLib.Mpeg.AudioFile || file is TagLib.Riff.File)
                    file.GetTag(TagLib.TagTypes.Id3v2, true);
                var tag = file.Tag;

                if (Title != loaded.Title) tag.Title = NullIfEmpty(Title);
                if (Album != loaded.Album) tag.Album = NullIfEmpty(Album);
                if (Artist != loaded.Artist) tag.Performers = ToValues(Artist);
                if (AlbumArtist != loaded.AlbumArtist) tag.AlbumArtists = ToValues(AlbumArtist);
                if (Composer != loaded.Composer) tag.Composers = ToValues(Composer);
                if (Genre != loaded.Genre) tag.Genres = ToValues(Genre);
                if (Description != loaded.Description) tag.Comment = NullIfEmpty(Description);
                if (Year != loaded.Year) tag.Year = (uint)Math.Max(0, Year);
                if (TrackNumber != loaded.TrackNumber) tag.Track = (uint)Math.Max(0, TrackNumber ?? 0);
                if (lyrics != loaded.Lyrics) tag.Lyrics = NullIfEmpty(lyrics);
                if (EmbeddedPictures.Count != loaded.Pictures.Length
                    || EmbeddedPictures.Where((p, i) => !ReferenceEquals(p, loaded.Pictures[i])).Any())
                    tag.Pictures = EmbeddedPictures.Select(p => p.ToTagLib()).ToArray();

                file.Save();
            }

            Lyrics.UnsynchronizedLyrics = lyrics;
            if (lyrics.Length > 0) AdditionalFields[LyricsField] = lyrics;
            else AdditionalFields.Remove(LyricsField);
            loaded = TakeSnapshot();
            return true;
        }

        private void Read(TagLib.File file)
        {
            var tag = file.Tag;
            bool id3 = (file.TagTypesOnDisk & (TagLib.TagTypes.Id3v1 | TagLib.TagTypes.Id3v2)) != 0;

            Title = Text(tag.Title, id3);
            Album = Text(tag.Album, id3);
            Artist = Text(Join(tag.Performers), id3);
            AlbumArtist = Text(Join(tag.AlbumArtists), id3);
            Composer = Text(Join(tag.Composers), id3);
            Genre = Text(Join(tag.Genres), id3);
            Description = Text(tag.Comment, id3);
            Year = (int)Math.Min(tag.Year, int.MaxValue);
            TrackNumber = tag.Track > 0 ? (int)tag.Track : null;
            Lyrics.UnsynchronizedLyrics = Text(tag.Lyrics, id3);
            if (Lyrics.UnsynchronizedLyrics.Length > 0)
                AdditionalFields[LyricsField] = Lyrics.UnsynchronizedLyrics;
            foreach (var picture in tag.Pictures ?? Array.Empty<TagLib.IPicture>())
            {
                if (picture?.Data != null && picture.Data.Count > 0)
                    EmbeddedPictures.Add(new PictureInfo(picture.Data.Data, picture.Type));
            }

            var properties = file.Properties;
            if (properties != null)
            {
                Bitrate = properties.AudioBitrate;
                SampleRate = properties.AudioSampleRate;
                Duration = (int)Math.Round(properties.Duration.TotalSeconds);
            }
        }

        /// <summary>
        /// ID3 中按 ISO-8859-1 存放的文本，实际常是其他编码的字节：按 Settings.DefaultTextEncoding 重新解码，
        /// 字节不是该编码的合法序列时保留原文
        /// </summary>
        private static string Text(string value, bool id3)
        {
            if (string.IsNullOrEmpty(value)) return "";
            var encoding = Settings.DefaultTextEncoding;
            if (!id3 || encoding == null || encoding.CodePage == Encoding.Latin1.CodePage) return value;
            if (value.Any(c => c > '\u00FF') || !value.Any(c => c >= '\u0080')) return value;
            try
            {
                var strict = Encoding.GetEncoding(encoding.CodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
                return strict.GetString(Encoding.Latin1.GetBytes(value));
            }
            catch (DecoderFallbackException)
            {
                return value;
            }
        }

        private static string Join(string[] values) =>
            values == null ? "" : string.Join("/", values.Where(v => !string.IsNullOrEmpty(v)));

        private static string[] ToValues(string value) =>
            string.IsNullOrEmpty(value) ? Array.Empty<string>() : new[] { value };

        private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;

        private Snapshot TakeSnapshot() => new Snapshot
        {
            Title = Title, Album = Album, Artist = Artist, AlbumArtist = AlbumArtist, Composer = Composer,
            Genre = Genre, Description = Description, Year = Year, TrackNumber = TrackNumber,
            Lyrics = Lyrics.UnsynchronizedLyrics ?? "",
            HadLyricsField = AdditionalFields.ContainsKey(LyricsField),
            Pictures = EmbeddedPictures.ToArray(),
        };

        /// <summary>上次读出或写入文件的值，Save 据此只写改过的字段</summary>
        private sealed class Snapshot
        {
            public string Title, Album, Artist, AlbumArtist, Composer, Genre, Description, Lyrics;
            public int Year;
            public int? TrackNumber;
            public bool HadLyricsField;
            public PictureInfo[] Pictures;
        }
    }
}
