/*
 * Scans enabled library folders for movies or TV shows and adds each new path to the main
 * database. A ScanClient walks each folder and hands every path it finds to a callback, which
 * filters the path through IsIgnore and, for movies, IsBluRayStreamOrBackup before calling Insert.
 * Insert fills in metadata from an NFO file, the scraper or local image files, and then saves the
 * row. After the scan, VerifyChangedFolders looks for database entries under the folders that
 * changed whose files are gone. The two path lists are reset at the start of each scan and shared
 * by all callbacks, and IsScaning stays true until VerifyChangedFolders or an early exit clears
 * it.
 */
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using ScraperLib.Model.General.Object;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.UserControl;
using eVideo.UserControl.Dialogs.Controls;
using eVideo.Window;

namespace eVideo.MediaCenter
{
	public class ScanVideo
	{
		/// <summary>
		/// Set true when a scan starts and cleared either when no folder is enabled or at the end
		/// of VerifyChangedFolders, after any cleanup window has closed.
		/// </summary>
		public bool IsScaning;
		/// <summary>
		/// Parent element passed to every progress dialog this class opens.
		/// </summary>
		FrameworkElement View;
		public ScanVideo(FrameworkElement dialogParentView)
		{
			View = dialogParentView;
		}

		/// <summary>
		/// Filters read by IsIgnore: a null key array turns off keyword matching, and a length of
		/// zero or less turns off the minimum file-size check.
		/// </summary>
		string[] IgnoreKeyt;
		long IgnoreLength;
		bool IsEnableTmdb;
		/// <summary>
		/// Call this before starting a scan, because Insert and IsIgnore read these values during
		/// the scan.
		/// </summary>
		public void SetParam(bool isEnableTmdb, string[] ignoreKeyt = null, long ignoreLength = 0)
		{
			IgnoreKeyt = ignoreKeyt;
			IgnoreLength = ignoreLength;
			IsEnableTmdb = isEnableTmdb;
		}

		internal async void StarMovie(List<FolderManagerItem> folders)
		{
			//過濾掉已經添加到數據庫的重複的媒體文件
			NfoWithPosterFilesRepeatList?.Clear();
			// Starting with fresh lists means duplicate NFO and image files and recorded disc
			// folders are tracked only within this run.
			NfoWithPosterFilesRepeatList = null;
			NfoWithPosterFilesRepeatList = new List<string>();

			//存儲藍光原盤文件
			BDMVList?.Clear();
			BDMVList = null;
			BDMVList = new List<string>();

			IsScaning = true;
			List<string> changedFolders = [];
			// Everything inside the callback runs under the cancellable dialog, and
			// VerifyChangedFolders runs only after it returns. That includes a cancelled run,
			// which passes on whatever changed folders were collected before cancelling.
			await Dialog.ShowCancelDialogAsync((cancelToken, title) =>
			{
				title.SetTitle("正在加载电影目录！");
				if (folders == null || !folders.Any(i => i.IsEnable))
				{
					IsScaning = false;
					GlobalData.ShowMainWindowGrowlMessage(@"请添加或启用目录后进行扫描！", MessageboxImageType.Info);
					return;
				}
				if (folders != null && folders.Count > 0)
				{
					// File mode means the callback receives video file paths, which Insert later
					// treats as files. One option object is shared by all folders, and its
					// callback is replaced for each folder so that it captures that folder's
					// IsPrivate flag.
					ScanClientOption option = new(MediaType.Movie, ScanMode.File, null, GlobalConstValue.VideoExtend, cancelToken);
					foreach (var item in folders)
					{
						if (cancelToken.IsCancellationRequested) break;
						if (item.IsEnable)
						{
							//回调可以报告當前掃描的結果
							option.ScanedContinueWithAction = (p) =>
							{
								//排除文件名包含指定字符的文件
								if (IsIgnore(p, VideoDBType.Movie))
									return;

								//排除藍光原盤文件
								if (IsBluRayStreamOrBackup(p))
									return;

								title.SetTitle("正在加载：" + Path.GetFileName(p));
								Insert(p, VideoDBType.Movie, item.IsPrivate);
							};
							ScanClient scanClient = new(option);
							// Blocks until this folder is fully scanned, so folders are processed
							// one after another and the callback never runs for two folders at
							// once.
							scanClient.Star([item.FolderPath]).Wait();
							if (scanClient.ChangedFolders.Any())
							{
								changedFolders.AddRange([.. scanClient.ChangedFolders]);
							}
							scanClient.Dispose();
						}
					}
				}
				if (cancelToken.IsCancellationRequested)
				{
					GlobalData.ShowMainWindowGrowlMessage(@"扫描已取消！", MessageboxImageType.Info);
					return;
				}
				GlobalData.ShowMainWindowGrowlMessage(@"扫描完成，手动刷新页面后查看！", MessageboxImageType.Success);
			}, View);

			// Any folder whose contents changed is checked for database entries that no longer
			// exist on disk.
			VerifyChangedFolders(changedFolders, MediaType.Movie);
		}

