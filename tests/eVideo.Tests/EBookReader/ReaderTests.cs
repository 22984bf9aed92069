/*
 * Builds small EPUB and CBZ archives in a temporary folder and checks what Reader.GetFileInfo
 * reads from them: metadata and cover for the EPUB, and a title from the file name plus a cover
 * image for the CBZ. A third test passes a path that does not exist. It expects the error to come
 * back through the out parameter, while the extension and title are still filled from the path.
 * The cover checks treat PosterUrl as a file path and compare its bytes with the bytes written
 * into the archive.
 */
using System.IO.Compression;
using EBookReader;

namespace eVideo.Tests.EBookReader;

public class ReaderTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test writes its archive
    /// into a temporary folder of its own.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("ebook").FullName;
    /// <summary>
    /// These bytes are written as the cover entry and later compared with the file at PosterUrl, so
    /// the test expects the cover to come out unchanged.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGD4DwABBAEAwS2OUAAAAABJRU5ErkJggg==");

    /// <summary>
    /// The using disposes the writer, which flushes and closes the entry stream before the next
    /// CreateEntry; in Create mode a ZipArchive lets only one entry be open for writing at a time.
    /// </summary>
    private static void Add(ZipArchive zip, string name, string text)
    {
        using var w = new StreamWriter(zip.CreateEntry(name).Open());
        w.Write(text);
    }

    [Fact]
    public void GetFileInfo_Epub_ReadsMetadataAndCover()
    {
        var path = Path.Combine(dir, "book.epub");
        // The archive is closed at the end of this block, so its central directory is on disk
        // before Reader opens the file.
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            Add(zip, "mimetype", "application/epub+zip");
            // container.xml names OEBPS/content.opf as the package document, which holds the
            // metadata the assertions read.
            Add(zip, "META-INF/container.xml", """<?xml version="1.0"?><container version="1.0" xmlns="urn:oasis:names:tc:opendocument:xmlns:container"><rootfiles><rootfile full-path="OEBPS/content.opf" media-type="application/oebps-package+xml"/></rootfiles></container>""");
            // Two dc:creator elements are given, and a refines meta gives the second one the role
            // trl. The test expects that one to become Translator and the other to become Author.
            // The description holds escaped HTML, and Intro is expected with the tags removed.
            // ISBN is expected without its urn:isbn: prefix, Year is the year part of dc:date, and
            // the cover is the manifest item marked cover-image.
            Add(zip, "OEBPS/content.opf", """
                <?xml version="1.0" encoding="utf-8"?>
                <package xmlns="http://www.idpf.org/2007/opf" version="3.0" unique-identifier="id">
                  <metadata xmlns:dc="http://purl.org/dc/elements/1.1/">
                    <dc:identifier id="id">urn:isbn:9787020002207</dc:identifier>
                    <dc:title>红楼梦</dc:title><dc:language>zh</dc:language>
                    <dc:creator id="a1">曹雪芹</dc:creator>
                    <dc:creator id="t1">杨宪益</dc:creator><meta refines="#t1" property="role" scheme="marc:relators">trl</meta>
                    <dc:publisher>人民文学出版社</dc:publisher><dc:subject>小说</dc:subject><dc:date>1982-03-01</dc:date>
                    <dc:description>&lt;p&gt;古典名著&lt;/p&gt;</dc:description>
                    <meta property="dcterms:modified">2024-01-01T00:00:00Z</meta>
                  </metadata>
                  <manifest>
                    <item id="nav" href="nav.xhtml" media-type="application/xhtml+xml" properties="nav"/>
                    <item id="c1" href="c1.xhtml" media-type="application/xhtml+xml"/>
                    <item id="cover" href="cover.png" media-type="image/png" properties="cover-image"/>
                  </manifest>
                  <spine><itemref idref="c1"/></spine>
                </package>
                """);
            Add(zip, "OEBPS/nav.xhtml", """<html xmlns="http://www.w3.org/1999/xhtml" xmlns:epub="http://www.idpf.org/2007/ops"><body><nav epub:type="toc"><ol><li><a href="c1.xhtml">1</a></li></ol></nav></body></html>""");
            Add(zip, "OEBPS/c1.xhtml", """<html xmlns="http://www.w3.org/1999/xhtml"><body><p>1</p></body></html>""");
            // The cover stream is disposed at the end of the block, before the archive itself.
            using var s = zip.CreateEntry("OEBPS/cover.png").Open();
            s.Write(Png);
        }

        // Failures are reported through ex rather than thrown; the missing-file test relies on
        // this.
        var info = Reader.GetFileInfo(path, out var ex);

        Assert.Null(ex);
        // The extension is expected in upper case and without its dot.
        Assert.Equal("EPUB", info.FileExtension);
        Assert.Equal("红楼梦", info.Title);
        Assert.Equal("曹雪芹", info.Author);
        Assert.Equal("杨宪益", info.Translator);
        Assert.Equal("人民文学出版社", info.Press);
        Assert.Equal("9787020002207", info.ISBN);
        Assert.Equal(1982, info.Year);
        Assert.Equal("古典名著", info.Intro);
        Assert.Equal(Png, File.ReadAllBytes(info.PosterUrl));
    }

    [Fact]
    public void GetFileInfo_Cbz_TitleFromNameAndFirstImageAsCover()
    {
        var path = Path.Combine(dir, "海贼王 01.cbz");
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // A text entry and an image entry named 002.png (with non-image content) are written
            // before 001.png. The expected cover is 001.png, so the image is chosen by name, not
            // by its position in the archive, and non-image entries are passed over.
            Add(zip, "readme.txt", "x");
            Add(zip, "002.png", "second");
            using var s = zip.CreateEntry("001.png").Open();
            s.Write(Png);
        }

        var info = Reader.GetFileInfo(path, out var ex);

        Assert.Null(ex);
        Assert.Equal("CBZ", info.FileExtension);
        // The title is the file name without its extension, with its space kept.
        Assert.Equal("海贼王 01", info.Title);
        // With no metadata in the archive, Author is an empty string, not null.
        Assert.Equal("", info.Author);
        // FileLength is expected to equal the size of the file on disk.
        Assert.Equal(new FileInfo(path).Length, info.FileLength);
        Assert.Equal(Png, File.ReadAllBytes(info.PosterUrl));
    }

    [Fact]
    public void GetFileInfo_MissingFile_ReturnsExceptionThroughOut()
    {
        // No file is created here, so the call has to fail on opening it.
        var info = Reader.GetFileInfo(Path.Combine(dir, "none.pdf"), out var ex);

        Assert.IsType<FileNotFoundException>(ex);
        Assert.Equal("PDF", info.FileExtension);
        Assert.Equal("none", info.Title);
        // With no file there is no cover, and PosterUrl is an empty string rather than null.
        Assert.Equal("", info.PosterUrl);
    }
}
