/*
 * Holds the bindable state for a movie details page: the current video and its movie info, one
 * director, up to ten actors, recommended videos and up to fifty thumbnail image paths, each list
 * paired with a Visibility flag. CurrentVideo must be set before GetPersons, GetRecommends,
 * GetMovieThumbs or the thumbnail command run, because each of them reads its Directors, Actors or
 * Path. The three loaders run on the UI dispatcher and check GlobalData.Config switches before
 * filling their collections. The thumbnail command can turn its switch on, generate images under a
 * cancellable dialog, and then reload them through GetMovieThumbs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using eVideo.Server.Models;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using eVideo.MediaCenter;
using eVideo.Tools.Extension;
using eVideo.UserControl;
using eVideo.Data;
using eVideo.Data.Enum.Base;

namespace eVideo.Pages
{
    public class PageMovieDetailsInfoViewModel : ObservableRecipient
    {
        public PageMovieDetailsInfo PageView { get; set; }
        /// <summary>
        /// Only the page is stored here, so every collection starts null and every Visibility flag
        /// starts at Visible until a loader assigns it.
        /// </summary>
        public PageMovieDetailsInfoViewModel(PageMovieDetailsInfo page)
        {
            this.PageView = page;

        }

        Video _CurrentVideo;
        public Video CurrentVideo { get { return _CurrentVideo; } set { _CurrentVideo = value; OnPropertyChanged(nameof(CurrentVideo)); } }

        MovieInfo _CurrentMovieInfo;
        public MovieInfo CurrentMovieInfo { get => _CurrentMovieInfo; set { _CurrentMovieInfo = value; OnPropertyChanged(nameof(CurrentMovieInfo)); } }

        string _MovieEasyIntro;
        public string MovieEasyIntro { get => _MovieEasyIntro; set { _MovieEasyIntro = value; OnPropertyChanged(nameof(MovieEasyIntro)); } }

        Person _PrimaryDirector;
        public Person PrimaryDirector { get => _PrimaryDirector; set { _PrimaryDirector = value; OnPropertyChanged(nameof(PrimaryDirector)); } }

        ObservableCollection<Person> _Actors;
        public ObservableCollection<Person> Actors { get => _Actors; set { _Actors = value; OnPropertyChanged(nameof(Actors)); } }
        public void GetPersons()
        {
            // Invoke runs the body on the UI thread and waits, so the bound collections are
            // created and changed on that thread even when a background thread calls this method.
            App.Current.Dispatcher.Invoke(() =>
            {
                // Only the first director name is looked up; with no directors FirstOrDefault
                // passes null, and a null result hides the director block.
                PrimaryDirector = Server.Db.PersonDb.GetPersonByName(CurrentVideo.Directors.FirstOrDefault(), true, "导演");
                PrimaryDirectorVisibility = PrimaryDirector == null ? Visibility.Collapsed : Visibility.Visible;
                // When the actor setting is off, the existing list is only emptied and
                // ActorsVisibility keeps its previous value.
                Actors?.Clear();
                //演员
                if (GlobalData.Config.IsShowMovieDetailsPageMainPerson)
                {
                    Actors = null;
                    Actors = new ObservableCollection<Person>();
                    var actors = CurrentVideo.Actors;
                    if (actors?.Any() == true)
                    {
                        // Caps the loop at ten names, e.g. 14 actors yield 10 entries and 3 actors
                        // yield 3.
                        var actorsCount = actors.Count <= 10 ? actors.Count : 10;
                        for (int i = 0; i < actorsCount; i++)
                        {
                            var name = actors[i].Trim();
                            // Names are trimmed first, so the lookup and the fallback Person carry
                            // the same name; unknown actors still appear with only Name set.
                            var person = Server.Db.PersonDb.GetPersonByName(name, false, "演员") ?? new Person { Name = name };
                            // Each actor's image is resolved with the video's path, so it can
                            // differ between videos.
                            PersonCenter.SetPersonImageByHeadPackWithVideoFolder(person, CurrentVideo.Path, true);
                            Actors.Add(person);
                        }
                    }
                    ActorsVisibility = Actors?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
                }
            });
        }
        ObservableCollection<Video> _RecommendVideos;
        public ObservableCollection<Video> RecommendVideos { get => _RecommendVideos; set { _RecommendVideos = value; OnPropertyChanged(nameof(RecommendVideos)); } }
        public void GetRecommends()
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                // The old list is emptied and swapped for an empty one, so when recommendations
                // are off the view binds to an empty list and RecommendVideosVisibility keeps its
                // earlier value.
                RecommendVideos?.Clear();
                RecommendVideos = null;
                RecommendVideos = new ObservableCollection<Video>();
                if (!GlobalData.Config.IsShowVideoDetailsPageRecommend) { return; }
                // The database result replaces the whole collection; a null result counts as empty
                // when the visibility is computed.
                RecommendVideos = Server.Db.MainDb.GetReCommendVideos(CurrentVideo, 10);
                RecommendVideosVisibility = RecommendVideos?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
            });
        }
        ObservableCollection<string> _MoiveThubms;
        public ObservableCollection<string> MovieThumbs { get => _MoiveThubms; set { _MoiveThubms = value; OnPropertyChanged(nameof(MovieThumbs)); } }
        public void GetMovieThumbs()
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                MovieThumbs?.Clear();
                // Resetting to null first means every early exit or failure below leaves no
                // thumbnails and, past the switch check, a collapsed panel.
                MovieThumbs = null;
                //剧情集
                if (!GlobalData.Config.IsShowMovieThumbs) { return; }
                try
                {
                    var movieThumbsDir = VideoCenter.GetMovieThumbsFolderPath(CurrentVideo.Path, false);
                    if (!movieThumbsDir.IsNothing())
                    {
                        // Only .jpg files directly inside the folder are listed, and at most the
                        // first 50 are kept.
                        var files = Directory.GetFiles(movieThumbsDir, "*.jpg", SearchOption.TopDirectoryOnly);
                        if (files != null && files.Any())
                        {
                            MovieThumbs = new ObservableCollection<string>(files.Take(50));
                        }
                    }
                }
                catch { }
                MovieThumbsVisibility = MovieThumbs?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
            });
        }
        Visibility _MoiveThubmsVisibility;
        public Visibility MovieThumbsVisibility { get => _MoiveThubmsVisibility; set { _MoiveThubmsVisibility = value; OnPropertyChanged(nameof(MovieThumbsVisibility)); } }
        Visibility _RecommendVisibility;
        public Visibility RecommendVideosVisibility { get => _RecommendVisibility; set { _RecommendVisibility = value; OnPropertyChanged(nameof(RecommendVideosVisibility)); } }
        Visibility _ActorsVisibility;
        public Visibility ActorsVisibility { get => _ActorsVisibility; set { _ActorsVisibility = value; OnPropertyChanged(nameof(ActorsVisibility)); } }
        Visibility _PrimaryDirectorVisibility;
        public Visibility PrimaryDirectorVisibility { get => _PrimaryDirectorVisibility; set { _PrimaryDirectorVisibility = value; OnPropertyChanged(nameof(PrimaryDirectorVisibility)); } }

        public ICommand BuliderMovieInfoCommand
        {
            get
            {
                return new Lazy<CommunityToolkit.Mvvm.Input.RelayCommand>(() =>
                {
                    return new CommunityToolkit.Mvvm.Input.RelayCommand(() =>
                    {
                        if (CurrentMovieInfo != null)
                        {
                            // The summary is the MetaData object's ToString text; null MetaData
                            // gives a null summary.
                            MovieEasyIntro = CurrentMovieInfo?.MetaData?.ToString();
                        }
                    });
                }).Value;
            }
        }
        public ICommand BuliderMovieThumbsCommand
        {
            get
            {
                return new Lazy<CommunityToolkit.Mvvm.Input.RelayCommand>(() =>
                {
                    return new CommunityToolkit.Mvvm.Input.RelayCommand(() =>
                    {
                        if (!GlobalData.Config.IsShowMovieThumbs)
                        {
                            // Declining stops here; confirming turns the switch on permanently in
                            // the config.
                            if (HandyControl.Controls.MessageBox.Ask("缩略图集已关闭，是否启用？") != MessageBoxResult.OK) { return; }
                        }
                        GlobalData.Config.IsShowMovieThumbs = true;
                        // Existing thumbnails are loaded first so the regenerate prompt only
                        // appears when images already exist on disk.
                        if (MovieThumbs?.Any() != true)
                        {
                            this.GetMovieThumbs();
                        }
                        if (MovieThumbs?.Any() == true && HandyControl.Controls.MessageBox.Ask("已存在缩略图，是否重新生成？") != MessageBoxResult.OK) { return; }

                      
                        Dialog.ShowCancelDialog((cancel) =>
                        {
                            // The generation task is awaited synchronously inside the dialog
                            // callback, with the dialog's cancellation token passed through.
                            VideoCenter.TryGetMovieThumbsByFFMpeg(CurrentVideo.Path, cancel).ConfigureAwait(false).GetAwaiter().GetResult();
                            // The list is reloaded even after cancellation, so images written
                            // before the stop still show.
                            this.GetMovieThumbs();
                            if(!cancel.IsCancellationRequested)
                            {
                                GlobalData.ShowMainWindowGrowlMessage("剧情缩略图已生成完毕", MessageboxImageType.Success);
                            }
                        }, Application.Current.MainWindow, "正在生成剧情缩略图，请稍后！");
                    });
                }).Value;
            }
        }
    }
}