		internal async void StarTvShow(List<FolderManagerItem> folders)
		{
			//過濾掉已經添加到數據庫的重複的媒體文件
			NfoWithPosterFilesRepeatList?.Clear();
			NfoWithPosterFilesRepeatList = null;
			NfoWithPosterFilesRepeatList = new List<string>();

			List<string> changedFolders = [];
			IsScaning = true;
			await Dialog.ShowCancelDialogAsync((cancelToken, title) =>
			{
				if (folders == null || !folders.Any(i => i.IsEnable))
				{
					GlobalData.ShowMainWindowGrowlMessage(@"请添加或启用目录后进行扫描！", MessageboxImageType.Info);
					IsScaning = false;
					return;
				}
				title.SetTitle("正在加载剧集目录！");
				if (folders != null && folders.Count > 0)
				{
					// Folder mode means each reported path is a show directory, which is why
					// Insert takes the name from DirectoryInfo and VerifyChangedFolders checks
					// Directory.Exists. Blu-ray filtering is not applied to shows.
					ScanClientOption option = new(MediaType.TvShow, ScanMode.Folder, null, GlobalConstValue.VideoExtend, cancelToken);
					foreach (var item in folders)
					{
						if (cancelToken.IsCancellationRequested) break;
						if (item.IsEnable)
						{
							//回调可以报告當前掃描的結果
							option.ScanedContinueWithAction = (p) =>
							{
								//排除文件名包含指定字符的文件
								if (IsIgnore(p, VideoDBType.TVShow))
									return;

								title.SetTitle("正在加载：" + Path.GetFileName(p));
								Insert(p, VideoDBType.TVShow, item.IsPrivate);
							};
							ScanClient scanClient = new(option);
							scanClient.Star([item.FolderPath]).Wait();
							if (scanClient.ChangedFolders.Any())
							{
								changedFolders.AddRange([.. scanClient.ChangedFolders]);
							}
							scanClient.Dispose();
						}
					}
				}
				if (cancelToken.IsCancellationRequested)
				{
					GlobalData.ShowMainWindowGrowlMessage(@"扫描已取消！", MessageboxImageType.Info);
					return;
				}
				GlobalData.ShowMainWindowGrowlMessage(@"扫描完成，手动刷新页面后查看！", MessageboxImageType.Success);
			}, View);
			VerifyChangedFolders(changedFolders, MediaType.TvShow);
		}

		/// <summary>
		/// Uses a path-prefix match to load only ID, Path, VideoType and Name for the entries under
		/// each changed folder. Entries whose file (movies) or directory (shows) is missing are
		/// collected and shown in a modal cleanup window.
		/// </summary>
		public async void VerifyChangedFolders(List<string> scanChangedFolders, MediaType mediaType)
		{
			//扫描出存在修改时间比数据库中文件路径事件更晚的目录，证明该路径下存在改动
			if (scanChangedFolders == null || !scanChangedFolders.Any())
			{
				IsScaning = false;
				return;
			}
			List<Video> videos = [];
			await Dialog.ShowCancelDialogAsync(cancel =>
			{
				var type = mediaType == MediaType.Movie ? VideoDBType.Movie : VideoDBType.TVShow;
				foreach (var folder in scanChangedFolders)
				{
					MainDb.ORM.Queryable<Video>().Where(i => i.VideoType == type && i.Path.StartsWith(folder))
						.Select(i => new Video() { ID = i.ID, Path = i.Path, VideoType = i.VideoType, Name = i.Name }).ForEach(item =>
						{
							switch (type)
							{
								case VideoDBType.Movie:
									if (!File.Exists(item.Path))
										videos.Add(item);
									break;
								case VideoDBType.TVShow:
								default:
									if (!Directory.Exists(item.Path))
										videos.Add(item);
									break;
							}
						}, 300, cancel);
				}
			}, View, "正在检查失效影片，请稍后！");
			// The cleanup window opens only when something is missing. IsScaning is cleared after
			// ShowDialog returns, so a scan is still reported as running while the window is open.
			if (videos.Count > 0)
			{
				var clearWindow = new Window.ToolVideoCleanWindow(WindowCleanMode.Invalid)
				{ Topmost = true, ShowInTaskbar = true };
				clearWindow.UIStar.Visibility = Visibility.Collapsed;
				clearWindow.VM.Videos = new ObservableCollection<Video>(videos);
				clearWindow.ShowDialog();
			}
			IsScaning = false;
		}

