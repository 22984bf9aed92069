/*
 * Each test inserts rows under names made unique by U. It then calls the same Db and helper
 * methods as the program's windows and menus to find, update and delete them, checking each result
 * by reading it back. The tests cover movies and TV shows with their info rows, series, persons,
 * music albums and song lists, books and bookcases, photos and photo albums, and web videos.
 * Several tests also check which columns an update touches and that a delete removes the linked
 * rows.
 */
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Server;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Server.QueryHelper;

namespace eVideo.Tests.Program;

/// <summary>
/// Adding, editing, finding and deleting each kind of library item through the calls the add/edit windows make.
/// The databases are shared by every program test, so each test uses names of its own.
/// </summary>
[Collection(ProgramCollection.Name)]
public class LibraryMediaTests
{
    /// <summary>
    /// Appends the first 8 hex digits of a new GUID, so 片 becomes 片 followed by 8 hex digits, and
    /// repeated runs never collide in the shared databases.
    /// </summary>
    internal static string U(string name) => name + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// The first steps of MainDb.SaveVideoWithMovieInfo/SaveVideoWithTvShowInfo for a new video (the methods themselves
    /// need WPF: a XAML time converter and the config's WPF Stretch), then the info table through its Db class.
    /// </summary>
    internal static Video AddVideo(Video video)
    {
        // ExecuteReturnIdentity returns the new key. It is stored in ID because the info tables
        // link to the video through MainId, and the same instance is returned so it can be used in
        // place.
        video.ID = Db.MainDb.ORM.Insertable(video).ExecuteReturnIdentity();
        return video;
    }

    [Fact]
    public void Movie_SavedWithInfo_SetAsLove_DeletedWithItsInfo()
    {
        var video = AddVideo(new Video { VideoType = VideoDBType.Movie, Name = U("片"), Path = "/m/a.mkv", Genres = ["剧情"] });
        Db.MovieInfoDb.SaveMovieInfo(new MovieInfo { FileName = "a" }, video);
        Db.MovieInfoDb.SaveMovieInfo(new MovieInfo { FileName = "b" }, video); // 重新读取文件信息：更新而不是再加一条

        Assert.Equal(video.Name, Db.MainDb.GetVideo(video.ID).Name);
        Assert.Equal("b", Db.MovieInfoDb.GetMovieInfo(video.ID).FileName);
        // Two saves for one video leave exactly one info row, holding the values from the second
        // save.
        Assert.Equal(1, Db.MovieInfoDb.GetQueryable().Count(i => i.MainId == video.ID));

        // 右键菜单“最爱”、分级
        Db.MainDb.ORM.Updateable<Video>().SetColumns("IsLove", true).Where($"id=={video.ID}").ExecuteCommand();
        // SetColumns by column name, with a raw Where on id, changes only that column; the Genres
        // check below shows the other columns stay as they were.
        Db.MainDb.ORM.Updateable<Video>().SetColumns("ABCDE", "B").Where($"id=={video.ID}").ExecuteCommand();
        var saved = Db.MainDb.GetVideo(video.ID);
        Assert.True(saved.IsLove);
        Assert.Equal("B", saved.ABCDE);
        Assert.Equal(["剧情"], saved.Genres);

        // DeleteVideoAndData returns true and removes the video and its MovieInfo row, so both
        // lookups then give null.
        Assert.True(Db.MainDb.DeleteVideoAndData(saved));
        Assert.Null(Db.MainDb.GetVideo(video.ID));
        Assert.Null(Db.MovieInfoDb.GetMovieInfo(video.ID));
    }

