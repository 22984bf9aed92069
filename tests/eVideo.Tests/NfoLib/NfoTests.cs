/*
 * Checks that MovieNfo and TvShowNfo read and write NFO XML files. One test parses a hand-written
 * movie document, two save an object and parse it back into a fresh instance, and one checks that
 * parsing a missing file fails. Every test writes into a temporary subdirectory that is created
 * when the class is built and deleted recursively in Dispose, so files never carry over between
 * tests.
 */
using eVideo.NfoLib;

namespace eVideo.Tests.NfoLib;

public class NfoTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of the class for every test, so each test gets its own
    /// directory.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("nfo").FullName;

    /// <summary>
    /// The recursive delete also removes the .nfo files that the tests wrote.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void ParseMovieNfo_ReadsFieldsRatingsActorsAndStreamDetails()
    {
        var path = Path.Combine(dir, "movie.nfo");
        // The sample covers each shape the parser must handle: a CDATA plot, a nested
        // ratings/rating/value, repeated genre and actor elements, an actor with no role,
        // set/name, and video and audio blocks under fileinfo/streamdetails.
        File.WriteAllText(path, """
            <?xml version="1.0" encoding="UTF-8" standalone="yes"?>
            <movie>
              <title>流浪地球</title>
              <originaltitle>The Wandering Earth</originaltitle>
              <id>tt7605074</id>
              <tmdbid>535167</tmdbid>
              <plot><![CDATA[太阳即将毁灭。]]></plot>
              <ratings><rating name="imdb"><value>7.9</value></rating></ratings>
              <year>2019</year>
              <runtime>125</runtime>
              <genre>科幻</genre>
              <genre>冒险</genre>
              <actor><name>吴京</name><role>刘培强</role></actor>
              <actor><name>屈楚萧</name></actor>
              <set><name>流浪地球系列</name></set>
              <fileinfo><streamdetails>
                <video><codec>h264</codec><width>1920</width><height>800</height><framerate>23.976</framerate></video>
                <audio><codec>aac</codec><channels>6</channels><language>chi</language></audio>
              </streamdetails></fileinfo>
            </movie>
            """);

        var nfo = new MovieNfo();

        Assert.True(nfo.ParseNfo(path));
        Assert.Equal("流浪地球", nfo.Title);
        Assert.Equal("The Wandering Earth", nfo.OriginalTitle);
        // The plain id element maps to ImdbId, while tmdbid maps to TmdbId.
        Assert.Equal("tt7605074", nfo.ImdbId);
        Assert.Equal("535167", nfo.TmdbId);
        Assert.Equal("太阳即将毁灭。", nfo.Plot);
        // Rating is read from the value inside the rating named imdb and becomes a double.
        Assert.Equal(7.9, nfo.Rating);
        Assert.Equal(2019, nfo.Year);
        Assert.Equal(125, nfo.RunTime);
        Assert.Equal(["科幻", "冒险"], nfo.Genres);
        // Actors holds names only. The second actor has no role element but is still listed.
        Assert.Equal(["吴京", "屈楚萧"], nfo.Actors);
        Assert.Equal("流浪地球系列", nfo.SeriesName);
        Assert.Equal("h264", nfo.FileInfo.VideoCodec);
        Assert.Equal(1920, nfo.FileInfo.VideoWidth);
        Assert.Equal(800, nfo.FileInfo.VideoHeight);
        Assert.Equal(23.976, nfo.FileInfo.VideoFrameRate);
        Assert.Equal(6, nfo.FileInfo.AudioChannels);
        Assert.Equal("chi", nfo.FileInfo.AudioLanguage);
        // ParseNfo records the path it read from.
        Assert.Equal(path, nfo.NfoPath);
    }

    [Fact]
    public void MovieNfo_SaveThenParse_KeepsValues()
    {
        var path = Path.Combine(dir, "saved.nfo");
        // Setting every kind of field before the save lets the round trip show which values
        // survive writing and reading.
        var nfo = new MovieNfo { Title = "A", OriginalTitle = "B", ImdbId = "tt1", Rating = 8.5, Year = 2001, RunTime = 90, SeriesName = "S" };
        nfo.Genres.Add("剧情");
        nfo.Directors.Add("导演");
        nfo.Actors.Add("演员");
        nfo.FileInfo.VideoWidth = 1280;
        nfo.FileInfo.AudioCodec = "ac3";

        // SaveNfo returns true on success. A separate instance then reads the file, so the values
        // can only come from the file and not from shared state.
        Assert.True(nfo.SaveNfo(path));
        var read = new MovieNfo();
        Assert.True(read.ParseNfo(path));

        Assert.Equal("A", read.Title);
        Assert.Equal("B", read.OriginalTitle);
        Assert.Equal("tt1", read.ImdbId);
        Assert.Equal(8.5, read.Rating);
        Assert.Equal(2001, read.Year);
        Assert.Equal(90, read.RunTime);
        Assert.Equal("S", read.SeriesName);
        Assert.Equal(["剧情"], read.Genres);
        Assert.Equal(["导演"], read.Directors);
        Assert.Equal(["演员"], read.Actors);
        Assert.Equal(1280, read.FileInfo.VideoWidth);
        Assert.Equal("ac3", read.FileInfo.AudioCodec);
    }

    [Fact]
    public void TvShowNfo_SaveThenParse_KeepsValuesUnderTvShowRoot()
    {
        var path = Path.Combine(dir, "tvshow.nfo");
        var nfo = new TvShowNfo { Title = "剧", TmdbId = "42", Plot = "情节", Year = 2020 };
        nfo.Countrys.Add("中国");

        Assert.True(nfo.SaveNfo(path));
        // TvShowNfo writes a tvshow root element where MovieNfo writes movie.
        Assert.Contains("<tvshow>", File.ReadAllText(path));
        var read = new TvShowNfo();
        Assert.True(read.ParseNfo(path));

        Assert.Equal("剧", read.Title);
        Assert.Equal("42", read.TmdbId);
        Assert.Equal("情节", read.Plot);
        Assert.Equal(2020, read.Year);
        Assert.Equal(["中国"], read.Countrys);
    }

    [Fact]
    public void ParseNfo_MissingFile_FailsAndLeavesItemEmpty()
    {
        var nfo = new MovieNfo();

        // Both types return false when the file does not exist.
        Assert.False(nfo.ParseNfo(Path.Combine(dir, "none.nfo")));
        Assert.False(new TvShowNfo().ParseNfo(Path.Combine(dir, "none.nfo")));

        // After the failed parse, the fields keep their defaults: an empty string and an empty
        // list.
        Assert.Equal("", nfo.Title);
        Assert.Empty(nfo.Genres);
    }
}