		/// <summary>
		/// Used only when TMDb is enabled and no NFO was applied. Exceptions from the lookup,
		/// including those when this is unset, are swallowed in Insert.
		/// </summary>
		public ScraperLib.ScraperClient ScraperClient { get; set; }
		/// <summary>
		/// 添加视频到数据库
		/// </summary>
		/// <param name="path">文件路径</param>
		/// <param name="isPrivate">是否为私有视频，私有视频代表存储在此媒体系统外</param>
		private void Insert(string path, VideoDBType videoDBType, bool isPrivate)
		{
			//判断文件是否已添加
			lock (MainDb.locker)
			{
				// COLLATE NOCASE makes the duplicate check case-insensitive, so "D:\Movies\A.mkv"
				// and "d:\movies\a.mkv" count as the same entry and the second is skipped.
				string sql = "filepath=@filepath COLLATE NOCASE";
				var video1 = MainDb.ORM.Queryable<Video>().Where(sql, new { filepath = path }).Any();

				if (video1)
				{
					return;
				}
			}
			string name = "";
			try
			{
				// For a disc entry the title comes from folder names. "D:\Film\BDMV\index.bdmv"
				// gives directory "D:\Film\BDMV", whose name "BDMV" is replaced by its parent's
				// name, "Film".
				if (path.ToLower().EndsWith("index.bdmv"))
				{
					var directoryName = Path.GetDirectoryName(path);
					name = new DirectoryInfo(directoryName).Name;
					if (name == "BDMV" || name == "bdmv")
					{
						name = new DirectoryInfo(Path.GetDirectoryName(directoryName)).Name;
					}
				}
				else
				{
					name = videoDBType == VideoDBType.TVShow ? new DirectoryInfo(path).Name : //文件夹名
					Path.GetFileNameWithoutExtension(path);//文件名
				}
			}
			catch (Exception)
			{
				// Fallback used when building a DirectoryInfo throws. The movie branch produces
				// the same value as before.
				name = videoDBType == VideoDBType.TVShow ? Path.GetDirectoryName(path) : //文件夹名
					Path.GetFileNameWithoutExtension(path);//文件名
			}

			Video video = new()
			{
				Name = name,//名称
				VideoType = videoDBType,
				Path = path,//文件路径
				IsPrivate = isPrivate,
			};

			//获取NFO
			string filePath = VideoNfoCenter.GetNFOFilePath(video);
			MovieInfo info = null;
			// Each NFO file is applied to only one video per scan. A second video that resolves to
			// the same NFO file gets no NFO metadata, and info stays null.
			if (!string.IsNullOrWhiteSpace(filePath) &&
				!NfoWithPosterFilesRepeatList.Contains(filePath))//同時實現檢查重複文件
			{
				NfoWithPosterFilesRepeatList.Add(filePath);
				VideoNfoCenter.TryConvertNFOToSetVideo(video, filePath, false, isGetMovieInfo: true, out info);
			}


			string imageUrl = string.Empty,
					imageBackgroundUrl = string.Empty,
					imageLogoUrl = string.Empty;

			//仅未获取到nfo时，尝试从TMDb上获取视频信息
			if (video.IsFromNFO == false && IsEnableTmdb)
			{
				//从路径中分离出视频名称和年限
				Match match = Regex.Match(video.Name, @"(.+)[\(（](\d{4})[)）]");
				if (match.Success)
				{
					video.Name = match.Groups[1].Value;
					video.Year = match.Groups[2].Value;
				}
				try
				{
					if (videoDBType == VideoDBType.Movie)
					{
						var search = ScraperClient.SearchMovie(video.Name);
						// Prefers the first search result whose year matches the parsed year and
						// otherwise takes the first result. Any exception from searching, fetching
						// or converting is swallowed, and the video keeps the fields it already
						// had.
						var scrapVideo = ScraperClient.GetMovie(search.FirstOrDefault(i => i.Year == video.Year) ?? search.FirstOrDefault());

						imageUrl = scrapVideo.PosterUrl;
						imageBackgroundUrl = scrapVideo.BackgroundImageUrl;
						imageLogoUrl = scrapVideo.LogoImageUrl;

						ScraperWindow.ConvertMovie(video, scrapVideo);
					}
					else
					{
						var search = ScraperClient.SearchTvShow(video.Name);
						var scrapVideo = ScraperClient.GetTvShow(search.FirstOrDefault(i => i.Year == video.Year) ?? search.FirstOrDefault());

						imageUrl = scrapVideo.PosterUrl;
						imageBackgroundUrl = scrapVideo.BackgroundImageUrl;
						imageLogoUrl = scrapVideo.LogoImageUrl;

						ScraperWindow.ConvertTvShow(video, scrapVideo);
					}
				}
				catch { }
			}
			// Each downloaded image replaces the matching field only when the URL is non-empty and
			// the download succeeds. A field still empty after this is filled from local files
			// below.
			if (IsEnableTmdb && !string.IsNullOrEmpty(imageUrl) && ImageHelper.TryDownLoadImage(imageUrl, out string imagePath))
			{
				video.Image = imagePath;
			}
			if (IsEnableTmdb && !string.IsNullOrEmpty(imageBackgroundUrl) && ImageHelper.TryDownLoadImage(imageBackgroundUrl, out string backgroundImagePath))
			{
				video.ImageBackground = backgroundImagePath;
			}
			if (IsEnableTmdb && !string.IsNullOrEmpty(imageLogoUrl) && ImageHelper.TryDownLoadImage(imageLogoUrl, out string logoImagePath))
			{
				video.ImageLogo = logoImagePath;
			}


			//================================
			//仅当视频还木有图片且视频配置了缓存外部图片时，将会缓存图片
			//================================

			//缓存海报
			if (string.IsNullOrEmpty(video.Image))
			{

				//（优先）读取本地nfo
				//TMM
				{
					var image = VideoCenter.GetTMMVideoImage(path, false, videoDBType == VideoDBType.Movie ? TMMImageRuleType.PosterInSingle : TMMImageRuleType.PosterInMulti);
					if (!string.IsNullOrWhiteSpace(image) &&
						!NfoWithPosterFilesRepeatList.Contains(image))//同時實現檢查重複文件
					{
						// Image paths share the NFO repeat list, so one poster file is assigned to
						// only the first video that finds it in this scan.
						NfoWithPosterFilesRepeatList.Add(image);
						video.Image = image;
					}
				}
			}

			//缓存图片
			if (GlobalData.Config.IsCacheVideoImageByFolder && string.IsNullOrEmpty(video.ImageBackground))
			{
				//（优先）读取本地nfo
				//TMM
				{
					var image = VideoCenter.GetTMMVideoImage(path, false, videoDBType == VideoDBType.Movie ? TMMImageRuleType.FanArtInSingle : TMMImageRuleType.FanArtInMulti);
					if (!string.IsNullOrWhiteSpace(image) &&
						!NfoWithPosterFilesRepeatList.Contains(image))//同時實現檢查重複文件
					{
						NfoWithPosterFilesRepeatList.Add(image);
						video.ImageBackground = image;
					}
				}
			}
			//logo
			if (GlobalData.Config.IsCacheVideoImageByFolder && string.IsNullOrEmpty(video.ImageLogo))
			{
				//（优先）读取本地nfo
				//TMM
				{
					var image = VideoCenter.GetTMMVideoImage(path, false, TMMImageRuleType.Logo);
					if (!string.IsNullOrWhiteSpace(image) &&
						!NfoWithPosterFilesRepeatList.Contains(image))//同時實現檢查重複文件
					{
						NfoWithPosterFilesRepeatList.Add(image);
						video.ImageLogo = image;
					}
				}
			}

			// Movies are saved with the NFO movie info, which is null when no NFO was applied, and
			// shows are always saved without extra info.
			switch (videoDBType)
			{
				case VideoDBType.Movie:
					//保存电影到数据库，比电视剧数据库多存储影片详情
					MainDb.SaveVideoWithMovieInfo(video, info);
					break;
				case VideoDBType.TVShow:
					MainDb.SaveVideoWithTvShowInfo(video, null);
					break;
				default:
					break;
			}
		}

