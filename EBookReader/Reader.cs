/*
 * Turns a book file path into a BookInfo. GetFileInfo first sets the extension and a title taken
 * from the file name, then adds file-system size and last access time. It then uses
 * GetBookFileType to pick ReadEpub or ReadComic, which overwrite fields with what they find inside
 * the file. Both readers pass cover data to SaveCover, which writes it under CoverFolder with a
 * name hashed from the book path and returns that path as PosterUrl. GetFileInfo catches any
 * exception from these steps and passes it out with the partly filled info, so callers get an
 * object back even on failure.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using EBookReader.Entish;
using EBookReader.Model;
using SharpCompress.Archives;
using VersOne.Epub;
using VersOne.Epub.Schema;

namespace EBookReader;

/// <summary>
/// 图书文件读取器
/// </summary>
public static class Reader
{
    /// <summary>
    /// 漫画压缩包的扩展名
    /// </summary>
    private static readonly string[] ComicExtensions = { "ZIP", "RAR", "7Z", "TAR", "CBZ", "CBR", "CB7", "CBT" };

    /// <summary>
    /// 可作为漫画封面的图片扩展名
    /// </summary>
    private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp" };

    /// <summary>
    /// 封面图片的保存目录
    /// </summary>
    public static string CoverFolder { get; set; } = Path.Combine(Path.GetTempPath(), "EBookReader", "Covers");

    /// <summary>
    /// 根据扩展名判断图书文件的种类
    /// </summary>
    /// <param name="path">文件路径</param>
    public static BookFileType GetBookFileType(string path)
    {
        // The comparison is against upper-case values, which works because GetExtension has
        // already upper-cased the text; e.g. "a/b.cbz" gives "CBZ" and so Comic, while a path with
        // no extension gives "" and so Other.
        var ext = GetExtension(path);
        if (ext == "EPUB") return BookFileType.Epub;
        return ComicExtensions.Contains(ext) ? BookFileType.Comic : BookFileType.Other;
    }

    /// <summary>
    /// 读取图书文件信息。总是返回信息（至少有扩展名与标题），读取失败时异常从 <paramref name="exception"/> 返回
    /// </summary>
    /// <param name="path">图书文件路径</param>
    /// <param name="exception">读取中出现的异常，成功时为 null</param>
    public static BookInfo GetFileInfo(string path, out Exception exception)
    {
        // Extension and title are set before the try, so they survive any failure below; a null
        // path gives empty strings here, and the FileInfo constructor then throws inside the try.
        exception = null;
        var info = new BookInfo
        {
            FileExtension = GetExtension(path),
            Title = Path.GetFileNameWithoutExtension(path ?? "") ?? "",
        };
        try
        {
            var file = new FileInfo(path);
            // Checking Exists up front turns a missing file into an exception whose message names
            // the path; the catch then leaves only extension and title filled.
            if (!file.Exists) throw new FileNotFoundException($"图书文件不存在：{path}", path);
            info.FileLength = file.Length;
            info.LastAccessTime = file.LastAccessTime;

            // Other has no case, so those files keep only the file-system fields.
            switch (GetBookFileType(path))
            {
                case BookFileType.Epub:
                    // The full path is passed on because SaveCover hashes this string, so relative
                    // and absolute spellings of one file map to the same cover name.
                    ReadEpub(file.FullName, info);
                    break;
                case BookFileType.Comic:
                    ReadComic(file.FullName, info);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Fields set before the failure are kept; e.g. a damaged EPUB still returns its length
            // and access time together with the exception.
            exception = ex;
        }
        return info;
    }

    /// <summary>
    /// 读取 EPUB 的元数据与封面
    /// </summary>
    private static void ReadEpub(string path, BookInfo info)
    {
        using EpubBookRef book = EpubReader.OpenBook(path);
        // Schema, Package or Metadata may be null, and then author, translator, press, genre, ISBN
        // and year keep their empty or zero defaults.
        var metadata = book.Schema?.Package?.Metadata;

        // Title and intro replace the file-name defaults only when they are not blank; StripHtml
        // removes markup from the intro.
        if (!string.IsNullOrWhiteSpace(book.Title)) info.Title = book.Title.Trim();
        if (!string.IsNullOrWhiteSpace(book.Description)) info.Intro = StripHtml(book.Description);

        if (metadata != null)
        {
            // Creators are sorted into translators or authors by role, while contributors only
            // ever add translators, so a contributor with any other role is dropped.
            var translators = new List<string>();
            var authors = new List<string>();
            foreach (var creator in metadata.Creators)
            {
                if (string.IsNullOrWhiteSpace(creator.Creator)) continue;
                (IsTranslator(metadata, creator.Role, creator.Id) ? translators : authors).Add(creator.Creator.Trim());
            }
            foreach (var contributor in metadata.Contributors)
            {
                if (!string.IsNullOrWhiteSpace(contributor.Contributor) && IsTranslator(metadata, contributor.Role, contributor.Id))
                    translators.Add(contributor.Contributor.Trim());
            }
            // Names are trimmed before Distinct, so an exact repeat such as one name listed twice
            // collapses, but names that differ in case stay separate.
            info.Author = string.Join("/", authors.Distinct());
            info.Translator = string.Join("/", translators.Distinct());
            // Null or blank entries are filtered out before joining, so the result has no empty
            // segments such as "A//B".
            info.Press = string.Join("/", metadata.Publishers.Select(i => i.Publisher?.Trim()).Where(i => !string.IsNullOrEmpty(i)).Distinct());
            info.Genre = string.Join(";", metadata.Subjects.Select(i => i.Subject?.Trim()).Where(i => !string.IsNullOrEmpty(i)).Distinct());
            info.ISBN = GetIsbn(metadata);
            info.Year = GetYear(metadata);
        }

        // Content or its cover may be null, and then PosterUrl stays empty.
        var coverRef = book.Content?.Cover;
        if (coverRef != null)
        {
            byte[] cover = coverRef.ReadContent();
            // Null or zero-length cover content writes no file.
            if (cover is { Length: > 0 })
            {
                // The extension comes from the cover's key first; only a key without one falls
                // back to the MIME type, and any unlisted type becomes .jpg.
                var ext = Path.GetExtension(coverRef.Key);
                if (string.IsNullOrEmpty(ext)) ext = GetImageExtension(coverRef.ContentMimeType);
                info.PosterUrl = SaveCover(path, ext, stream => stream.Write(cover, 0, cover.Length));
            }
        }
    }

    /// <summary>
    /// 读取漫画压缩包：封面为按名称排序的第一张图片
    /// </summary>
    private static void ReadComic(string path, BookInfo info)
    {
        // The archive stays open until the method returns, which the write callback below relies
        // on, because SaveCover runs it inside this using scope.
        using var archive = ArchiveFactory.OpenArchive(path);
        // Entries count as images by lower-cased extension and are sorted ordinally ignoring case
        // by full key, so "Vol1/01.JPG" comes before "vol1/02.png" but "10.jpg" also comes before
        // "2.jpg"; directories and null keys are skipped.
        var first = archive.Entries
            .Where(i => !i.IsDirectory && i.Key != null && ImageExtensions.Contains(Path.GetExtension(i.Key).ToLowerInvariant()))
            .OrderBy(i => i.Key, StringComparer.OrdinalIgnoreCase)
            .FirstOrDefault();
        // An archive with no image entries leaves PosterUrl empty.
        if (first == null) return;
        info.PosterUrl = SaveCover(path, Path.GetExtension(first.Key), stream =>
        {
            using var entryStream = first.OpenEntryStream();
            entryStream.CopyTo(stream);
        });
    }

    /// <summary>
    /// 角色是否为译者：EPUB2 的 opf:role，或 EPUB3 以 refines 指向的 role 元数据
    /// </summary>
    private static bool IsTranslator(EpubMetadata metadata, string role, string id)
    {
        // EPUB2 form: the role is set directly on the element.
        if (string.Equals(role, "trl", StringComparison.OrdinalIgnoreCase)) return true;
        if (string.IsNullOrEmpty(id)) return false;
        // EPUB3 form: a meta item whose refines is "#" plus the element id, whose property is role
        // and whose content is trl; e.g. a creator with id "c2" matches refines "#c2".
        return metadata.MetaItems.Any(i => i.Refines == "#" + id
                                           && string.Equals(i.Property, "role", StringComparison.OrdinalIgnoreCase)
                                           && string.Equals(i.Content?.Trim(), "trl", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// 从标识符中取 ISBN
    /// </summary>
    private static string GetIsbn(EpubMetadata metadata)
    {
        // The first qualifying identifier in order wins. The "urn:isbn:" prefix is checked before
        // the scheme attribute and is cut off, so "urn:isbn:X" gives "X".
        foreach (var identifier in metadata.Identifiers)
        {
            var value = identifier.Identifier?.Trim() ?? "";
            if (value.StartsWith("urn:isbn:", StringComparison.OrdinalIgnoreCase))
                return value.Substring("urn:isbn:".Length);
            if (string.Equals(identifier.Scheme, "ISBN", StringComparison.OrdinalIgnoreCase))
                return value;
        }
        // When no identifier qualifies the result is an empty string, the same as the BookInfo
        // default.
        return "";
    }

    /// <summary>
    /// 从日期中取出版年份：优先出版日期，否则第一个日期
    /// </summary>
    private static int GetYear(EpubMetadata metadata)
    {
        // A date whose event is publication is preferred; otherwise the first date is used,
        // whatever its event.
        var date = metadata.Dates.FirstOrDefault(i => string.Equals(i.Event, "publication", StringComparison.OrdinalIgnoreCase))
                   ?? metadata.Dates.FirstOrDefault();
        // The first run of four digits anywhere in the text is taken, so "2015-03-01" and "March
        // 2015" both give 2015; a missing date, or one with no four digits in a row, gives 0.
        var match = Regex.Match(date?.Date ?? "", @"\d{4}");
        return match.Success ? int.Parse(match.Value) : 0;
    }

    /// <summary>
    /// 保存封面到 <see cref="CoverFolder"/>，文件名由图书路径决定（同一本书覆盖保存）
    /// </summary>
    /// <returns>封面文件路径</returns>
    private static string SaveCover(string bookPath, string extension, Action<Stream> write)
    {
        Directory.CreateDirectory(CoverFolder);
        // The first 16 hex characters of the SHA-256 of the book path give a stable name, so
        // reading the same book again overwrites its earlier cover instead of adding a file; a
        // different extension for the same book gives a second file.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(bookPath)))[..16];
        // An empty extension falls back to .jpg; any other is lower-cased, e.g. ".PNG" becomes
        // ".png".
        var coverPath = Path.Combine(CoverFolder, hash + (string.IsNullOrEmpty(extension) ? ".jpg" : extension.ToLowerInvariant()));
        // File.Create truncates an existing file. The using closes the stream before the path is
        // returned, and also when the callback throws, in which case the exception reaches
        // GetFileInfo.
        using (var stream = File.Create(coverPath))
            write(stream);
        return coverPath;
    }

    /// <summary>
    /// 由 MIME 类型取图片扩展名
    /// </summary>
    private static string GetImageExtension(string mimeType) => mimeType?.ToLowerInvariant() switch
    {
        "image/png" => ".png",
        "image/gif" => ".gif",
        "image/webp" => ".webp",
        "image/bmp" => ".bmp",
        _ => ".jpg",
    };

    /// <summary>
    /// 去掉简介中的 HTML 标签
    /// </summary>
    private static string StripHtml(string html)
    {
        // br, </p> and </div> tags become newlines before every other tag is removed, so paragraph
        // breaks survive. Entities are decoded last, so an encoded "&lt;" stays as text instead of
        // being removed as a tag.
        var text = Regex.Replace(html, @"<(br|/p|/div)\s*/?>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, "<[^>]+>", "");
        return WebUtility.HtmlDecode(text).Trim();
    }

    /// <summary>
    /// 大写、不带点的扩展名
    /// </summary>
    private static string GetExtension(string path) => Path.GetExtension(path ?? "").TrimStart('.').ToUpperInvariant();
}
