/*
 * Runs a modal search over scraping providers for one media type, lets the user pick a hit, and
 * downloads its full record into Result. The constructor builds one ScraperClient, lists its
 * providers in UICombobox and preselects the provider stored in config for this media type.
 * Searches and downloads run inside a cancellable dialog and touch controls only through the
 * dispatcher. OnClosing saves the provider then in use back to config and disposes the client. The
 * static Convert helpers copy scraped objects into server models and rewrite region, language,
 * genre, city and profession strings through lookup tables, in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ScraperLib.Model.Enums;
using ScraperLib.Tools.Extension;

namespace eVideo.Window;

/// <summary>
///     ScraperWindow.xaml 的交互逻辑
/// </summary>
public partial class ScraperWindow : HandyControl.Controls.Window
{
    /// <summary>
    /// Holds whatever the matching ScraperClient Get* call returned in UIEnter_Click; when it is
    /// non-null the window sets DialogResult to true, so a caller reads it after that.
    /// </summary>
    public object Result { get; set; }

    /// <summary>
    /// Picks which Search* call runs, which item type the detail view casts to, and which config
    /// default is read at start and written on close.
    /// </summary>
    public ScraperMediaType ScraperMediaType { get; set; }

    /// <summary>
    /// Set to this window in the constructor and passed to ShowCancelDialog as its view argument.
    /// </summary>
    private FrameworkElement View { get; }

    /// <summary>
    /// Random token registered for UIGrowlPanel through Growl.SetToken in the constructor.
    /// </summary>
    private string Token { get; }

    /// <summary>
    /// One client per window, created for the media type; its ScraperServerProvider follows the
    /// combo box and it is disposed in OnClosing.
    /// </summary>
    private ScraperLib.ScraperClient ScraperClient { get; }


    /// <summary>
    /// InitializeComponent must run first because every later step touches named controls; a null
    /// keyt just leaves the search box empty and no search starts by itself.
    /// </summary>
    public ScraperWindow(string keyt, ScraperMediaType mediaType)
    {
        InitializeComponent();
        eVideo.Data.GlobalData.RegisterWindowSizeConfig(this);
        // Reads the DescriptionAttribute on the enum member; if the value is not a named member or
        // has no attribute, attribute ends up null and the title is left as set in XAML.
        var fieldInfo = mediaType.GetType().GetField(mediaType.ToString());
        if (fieldInfo?.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) is not
            object[] dis || dis.FirstOrDefault() is not System.ComponentModel.DescriptionAttribute attribute)
        {
            attribute = null;
        }

        if (attribute is not null)
        {
            Title = "搜索刮削 | " + attribute.Description;
        }

        UISearchBar.Text = keyt ?? "";
        View = this;
        Token = Data.GlobalConstValue.RandomToken;
        HandyControl.Controls.Growl.SetToken(UIGrowlPanel, Token);
        // The combo lists provider names in the order of ScraperCollection.
        ScraperClient = new ScraperLib.ScraperClient(mediaType);
        List<string> serverlist = new List<string>();
        ScraperMediaType = mediaType;
        foreach (var server in ScraperClient.ScraperCollection)
        {
            serverlist.Add(server.ScraperProviderName);
        }

        // Hooked before the preselection below so the detail view reacts from the first selection
        // on.
        UIDataGrid.SelectionChanged += UIDataGrid_SelectionChanged;
        UICombobox.ItemsSource = serverlist;
        // On each provider change the old results are cleared, and the name is mapped back to its
        // provider; if the collection is null or no name matches, TMDb is used.
        UICombobox.SelectionChanged += (_, _) =>
        {
            var selected = UICombobox.SelectedItem.ToString();

            ClearResult();

            //查找频道
            ScraperClient.ScraperServerProvider = ScraperClient.ScraperCollection
                ?.FirstOrDefault(i => i.ScraperProviderName == selected)?.ScraperServerProvider ?? ScraperServerProvider.TMDb;
        };
        // TMDb stays the default for media types without a config entry, such as Album.
        ScraperServerProvider defaultScraperServerProvider = ScraperServerProvider.TMDb;
        switch (ScraperMediaType)
        {
            case ScraperMediaType.Movie:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderByMovieDefault;
                break;
            case ScraperMediaType.TvShow:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderByTvShowDefault;
                break;
            case ScraperMediaType.Person:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderByPersonDefault;
                break;
            case ScraperMediaType.Series:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderBySeriesDefault;
                break;
            case ScraperMediaType.Book:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderByBookDefault;
                break;
            case ScraperMediaType.Comic:
                defaultScraperServerProvider = Data.GlobalData.Config.ScraperServerProviderByComicDefault;
                break;
        }

        // Assigning SelectedItem raises the handler above, which sets the client's provider, so
        // the handler must already be attached; if no provider matches the config value, the
        // expression is null and the client keeps the provider it was created with.
        UICombobox.SelectedItem = ScraperClient.ScraperCollection?.FirstOrDefault(i => i.ScraperServerProvider == defaultScraperServerProvider)
            ?.ScraperProviderName;
    }

    /// <summary>
    /// Empties grid, poster and text before each search and on provider change; clearing
    /// ItemsSource also drops the selection, which the SelectionChanged handler ignores because it
    /// returns on null.
    /// </summary>
    private void ClearResult()
    {
        UIDataGrid.ItemsSource = null;
        UIPoster.Source = null;
        UIDetailsInfoTxt.Text = "";
    }

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
    }

    /// <summary>
    /// A blank query clears the old results and sends no request.
    /// </summary>
    private void SearchBar_SearchStarted(object sender, HandyControl.Data.FunctionEventArgs<string> e)
    {
        ClearResult();

        if (string.IsNullOrWhiteSpace(e.Info))
        {
            return;
        }

        var key = e.Info;
        // The work delegate reads no controls directly; the query is copied to key beforehand and
        // results reach the grid through the dispatcher.
        UserControl.Dialog.ShowCancelDialog(cancel =>
        {
            // Cancelling the dialog cancels the client's HTTP token source, so a request in flight
            // is aborted.
            cancel.Token.Register(() => { ScraperClient.HttpClient.CancellationTokenSource.Cancel(); });
            // Stays null for media types outside the switch, which leaves the grid empty.
            object res = null;
            try
            {
                switch (ScraperMediaType)
                {
                    case ScraperMediaType.Movie:
                        res = ScraperClient.SearchMovie(key);
                        break;
                    case ScraperMediaType.TvShow:
                        res = ScraperClient.SearchTvShow(key);
                        break;
                    case ScraperMediaType.Person:
                        res = ScraperClient.SearchPerson(key);
                        break;
                    case ScraperMediaType.Series:
                        res = ScraperClient.SearchSeries(key);
                        break;
                    case ScraperMediaType.Album:
                        res = ScraperClient.SearchAlbum(key);
                        break;
                    case ScraperMediaType.Book:
                        res = ScraperClient.SearchBook(key);
                        break;
                    case ScraperMediaType.Comic:
                        res = ScraperClient.SearchComic(key);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A request aborted by cancel usually ends in an exception; that case closes
                // quietly, any other failure shows an error box with all nested messages.
                if (cancel.IsCancellationRequested) return;
                HandyControl.Controls.MessageBox.Error("获取数据失败！" + Environment.NewLine + ex.GetAllMessages());
                return;
            }

            // A search that finishes after cancel is discarded instead of filling the grid.
            if (cancel.IsCancellationRequested)
            {
                return;
            }

            // The Search* result must be enumerable because it is cast to IEnumerable for the
            // grid.
            Application.Current.Dispatcher.Invoke(() => UIDataGrid.ItemsSource = (System.Collections.IEnumerable)res);
        }, View, "请稍后！");
    }

    /// <summary>
    /// Builds the detail text for the selected row; each cast has to match the item type the
    /// Search* call for this media type returned.
    /// </summary>
    private void UIDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            return;
        }

        var item = UIDataGrid.SelectedItem;
        switch (ScraperMediaType)
        {
            // TvShow rows use the Movie cast, which works because ConvertTvShow passes a TvShow
            // where a Movie is expected; Title "X" with Year "2001" gives "X (2001) ", and an
            // empty Year drops the parentheses.
            case ScraperMediaType.Movie:
            case ScraperMediaType.TvShow:
                var mediaitem = (ScraperLib.Model.General.Object.Movie)item;
                var intor = "";
                intor +=
                    $"{mediaitem.Title} {(string.IsNullOrWhiteSpace(mediaitem.Year) ? "" : "(" + mediaitem.Year + ")")} {Environment.NewLine}";
                intor += $"{mediaitem.OhterTitle}{Environment.NewLine}";
                intor += $"{mediaitem.Intro}";

                SetUIShow(intor, mediaitem.PosterUrl);
                break;
            case ScraperMediaType.Person:
                var personitem = (ScraperLib.Model.General.Object.Person)item;
                var intor1 = "";
                // No check on Birthday here, so an empty birthday yields "Name()".
                intor1 += $"{personitem.Name}({personitem.Birthday}){Environment.NewLine}";
                intor1 += $"{personitem.Intro}{Environment.NewLine}";
                SetUIShow(intor1, personitem.PosterUrl);
                break;
            case ScraperMediaType.Series:
                var seriesitem = (ScraperLib.Model.General.Object.Series)item;
                var seriesintor = "";
                seriesintor += $"{seriesitem.Title}{Environment.NewLine}";
                seriesintor += $"{seriesitem.Intro}{Environment.NewLine}";
                SetUIShow(seriesintor, seriesitem.PosterUrl);
                break;
            case ScraperMediaType.Book:
            // Comic rows are read as Book, so Comic items must be Book instances for this cast to
            // hold.
            case ScraperMediaType.Comic:
                var bookitem = (ScraperLib.Model.General.Object.Book)item;
                var bookintor = "";
                bookintor += $"{bookitem.Title} - {bookitem.Author}{Environment.NewLine}";
                bookintor += $"{bookitem.Intro}{Environment.NewLine}";
                SetUIShow(bookintor, bookitem.PosterUrl);
                break;
            case ScraperMediaType.Album:
                var aaa = (ScraperLib.Model.General.Object.Album)item;
                var aaaintor = "";
                aaaintor += $"{aaa.Title} - {aaa.Artist}{Environment.NewLine}";
                aaaintor += $"{aaa.Intro}{Environment.NewLine}";
                SetUIShow(aaaintor, aaa.PosterUrl);
                break;
        }
    }

    /// <summary>
    /// Shows intro text at once and binds the poster to the URL with IsAsync, so the image loads
    /// without blocking the UI; the catch only covers exceptions thrown by SetBinding itself.
    /// </summary>
    private void SetUIShow(string intro, string imgUrl)
    {
        UIDetailsInfoTxt.Text = intro;
        try
        {
            UIPoster.SetBinding(Image.SourceProperty,
                new System.Windows.Data.Binding { Source = imgUrl, IsAsync = true });
        }
        catch (Exception ex)
        {
            UIPoster.Source = null;
            HandyControl.Controls.Growl.Error(ex.Message);
        }
    }

    /// <summary>
    /// Downloads the full record for the selected row and closes the window with DialogResult true
    /// when one comes back.
    /// </summary>
    private void UIEnter_Click(object sender, RoutedEventArgs e)
    {
        if (UIDataGrid.SelectedItem == null)
        {
            // Without a selection only an info message is shown and no dialog opens.
            HandyControl.Controls.Growl.Info("未选中任何内容！");
            return;
        }

        UserControl.Dialog.ShowCancelDialog(cancel =>
        {
            cancel.Token.Register(() => { ScraperClient.HttpClient.CancellationTokenSource.Cancel(); });

            try
            {
                object item = null;
                // The delegate reads the selection through the dispatcher, as it does not touch
                // the grid directly.
                Application.Current.Dispatcher.Invoke(new Action(() => item = UIDataGrid.SelectedItem));
                // Arms are tested in order, so TvShow precedes Movie and Comic precedes Book; each
                // derived type needs its own Get* call before the base arm catches it. A null
                // selection throws into the catch below, and any other type gives null.
                object val = item switch
                {
                    ScraperLib.Model.General.Object.TvShow tvShow => ScraperClient.GetTvShow(tvShow),
                    ScraperLib.Model.General.Object.Movie movie => ScraperClient.GetMovie(movie),
                    ScraperLib.Model.General.Object.Series sereis => ScraperClient.GetSeries(sereis),
                    ScraperLib.Model.General.Object.Person person => ScraperClient.GetPerson(person),
                    ScraperLib.Model.General.Object.Album person => ScraperClient.GetAlbum(person),
                    ScraperLib.Model.General.Object.Comic person => ScraperClient.GetComic(person),
                    ScraperLib.Model.General.Object.Book person => ScraperClient.GetBook(person),
                    null => throw new InvalidOperationException("选择的内容无效！"),
                    _ => null
                };
                // Result is assigned even when null; only the UI step below decides whether the
                // window closes.
                Result = val;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Result != null)
                    {
                        // Setting DialogResult closes the window, which ends the modal loop for
                        // the caller.
                        DialogResult = true;
                    }
                    else
                    {
                        HandyControl.Controls.Growl.Info("选择的内容无效！");
                    }
                });
            }
            catch (Exception ex)
            {
                // Unlike the search, this catch does not test for cancellation, so a cancelled
                // download also shows the error box.
                HandyControl.Controls.MessageBox.Error("获取数据失败！" + Environment.NewLine + Environment.NewLine +
                                                    ex.GetAllMessages());
            }
        }, View, "正在下载元数据，请稍后！");
    }

    /// <summary>
    /// Saves the provider in use as the next default for this media type, mirroring the
    /// constructor's switch; Album has no entry and is not saved.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);
        switch (ScraperMediaType)
        {
            case ScraperMediaType.Movie:
                Data.GlobalData.Config.ScraperServerProviderByMovieDefault = ScraperClient.ScraperServerProvider;
                break;
            case ScraperMediaType.TvShow:
                Data.GlobalData.Config.ScraperServerProviderByTvShowDefault = ScraperClient.ScraperServerProvider;
                break;
            case ScraperMediaType.Person:
                Data.GlobalData.Config.ScraperServerProviderByPersonDefault = ScraperClient.ScraperServerProvider;
                break;
            case ScraperMediaType.Series:
                Data.GlobalData.Config.ScraperServerProviderBySeriesDefault = ScraperClient.ScraperServerProvider;
                break;
            case ScraperMediaType.Book:
                Data.GlobalData.Config.ScraperServerProviderByBookDefault = ScraperClient.ScraperServerProvider;
                break;
            case ScraperMediaType.Comic:
                Data.GlobalData.Config.ScraperServerProviderByComicDefault = ScraperClient.ScraperServerProvider;
                break;
        }

        // After disposal the window cannot search again, so this runs last.
        ScraperClient?.Dispose();
    }

    private void UICancel_Click(object sender, RoutedEventArgs e)
    {
        // Closes the window without setting Result.
        DialogResult = false;
    }

    private void UICourseBtn_Click(object sender, RoutedEventArgs e)
    {
        // Opens a fixed help page through ProcessStartHelper.
        Tools.Helper.ProcessStartHelper.OpenUrl("https://support.qq.com/products/324302/faqs/108780", true);
    }


    #region Convert

    /// <summary>
    /// Copies only title and intro; every other field of baseSeries keeps its value.
    /// </summary>
    internal static void ConvertSeries(Server.Models.Series baseSeries, ScraperLib.Model.General.Object.Series series)
    {
        baseSeries.Name = series.Title;
        baseSeries.Intro = series.Intro;
    }

    /// <summary>
    /// Overwrites the person fields from the scraped record; DouBan receives person.Id as text, and
    /// the translation steps below run only when a TMDB id is present.
    /// </summary>
    internal static void ConvertPerson(Server.Models.Person basePerson, ScraperLib.Model.General.Object.Person person)
    {
        basePerson.Birthday = person.Birthday;
        basePerson.Sex = person.Sex;
        basePerson.IMDB = person.IMDbId;
        basePerson.TMDB = person.TMDbId;
        basePerson.DouBan = person.Id.ToString();
        basePerson.Name = person.Name;

        basePerson.SubNames = Tools.Helper.ConvertHelper.StringSplitMultiCollection(person.OhterName);

        basePerson.Url = person.Url;
        basePerson.Region = person.Country;
        basePerson.Star = person.Constellation;
        basePerson.Text = person.Intro;
        basePerson.Profession = person.Profession;
        if (string.IsNullOrWhiteSpace(basePerson.TMDB))
        {
            return;
        }

        // Region parts go through the country lookup first and then the city lookup, and are
        // rejoined with "/"; parts the first pass already replaced are then checked by IsChinese
        // in TranslateCity.
        var val = Tools.Helper.ConvertHelper.StringSplitMultiCollection(basePerson.Region);
        if (val is { Count: > 0 })
        {
            TranslateRegions(val);
            TranslateCity(val);
            basePerson.Region = string.Join("/", val);
        }

        // Profession parts are mapped and rejoined with "/"; parts ["Acting", "Writing"] become
        // "演员/编剧".
        var val2 = Tools.Helper.ConvertHelper.StringSplitMultiCollection(basePerson.Profession);
        if (val2 is not { Count: > 0 })
        {
            return;
        }

        TranslateProfession(val2);
        basePerson.Profession = string.Join("/", val2);
    }

    /// <summary>
    /// A TvShow is converted exactly like a Movie.
    /// </summary>
    internal static void ConvertTvShow(Server.Models.Video baseVideo, ScraperLib.Model.General.Object.TvShow tvshow)
    {
        ConvertMovie(baseVideo, tvshow);
    }

    /// <summary>
    /// Overwrites every listed field of baseVideo; multi-value text is split into collections, and
    /// rating and grade are converted by ConvertHelper.
    /// </summary>
    internal static void ConvertMovie(Server.Models.Video baseVideo, ScraperLib.Model.General.Object.Movie movie)
    {
        baseVideo.Name = movie.Title;

        baseVideo.SubNames = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.OhterTitle);

        baseVideo.Year = movie.Year;
        baseVideo.Genres = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Genres);
        baseVideo.Languages = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Languages);
        baseVideo.Regions = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Countrys);
        baseVideo.Text = movie.Intro;
        baseVideo.TagLine = movie.IntroShort;
        baseVideo.Rating = Tools.Helper.ConvertHelper.ConvertToDouble(movie.Rating);
        baseVideo.ABCDE = Tools.Helper.ConvertHelper.ConvertVideoGradeToABCDE(movie.Grade);
        baseVideo.Timer = movie.Duration;
        baseVideo.Actors = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Actors);
        baseVideo.Directors = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Directors);
        baseVideo.Writers = Tools.Helper.ConvertHelper.StringSplitMultiCollection(movie.Writers);
        baseVideo.GroupName = movie.Series;
        baseVideo.DouBan = movie.DouBanId;
        baseVideo.IMDB = movie.IMDbId;
        baseVideo.TMDB = movie.TMDbId;
        baseVideo.TVDB = movie.TVDbId;

        baseVideo.Url = movie.Url;
        // Regions and languages are translated only for records with a TMDB id; the collections
        // are edited in place, already stored on baseVideo, so no reassignment follows.
        if (string.IsNullOrWhiteSpace(baseVideo.TMDB))
        {
            return;
        }

        TranslateRegions(baseVideo.Regions);
        TranslateLanguages(baseVideo.Languages);
    }

    /// <summary>
    /// Shared by books and comics; Year goes from text to an integer through ConvertHelper, and
    /// SubTitle is filled from OhterTitle.
    /// </summary>
    internal static void ConvertBookOrComic(Server.Models.Book currentBook, ScraperLib.Model.General.Object.Book book)
    {
        currentBook.Title = book.Title;
        currentBook.Rating = Tools.Helper.ConvertHelper.ConvertToDouble(book.Rating);
        currentBook.Year = Tools.Helper.ConvertHelper.ConvertToInt32(book.Year);
        currentBook.Genre = book.Genre;
        currentBook.ISBN = book.ISBN;
        currentBook.Language = book.Language;
        currentBook.Author = book.Author;
        currentBook.Translator = book.Translator;
        currentBook.Press = book.Press;
        currentBook.SubTitle = book.OhterTitle;
        currentBook.Intro = book.Intro;
    }

    /// <summary>
    /// Replaces each entry in place with a Chinese country name. Null or empty input is a no-op,
    /// and blank entries or entries already containing Chinese are skipped.
    /// </summary>
    internal static void TranslateRegions(System.Collections.ObjectModel.ObservableCollection<string> value)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (string.IsNullOrWhiteSpace(value[i]))
            {
                continue;
            }

            var newvalue = value[i].Trim();
            if (ScraperLib.Tools.Extension.StringExtension.IsHasChinese(newvalue))
            {
                continue;
            }

            // First lookup matches the English name as a substring in either direction, or the
            // code as text; its Cn value wins when non-empty.
            var cnname1 = Server.Db.BaseInfoDb.GetCountryCode(x =>
                x.En.Contains(newvalue) || newvalue.Contains(x.En) || x.Code.ToString() == newvalue)?.Cn;
            if (!string.IsNullOrEmpty(cnname1))
            {
                value[i] = cnname1;
                continue;
            }

            // Fallback matches the ISO 3166 name by substring or the two-letter code against the
            // upper-cased entry, so "us" is tested as "US"; an entry no table matches is left
            // untouched, untrimmed.
            var cnname2 = Server.Db.BaseInfoDb.GetISO3166(x =>
                x.Name.Contains(newvalue) || newvalue.Contains(x.Name) ||
                x.TwoLetterCode.ToString() == newvalue.ToUpper())?.SimplifiedChineseName;
            if (string.IsNullOrEmpty(cnname2))
            {
                continue;
            }

            value[i] = cnname2;
        }
    }

    /// <summary>
    /// Same in-place pass as TranslateRegions, but for language names.
    /// </summary>
    internal static void TranslateLanguages(System.Collections.ObjectModel.ObservableCollection<string> value)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (string.IsNullOrWhiteSpace(value[i]))
            {
                continue;
            }

            var newvalue = value[i].Trim();
            if (ScraperLib.Tools.Extension.StringExtension.IsHasChinese(newvalue))
            {
                continue;
            }

            // Matches the English or the original name as a substring in either direction and
            // takes Cn.
            var cnname1 = Server.Db.BaseInfoDb.GetLanguage(x =>
                x.En.Contains(newvalue) || newvalue.Contains(x.En) || x.Original.Contains(newvalue) ||
                newvalue.Contains(x.Original))?.Cn;
            if (!string.IsNullOrEmpty(cnname1))
            {
                value[i] = cnname1;
                continue;
            }

            // Fallback writes the matching ISO 639 entry's Name field.
            var cnname2 = Server.Db.BaseInfoDb.GetISO639(x => x.Name.Contains(newvalue) || newvalue.Contains(x.Name))
                ?.Name;
            if (string.IsNullOrEmpty(cnname2))
            {
                continue;
            }

            value[i] = cnname2;
        }
    }

    /// <summary>
    /// Single lookup: entries without Chinese that match a genre's en value by substring are
    /// replaced with its cn value.
    /// </summary>
    internal static void TranslateGenres(System.Collections.ObjectModel.ObservableCollection<string> value)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (string.IsNullOrWhiteSpace(value[i]))
            {
                continue;
            }

            var newvalue = value[i].Trim();
            if (ScraperLib.Tools.Extension.StringExtension.IsHasChinese(newvalue))
            {
                continue;
            }

            var cnname1 = Server.Db.BaseInfoDb.GetVideoGenre(x => x.en.Contains(newvalue) || newvalue.Contains(x.en))
                ?.cn;
            if (string.IsNullOrEmpty(cnname1))
            {
                continue;
            }

            value[i] = cnname1;
        }
    }

    /// <summary>
    /// Maps state or city names to Chinese; the entry is trimmed and lower-cased before matching,
    /// and entries for which IsChinese is true are skipped.
    /// </summary>
    internal static void TranslateCity(System.Collections.ObjectModel.ObservableCollection<string> value)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (string.IsNullOrWhiteSpace(value[i]))
            {
                continue;
            }

            var newvalue = value[i].Trim().ToLower();
            if (ScraperLib.Tools.Extension.StringExtension.IsChinese(newvalue))
            {
                continue;
            }

            // A row matches on an exact case-insensitive state name or on a city name containing
            // the entry.
            var val = Server.Db.BaseInfoDb.GetCity(x =>
                x.state.ToLower().Equals(newvalue) || x.name.Contains(newvalue));
            if (val == null)
            {
                continue;
            }

            // A state match takes priority and writes cn_state; otherwise cn_name is written when
            // the row has a name.
            if (!ScraperLib.Tools.Extension.StringExtension.IsNothing(val.state) && val.state.ToLower().Equals(newvalue))
            {
                value[i] = val.cn_state;
                continue;
            }

            if (ScraperLib.Tools.Extension.StringExtension.IsNothing(val.name))
            {
                continue;
            }

            value[i] = val.cn_name;
        }
    }

    /// <summary>
    /// Maps each non-blank entry through GetChineseName after trimming.
    /// </summary>
    internal static void TranslateProfession(System.Collections.ObjectModel.ObservableCollection<string> value)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (!string.IsNullOrWhiteSpace(value[i]))
            {
                value[i] = GetChineseName(value[i].Trim());
            }
        }

        return;

        static string GetChineseName(string v)
        {
            // Matching is case-insensitive, so "Visual Effects" becomes "特效"; unknown values come
            // back trimmed but otherwise unchanged.
            return v.ToLower() switch
            {
                "directing" => "导演",
                "acting" => "演员",
                "writing" => "编剧",
                "production" => "制片",
                "art" => "美术",
                "camera" => "摄影",
                "sound" => "音效",
                "lighting" => "灯光",
                "visual effects" => "特效",
                "editing" => "剪辑",
                "crew" => "制作组",
                "costume & make-up" => "服装及化妆",
                _ => v
            };
        }
    }

    /// <summary>
    /// Replaces each name with the Name of the record GetPersonByName returns for it, queried with
    /// false and the category string "演员"; the token is checked before each entry, so a cancel
    /// leaves earlier entries replaced and later ones as they were.
    /// </summary>
    internal static void MatchPersonNameInPersonLib(System.Collections.ObjectModel.ObservableCollection<string> value,
        System.Threading.CancellationTokenSource cancellationToken = null)
    {
        if (value == null || value.Count == 0)
        {
            return;
        }

        for (var i = 0; i < value.Count; i++)
        {
            if (cancellationToken?.IsCancellationRequested == true)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(value[i]))
            {
                continue;
            }

            var mainPers = Server.Db.PersonDb.GetPersonByName(value[i], false, "演员");
            if (mainPers == null)
            {
                continue;
            }

            // Writes go through the dispatcher at Background priority; Invoke waits for the write,
            // so the lambda reads the loop's i before the loop moves on.
            Application.Current.Dispatcher.Invoke(
                new Action(() => { value[i] = mainPers.Name; }),
                System.Windows.Threading.DispatcherPriority.Background);
        }
    }

    #endregion
}
