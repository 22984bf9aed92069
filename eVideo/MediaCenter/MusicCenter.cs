/*
 * Builds `Music` records from audio files by reading tags through ATL's `Track`. For .wav and .ape
 * files it merges in the track listing of a same-named .cue sheet. It also saves player state and
 * song lists as JSON and looks for album covers in a folder cover.jpg, the embedded picture or a
 * per-file cache image. Album posters are written through SkiaSharp, and LRC lyric text is parsed
 * into `LyricItem` rows. Many methods swallow exceptions and return null, empty strings or new
 * objects instead, so callers see failures only as missing data.
 */
using ATL;
using ATL.CatalogDataReaders;
using eVideo.Data;
using eVideo.Data.Model;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Comparer;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.Tools.Helper.IO;
using eVideo.ViewModel;
using HandyControl.Controls;
using Newtonsoft.Json;
using SkiaSharp;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Window = System.Windows.Window;
using File = System.IO.File;

namespace eVideo.MediaCenter;

public class MusicCenter
{
	/// <summary>
	/// Builds one record from the same path twice, once as `Track` for tags and once as `FileInfo`
	/// for size and times. `Duration` formatted with mm\:ss keeps only the minutes and seconds
	/// parts, so 200 seconds gives 03:20.
	/// </summary>
	public static Music GetMusicByFile(string filePath)
	{
		Track track = new Track(filePath);
		FileInfo fileInfo = new FileInfo(filePath);
		Music music = new Music
		{
			FileName = Path.GetFileNameWithoutExtension(filePath),
			Path = filePath,
			Folder = Path.GetDirectoryName(filePath),
			ExtenSion = fileInfo.Extension.ToLower(),
			BitRate = track.Bitrate,
			SampleRate = ConvertHelper.ConvertToInt32(track.SampleRate),
			Duration = TimeSpan.FromSeconds(track.Duration).ToString("mm\\:ss"),
			Length = (int?)fileInfo?.Length,
			LastWriteTime = fileInfo.LastWriteTime,
			IsEmBedLrc = !track.Lyrics.UnsynchronizedLyrics.IsNothing(),
			IsEmBedPic = track.EmbeddedPictures?.Any() ?? false,
			Title = track.Title,
			Album = track.Album
		};

		// Splits on '&', '\' and '/' and drops empty pieces but does not trim, so "A & B/C" yields
		// "A ", " B" and "C".
		if (!track.Artist.IsNothing())
		{
			music.Artists = new ObservableCollection<string>(track.Artist.Split(new[] { '&', '\\', '/' },
				StringSplitOptions.RemoveEmptyEntries));
		}

		// Looks for a sheet beside the audio with the same base name, so x.ape in a folder pairs
		// with x.cue there.
		if (music.ExtenSion == ".wav" || music.ExtenSion == ".ape")
		{
			var cuePath = Path.Combine(music.Folder, $"{music.FileName}.cue");
			if (File.Exists(cuePath))
				try
				{
					var cueReader = CatalogDataReaderFactory.GetInstance().GetCatalogDataReader(cuePath);

					if (cueReader?.Tracks?.Any() == true)
					{
						// `Title` and `Album` both take the sheet's title. The sheet's artist is
						// appended to the tag artists, and the `Distinct` below drops it again
						// when it repeats a tag artist.
						music.Title = cueReader.Title;
						music.Album = cueReader.Title;
						music.Artists.Add(cueReader.Artist);
						music.CueTracks = new ObservableCollection<CueTrack>();
						// A missing cue title becomes "未知", and a missing cue artist becomes the
						// file's first artist or "未知". `Index` is 0 when the sheet gives no track
						// number, and `TimeIndex` is built from the track's `Duration` in seconds.
						foreach (var cueReaderTrack in cueReader.Tracks)
							music.CueTracks.Add(new CueTrack
							{
								Title = (cueReaderTrack.Title.IsNothing()
									? "未知" : cueReaderTrack.Title),
								Artist = cueReaderTrack.Artist.IsNothing()
									? music.Artists.FirstOrDefault() ?? "未知" : cueReaderTrack.Artist,
								Index = cueReaderTrack.TrackNumber ?? 0,
								TimeIndex = TimeSpan.FromSeconds(cueReaderTrack.Duration)
							});
						try
						{
							music.Artists = new ObservableCollection<string>(music.Artists.Distinct());
						}
						catch
						{
						}
					}
				}
				catch
				{
					// Only the cue track list is discarded on failure. Any title, album or artist
					// already copied from the sheet stays.
					music.CueTracks = null;
				}
		}

		// Falls back to the file name when neither the tags nor the sheet gave a title.
		if (music.Title.IsNothing()) music.Title = music.FileName;

		return music;
	}

