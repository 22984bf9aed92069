/*
 * Backs the main window's bindings. The constructor builds five library menu entries, each with a
 * command that asks GlobalTabPage to open the matching page. The other properties expose the
 * background, the poster layout and the scan state. Some properties keep their value in private
 * fields, while others read or write GlobalData and GlobalData.Config directly, so those values
 * are shared with the rest of the program. The layout properties computed from the config raise no
 * change notice by themselves, so OnPropertyChangedUI must be called after the configuration
 * changes for bound views to show the new values.
 */
namespace eVideo.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using eVideo.Data;
    using eVideo.Data.Enum.Base;
    using eVideo.Data.Model;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using System.Windows.Threading;
    using static eVideo.Server.Db;
    using System;
    using eVideo.Server.Models;
    using SqlSugar;
    using eVideo.Tools.Extension;

    /// <summary>
    /// Derives from ObservableRecipient, so every setter here reports its change through
    /// OnPropertyChanged for WPF bindings.
    /// </summary>
    public class MainViewModel : ObservableRecipient
    {
        /// <summary>
        /// Each Lazy is read through .Value at once, so every command is created here during
        /// construction rather than on first use; each entry pairs a title and an icon-font glyph
        /// with navigation to one PageCode.
        /// </summary>
        public MainViewModel()
        {
            // ==================菜单分类=================
            this.MediaLibCollection = new ObservableCollection<MediaLib>()
            {
                new MediaLib(){ Title = "影视库" ,Icon = "\uE6EE" ,
                NavigateCommand = new Lazy<RelayCommand>(()=> new RelayCommand(execute: ()=>{
                    // The command holds no state of its own; each click calls the shared
                    // GlobalTabPage.Instance.
                    GlobalTabPage.Instance.NavigatePage(PageCode.VideoLib) ;  })).Value
                },
                  new MediaLib(){ Title = "音乐库",Icon = "\uE649" ,
                  NavigateCommand = new Lazy<RelayCommand>(()=> new RelayCommand(execute: ()=>{
                      GlobalTabPage.Instance.NavigatePage(PageCode.MusicLib);  })).Value
                  },
                new MediaLib(){ Title = "图书库" ,Icon = "\uE655",
                NavigateCommand = new Lazy<RelayCommand>(()=> new RelayCommand(execute: ()=>{
                    GlobalTabPage.Instance.NavigatePage(PageCode.BookLib) ;  })).Value
                },
                  new MediaLib(){ Title = "照片库" ,Icon = "\uE6D5",
                  NavigateCommand = new Lazy<RelayCommand>(()=> new RelayCommand(execute: ()=>{
                      GlobalTabPage.Instance.NavigatePage(PageCode.PhotoLib);  })).Value
                  },
                new MediaLib(){ Title = "明星库" ,Icon = "\uE78B",
                NavigateCommand = new Lazy<RelayCommand>(()=> new RelayCommand(execute: ()=>{
                    GlobalTabPage.Instance.NavigatePage(PageCode.PersonLib) ;  })).Value
                },

            };
        }
        /// <summary>
        /// Raises change notices for the four properties computed from GlobalData.Config; they have
        /// no backing field, so they cannot notify when the configuration is edited elsewhere.
        /// </summary>
        public void OnPropertyChangedUI()
        {
            // Width and height both follow the single VideoViewItemWidth setting: SoWidth gives
            // 220 wide by 150 high, and any other value gives 170 by 220. Both notices are needed,
            // or a tile would take one new size and one old size.
            OnPropertyChanged("VideoViewItemWidth");
            OnPropertyChanged("VideoViewItemHeight");
            OnPropertyChanged("VideoPosterStretch");
            OnPropertyChanged("IsLimitMainPageMaxWidth");

        }

        /// <summary>
        /// Lets code outside the view model raise a change notice for one property by name, as the
        /// setters below do internally.
        /// </summary>
        public void SetPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        private ObservableCollection<MediaLib> _MediaLibCollection;
        /// <summary>
        /// Only replacing the whole collection raises this notice; adding or removing entries is
        /// reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<MediaLib> MediaLibCollection { get => _MediaLibCollection; set { _MediaLibCollection = value; OnPropertyChanged("MediaLibCollection"); } }
        /// <summary>
        /// Reads and writes GlobalData.IsPrivateLock, so other code sees the change at once, but
        /// bindings are notified only when the value goes through this setter.
        /// </summary>
        public bool IsPrivateLock { get => GlobalData.IsPrivateLock; set { GlobalData.IsPrivateLock = value; this.OnPropertyChanged(); } }

        /// <summary>
        /// 主页背景
        /// </summary>
        private string _MainWindowImageBackground;
        public string MainWindowImageBackground { get => _MainWindowImageBackground; set { _MainWindowImageBackground = value; OnPropertyChanged("MainWindowImageBackground"); } }

        /// <summary>
        /// 背景虚化
        /// </summary>
        private double _MainWindowImageBackgroundBlur;
        public double MainWindowImageBackgroundBlur { get => _MainWindowImageBackgroundBlur; set { _MainWindowImageBackgroundBlur = value; OnPropertyChanged("MainWindowImageBackgroundBlur"); } }
        /// <summary>
        /// 背景模糊偏移量
        /// </summary>
        private Thickness _MainWindowImageBackgroundMargin;

        /// <summary>
        /// 背景图偏移量
        /// </summary>
        public Thickness MainWindowImageBackgroundMargin { get => _MainWindowImageBackgroundMargin; set { _MainWindowImageBackgroundMargin = value; OnPropertyChanged("MainWindowImageBackgroundMargin"); } }
        /// <summary>
        /// The value lives in GlobalData.Config, not in this object; the setter writes to the
        /// shared config and then notifies.
        /// </summary>
        public double MainWindowBackgroundOpacity { get => GlobalData.Config.MainWindowBackgroundOpacity; set { GlobalData.Config.MainWindowBackgroundOpacity = value; this.OnPropertyChanged(); } }

        /// <summary>
        /// 海报显示方式
        /// </summary>
        public Stretch VideoPosterStretch => GlobalData.Config.VideoPosterStretch;

        /// <summary>
        /// 海报宽度
        /// </summary>
        public double VideoViewItemWidth => GlobalData.Config.VideoViewItemWidth == eVideo.Data.Enum.Base.VideoViewItemWidth.SoWidth ? 220 : 170;

        /// <summary>
        /// 海报高度
        /// </summary>
        public double VideoViewItemHeight => GlobalData.Config.VideoViewItemWidth == eVideo.Data.Enum.Base.VideoViewItemWidth.SoWidth ? 150 : 220;

        public bool IsLimitMainPageMaxWidth => GlobalData.Config.IsLimitMainPageMaxWidth;

        /// <summary>
        /// 相对于当前窗口的虚化数量
        /// </summary>
        private int _VirtualizingScrollOffsetItemNumber;
        public int VirtualizingScrollOffsetItemNumber { get => _VirtualizingScrollOffsetItemNumber; set { _VirtualizingScrollOffsetItemNumber = value; OnPropertyChanged("VirtualizingScrollOffsetItemNumber"); } }

        /// <summary>
        /// 视频库扫描完成后自动扫描
        /// </summary>
        private bool _IsAutoScaning;
        /// <summary>
        /// The notice names the property, not the field _IsAutoScaning, because bindings match on
        /// the property name.
        /// </summary>
        public bool IsAutoVideoScaning { get => _IsAutoScaning; set { _IsAutoScaning = value; OnPropertyChanged("IsAutoVideoScaning"); } }

        /// <summary>
        /// Read-only and never notified, since the value comes from AppPathInfo.
        /// </summary>
        public string AppVersion => AppPathInfo.AppVersion;

    }

}