    [Fact]
    public void TvShow_SeasonsAndEpisodesSaved_EpisodePlayedMarksSeen_DeletedWithVideo()
    {
        var video = AddVideo(new Video { VideoType = VideoDBType.TVShow, Name = U("剧"), Path = "/tv/show" });
        var info = new TvShowInfo { Title = "show", FolderPath = video.Path };
        foreach (var s in new[] { "Season 1", "Season 2" })
            info.Seasons.Add(new Season { SeasonName = s, Episodes = [new Episode { Index = 1, Title = s + " E01" }, new Episode { Index = 2, Title = s + " E02" }] });
        // Two seasons with two episodes each are saved. One episode is then added to season 2 and
        // the info is saved again for the same video.
        Db.TvShowInfoDb.SaveTvShowInfo(info, video);
        info.Seasons[1].Episodes.Add(new Episode { Index = 3, Title = "Season 2 E03" });
        Db.TvShowInfoDb.SaveTvShowInfo(info, video);

        var saved = Db.TvShowInfoDb.GetTvShowInfo(video.ID);
        Assert.Equal(2, saved.SeasonCount);
        Assert.Equal(["Season 1", "Season 2"], saved.Seasons.Select(i => i.SeasonName));
        Assert.Equal(3, saved.Seasons[1].Episodes.Count);
        Assert.Equal("Season 2 E03", saved.Seasons[1].Episodes[2].Title);
        // The second save replaces the info rather than adding a second row, and the seasons and
        // episodes keep their order.
        Assert.Equal(1, Db.TvShowInfoDb.GetQueryable().Count(i => i.MainId == video.ID));

        // 播放一集（C.PlayerTvShowDetailsEpisodeCommand）
        video.IsSeen = true;
        // Name is changed in memory too, but the update below lists only IsSeen, LastPlayDate and
        // LastPlayEpisode, so the new name must not reach the database.
        video.LastPlayEpisode = "Season 2 E03";
        video.Name = "not saved";
        Db.MainDb.ORM.Updateable(video).UpdateColumns(it => new { it.IsSeen, it.LastPlayDate, it.LastPlayEpisode }).ExecuteCommand();
        var played = Db.MainDb.GetVideo(video.ID);
        Assert.True(played.IsSeen);
        Assert.Equal("Season 2 E03", played.LastPlayEpisode);
        Assert.NotEqual("not saved", played.Name);

        Assert.True(Db.MainDb.DeleteVideoAndData(played));
        Assert.Null(Db.TvShowInfoDb.GetTvShowInfo(video.ID));
    }

    [Fact]
    public void Series_AddedFoundRenamedWithItsVideos_Deleted()
    {
        string name = U("Series"), newName = U("New Series");
        // ExecuteReturnEntity gives back the inserted series with its ID filled in.
        var series = Db.MainDb.ORM.Insertable(new Series { Name = name, Include = name }).ExecuteReturnEntity();
        AddVideo(new Video { Name = name + " 1", GroupName = name });
        // The second video's GroupName is the series name in upper case.
        AddVideo(new Video { Name = name + " 2", GroupName = name.ToUpper() });

        // The search is given a part of the name, from its third character on, and still finds the
        // series.
        Assert.Contains(name, Db.MainDb.SearchSeriesCollectionNameList(name[2..], true));
        Assert.Equal(2, Db.MainDb.GetVideosQueryableBySeries(series).Count()); // 名称不分大小写
        // The helper filters on the fields set in WhereObj; here only Name is set, and exactly
        // this series is expected.
        var query = new QuerySeriesHelper { WhereObj = { Name = name } };
        Assert.Equal(series.ID, Assert.Single(query.GetSugarQueryable().ToList()).ID);

        // 改名（VideoSeriesAddOrEditWindow.SaveAsync）：系列与其影片
        series.Name = newName;
        Db.MainDb.ORM.Updateable(series).ExecuteCommand();
        // Only videos whose GroupName equals the old name exactly are moved to the new name. After
        // this only video 1 is found for the series, so the upper-case one no longer matches.
        Db.MainDb.ORM.Updateable<Video>().Where(i => i.GroupName == name).SetColumns(i => i.GroupName == newName).ExecuteCommand();
        Assert.Single(Db.MainDb.GetVideosQueryableBySeries(series).ToList(), i => i.Name == name + " 1");

        // DeleteSeriesAndData returns true, and the series row is gone.
        Assert.True(Db.MainDb.DeleteSeriesAndData(series));
        Assert.False(Db.MainDb.ORM.Queryable<Series>().Any(i => i.ID == series.ID));
    }

    [Fact]
    public void Person_AddedFoundByNameOrAlias_WithTheirVideos_EditedAndDeleted()
    {
        string name = U("Actor"), alias = U("别名");
        // The video credits the person only by the alias, not by the main name.
        var person = Db.PersonDb.GetInsertable(new Person { Name = name, SubNames = [alias], Region = "中国" }).ExecuteReturnEntity();
        AddVideo(new Video { Name = U("片"), Actors = [alias] });

        // Lookup by the upper-cased name still finds the person, and so does lookup by the alias.
        Assert.Equal(person.ID, Db.PersonDb.GetPersonByName(name.ToUpper(), false).ID);
        Assert.Equal(person.ID, Db.PersonDb.GetPersonByName(alias, false).ID);
        // Videos are found through the alias list even though the video never names the person
        // directly.
        Assert.Single(Db.MainDb.GetVideosQueryableByPersonName(name, [alias]).ToList());
        var query = new QueryPersonHelper { Keytword = alias };
        // The Keytword filter matches the alias.
        Assert.Equal(person.ID, Assert.Single(query.GetSugarQueryable().ToList()).ID);

        // 头像包导入：库中没有的人自动新增
        var added = Db.PersonDb.GetPersonByName(" " + U("New") + " ", true);
        // With true, a name not in the library, here padded with spaces, is added as a new person.
        // The new person gets an ID and the profession 演员.
        Assert.True(added.ID > 0);
        Assert.Equal("演员", Db.PersonDb.GetPersonByName(added.Name, false).Profession);

        person.Profession = "导演";
        // Update writes the changed profession, which the lookup by name then reads back.
        Db.PersonDb.Update(person);
        Assert.Equal("导演", Db.PersonDb.GetPersonByName(name, false).Profession);

        Assert.True(Db.PersonDb.DeletePersonAndData(person));
        // After DeletePersonAndData the name is no longer found.
        Assert.Null(Db.PersonDb.GetPersonByName(name, false));
    }

