/*
 * Exposes the application's menu and button actions as static ICommand properties that XAML can
 * bind to, each wrapping a RelayCommand from the MVVM toolkit. Typical commands open a modal
 * window owned by the main window, send the shared GlobalTabPage singleton to a page by PageCode,
 * or hand a path or link to a helper that starts playback or a browser. Editing, adding and tool
 * commands first call GlobalData.IsLockOnlyPlayAndTips and do nothing when it returns true.
 * Navigation, help, about, subtitle and playback commands skip that check. Commands started from
 * the add-video popup close that popup on the shared panel page before doing their work.
 */
using CommunityToolkit.Mvvm.Input;

using EControl;

using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Pages;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.Window;

using System.Windows;
using System.Windows.Input;

using UserBookCleanWindow = eVideo.Window.ToolBookCleanWindow;
using UserVideoCleanWindow = eVideo.Window.ToolVideoCleanWindow;

namespace eVideo;

/// <summary>
/// Every getter builds a fresh Lazy and reads its Value on the spot, so each read of a property
/// constructs a new RelayCommand. No command instance or state is shared between reads or bindings,
/// and the commands keep no fields of their own. Shared state lives only in the singletons they
/// touch: GlobalTabPage.Instance, GlobalData and the main window.
/// </summary>
internal static class Commands
{
    /// <summary>
    /// Opens the batch-add window for the media type given as CommandParameter.
    /// </summary>
    public static ICommand BatchAddVideoCommand
    {
        get
        {
            // The type argument is a nullable enum, so a null CommandParameter is accepted as a
            // value and reaches the explicit null check in the body.
            var command = new Lazy<RelayCommand<MediaType?>>(() =>
            {
                return new((MediaType? param) =>
                {
                    // The popup is closed before the parameter is checked, so it is already
                    // dismissed when a null parameter then throws.
                    GlobalTabPage.Instance.VideoMainVideoPanelPage.UIAddVideoPop.IsOpen = false;

                    // A null parameter ends the command with an exception. With a value, the
                    // pattern copies it into the non-nullable MediaType that the window
                    // constructor takes.
                    if (param is not { } type)
                    {
                        throw new();
                    }

                    // ShowDialog blocks until the batch window closes. Setting Owner keeps the
                    // batch window above the main window.
                    var window = new BatchAddVideoWindow(type) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            // Value runs the factory immediately, so this getter returns a newly built command on
            // every read; the same holds for each property below.
            return command.Value;
        }
    }
    /// <summary>
    /// Starts a scan of the folders whose configured name equals the string parameter, trying movie
    /// folders before TV-show folders.
    /// </summary>
    public static ICommand BeginScanVideoChannelCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<string>>(() =>
            {
                return new((string param) =>
                {
                    // This check comes before the popup is closed, so a name that fails IsNothing
                    // leaves the popup open and starts no scan.
                    if (param.IsNothing())
                    {
                        return;
                    }

                    GlobalTabPage.Instance.VideoMainVideoPanelPage.UIAddVideoPop.IsOpen = false;

                    // The scanner is built with the main window before it is known whether any
                    // folder matches. When neither media type has a match it is created but never
                    // started.
                    ScanVideo sv = new(Application.Current.MainWindow);
                    if (FolderManager.GetFolderManagerItems(MediaType.Movie) is { } migs)
                    {
                        // Only enabled folders match, compared by exact string equality on
                        // FolderName. ToList materialises the filter once, so Any and the scanner
                        // see the same list. Example: with enabled movie folders A and B and a
                        // parameter of B, only folder B is passed to StarMovie.
                        if (migs.Where(i => i.IsEnable && i.FolderName == param).ToList() is { } rxims && rxims.Any())
                        {
                            sv.StarMovie(rxims);
                            // Returning here means that when a movie folder and a TV-show folder
                            // share a name, only the movie folder is scanned.
                            return;
                        }
                    }

                    // Reached only when no enabled movie folder matched. A null list from the
                    // folder manager is skipped by the property pattern.
                    if (FolderManager.GetFolderManagerItems(MediaType.TvShow) is { } tigs)
                    {
                        if (tigs.Where(i => i.IsEnable && i.FolderName == param).ToList() is { } bxims && bxims.Any())
                        {
                            sv.StarTvShow(bxims);
                        }
                    }
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Closes the add popup and then starts a book scan; it takes no parameter.
    /// </summary>
    public static ICommand BeginSyncAutoScanBookCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.VideoMainVideoPanelPage.UIAddVideoPop.IsOpen = false;

                    // A new ScanBook is created on each execution, so no scanner object is carried
                    // over from an earlier run.
                    ScanBook sv = new();
                    sv.Star();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Opens the folder manager for the media type passed as CommandParameter.
    /// </summary>
    public static ICommand OpenFolderManagerWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<MediaType?>>(() =>
            {
                return new((MediaType? type) =>
                {
                    GlobalTabPage.Instance.VideoMainVideoPanelPage.UIAddVideoPop.IsOpen = false;

                    // type.Value throws InvalidOperationException when the parameter is null, so
                    // callers must bind a MediaType. The popup has already been closed by that
                    // point.
                    var window = new VideoFolderManagerWindow(type.Value) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Book folders need no media type, so this command uses the parameterless RelayCommand.
    /// </summary>
    public static ICommand OpenBookFolderManagerWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.VideoMainVideoPanelPage.UIAddVideoPop.IsOpen = false;

                    var window = new BookFolderManagerWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Adds one video file as a movie: the user picks a file, then the editor opens in add mode.
    /// </summary>
    public static ICommand AddVideoCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    // When the lock check returns true the command returns before any dialog
                    // appears. The same gate guards each add, manage and tool command below that
                    // repeats this check.
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    // Comparing with true means only a confirmed choice opens the editor; a
                    // cancelled dialog does nothing. The extension filter comes from
                    // GlobalConstValue.VideoExtend.
                    if (DialogHelper.ShowOpenFileDialog(out var filePath, GlobalConstValue.VideoExtend, "选择文件") == true)
                    {
                        // The new record has only Path set and is typed as a movie; its other
                        // fields keep their defaults when the editor opens.
                        var window = new VideoAddOrEditWindow(EditMode.Add, new() { Path = filePath }, VideoDBType.Movie) { Owner = Application.Current.MainWindow };
                        window.ShowDialog();
                    }
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Works like AddVideoCommand, but the user picks a folder and the record becomes a TV show.
    /// </summary>
    public static ICommand AddVideoCollectionCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    if (DialogHelper.ShowFolderDialog(out var folderPath, "选择文件夹") == true)
                    {
                        // The folder path goes into the same Path field that a single movie file
                        // uses. Only VideoDBType.TVShow separates this record from a movie.
                        var window = new VideoAddOrEditWindow(EditMode.Add, new() { Path = folderPath }, VideoDBType.TVShow) { Owner = Application.Current.MainWindow };
                        window.ShowDialog();
                    }
                });
            });
            return command.Value;
        }

    }
    /// <summary>
    /// Opens the web-video editor in add mode with a null model, unlike the local add commands,
    /// which pass a new record holding a path.
    /// </summary>
    public static ICommand AddWebVideoCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new WebVideoAddOrEditWindow(EditMode.Add, null) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Series and person editors start from an empty new model rather than null.
    /// </summary>
    public static ICommand AddVideoSeriesCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new VideoSeriesAddOrEditWindow(EditMode.Add, new()) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand AddPersonCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new PersonAddOrEditWindow(EditMode.Add, new()) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Owner is assigned after construction instead of in an initializer. It is still set before
    /// ShowDialog, so the window opens owned by the main window.
    /// </summary>
    public static ICommand AddPersonByHeadImagesCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new PersonAddByHeadImagesWindow();
                    window.Owner = Application.Current.MainWindow;
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// The book editor, like the web-video editor, receives null as its model in add mode.
    /// </summary>
    public static ICommand AddBookCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new BookAddOrEditWindow(EditMode.Add, null) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Opens a link passed as a string. Any other parameter type, including null, is ignored
    /// without error.
    /// </summary>
    public static ICommand OpenUrlCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<object>>(() =>
            {
                return new((object parameter) =>
                {
                    if (parameter is string url)
                    {
                        // The caret is the escape character of the Windows command shell, so a
                        // link such as a?x=1&y=2 is passed on as a?x=1^&y=2.
                        url = url.Replace("&", "^&");//如果链接不替换  这里将会出错 成为FileNotFondedException
                        // Failures from opening the link are swallowed, so a bad link produces no
                        // message.
                        try
                        {
                            ProcessStartHelper.OpenUrl(url);
                        }
                        catch { };
                    }
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Binds the command directly to AppManager.Exit as a method group.
    /// </summary>
    public static ICommand ExitAppCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(AppManager.Exit);
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Passes the bound path to VideoCenter for playback with no lock check.
    /// </summary>
    public static ICommand PlayerVideoCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<string>>(() =>
            {
                return new((string path) =>
                {
                    VideoCenter.PlayerUseDefaultApp(path);
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Plays an episode from the TV-show details page, first recording it as the last played
    /// episode of the video shown there.
    /// </summary>
    public static ICommand PlayerTvShowDetailsEpisodeCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<string>>(() =>
            {
                return new((string path) =>
                {
                    // The whole body is wrapped so that any failure, in the database update or in
                    // starting the player, is silently dropped.
                    try
                    {
                        // When the details page has no current video nothing is recorded, and the
                        // file is still played.
                        if (GlobalTabPage.Instance.TvShowDetailsInfo.ViewModel.CurrentVideo is { } o)
                        {
                            o.IsSeen = true;
                            // The stamp is eight digits: two-digit year, month, day and 24-hour
                            // hour. Minutes are dropped, so two plays within the same hour store
                            // the same value.
                            o.LastPlayDate = $"{DateTime.Now:yyMMddHH}";
                            // Only the bare file name is kept, so a path ending in Episode 05.mkv
                            // stores Episode 05.
                            o.LastPlayEpisode = Path.GetFileNameWithoutExtension(path);

                            // UpdateColumns limits the write to these three fields. Other columns
                            // of the row stay as they are in the database, even if the in-memory
                            // object holds different values.
                            MainDb.ORM.Updateable(o).UpdateColumns(it => new
                            {
                                it.IsSeen,
                                it.LastPlayDate,
                                it.LastPlayEpisode
                            }).ExecuteCommand();
                        }

                        // Playback comes after the database write, so an exception from the update
                        // also skips playback.
                        VideoCenter.PlayerUseDefaultApp(path);
                    }
                    catch (Exception)
                    {
                    }
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Opens a fixed help page in the browser without the lock check. The download, blog and
    /// feedback commands below follow the same pattern.
    /// </summary>
    public static ICommand OpenHelpUrlCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    ProcessStartHelper.OpenUrl("https://support.qq.com/products/PRODUCT_ID/faqs-more/");
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenDownloadUrlCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    AppPathInfo.GotoDownLoadEVIDEO();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenBlogUrlCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    ProcessStartHelper.OpenUrl("http://www.media-blog.example/");
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Delegates entirely to AppPathInfo.GetNewVersionIsCanUpAskToUp; the command adds no checks of
    /// its own.
    /// </summary>
    public static ICommand ValidataVersionCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    AppPathInfo.GetNewVersionIsCanUpAskToUp();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenFeedBackUrlCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    ProcessStartHelper.OpenUrl("https://support.qq.com/products/PRODUCT_ID");
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Opens the subtitle search for the bound video. OpenScraperVideoSubtitleCommand opens the
    /// same window with null instead, and neither command checks the lock.
    /// </summary>
    public static ICommand SearchVideoSubtitleCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<Video>>(() =>
            {
                return new((Video param) =>
                {
                    var win = new ScraperVideoSubtitleWindow(param) { Owner = Application.Current.MainWindow };
                    win.ShowDialog();
                });
            });
            return command.Value;
        }
    }

    public static ICommand DialogTransleteCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    Dialog.ShowTranslateDialogAsync();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Each navigation command asks the shared tab page to show a page by its PageCode. Library
    /// pages receive null as their parameter.
    /// </summary>
    public static ICommand NavigateToHomePageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.Home, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToVideoLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.VideoLib, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToSeriesLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.SeriesLib, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToWebVideoLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.WebVideoLib, null);
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// The binding's parameter is passed untyped and unchanged to NavigatePage along with the
    /// details page code.
    /// </summary>
    public static ICommand NavigateToSeriesDetailsPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<object>>(() =>
            {
                return new((object o) =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.SeriesDetails, o);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToPersonLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.PersonLib, null);
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Like the series details command, this forwards whatever object the binding supplies.
    /// </summary>
    public static ICommand NavigateToPersonDetailsPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<object>>(() =>
            {
                return new((object o) =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.PersonDetails, o);
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Despite its Navigate name, this command shows the person list for a video as a dialog over
    /// the main window rather than switching the tab page.
    /// </summary>
    public static ICommand NavigateToPersonListDialogPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand<Video>>(() =>
            {
                return new((Video o) =>
                {
                    EControl.Controls.Dialog.Show(Application.Current.MainWindow, new PagePersonListView(o));
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToMusicLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.MusicLib, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToMusicAlbumLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.MusicAlbumLib, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToBookLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.BookLib, null);
                });
            });
            return command.Value;
        }
    }
    public static ICommand NavigateToPhotoLibPageCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    GlobalTabPage.Instance.NavigatePage(PageCode.PhotoLib, null);
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// The tool windows below share one pattern: the lock check, then a new modal window owned by
    /// the main window.
    /// </summary>
    public static ICommand OpenVideoPathReplaceWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new ToolVideoPathReplaceWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenBookPathReplaceWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new ToolBookPathReplaceWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenVideoSnapshotGetWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new ToolVideoSnapshotBuilderWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenVideoBaseInfoGetWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new ToolLocalVideoBaseInfoReGetWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenSettingWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new SettingWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenChannelManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new ChannelManagerWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// The about window and the next one open without the lock check.
    /// </summary>
    public static ICommand OpenAboutWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    var window = new AboutWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenGoodWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    var window = new GoodWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenCleanInvalidWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    // The alias resolves to ToolVideoCleanWindow. Invalid mode is passed here, and
                    // Repeat mode in the next command.
                    var window = new UserVideoCleanWindow(WindowCleanMode.Invalid) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenCleanRepeatWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new UserVideoCleanWindow(WindowCleanMode.Repeat) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenCleanBookInvalidWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    // The alias resolves to ToolBookCleanWindow, mirroring the two video clean
                    // commands with the same two modes.
                    var window = new UserBookCleanWindow(WindowCleanMode.Invalid) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenCleanBookRepeatWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new UserBookCleanWindow(WindowCleanMode.Repeat) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenVideoManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new VideoManageWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Unlike the other tools, the convert window is one shared instance shown without blocking.
    /// Repeated use brings back the same window, and the main window stays usable meanwhile.
    /// </summary>
    public static ICommand OpenVideoCodeConvertWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    ToolVideoConvertFormtWindow.Instance.Show();
                    // A minimized window is restored to Normal; any other state, such as
                    // Maximized, is kept as it is.
                    ToolVideoConvertFormtWindow.Instance.WindowState = ToolVideoConvertFormtWindow.Instance.WindowState == WindowState.Minimized ? WindowState.Normal : ToolVideoConvertFormtWindow.Instance.WindowState;
                    // Activate brings the already open window to the front after Show.
                    ToolVideoConvertFormtWindow.Instance.Activate();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenWebVideoManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new WebVideoManageWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenSeriesManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new SeriesManageWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenPersonManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new PersonManageWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenToolVideoNFOSyncWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    ToolVideoNFOSyncWindow window = new() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    public static ICommand OpenScraperVideoSubtitleCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    // The same subtitle window as SearchVideoSubtitleCommand, constructed with
                    // null in place of a video, and with no lock check.
                    ScraperVideoSubtitleWindow window = new(null) { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }
    /// <summary>
    /// Opens the book manager behind the same lock gate as the other manage windows.
    /// </summary>
    public static ICommand OpenBookManageWindowCommand
    {
        get
        {
            var command = new Lazy<RelayCommand>(() =>
            {
                return new(() =>
                {
                    if (GlobalData.IsLockOnlyPlayAndTips())
                    {
                        return;
                    }

                    var window = new BookManageWindow() { Owner = Application.Current.MainWindow };
                    window.ShowDialog();
                });
            });
            return command.Value;
        }
    }

}