	/// <summary>
	///     音乐中心状态保存
	/// </summary>
	internal static void SaveMusicConfig()
	{
		// Does nothing until a config has been loaded. It copies the live volume and current track
		// from the view models before serialising, and ignores write errors.
		if (GlobalData.MusicConfig != null)
			try
			{
				GlobalData.MusicConfig.Volume = ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Volume;
				GlobalData.MusicConfig.LastPlayMusic = ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic;

				File.WriteAllText(Data.Model.MusicConfig.SavePath, JsonConvert.SerializeObject(GlobalData.MusicConfig));
			}
			catch
			{
			}
	}

	/// <summary>
	///     音乐中心状态恢复
	/// </summary>
	internal static Data.Model.MusicConfig ReadMusicConfig()
	{
		// A missing file, invalid JSON or a JSON null all yield a default config, so callers never
		// get null.
		if (File.Exists(Data.Model.MusicConfig.SavePath))
			try
			{
				return JsonConvert.DeserializeObject<Data.Model.MusicConfig>(File.ReadAllText(Data.Model.MusicConfig.SavePath)) ??
				       new Data.Model.MusicConfig();
			}
			catch
			{
			}

		return new Data.Model.MusicConfig();
	}


	#region 获取全部音乐10s

	/// <summary>
	///     普通读取获取全部音乐
	/// </summary>
	/// <param name="folderPathList"></param>
	/// <returns></returns>
	internal static List<string> GetMusicFileListIncludeSubFolder(List<string> folderPathList)
	{
		// Gathers files matching the music extensions under every subfolder of each given folder,
		// then orders them with `FileNameSysComparer`. An empty list is returned unsorted.
		var files = eVideo.Tools.Helper.IO.Directory.GetFiles(folderPathList, SearchOption.AllDirectories, GlobalConstValue.MusicExtend);
		if (files.Count > 0)
		{
			IComparer<string> sorter = new FileNameSysComparer();
			files.Sort(sorter);
		}

		return files;
	}

	#endregion

	#region 音乐专辑缩略图处理15s

	///<summary>
	/// 通过音乐文件获取其音乐的专辑封面，图片文件名
	///</summary>
	///<returns>返回缩略图路径</returns>
	///<remarks>
	///</remarks>
	public static string GetAlbumPosterByMusicFile(string musicFilePath)
	{
		// Tries cover.jpg in the music file's folder first, then the embedded picture, then the
		// per-file cache image, and returns "" when none is found.
		if (!File.Exists(musicFilePath))
			return "";

		//提取文件中的图片
		var fileAlbumPath = "";
		fileAlbumPath = Path.GetDirectoryName(musicFilePath) + "\\cover.jpg";

		if (File.Exists(fileAlbumPath)) return fileAlbumPath;

		try
		{
			var bitmapImage = GetMusicFileAlbumPoster(musicFilePath);
			if (bitmapImage != null)
			{
				// The extracted picture is saved as the folder's cover.jpg. The first file in a
				// folder with embedded art therefore sets the cover that every later file in that
				// folder reuses.
				ImageHelper.SaveImage(bitmapImage, fileAlbumPath);
				return fileAlbumPath;
			}
		}
		catch (Exception exception)
		{
			Console.WriteLine(exception.GetAllMessages());
		}


		try
		{
			fileAlbumPath = AppPathInfo.GetMusicConverCacheFile(Path.GetFileNameWithoutExtension(musicFilePath));
			return File.Exists(fileAlbumPath) ? fileAlbumPath : "";
		}
		catch
		{
		}

		return "";
	}


	///<summary>
	/// 获取音乐文件的专辑图片
	///</summary>
	///<remarks>
	///</remarks>
	public static BitmapImage GetMusicFileAlbumPoster(string path)
	{
		// Any failure constructing the `Track` or decoding the picture gives null.
		try
		{
			return GetMusicFileAlbumPoster(new Track(path));
		}
		catch
		{
		}

		return null;
	}