		//用于存储已经添加元数据来源于nfo文件的视频的nfo文件路径，实现检查功能
		public List<string> NfoWithPosterFilesRepeatList { get; set; }
		/// <summary>
		/// 存储藍光原盤文件，用于檢查文件是否來自藍光原盤
		/// </summary>
		public List<string> BDMVList { get; set; }

		/// <summary>
		/// Treats a .BDMV file as a disc only when its folder also contains STREAM and PLAYLIST
		/// subfolders, and records that folder in BDMVList when it does.
		/// </summary>
		private bool IsBluRay(string path)
		{
			if (!path.EndsWith(".BDMV", StringComparison.OrdinalIgnoreCase))
				return false;

			try
			{
				var bdmvDirectory = Path.GetDirectoryName(path);
				if (Directory.Exists(bdmvDirectory + "\\STREAM") &&
						Directory.Exists(bdmvDirectory + "\\PLAYLIST"))
				{
					BDMVList.Add(bdmvDirectory);
					return true;
				}


			}
			catch { }

			return false;
		}

		/// <summary>
		/// Returning true means the scan skips the path. For .m2ts the check relies on BDMVList
		/// entries recorded by earlier index.bdmv files, and falls back to checking the folder
		/// layout when the stream is reached first.
		/// </summary>
		private bool IsBluRayStreamOrBackup(string path)
		{
			var extension = Path.GetExtension(path).ToLower();
			switch (extension)
			{
				//掃描到m2ts預過濾流文件
				case ".m2ts":
					try
					{
						//檢查當前m2ts文件是否在已掃描文件夾內
						if (BDMVList.Any(i =>
						{
							//将 m2ts 文件路径与记录的BDMV文件夹路径进行比较,不区分大小写
							return path.StartsWith(i, StringComparison.OrdinalIgnoreCase);
						}))
							return true;
						//檢查當前m2ts文件是否在高清流文件夾內，沒掃到的話做補充跳過
						var parentDir = System.IO.Path.GetDirectoryName(path);
						// "D:\F\BDMV\STREAM\00001.m2ts" has parent "...\STREAM" and grandparent
						// "D:\F\BDMV". That grandparent needs a PLAYLIST folder and an index or
						// MovieObject .bdmv file to count as a disc. Stream files that fail this
						// test, and any exception, fall through to false, so they are kept.
						if (parentDir.EndsWith("STREAM", StringComparison.OrdinalIgnoreCase))
						{
							var grandParentDir = System.IO.Path.GetDirectoryName(parentDir);
							if (Directory.Exists(grandParentDir + "\\PLAYLIST"))
							{
								if (File.Exists(grandParentDir + "\\index.bdmv") ||
									File.Exists(grandParentDir + "\\MovieObject.bdmv"))
								{
									BDMVList.Add(grandParentDir);
									return true;
								}
							}
						}
					}
					catch { }
					break;
				case ".bdmv":
					//排除bdmv中带BACKUP的
					try
					{
						// Only an index.bdmv outside a BACKUP folder is kept as the disc entry.
						// Every other .bdmv file, and any failure here, returns true and is
						// skipped.
						if (path.EndsWith("index.bdmv", StringComparison.OrdinalIgnoreCase))//文件路徑下要有index的文件，因為有的參差的原盤片段只有m2ts格式，但需要識別
						{
							var bdmvDirectory = System.IO.Path.GetDirectoryName(path);
							if (!bdmvDirectory.EndsWith("BACKUP", StringComparison.OrdinalIgnoreCase))
							{
								BDMVList.Add(bdmvDirectory);
								return false;
							}
						}
					}
					catch { }
					return true;

				default:
					return false;
			}

			return false;
		}