    [Fact]
    public void Music_TracksMakeAlbumsWithTheirArtists_AlbumDeleted()
    {
        string title = U("专辑"), a = U("甲"), b = U("乙");
        var first = new Music { Title = "1", Album = title, Artists = [a] };
        var second = new Music { Title = "2", Album = title, Artists = [b] };
        foreach (var music in new[] { first, second })
        {
            // 音乐文件夹扫描的保存
            Db.MusicDb.GetInsertable(music).ExecuteCommand();
            // The track is inserted first, and then InsertAlbum creates the album or adds the
            // track's artists to it.
            Db.MusicDb.InsertAlbum(music);
        }

        var album = Assert.Single(Db.MusicDb.GetQueryableAlbum().Where(i => i.Title == title).ToList());
        // Both tracks end up in one album whose artists are listed in insertion order, and the
        // album gets a Guid.
        Assert.Equal([a, b], album.Artists);
        Assert.False(string.IsNullOrEmpty(album.Guid));
        Assert.Equal(album.ID, Db.MusicDb.GetAlbum(second).ID);
        // The album is found through the artist of the second track alone.
        Assert.Equal(album.ID, Assert.Single(Db.MusicDb.GetAlbumsQueryableByPersonName(b, null).ToList()).ID);

        Db.MusicDb.DeleteAlbum(album);
        // After DeleteAlbum, looking up the album of either track gives null.
        Assert.Null(Db.MusicDb.GetAlbum(first));
    }

    [Fact]
    public void SongList_Saved_TracksAddedAndRemoved_Favourites()
    {
        var list = new SongList { Guid = Guid.NewGuid().ToString("b"), Title = U("歌单") };
        var lists = MusicCenter.GetSongListCollection();
        // The new list is put at the front of the stored collection, and the whole collection is
        // saved back.
        lists.Insert(0, list);
        MusicCenter.SaveSongListCollection(lists);
        Assert.Contains(MusicCenter.GetSongListCollection(), i => i.Guid == list.Guid && i.Title == list.Title);

        var music = Db.MusicDb.GetInsertable(new Music { Title = U("歌"), IsLove = true }).ExecuteReturnEntity();
        // 添加到歌单（PageMusicMainPanel）
        music.SongListColleciton = list.Guid;
        // SongListColleciton is a string holding the GUIDs of the song lists a track belongs to;
        // setting it to the list's GUID adds the track to that list.
        Db.MusicDb.GetUpdateable(music).ExecuteCommand();
        Assert.True(Db.MusicDb.IsMusicDbHaveSongList(list));
        Assert.Equal(music.ID, Assert.Single(Db.MusicDb.GetSongListMusicList(list)).ID);
        // The list titled 我的最爱 gives the favourites, so this track, marked IsLove, is in it
        // without any GUID.
        Assert.Contains(Db.MusicDb.GetSongListMusicList(new SongList { Title = "我的最爱" }), i => i.ID == music.ID);

        // 从歌单移除
        music.SongListColleciton = music.SongListColleciton.Replace(list.Guid, "");
        // Removing the list's GUID from the string takes the track out of that list.
        Db.MusicDb.GetUpdateable(music).ExecuteCommand();
        Assert.Empty(Db.MusicDb.GetSongListMusicList(list));
    }

