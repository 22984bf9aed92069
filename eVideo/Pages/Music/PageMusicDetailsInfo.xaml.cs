/*
 * Drives the music details view: it spins the cover image and swings the stylus with storyboards,
 * highlights and centres the current lyric line in a scroll viewer, and lets the user seek by
 * clicking a lyric or fetch a cover and lyrics through a scraper dialog. Player state is read from
 * ViewModelLocator.Instance.PageMusicPlayer, and song data comes from its PageMusicDetailsInfo
 * view model. SetLyric takes the current LyricItem and styles the matching TextBlock through
 * SetLrcTextblokStyle, which remembers it in ForeTextBlock. SetLyricInCenter then animates the
 * scroll offset to that line. A mouse wheel scroll starts a five-second lock during which
 * automatic centring is skipped.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using eVideo.Window;
using HandyControl.Controls;
using System;
using System.IO;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace eVideo.Pages
{
  /// <summary>
  /// PageMusicDetailsInfo.xaml 的交互逻辑
  /// </summary>
  public partial class PageMusicDetailsInfo : System.Windows.Controls.Border, IComponentConnector
  {
    /// <summary>
    /// One-shot timer (5000 ms, AutoReset false) that stays Enabled for five seconds after the last
    /// wheel event; while it runs, SetLyric does not re-centre.
    /// </summary>
    private System.Timers.Timer LrcMouseWheelLockTimer;
    /// <summary>
    /// The lyric TextBlock currently styled as active. It is null until the first highlight, and it
    /// is reset to the plain style when another line is highlighted.
    /// </summary>
    private TextBlock ForeTextBlock;
    /// <summary>
    /// Assigned in SimpleStackPanel_Initialized; SetLyric looks up its children by LyricItem.Index.
    /// </summary>
    public HandyControl.Controls.SimpleStackPanel SimpleStackPanel;
    public HandyControl.Controls.ScrollViewer ScrollViewer;

    /// <summary>
    /// Registered with ScrollViewer as owner so it can be animated on the ScrollViewer itself. The
    /// callback passes the value to ScrollToVerticalOffset, so it holds an absolute offset, not a
    /// fraction.
    /// </summary>
    public static readonly DependencyProperty VerticalScrollRatioProperty = DependencyProperty.Register("VerticalScrollRatio", typeof (double), typeof (System.Windows.Controls.ScrollViewer), new PropertyMetadata(0.0, new PropertyChangedCallback(PageMusicDetailsInfo.V_ScrollRatioChangedCallBack)));

    public PageMusicDetailsInfo()
    {
      this.InitializeComponent();
      this.storyboardDisk = new Storyboard();
      this.storyboardDisk.RepeatBehavior = RepeatBehavior.Forever;
#pragma warning disable CA1416
      DoubleAnimation doubleAnimation = new DoubleAnimation()
      {
        From = new double?(0.0),
        To = new double?(360.0),
        Duration = new Duration(TimeSpan.FromSeconds(50.0))
      };
#pragma warning restore CA1416
      RotateTransform rotateTransform = new RotateTransform();
      this.UIImage.RenderTransform = rotateTransform;
      this.UIImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
      Storyboard.SetTarget(doubleAnimation, this.UIImage);
      Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("RenderTransform.Angle", new object[0]));
      doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;
      this.storyboardDisk.Children.Add(doubleAnimation);
      // Begin then Pause leaves the spin clock created but stopped at 0°, ready to be resumed; one
      // full turn takes 50 s.
      this.storyboardDisk.Begin();
      this.storyboardDisk.Pause();
      this.storyboardStyli = new Storyboard();
#pragma warning disable CA1416
      DoubleAnimation doubleAnimation1 = new DoubleAnimation()
      {
        From = new double?(-35.0),
        To = new double?(0.0),
        Duration = new Duration(TimeSpan.FromMilliseconds(500.0))
      };
#pragma warning restore CA1416
      RotateTransform rotateTransform1 = new RotateTransform();
      this.UIStyli.RenderTransform = rotateTransform1;
      // Pivot near the top of the stylus so it swings from there.
      this.UIStyli.RenderTransformOrigin = new System.Windows.Point(0.5, 0.2);
      // Start the stylus on the record (0°) if music is already playing, otherwise lifted (-35°).
      rotateTransform1.Angle = ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsPlaying ? 0 : -35;
      Storyboard.SetTarget(doubleAnimation1, this.UIStyli);
      Storyboard.SetTargetProperty(doubleAnimation1, new PropertyPath("RenderTransform.Angle", new object[0]));
      this.storyboardStyli.Children.Add(doubleAnimation1);
      // Reverse of storyboardStyli: lifts the stylus from 0° back to -35° in 500 ms.
      this.storyboardStyli2 = new Storyboard();
#pragma warning disable CA1416
      DoubleAnimation doubleAnimation2 = new DoubleAnimation()
      {
        From = new double?(0.0),
        To = new double?(-35.0),
        Duration = new Duration(TimeSpan.FromMilliseconds(500.0))
      };
#pragma warning restore CA1416
      Storyboard.SetTarget(doubleAnimation2, this.UIStyli);
      Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("RenderTransform.Angle", new object[0]));
      this.storyboardStyli2.Children.Add(doubleAnimation2);
      this.Loaded += new RoutedEventHandler(this.PageMusicDetailsInfo_Loaded);
      this.Unloaded += new RoutedEventHandler(this.PageMusicDetailsInfo_Unloaded);
      this.LrcMouseWheelLockTimer = new Timer()
      {
        Interval = 5000.0,
        AutoReset = false
      };
    }

    private void PageMusicDetailsInfo_Loaded(object sender, RoutedEventArgs e)
    {
          // Paired with the removal in Unloaded so repeated loads do not stack handlers.
          ViewModelLocator.Instance.PageMusicPlayer.MediaElement.MediaEnded += new EventHandler(this.MediaElement_MediaEnded);
          ViewModelLocator.Instance.PageMusicDetailsInfo.AutoDownLoad();
      // The disk only spins again when playback is running and animations are enabled in the
      // config.
      if (ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsPlaying)
      {
        if (GlobalData.Config.IsEnableMusicAnimation)
          this.storyboardDisk.Begin();
      }
    }

    private void PageMusicDetailsInfo_Unloaded(object sender, RoutedEventArgs e)
    {
          ViewModelLocator.Instance.PageMusicPlayer.MediaElement.MediaEnded -= new EventHandler(this.MediaElement_MediaEnded);
    }

    private void MediaElement_MediaEnded(object sender, EventArgs e)
    {
      // When a track ends, scroll the lyrics back to the top.
      this.ScrollViewer.ScrollToTop();
    }

    public void SetLyric(LyricItem lrc)
    {
      // Any exception in the body, such as an index outside Children, is swallowed.
      try
      {
        if (lrc != null)
        {
          int index = lrc.Index;
          int? count = this.SimpleStackPanel?.Children?.Count;
          int valueOrDefault = count.GetValueOrDefault();
          // Proceeds when the index is below the child count, or when the panel or its children
          // are null so that count has no value. Returns when the index is at or past the count
          // (e.g. index 12 with 10 rows), or when GetLrcIsInvalid is false.
          if ((index >= valueOrDefault ? (!count.HasValue ? 1 : 0) : 1) == 0 || !this.GetLrcIsInvalid())
            return;
          if (this.SimpleStackPanel?.Children?[lrc.Index] is ContentPresenter element)
          {
            if (eVideo.Tools.Helper.VisualTreeHelper.FindVisualChildren<TextBlock>(element) is TextBlock ele)
            {
              // The same line is already highlighted, so stop here with no restyle and no
              // re-centre.
              if (this.ForeTextBlock == ele)
                return;
              this.SetLrcTextblokStyle(ele);
            }
          }
        }
        // A null lrc comes straight here. Centring is skipped while GetLrcIsInvalid is false or
        // within five seconds of a wheel scroll.
        if (!this.GetLrcIsInvalid() || this.LrcMouseWheelLockTimer.Enabled)
          return;
        this.SetLyricInCenter();
      }
      catch
      {
      }
    }

    private void SetLyricInCenter()
    {
      if (this.ForeTextBlock == null || !this.GetLrcIsInvalid())
        return;
      double y = this.ForeTextBlock.TranslatePoint(new System.Windows.Point(), this.SimpleStackPanel).Y;
      this.ScrollViewer.BeginAnimation(PageMusicDetailsInfo.VerticalScrollRatioProperty, new DoubleAnimation(y - this.ScrollViewer.ActualHeight / 2.0 + this.ForeTextBlock.ActualHeight * 2.0, (Duration) TimeSpan.FromSeconds(0.3)));
    }

    private bool GetLrcIsInvalid()
    {
      // Returns the player's GetLrcIsValid result unchanged; callers go ahead only when it is
      // true.
      return ViewModelLocator.Instance.PageMusicPlayer.GetLrcIsValid();
    }

    /// <summary>
    /// The wrapper reads and writes the value on this page, while the change callback only scrolls
    /// when the object is a ScrollViewer.
    /// </summary>
    public double VerticalScrollRatio
    {
      get => (double) this.GetValue(PageMusicDetailsInfo.VerticalScrollRatioProperty);
      set => this.SetValue(PageMusicDetailsInfo.VerticalScrollRatioProperty, value);
    }

    private static void V_ScrollRatioChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is System.Windows.Controls.ScrollViewer scrollViewer))
        return;
      scrollViewer.ScrollToVerticalOffset((double) e.NewValue);
    }

    /// <summary>
    /// The Initialized handlers capture the named controls; SimpleStackPanel and ScrollViewer stay
    /// null until these fire.
    /// </summary>
    private void SimpleStackPanel_Initialized(object sender, EventArgs e)
    {
      if (!(sender is HandyControl.Controls.SimpleStackPanel simpleStackPanel))
        return;
      this.SimpleStackPanel = simpleStackPanel;
    }

    private void ScrollViewer_Initialized(object sender, EventArgs e)
    {
      if (!(sender is HandyControl.Controls.ScrollViewer scrollViewer))
        return;
      this.ScrollViewer = scrollViewer;
    }

    private void UIClosePage_Click(object sender, RoutedEventArgs e)
    {
      GlobalData.GetMianWindow()?.SwitchShowMusicDetails(false);
    }

    private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Stop then Start restarts the countdown, so the lock lasts five seconds from the last wheel
      // notch.
      this.LrcMouseWheelLockTimer.Stop();
      this.LrcMouseWheelLockTimer.Start();
    }

    private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!(sender is TextBlock textBlock))
        return;
      if (!(textBlock.DataContext is LyricItem dataContext))
        return;
      // The lyric text is set even when the seek below is skipped.
      ViewModelLocator.Instance.PageMusicPlayer.CurrentLyricString = dataContext.LrcString;
      TimeSpan result;
      // Prefixing "00:" reads LrcTime as minutes and seconds, so "01:23.45" becomes 00:01:23.45,
      // which is 1 min 23.45 s. Blank, unparsable or beyond-duration times stop here.
      if (string.IsNullOrWhiteSpace(dataContext.LrcTime) || !TimeSpan.TryParse("00:" + dataContext.LrcTime, out result) || !(result <= ViewModelLocator.Instance.PageMusicPlayer.MediaElement.NaturalDuration.Value))
        return;
      ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Position = result;
      // Highlight and centre at once rather than waiting for the next SetLyric call.
      this.SetLrcTextblokStyle(textBlock);
      this.SetLyricInCenter();
    }

    private void SetLrcTextblokStyle(TextBlock text)
    {
      text.Foreground = (System.Windows.Media.Brush) Application.Current.FindResource("PrimaryTextBrush");
      text.FontWeight = FontWeights.Bold;
      text.FontSize = 20.0;
      // The previous line is reset to gray, normal and 15 only if it is a different block, so
      // re-highlighting the same line keeps the active style.
      if (this.ForeTextBlock != null && this.ForeTextBlock != text)
      {
        this.ForeTextBlock.Foreground = System.Windows.Media.Brushes.Gray;
        this.ForeTextBlock.FontWeight = FontWeights.Normal;
        this.ForeTextBlock.FontSize = 15.0;
      }
      this.ForeTextBlock = text;
    }

    /// <summary>
    /// Built and left paused in the constructor; Loaded begins it when music is playing.
    /// </summary>
    public Storyboard storyboardDisk { get; set; }

    public Storyboard storyboardStyli { get; set; }

    public Storyboard storyboardStyli2 { get; set; }

    private void UISearchLrcWithPicBtn_Click(object sender, RoutedEventArgs e)
    {
        if (ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic == null)
            return;
        var path = ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic.Path;
        if (!File.Exists(path))
            return;
        var musicPlayerMode = ViewModelLocator.Instance.PageMusicPlayer.MusicPlayerMode;
        // The playback mode is saved, set to SingleLoop while the modal scraper dialog is open,
        // and restored at the end. The cache names below come from the path read before the
        // dialog.
        ViewModelLocator.Instance.PageMusicPlayer.SetAutoPlayerMode(MusicPlayerMode.SingleLoop);
        ScraperMusicWindow scraperMusicWinodw = new ScraperMusicWindow(
          ViewModelLocator.Instance.PageMusicDetailsInfo.CurrentMusic?.Title)
        {
            Owner = Application.Current.MainWindow
        };
        scraperMusicWinodw.ShowDialog();
        if (scraperMusicWinodw.VM.Result != null)
        {
            var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(path);
            // Cover and lyric cache paths are keyed by the music file name without its extension.
            // The copies overwrite any existing cache file.
            var musicConverCacheFile = AppPathInfo.GetMusicConverCacheFile(fileNameWithoutExtension);
            var musicLrcCacheFile = AppPathInfo.GetMusicLrcCacheFile(fileNameWithoutExtension);
            // Cover and lyrics are each copied and reloaded separately; a failure in one shows an
            // error growl and does not stop the other.
            if (File.Exists(scraperMusicWinodw.VM?.Result?.PosterPath ?? ""))
            {
                try
                {
                    File.Copy(scraperMusicWinodw.VM?.Result?.PosterPath ?? "", musicConverCacheFile, true);
                    ViewModelLocator.Instance.PageMusicDetailsInfo.LoadPic(musicConverCacheFile);
                }
                catch (Exception ex)
                {
                    GlobalData.ShowMainWindowGrowlMessage("封面保存失败：" + ex.Message, MessageboxImageType.Error);
                }
            }
            if (File.Exists(scraperMusicWinodw.VM?.Result?.LyricPath ?? ""))
            {
                try
                {
                    File.Copy(scraperMusicWinodw.VM?.Result?.LyricPath ?? "", musicLrcCacheFile, true);
                    ViewModelLocator.Instance.PageMusicDetailsInfo.LoadLrc(musicLrcCacheFile);
                }
                catch (Exception ex)
                {
                    GlobalData.ShowMainWindowGrowlMessage("歌词保存失败：" + ex.Message, MessageboxImageType.Error);
                }
            }
        }
        ViewModelLocator.Instance.PageMusicPlayer.SetAutoPlayerMode(musicPlayerMode);
    }
  }
}