	///<summary>
	/// 获取音乐文件的专辑图片
	///</summary>
	///<remarks>
	///</remarks>
	public static BitmapImage GetMusicFileAlbumPoster(Track tagFile)
	{
		// Only the first embedded picture is used, and data of 3 bytes or fewer counts as no
		// picture.
		var picture = tagFile.EmbeddedPictures.FirstOrDefault();
		if (picture != null && picture.PictureData.Length > 3)
			try
			{
				return ImageHelper.ConvertByteToBitmapImage(picture.PictureData);
			}
			catch
			{
				// When direct decoding throws, the bytes are re-encoded by Skia to a 256x256 PNG
				// (quality 80) in a temp file, and that file is loaded instead.
				try
				{
					var pathTempToSave = AppPathInfo.GetTempCustomExtFilePath("png");
					SkiaHelper.SaveTo(picture.PictureData, pathTempToSave, new SKSizeI(256, 256),
						SKEncodedImageFormat.Png, 80);
					return ImageHelper.GetBitmapImageByFile(pathTempToSave);
				}
				catch
				{
				}
			}

		return null;
	}

	/// <summary>
	///     获取文件的封面数据
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static byte[] GetMusicFileAlbumBytes(string path)
	{
		// Returns the raw bytes of the first embedded picture. It returns null for a missing file,
		// no picture, data of 3 bytes or fewer, or any read error.
		if (!File.Exists(path)) return null;

		try
		{
			var tf = new Track(path);
			var picture = tf.EmbeddedPictures.FirstOrDefault();
			if (picture != null && picture.PictureData.Length > 3)
			{
				var pictureData = picture.PictureData;
				return pictureData;
			}
		}
		catch
		{
		}

		return null;
	}

	/// <summary>
	///     创建专辑封面【需要时间处理，异步】  4s左右
	/// </summary>
	/// <param name="album"></param>
	internal static void FetchAlbumPoster(Album album)
	{
		// When no poster exists at the album's derived path, it takes the path of the first music
		// row whose trimmed `Album` equals the trimmed album title.
		album.Poster = AppPathInfo.GetAlbumPoster(album);
		if (!File.Exists(album.Poster))
		{
			var music = MusicDb.GetQueryable().Where(i => i.Album.Trim() == album.Title.Trim())
				.Select(i => new Music { Path = i.Path }).First();
			FetchAlbumPoster(album, music);
		}
	}

	/// <summary>
	///     创建专辑封面【需要时间处理，异步】
	/// </summary>
	/// <param name="album"></param>
	/// <param name="music"></param>
	internal static void FetchAlbumPoster(Album album, Music music)
	{
		// Writes nothing when the poster file already exists.
		album.Poster = AppPathInfo.GetAlbumPoster(album);
		//如果没有封面，就获取其音乐中的封面并保存
		if (!File.Exists(album.Poster))
			try
			{
				//以图片专辑缓存为准
				var file = AppPathInfo.GetMusicConverCacheFile(
					Path.GetFileNameWithoutExtension(music?.Path ?? ""));

				// Prefers the per-file cache image, compressed according to `IsZipCover`.
				// Otherwise it uses the embedded bytes scaled to a 256x256 PNG, and writes no
				// poster when neither is available.
				if (File.Exists(file))
				{
					//保存处理图片
					ImageHelper.SaveToSkia(file, album.Poster, GlobalData.Config.IsZipCover);
				}
				else
				{
					//否则获取原来图片封面
					var bytes = GetMusicFileAlbumBytes(music?.Path ?? "");
					if (bytes != null) SkiaHelper.SaveTo(bytes, album.Poster, new SKSizeI(256, 256), SKEncodedImageFormat.Png, 80);
				}
			}
			catch
			{
			}
	}

	#endregion

	#region 音乐界面歌词13s