		/// <summary>
		/// Returns true to drop the path. Blank keys are ignored, and keyword matching is
		/// case-insensitive.
		/// </summary>
		private bool IsIgnore(string path, VideoDBType videoDBType)
		{
			//若屏蔽字段全部为 null，则不发生过滤
			if (IgnoreKeyt == null && IgnoreLength <= 0)
				return false;
			try
			{
				switch (videoDBType)
				{
					case VideoDBType.Movie:
						//过滤，忽略大小写
						FileInfo file = new(path);
						// Movies are dropped on a keyword match in the file name or a size below
						// IgnoreLength bytes. For example, with IgnoreLength 1000 an 800-byte file
						// is skipped.
						if ((IgnoreKeyt?.Any(i => !string.IsNullOrWhiteSpace(i) && Path.GetFileName(path).ToLower().Contains(i?.ToLower() ?? "")) ?? false)
							|| (IgnoreLength > 0 && file.Length < IgnoreLength))
						{
							return true;
						}
						break;
					case VideoDBType.TVShow:
					default:
						//過濾，忽略大小寫
						DirectoryInfo folderName = new(path);
						// Shows are filtered on the folder name only, with no size check.
						if (IgnoreKeyt?.Any(i => !string.IsNullOrWhiteSpace(i) && folderName.Name.ToLower().Contains(i?.ToLower() ?? "")) ?? false)
						{
							return true;
						}
						break;
				}
			}
			catch { return true; }
			return false;

		}
	}
}