    [Fact]
    public void Book_AddedEditedFoundAndDeleted_BookCasesSaved()
    {
        string title = U("书"), path = U("/books/") + ".epub";
        var book = Db.BookDb.GetInsertable(new Book { Title = title, Path = path, Genre = "小说/历史", Author = "某人" }).ExecuteReturnEntity();
        // Paths are made unique with U, so this check finds only the book just added.
        Assert.True(Db.BookDb.GetQueryable().Any(i => i.Path == path)); // 添加前的“图书已存在”检查

        book.SubTitle = "副标题";
        book.IsLove = true;
        // Update writes the subtitle and the IsLove flag.
        Db.BookDb.Update(book);
        var query = new QueryBookHelper { WhereObj = { Title = title, Genre = "历史/小说", IsLove = true } };
        // The query's genre 历史/小说 holds the book's two parts in the other order and still matches.
        // The parts are compared without regard to their order.
        Assert.Equal("副标题", Assert.Single(query.GetSugarQueryable().ToList()).SubTitle);
        query.WhereObj.Genre = "历史/科幻";
        // The book has 历史 but not 科幻, and it no longer matches, so every part of the query genre
        // must be present.
        Assert.Empty(query.GetSugarQueryable().ToList());

        Assert.True(Db.BookDb.Delete(book));
        Assert.False(Db.BookDb.GetQueryable().Any(i => i.ID == book.ID));

        var cases = BookCenter.GetBookCase();
        cases.Add(title);
        BookCenter.SaveBookCase(cases);
        // A saved bookcase name is read back as the last entry.
        Assert.Equal(title, BookCenter.GetBookCase().Last());
    }

    [Fact]
    public void Photo_AddedToAlbum_AlbumRenamedAndDeleted_PhotoDeleted()
    {
        // InsertPhotoAlbum returns the album, whose Guid is then used as the link from photos.
        var album = Db.PhotoDb.InsertPhotoAlbum(new PhotoAlbum { Guid = Guid.NewGuid().ToString("N"), Title = U("相册") });
        var photo = new Photo { Guid = Guid.NewGuid().ToString("N"), Title = U("照片"), Path = "/p/1.jpg" };
        Db.PhotoDb.Insert(photo);
        // The photo is read back by its Guid to get the ID given by the database.
        photo = Db.PhotoDb.GetQueryable().First(i => i.Guid == photo.Guid);

        // 添加到相册（PagePhotoMainPanel），按相册浏览
        photo.Album.Add(album.Guid);
        // Only the Album column, the list of album GUIDs, is written.
        Db.PhotoDb.GetUpdateable(photo).UpdateColumns(i => new { i.Album }).ExecuteCommand();
        // Browsing by album matches photos whose album list text contains the album's GUID.
        Assert.Equal(photo.ID, Assert.Single(Db.PhotoDb.GetQueryable().Where(i => i.Album.ToString().Contains(album.Guid)).ToList()).ID);

        album.Title = U("新相册");
        Db.PhotoDb.UpdatePhotoAlbum(album);
        Assert.Equal(album.Title, Db.PhotoDb.ORM.Queryable<PhotoAlbum>().First(i => i.ID == album.ID).Title);

        Assert.True(Db.PhotoDb.DeletePhotoAlbum(album));
        Assert.False(Db.PhotoDb.ORM.Queryable<PhotoAlbum>().Any(i => i.ID == album.ID));
        // Deleting the album also removes its GUID from the photo's album list, and the photo
        // itself is kept.
        Assert.Empty(Db.PhotoDb.GetQueryable().First(i => i.ID == photo.ID).Album);

        Assert.True(Db.PhotoDb.Delete(photo));
        // Delete returns true, and the photo row is gone.
        Assert.False(Db.PhotoDb.GetQueryable().Any(i => i.ID == photo.ID));
    }

    [Fact]
    public void WebVideo_AddedWithEpisodes_FoundByEpisode_EditedAndDeleted()
    {
        string episode = U("第一集");
        var webVideo = Db.WebVideoDb.GetInsertable(new WebVideo
        {
            Title = U("网剧"),
            Genre = "动画",
            Episodes = [new WebEpisode { Title = episode, Url = "https://example.invalid/1" }]
        }).ExecuteReturnEntity();

        // The query needs both conditions: an episode titled with the unique name and the genre
        // 动画.
        var query = new QueryWebVideoHelper { WhereEpisodesKey = episode, WhereObj = { Genre = "动画" } };
        Assert.Equal(webVideo.ID, Assert.Single(query.GetSugarQueryable().ToList()).ID);

        webVideo.Episodes.Add(new WebEpisode { Title = "2", Url = "https://example.invalid/2" });
        webVideo.Genre = "纪录";
        Db.WebVideoDb.Update(webVideo);
        // With the genre changed, the same query finds nothing, although the episode is still
        // there.
        Assert.Empty(query.GetSugarQueryable().ToList());
        // Update stores the added episode with the rest of the web video.
        Assert.Equal(2, Db.WebVideoDb.GetQueryable().First(i => i.ID == webVideo.ID).Episodes.Count);

        Assert.True(Db.WebVideoDb.Delete(webVideo));
        // Delete returns true, and the web video row is gone.
        Assert.False(Db.WebVideoDb.GetQueryable().Any(i => i.ID == webVideo.ID));
    }
}