	/// <summary>
	///     转换当前歌词数据到歌词列表
	/// </summary>
	public static ObservableCollection<LyricItem> ConvertLyricToItems(string lrcStringOrLrcFilePath)
	{
		// Any argument naming an existing file is read as an LRC file; any other string is treated
		// as the lyric text itself.
		var lrcString = "";
		if (File.Exists(lrcStringOrLrcFilePath))
			lrcString = ReadLrcFileToString(lrcStringOrLrcFilePath);
		else
			lrcString = lrcStringOrLrcFilePath;


		// Empty text returns null. A parse error after this point returns the items collected so
		// far instead.
		if (lrcString.IsNothing()) return null;
		//歌词内容全部清除
		var result = new ObservableCollection<LyricItem>();
		try
		{
			// Turns literal two-character "\n" sequences into real newlines before splitting, and
			// drops blank lines.
			var strArray = lrcString.Replace("\\n", "\n")
				.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

			if (strArray != null && strArray.Length != 0)
			{
				var index = 0;
				foreach (var str in strArray)
				{
					// With `IsFilterLrc` on, lines without a [mm:ss.x] stamp, such as credit
					// headers, are skipped and do not use up an index.
					if (GlobalData.Config.IsFilterLrc)
						//要过滤掉[by:wishy111]等信息
						if (!Regex.Match(str, @"\[\d\d:\d\d.\d+\]").Success)
							continue;
					//提取歌词格式为[00:42.31]
					var lrcTimeMatch = Regex.Match(str, @"\[\d\d:\d\d.\d+\]");
					//提取歌词内容
					var lrcMatch = Regex.Match(str, @"\]..*");
					// For "[00:42.31]Hello", `LrcTime` is "00:42.31" and `LrcString` is "Hello".
					// The content match runs from the first ']', so "[00:01.00][00:02.00]x" keeps
					// "[00:02.00]x" as its text. Only lines with both a stamp and text get the
					// hand cursor, and a line without a stamp keeps its whole trimmed text.
					var lyricItem = new LyricItem { Index = index };
					if (lrcTimeMatch.Success) lyricItem.LrcTime = lrcTimeMatch.Value.Substring(1, lrcTimeMatch.Value.Length - 2);

					if (lrcMatch.Success) lyricItem.LrcString = lrcMatch.Value.Substring(1)?.Trim();

					if (lrcTimeMatch.Success && lrcMatch.Success) lyricItem.Cursor = Cursors.Hand;
					if (!lrcTimeMatch.Success) lyricItem.LrcString = str?.Trim();

					result.Add(lyricItem);
					index++;
				}
			}
		}
		catch (Exception)
		{
		}

		return result;
	}

	public static string ReadLrcFileToString(string lrcFilePath)
	{
		try
		{
			// Detects the file's encoding before reading. A missing file or any error gives "".
			if (File.Exists(lrcFilePath))
			{
				//需要编码检测Lrc文件的编码，否则会读取乱码
				var encoding = EncodingHelper.GetEncoding(lrcFilePath);
				return File.ReadAllText(lrcFilePath, encoding);
			}
		}
		catch
		{
		}

		return "";
	}

	public static bool WriteLrcStringToFile(string lrcStr, string lrcFilePath)
	{
		// Overwrites the target as UTF-8 and reports any exception as false.
		try
		{
			File.WriteAllText(lrcFilePath, lrcStr, Encoding.UTF8);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	///     获取歌单数据
	/// </summary>
	/// <returns></returns>
	public static ObservableCollection<SongList> GetSongListCollection()
	{
		// A missing or unreadable file yields an empty collection.
		var json = AppPathInfo.GetMusicSongListCollectionJson();
		if (File.Exists(json))
			try
			{
				return JsonConvert.DeserializeObject<ObservableCollection<SongList>>(File.ReadAllText(json));
			}
			catch
			{
			}

		return new ObservableCollection<SongList>();
	}

	public static void SaveSongListCollection(ObservableCollection<SongList> musicPlayerLists)
	{
		// Unlike the other load and save methods here, write exceptions propagate to the caller.
		File.WriteAllText(AppPathInfo.GetMusicSongListCollectionJson(), JsonConvert.SerializeObject(musicPlayerLists));
	}

	internal static void DeleteSongList(SongList data)
	{
		// Removes the list from the UI collection first, then blanks its Guid out of every music
		// row's `SongListColleciton` through SQL Replace, deletes the poster and re-saves the
		// JSON. If the database update throws, the in-memory removal stays, the JSON is not
		// rewritten and the error is only logged.
		try
		{
			ViewModelLocator.Instance.PageMusicMainPanel.SongListCollection.Remove(data);
			MusicDb.GetUpdateable().SetColumns(i => i.SongListColleciton == SqlFunc.Replace(
					i.SongListColleciton,
					data.Guid, "")).Where(i => i.SongListColleciton.Contains(data.Guid))
				.ExecuteCommand();
			try
			{
				//删除歌单封面
				if (File.Exists(data.Poster)) File.Delete(data.Poster);
			}
			catch
			{
			}

			SaveSongListCollection(ViewModelLocator.Instance.PageMusicMainPanel.SongListCollection);
		}
		catch (Exception exception)
		{
			Console.WriteLine(exception.Message);
		}
	}

	#endregion
}
