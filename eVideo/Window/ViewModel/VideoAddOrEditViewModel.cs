/*
 * Backs the window that adds or edits one library video. The constructor loads the stored movie or
 * TV show details and builds three editable image slots. The commands then change the shared
 * CurrentVideo in place: its path, tags, images, scraped metadata and NFO files. SaveCommand
 * checks the input and writes everything to the database. CurrentMovieInfo or CurrentTvShowInfo is
 * filled depending on VideoType, and EditMode records how the window ended (Cancel, Delete or
 * Save), set just before View.Close.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.UserControl.Dialogs.Controls;
using eVideo.ViewModel;
using EControl.Controls;
using Newtonsoft.Json;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;
using Season = eVideo.Server.Models.Json.Season;

namespace eVideo.Window.ViewModel
{
	public class VideoAddOrEditViewModel : ObservableRecipient
	{
		private Video _CurrentVideo;

		private MovieInfo _CurrentMovieInfo;

		private TvShowInfo _CurrentTvShowInfo;

		private Season _CurrentSeason;

		private ObservableCollection<string> _SeriesList;

		/// <summary>
		/// Holds exactly three slots, titled for poster, background and logo in the constructor.
		/// Later code finds each slot with First by that exact title, so renaming a title or
		/// dropping a slot makes those lookups throw.
		/// </summary>
		private ObservableCollection<ImageViewerEditModel> _Images;

		private bool _IsEditModel;

		/// <summary>
		/// Fixed choices bound to combo boxes in the view; the view model itself never reads them.
		/// </summary>
		public ObservableCollection<string> ComboBoxABCDEList { get; set; } = new ObservableCollection<string>
		{
			"N",
			"A",
			"B",
			"C",
			"D",
			"E"
		};

		public ObservableCollection<string> ComboBoxAgeList { get; set; } = new ObservableCollection<string>
		{
			"全部",
			"0-3岁",
			"4-6岁",
			"7-9岁",
			"10-15岁",
			"16-18岁",
			"18岁以上"
		};

		/// <summary>
		/// Starts as the mode passed in (Add or an edit mode); Add turns on the duplicate-path
		/// check and the insert into the main list when saving. Each closing path overwrites it
		/// with the outcome before closing the window.
		/// </summary>
		public EditMode EditMode { get; set; }

		private VideoAddOrEditWindow View { get; set; }

		public Video CurrentVideo
		{
			get
			{
				return _CurrentVideo;
			}
			set
			{
				_CurrentVideo = value;
				OnPropertyChanged("CurrentVideo");
			}
		}

		public MovieInfo CurrentMovieInfo
		{
			get
			{
				return _CurrentMovieInfo;
			}
			set
			{
				_CurrentMovieInfo = value;
				OnPropertyChanged("CurrentMovieInfo");
			}
		}

		public TvShowInfo CurrentTvShowInfo
		{
			get
			{
				return _CurrentTvShowInfo;
			}
			set
			{
				_CurrentTvShowInfo = value;
				OnPropertyChanged("CurrentTvShowInfo");
			}
		}

		public Season CurrentSeason
		{
			get
			{
				return _CurrentSeason;
			}
			set
			{
				_CurrentSeason = value;
				OnPropertyChanged("CurrentSeason");
			}
		}

		public ObservableCollection<string> SeriesList
		{
			get
			{
				return _SeriesList;
			}
			set
			{
				_SeriesList = value;
				OnPropertyChanged("SeriesList");
			}
		}

		public ObservableCollection<ImageViewerEditModel> Images
		{
			get
			{
				return _Images;
			}
			set
			{
				_Images = value;
				OnPropertyChanged("Images");
			}
		}

		public bool IsEditModel
		{
			get
			{
				return _IsEditModel;
			}
			set
			{
				_IsEditModel = value;
				OnPropertyChanged("IsEditModel");
			}
		}

		/// <summary>
		/// Selects the season whose SeasonName matches the one passed in, searching the current TV
		/// show's own Seasons list. CurrentSeason becomes null when no name matches.
		/// </summary>
		public ICommand SetSeasonCommand
		{
			get
			{
				Lazy<RelayCommand<Season>> lazy = new Lazy<RelayCommand<Season>>(() => new RelayCommand<Season>(delegate (Season p)
				{
					CurrentSeason = CurrentTvShowInfo.Seasons.FirstOrDefault((Season i) => i.SeasonName == p.SeasonName);
				}));
				return lazy.Value;
			}
		}

		public ICommand CloseCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// The outcome is set before Close so that whatever reads EditMode after the
					// window closes sees Cancel.
					EditMode = EditMode.Cancel;
					View.Close();
				}));
				return lazy.Value;
			}
		}

		public bool DeleteWithFile { get; set; }

		public ICommand DeleteCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// Every mode except Add passes true as the first argument to Delete. The
					// window closes, and EditMode becomes Delete, only when Delete reports
					// success.
					bool isEdit = EditMode != EditMode.Add;
					if (CurrentVideo.Delete(isEdit, DeleteWithFile))
					{
						EditMode = EditMode.Delete;
						View.Close();
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// Saving runs inside a wait dialog; SaveVideo then moves its own work onto the
					// UI dispatcher.
					Dialog.ShowWaitDialog(delegate
					{
						SaveVideo();
					}, View, "正在保存，请稍后！");
				}));
				return lazy.Value;
			}
		}

		public VideoAddOrEditViewModel(Video video, VideoAddOrEditWindow view, EditMode editMode)
		{
			CurrentVideo = video;
			View = view;
			EditMode = editMode;
			// Loads the stored details by video ID. For a TV show it also fetches the show's
			// posters and preselects the first season, if a season list exists.
			switch (video.VideoType)
			{
			case VideoDBType.Movie:
				CurrentMovieInfo = MovieInfoDb.GetMovieInfo(video.ID);
				break;
			case VideoDBType.TVShow:
				CurrentTvShowInfo = TvShowInfoDb.GetTvShowInfo(video.ID);
				if (CurrentTvShowInfo != null)
				{
					CurrentTvShowInfo.FetchTvShowPoster();
					CurrentSeason = CurrentTvShowInfo.Seasons?.FirstOrDefault();
				}
				break;
			}
			Images = new ObservableCollection<ImageViewerEditModel>();
			// Image slots need a folder: for a movie it is the folder containing the file (Path is
			// a file), for a TV show Path is already the folder.
			string fileDir = ((CurrentVideo.VideoType == VideoDBType.Movie) ? Path.GetDirectoryName(video.Path) : video.Path);
			// Each missing image path is filled from what FetchVideoImage finds for that mode
			// before the slots copy the values.
			if (video.Image.IsNothing())
			{
				video.FetchVideoImage(VideoGetImagePathMode.Poster);
			}
			if (video.ImageBackground.IsNothing())
			{
				video.FetchVideoImage(VideoGetImagePathMode.Background);
			}
			if (video.ImageLogo.IsNothing())
			{
				video.FetchVideoImage(VideoGetImagePathMode.Logo);
			}
			Images.Add(new ImageViewerEditModel("封面", CurrentVideo.Image, fileDir, view, video.Path));
			Images.Add(new ImageViewerEditModel("背景图", CurrentVideo.ImageBackground, fileDir, view, video.Path));
			Images.Add(new ImageViewerEditModel("Logo", CurrentVideo.ImageLogo, fileDir, view, video.Path));
			// An empty search text loads the initial series list. A null result leaves SeriesList
			// unset.
			ObservableCollection<string> observableCollection = MainDb.SearchSeriesCollectionNameList("", true);
			if (observableCollection != null)
			{
				SeriesList = observableCollection;
			}
		}

		public void SaveVideo()
		{
			// The whole save runs through Dispatcher.Invoke so the message boxes, property changes
			// and View.Close happen on the UI thread, even when called from the wait dialog.
			Application.Current.Dispatcher.Invoke((Action)delegate
			{
				if (string.IsNullOrWhiteSpace(CurrentVideo.Name))
				{
					MessageBox.Show("影片标题名称不可为空！");
				}
				else
				{
					// Path is trimmed before the existence checks and the duplicate query, so
					// stray spaces do not fail File.Exists or miss an existing row.
					CurrentVideo.Path = CurrentVideo.Path?.Trim();
					switch (CurrentVideo.VideoType)
					{
					case VideoDBType.Movie:
						if (!File.Exists(CurrentVideo.Path))
						{
							MessageBox.Error("无法保存影片，请确认文件路径正确！");
							return;
						}
						break;
					case VideoDBType.TVShow:
						if (!Directory.Exists(CurrentVideo.Path))
						{
							MessageBox.Error("无法保存影片合集，请确认剧集目录路径正确！");
							return;
						}
						break;
					}
					// Only in Add mode: if any stored Video has the same Path, the user must
					// answer OK to add a second entry; any other answer stops the save.
					if (EditMode == EditMode.Add && MainDb.ORM.Queryable<Video>().Where((Video i) => i.Path == CurrentVideo.Path).Any() && MessageBox.Ask("当前添加的对象已存在，是否继续添加？\n 对象路径：\n" + CurrentVideo.Path) != MessageBoxResult.OK)
					{
						return;
					}
					// Image slots are written back first so the saved video carries the edited
					// image paths.
					SetEditImageToVideoImage();
					switch (CurrentVideo.VideoType)
					{
					case VideoDBType.Movie:
						// When no stored details exist yet, they are built from the file or folder
						// before saving the video and its details together.
						if (CurrentMovieInfo == null)
						{
							CurrentMovieInfo = VideoCenter.GetMovieInfo(CurrentVideo.Path);
						}
						MainDb.SaveVideoWithMovieInfo(CurrentVideo, CurrentMovieInfo);
						break;
					case VideoDBType.TVShow:
						if (CurrentTvShowInfo == null)
						{
							CurrentTvShowInfo = VideoCenter.GetTvShowInfo(CurrentVideo.Path);
						}
						MainDb.SaveVideoWithTvShowInfo(CurrentVideo, CurrentTvShowInfo);
						break;
					}
					// A newly added video is copied to the top of the main panel's list. This is
					// skipped only when that panel is showing a union series and the video has a
					// group name.
					if (EditMode == EditMode.Add && (!ViewModelLocator.Instance.PageVideoMainPanelViewModel.CurrentVideoIsUnionSeries || CurrentVideo.GroupName.IsNothing()))
					{
						ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.Collection?.Insert(0, CurrentVideo.CloneVideo());
					}
					EditMode = EditMode.Save;
					View.Close();
				}
			});
		}

		public void SetVideoImageToEditImage()
		{
			// Copies the video's three image paths into the matching slots, for example after
			// scraping has downloaded new images.
			Images.First((ImageViewerEditModel i) => i.Title == "封面").ImagePath = CurrentVideo.Image;
			Images.First((ImageViewerEditModel i) => i.Title == "背景图").ImagePath = CurrentVideo.ImageBackground;
			Images.First((ImageViewerEditModel i) => i.Title == "Logo").ImagePath = CurrentVideo.ImageLogo;
		}

		public void SetEditImageToVideoImage()
		{
			// For one slot: if the user cleared the path and the slot had an original image, that
			// original file is deleted. The slot's path, possibly blank, is then written to the
			// named video property by reflection. propertie must be an exact property name of
			// Video, or GetProperty returns null and SetValue throws.
			void DeleteWithSet(string propertie, string editName)
			{
				ImageViewerEditModel imageViewerEditModel = Images.First((ImageViewerEditModel i) => i.Title == editName);
				if (string.IsNullOrWhiteSpace(imageViewerEditModel.ImagePath) && !string.IsNullOrEmpty(imageViewerEditModel.OriginalImagePath))
				{
					DeleteImage(imageViewerEditModel.OriginalImagePath);
				}
				CurrentVideo.GetType().GetProperty(propertie).SetValue(CurrentVideo, imageViewerEditModel.ImagePath);
			}
			DeleteWithSet("Image", "封面");
			DeleteWithSet("ImageBackground", "背景图");
			DeleteWithSet("ImageLogo", "Logo");
		}

		private void DeleteImage(string path)
		{
			// Failures to delete are ignored so that saving still goes on.
			try
			{
				File.Delete(path);
			}
			catch
			{
			}
		}

		private static bool IsPathInsideFolder(string folder, string path)
		{
			try
			{
				// Adding a trailing separator stops sibling folders from matching. For folder
				// C:\Shows\A, path C:\Shows\A\S1-poster.jpg gives true, while C:\Shows\AB\x.jpg or
				// C:\Shows\A\..\x.jpg (resolved to C:\Shows\x.jpg) gives false. The comparison
				// ignores case.
				string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				// Paths that GetFullPath rejects, such as ones with invalid characters, count as
				// outside.
				return false;
			}
		}

		public ICommand SearchSeriesListCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// The dropdown is closed before the query and reopened only when results
					// exist, so it shows the list filtered by the current GroupName text. A null
					// result keeps the previous list.
					View.SeriesComboBox.IsDropDownOpen = false;
					ObservableCollection<string> observableCollection = MainDb.SearchSeriesCollectionNameList(CurrentVideo.GroupName, true);
					if (observableCollection != null)
					{
						SeriesList = observableCollection;
					}
					if (SeriesList.Count > 0)
					{
						View.SeriesComboBox.IsDropDownOpen = true;
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand SelectPathCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					bool isPathSelected = false;
					// TV shows pick a folder and other types pick a video file. After a pick, NFO
					// data beside it is offered to fill the video, with a prompt.
					if (CurrentVideo.VideoType == VideoDBType.TVShow)
					{
						string path;
						if (DialogHelper.ShowFolderDialog(out path))
						{
							CurrentVideo.Path = path;
							isPathSelected = true;
						}
					}
					else
					{
						string path;
						if (VideoCenter.OpenSelectVideoFileDialog(out path))
						{
							CurrentVideo.Path = path;
							isPathSelected = true;
						}
					}
					if (isPathSelected)
					{
						VideoNfoCenter.GetNFOInfoWithSetVideo(CurrentVideo, isAsk: true);
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand ScraperCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(async delegate
				{
					// The scraper searches by the current name, as a TV show when the video is a
					// collection and as a movie otherwise.
					ScraperWindow scraperWindow = new ScraperWindow(CurrentVideo?.Name ?? "", CurrentVideo.IsCollection ? ScraperMediaType.TvShow : ScraperMediaType.Movie)
					{
						Owner = View
					};
					scraperWindow.ShowDialog();
					if (scraperWindow.DialogResult == true && scraperWindow.Result != null)
					{
						// The result is read as a Movie for the shared fields and images, and also
						// tested as a TvShow for season posters.
						Movie movie = (Movie)scraperWindow.Result;
						ScraperWindow.ConvertMovie(CurrentVideo, movie);
						await Dialog.ShowWaitDialogAsync(delegate (LoadingCircleWithTitleDialog ui)
						{
							ui.SetTitle("正在下载海报，请稍后！");
							// Each image is replaced only when the scraper gave a URL and the
							// download succeeded, so a failed download keeps the old path.
							if (!movie.PosterUrl.IsNothing() && ImageHelper.TryDownLoadImage(movie.PosterUrl, out var downloadPath))
							{
								CurrentVideo.Image = downloadPath;
							}
							ui.SetTitle("正在下载背景图，请稍后！");
							if (!movie.BackgroundImageUrl.IsNothing() && ImageHelper.TryDownLoadImage(movie.BackgroundImageUrl, out var downloadPath2))
							{
								CurrentVideo.ImageBackground = downloadPath2;
							}
							ui.SetTitle("正在下载Logo，请稍后！");
							if (!movie.LogoImageUrl.IsNothing() && ImageHelper.TryDownLoadImage(movie.LogoImageUrl, out var downloadPath3))
							{
								CurrentVideo.ImageLogo = downloadPath3;
							}
							if (scraperWindow.Result is TvShow tvShow)
							{
								List<ScraperLib.Model.General.Object.Season> seasons = tvShow.Seasons;
								if (seasons != null && seasons.Any() && Directory.Exists(CurrentVideo.Path))
								{
									ui.SetTitle("正在下载季海报，请稍后！");
									foreach (ScraperLib.Model.General.Object.Season season in tvShow.Seasons)
									{
										// Season posters are named "<OhterTitle>-poster.jpg"
										// inside the show folder. A file is written only when that
										// path stays inside the folder and no file exists yet, so
										// existing posters are never overwritten. Copy errors are
										// ignored per season.
										string saveFilePath = CurrentVideo.Path + "\\" + season.OhterTitle + "-poster.jpg";
										if (IsPathInsideFolder(CurrentVideo.Path, saveFilePath) && !File.Exists(saveFilePath) && ImageHelper.TryDownLoadImage(season.PosterUrl, out var baseImagePath))
										{
											try
											{
												File.Copy(baseImagePath, saveFilePath);
											}
											catch
											{
											}
										}
									}
								}
							}
						}, View);
						// After the wait dialog finishes, the new image paths are pushed into the
						// edit slots and the show's posters are fetched again.
						SetVideoImageToEditImage();
						CurrentTvShowInfo.FetchTvShowPoster();
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand ScraperFanartTvCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					System.Windows.Window window = new ScraperFanartTvWindow(CurrentVideo);
					window.Owner = View;
					window.ShowDialog();
				}));
				return lazy.Value;
			}
		}

		public ICommand ReGetTvShowInfoCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					if (!Directory.Exists(CurrentVideo.Path))
					{
						MessageBox.Error("目录不存在，请在影片信息设置路径后重试！");
					}
					else
					{
						Dialog.ShowWaitDialog(delegate
						{
							// If reading fails, the error is shown and tvlist stays null, so the
							// current details and season are cleared. They are assigned on the
							// dispatcher because this delegate runs inside the wait dialog.
							TvShowInfo tvlist = null;
							try
							{
								tvlist = VideoCenter.GetTvShowInfo(CurrentVideo.Path, true, true);
								tvlist.FetchTvShowPoster();
							}
							catch (Exception ex)
							{
								MessageBox.Error(ex.GetAllMessages());
							}
							Application.Current.Dispatcher.Invoke((Action)delegate
							{
								CurrentTvShowInfo = tvlist;
								CurrentSeason = CurrentTvShowInfo?.Seasons?.FirstOrDefault();
							});
						}, View);
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand GetEpisodePosterCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// Returns early only when a season list exists and is empty.
					if (CurrentTvShowInfo?.Seasons?.Count == 0)
					{
						return;
					}
					MessageBoxResult messageBoxResult = MessageBox.Show("是否跳过已存在封面的集？选择否则全部重新生成。", "生成剧集缩略图", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if (messageBoxResult != MessageBoxResult.Cancel)
					{
						// Yes means skip episodes that already have an image, No means regenerate
						// all of them, and Cancel does nothing. The cancel dialog's token source
						// is handed to the thumbnail generator.
						bool ignoreExistsImage = messageBoxResult == MessageBoxResult.Yes;
						Dialog.ShowCancelDialog(delegate (CancellationTokenSource cancelToken)
						{
							try
							{
								VideoCenter.GetTvShowThumbnail(CurrentTvShowInfo, ignoreExistsImage, cancelToken);
							}
							catch (Exception ex)
							{
								MessageBox.Error(ex.ToString());
							}
						}, View, "请稍后！");
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand ReGetMovieInfoByFileCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					if (!File.Exists(CurrentVideo.Path))
					{
						MessageBox.Error("文件不存在，请在影片信息设置路径后重试！");
					}
					else
					{
						try
						{
							// isForce asks VideoCenter to read the file again rather than reuse
							// earlier details. Errors are shown and the previous details stay in
							// place.
							CurrentMovieInfo = VideoCenter.GetMovieInfo(CurrentVideo.Path, isForce: true);
						}
						catch (Exception ex)
						{
							MessageBox.Error(ex.GetAllMessages());
						}
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand CopyMovieInfoCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					try
					{
						// Newtonsoft serializes a null CurrentMovieInfo as the text "null".
						Clipboard.SetText(JsonConvert.SerializeObject(CurrentMovieInfo));
						MessageBox.Success("已复制到剪贴板！");
					}
					catch
					{
						MessageBox.Error("复制失败！");
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand GetFileTitleCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					// Movies take the file name without extension, so D:\Movies\Heat.1995.mkv
					// gives "Heat.1995". TV shows take the folder name, but only when the folder
					// exists. Other types are left unchanged.
					if (CurrentVideo.Path != null)
					{
						VideoDBType videoType = CurrentVideo.VideoType;
						if (videoType != VideoDBType.Movie)
						{
							if (videoType == VideoDBType.TVShow && Directory.Exists(CurrentVideo.Path))
							{
								CurrentVideo.Name = new DirectoryInfo(CurrentVideo.Path).Name;
							}
						}
						else
						{
							CurrentVideo.Name = Path.GetFileNameWithoutExtension(CurrentVideo.Path);
						}
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand EditTypeCommand
		{
			get
			{
				// Each tag kind opens the tag dialog on a copy of the current list and replaces
				// the whole collection with the result. Only names pass isDisabledMergeRepeat set
				// to false.
				Lazy<RelayCommand<EditTagType>> lazy = new Lazy<RelayCommand<EditTagType>>(() => new RelayCommand<EditTagType>(async delegate (EditTagType type)
				{
					switch (type)
					{
					case EditTagType.Name:
						CurrentVideo.SubNames = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.SubNames.ToArray(), View, type, isDisabledMergeRepeat: false));
						break;
					case EditTagType.Type:
						CurrentVideo.Genres = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Genres.ToArray(), View, type));
						break;
					case EditTagType.Region:
						CurrentVideo.Regions = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Regions.ToArray(), View, type));
						break;
					case EditTagType.Language:
						CurrentVideo.Languages = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Languages.ToArray(), View, type));
						break;
					case EditTagType.Stars:
						CurrentVideo.Actors = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Actors.ToArray(), View, type));
						break;
					case EditTagType.Director:
						CurrentVideo.Directors = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Directors.ToArray(), View, type));
						break;
					case EditTagType.Writer:
						CurrentVideo.Writers = new ObservableCollection<string>(await Dialog.ShowTagEditStringArrDialogAsync(CurrentVideo.Writers.ToArray(), View, type));
						break;
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand SearchSubtitleCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					System.Windows.Window window = new ScraperVideoSubtitleWindow(CurrentVideo);
					window.Owner = View;
					window.ShowDialog();
				}));
				return lazy.Value;
			}
		}

		public ICommand ImportNFOCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					string path;
					if (DialogHelper.ShowOpenFileDialog(out path, new string[1] { "nfo" }))
					{
						MovieInfo info;
						if (VideoNfoCenter.TryConvertNFOToSetVideo(CurrentVideo, path, isAsk: false, isGetMovieInfo: false, out info))
						{
							MessageBox.Success("导入成功！");
						}
						else
						{
							MessageBox.Error("未能获取该文件信息！");
						}
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand ExportNFOCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					if (string.IsNullOrWhiteSpace(CurrentVideo.Path))
					{
						MessageBox.Error("请检查影视路径是否正确！");
					}
					else
					{
						switch (CurrentVideo.VideoType)
						{
						case VideoDBType.Movie:
							if (!File.Exists(CurrentVideo.Path))
							{
								MessageBox.Error("请检查影视路径是否正确！");
								return;
							}
							break;
						case VideoDBType.TVShow:
							if (!Directory.Exists(CurrentVideo.Path))
							{
								MessageBox.Error("请检查影视路径是否正确！");
								return;
							}
							break;
						}
						// An answer other than OK to the first question sets useFileName, the flag
						// passed for each file-name choice. exportImages is passed for each image
						// choice, and overwrite applies to all files.
						bool useFileName = MessageBox.Ask("是否使用movie/tvshow文件名？否则为文件名.nfo。") != MessageBoxResult.OK;
						bool exportNfo = MessageBox.Ask("是否导出Nfo文件？") == MessageBoxResult.OK;
						bool exportImages = MessageBox.Ask("是否导出图片？") == MessageBoxResult.OK;
						bool overwrite = MessageBox.Ask("是否允许覆盖已存在的文件？") == MessageBoxResult.OK;
						try
						{
							VideoNfoCenter.ExportNfoWithImages(CurrentVideo, exportNfo, useFileName, exportImages, useFileName, exportImages, useFileName, exportImages, useFileName, overwrite);
							// When the user declined both NFO and image export, the export call is
							// still made but reports cancellation.
							MessageBox.Info((!exportImages && !exportNfo) ? "操作已取消" : "操作已完成，请到影视目录查看！");
						}
						catch (Exception ex)
						{
							MessageBox.Error("导出失败" + ex.Message);
						}
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand TranslateCollectionCommand
		{
			get
			{
				Lazy<RelayCommand<string>> lazy = new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(async delegate (string param)
				{
					if (!string.IsNullOrWhiteSpace(param))
					{
						// param is the name of a Video property holding a string collection. Any
						// other name or type leaves the value null and nothing happens.
						ObservableCollection<string> observableCollection = CurrentVideo.GetType().GetProperty(param)?.GetValue(CurrentVideo) as ObservableCollection<string>;
						if (observableCollection != null)
						{
							// Items are joined with "/" for translation, so ["Drama","Crime"]
							// becomes "Drama/Crime". A saved result is split back into a
							// collection and assigned to the same property.
							DialogResult<string> result = await Dialog.ShowTranslateDialogAsync(string.Join("/", observableCollection), View);
							if (result?.IsSave == true)
							{
								CurrentVideo.GetType().GetProperty(param).SetValue(CurrentVideo, ConvertHelper.StringSplitMultiCollection(result.ResultContent));
							}
						}
					}
				}));
				return lazy.Value;
			}
		}

		public ICommand MatchPersonNameInPersonLibCommand
		{
			get
			{
				Lazy<RelayCommand> lazy = new Lazy<RelayCommand>(() => new RelayCommand(delegate
				{
					Dialog.ShowCancelDialog(delegate (CancellationTokenSource cancal)
					{
						// Actors, directors and writers are matched in turn, sharing one cancel
						// token source from the dialog.
						ScraperWindow.MatchPersonNameInPersonLib(CurrentVideo.Actors, cancal);
						ScraperWindow.MatchPersonNameInPersonLib(CurrentVideo.Directors, cancal);
						ScraperWindow.MatchPersonNameInPersonLib(CurrentVideo.Writers, cancal);
					}, View, "正在匹配，请稍后！");
				}));
				return lazy.Value;
			}
		}
	}
}
