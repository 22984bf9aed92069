/*
 * Backs the video library page: it holds the chosen channel or folder channel, the filter lists
 * and toggles, and a paging helper that turns all of them into a SqlSugar query over Video rows.
 * Picking a channel or a folder rebuilds the channel-based filter lists, resets every filter and
 * reloads from page one. Filter commands change checked flags or toggles and then reload the same
 * way. The helper calls BuilderQuerySQL on each jump, so every load uses the filter state as it
 * stands at that moment. The reset, search and filter paths read CurrentChannel, so a channel must
 * be chosen before they run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Comparer;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using HandyControl.Data;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using eVideo.Tools.Helper.PaginationPageJumpHelper;

namespace eVideo.Pages.ViewModel
{
    #region 主窗口-视频界面
    public partial class PageVideoMainPanelViewModel : ObservableRecipient
    {
        #region 构造器

        /// <summary>
        /// Creates the paging helper first so it exists before any load is asked for, then fills
        /// the channel and folder lists and the fixed filter lists. No videos are queried here, and
        /// CurrentChannel stays null until SetCurrentChannel or the folder command sets it.
        /// </summary>
        public PageVideoMainPanelViewModel() 
        {
            InitializeSqlSugarJumpHelper();
            ChannelCollection = new ObservableCollection<VideoChannel>(VideoChannelCenter.GetAllChannelList(true));
            GetWithBuilderFolderChannel();
            InitializeBaseScreen();
            // Reads the load mode from the config once; this line does not run again when the
            // config changes later.
            PaginationVisibility = GlobalData.Config.VideoMainPageLoadMode == VideoMainPageLoadMode.Pagination ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 视界界面-切换视频加载模式

        private Visibility _PaginationVisibility;

        /// <summary>
        /// 获取或设置-分页位置
        /// </summary>
        public Visibility PaginationVisibility
        {
            get => _PaginationVisibility;
            set
            {
                _PaginationVisibility = value;
                OnPropertyChanged(nameof(PaginationVisibility));
            }
        }

        #endregion

        #region 加载-视频频道分类

        private ObservableCollection<VideoChannel> _ChannelCollection;

        /// <summary>
        /// 获取或设置-顶部标题栏频道类别
        /// </summary>
        public ObservableCollection<VideoChannel> ChannelCollection
        {
            get => _ChannelCollection;
            set
            {
                _ChannelCollection = value;
                OnPropertyChanged(nameof(ChannelCollection));
            }
        }

        private VideoChannel _CurrentChannel;

        /// <summary>
        /// 获取或设置-当前频道类别
        /// </summary>
        public VideoChannel CurrentChannel
        {
            get => _CurrentChannel;
            set
            {
                _CurrentChannel = value;
                OnPropertyChanged(nameof(CurrentChannel));
            }
        }

        /// <summary>
        /// 设置当前频道
        /// </summary>
        /// <param name="ChannelName">频道名称</param>
        internal void SetCurrentChannel(string ChannelName)
        {
            // Compares the trimmed name against the loaded channels; when several share a name,
            // the first one wins.
            var newCurrChannel = ChannelCollection.Where(item => item.Name == ChannelName.Trim()).FirstOrDefault();
            if (newCurrChannel.Name == "私密" || newCurrChannel.IsPrivate)
            {
                if (GlobalData.IsPrivateLock)
                {
                    GlobalData.IsPrivateLock = false;
                    if (GlobalData.IsPrivateLock)
                    {
                        if (CurrentFolderChannel != null)
                        {
                            CurrentFolderChannel.IsChecked = true;
                        }
                        else
                        {
                            CurrentChannel.IsChecked = true;
                        }

                        return;
                    }
                }
            }

            // Clearing the folder channel makes BuilderQuerySQL drop its folder-path condition, so
            // the channel alone decides the result.
            CurrentFolderChannel = null;
            CurrentChannel = newCurrChannel;
            CurrentChannel.IsChecked = true;

            // Order matters: the type, region, writer, language and year lists are rebuilt from
            // the new channel first, then every list goes back to 全部 and the toggles are cleared,
            // and only then is page one loaded.
            InitializeChannelScreeing();
            ReSetScreenItems();
            GetVideoInfoItems();
        }

        #endregion

        #region 加载-文件频道分类

        private ObservableCollection<FolderChannel> _FolderChannelCollection;

        public ObservableCollection<FolderChannel> FolderChannelCollection
        {
            get => _FolderChannelCollection;
            set
            {
                _FolderChannelCollection = value;
                OnPropertyChanged(nameof(FolderChannelCollection));
            }
        }

        /// <summary>
        /// Keeps every folder channel as returned, before deduplication. BuilderQuerySQL uses it to
        /// collect all folder paths that share the selected title, which the deduplicated
        /// collection no longer holds.
        /// </summary>
        private List<FolderChannel> FolderChannelOriginalList { get; set; }

        /// <summary>
        /// 查询影片目录并去重
        /// </summary>
        public void GetWithBuilderFolderChannel()
        {
            // Public so the lists can be refreshed later. The shown collection is deduplicated
            // with FolderChannelDistinctComparer, while the raw list is kept beside it.
            FolderChannelOriginalList = FolderManager.GetFolderChannel().ToList();
            FolderChannelCollection = new ObservableCollection<FolderChannel>(FolderChannelOriginalList.Distinct(new FolderChannelDistinctComparer()).ToList());
        }

        private FolderChannel _CurrentFolderChannel;

        /// <summary>
        /// 获取或设置-顶部标题栏文件频道类别
        /// </summary>
        public FolderChannel? CurrentFolderChannel
        {
            get => _CurrentFolderChannel;
            set
            {
                _CurrentFolderChannel = value;
                OnPropertyChanged(nameof(CurrentFolderChannel));
            }
        }

        /// <summary>
        /// 设置当前文件频道类命令
        /// </summary>
        public ICommand SetCurrentFolderChannelCommand => _SetCurrentFolderChannelCommand.Value;
        private Lazy<RelayCommand<FolderChannel>> _SetCurrentFolderChannelCommand => new Lazy<RelayCommand<FolderChannel>>(() =>
        {
            return new RelayCommand<FolderChannel>(param =>
            {
                if (param.IsPrivate && GlobalData.IsPrivateLock)
                {
                    GlobalData.IsPrivateLock = false;
                    if (GlobalData.IsPrivateLock)
                    {
                        if (CurrentFolderChannel != null)
                        {
                            CurrentFolderChannel.IsChecked = true;
                        }
                        else
                        {
                            CurrentChannel.IsChecked = true;
                        }
                        return;
                    }
                }

                // A custom channel whose name equals the folder title supplies the filter lists.
                // It is cloned, so clearing its keywords below leaves the entry in
                // ChannelCollection unchanged. When none matches, the 全部影片 channel is used.
                var newRow = ChannelCollection.FirstOrDefault(i => i.Name == param.Title && i.IsCostomChannel)?.Clone();
                if (newRow== null)
                {
                    newRow=ChannelCollection.FirstOrDefault(i=> i.Name == "全部影片");
                }

                CurrentChannel= (VideoChannel)newRow;
                // Main and ignore genre keywords are emptied and the load type is set to All. The
                // folder paths, together with the channel's love, private and name rules, then
                // narrow the query.
                CurrentChannel.ChannelMainKeyt=string.Empty;
                CurrentChannel.ChannelIgnoreKeyt=string.Empty;
                CurrentChannel.ChannelLoadType = VideoChannelLoadType.All;

                // Setting the folder after CurrentChannel and before the reload is what makes
                // BuilderQuerySQL add the folder-path condition.
                CurrentFolderChannel = param;
                CurrentFolderChannel.IsChecked = true;

                InitializeChannelScreeing();
                ReSetScreenItems();
                GetVideoInfoItems();
            });
        });

        #endregion

        #region 视频影片-仓储接口

        /// <summary>
        /// Every filter change ends here and restarts at page 1 rather than at the current page.
        /// </summary>
        private void GetVideoInfoItems()
        {
            JumpAsync(1);
        }

        #endregion


        #region 加载-频道类别影片筛选列表

        /// <summary>
        /// 初始化基础筛选数据
        /// </summary>
        private void InitializeBaseScreen()
        {
            // Age, grade and rating do not depend on the channel, so these lists are built once,
            // each with 全部 first and checked. The grade entry 未分级 and the rating entry 未评分 get
            // special conditions in BuilderQuerySQL.
            ScreenVideoAge = new ObservableCollection<General>();
            var buildstring = "全部,0-3岁,4-6岁,7-9岁,10-15岁,16-18岁,18岁以上";
            foreach (var item in buildstring.Split(','))
            {
                bool isChecked = false;
                if (item == "全部")
                {
                    isChecked = true;
                }
                ScreenVideoAge.Add(new General() { Name = item, IsChecked = isChecked });
            }

            ScreenVideoABCDE = new ObservableCollection<General>();
            buildstring = "全部,未分级,A,B,C,D,E";
            foreach (var item in buildstring.Split(','))
            {
                bool isChecked = false;
                if (item == "全部")
                {
                    isChecked = true;
                }
                ScreenVideoABCDE.Add(new General() { Name = item, IsChecked = isChecked });
            }

            ScreenVideoRating = new ObservableCollection<General>();
            buildstring = "全部,未评分";
            foreach (var item in buildstring.Split(','))
            {
                bool isChecked = false;
                if (item == "全部")
                {
                    isChecked = true;
                }
                ScreenVideoRating.Add(new General() { Name = item, IsChecked = isChecked });
            }
        }

        /// <summary>
        /// 初始化频道筛选数据
        /// </summary>
        private void InitializeChannelScreeing()
        {
            // Each list is derived from one of the channel's text fields through
            // ConvertScreenByNameString. That method needs CurrentChannel to be set and puts 全部 at
            // index 0, and the selection helpers rely on that order.
            ScreenVideoType = ConvertScreenByNameString(CurrentChannel.Type);
            ScreenVideoRegion = ConvertScreenByNameString(CurrentChannel.Region);
            ScreenVideoWriter = ConvertScreenByNameString(CurrentChannel.Writer);
            ScreenVideoLanguage = ConvertScreenByNameString(CurrentChannel.Language);
            ScreenVideoYear = ConvertScreenByNameString(CurrentChannel.Year);
        }

        private ObservableCollection<General> _ScreenVideoType;

        /// <summary>
        /// 影片类型
        /// </summary>
        public ObservableCollection<General> ScreenVideoType
        {
            get => _ScreenVideoType;
            set
            {
                _ScreenVideoType = value;
                OnPropertyChanged(nameof(ScreenVideoType));
            }
        }

        private ObservableCollection<General> _ScreenVideoRegion;

        /// <summary>
        /// 影片地区
        /// </summary>
        public ObservableCollection<General> ScreenVideoRegion
        {
            get => _ScreenVideoRegion;
            set
            {
                _ScreenVideoRegion = value;
                OnPropertyChanged(nameof(ScreenVideoRegion));
            }
        }

        private ObservableCollection<General> _ScreenVideoWriter;

        /// <summary>
        /// 影片编剧
        /// </summary>
        public ObservableCollection<General> ScreenVideoWriter
        {
            get => _ScreenVideoWriter;
            set
            {
                _ScreenVideoWriter = value;
                OnPropertyChanged(nameof(ScreenVideoWriter));
            }
        }

        private ObservableCollection<General> _ScreenVideoAge;

        /// <summary>
        /// 影片年龄
        /// </summary>
        public ObservableCollection<General> ScreenVideoAge
        {
            get => _ScreenVideoAge;
            set
            {
                _ScreenVideoAge = value;
                OnPropertyChanged(nameof(ScreenVideoAge));
            }
        }

        private ObservableCollection<General> _ScreenVideoABCDE;

        /// <summary>
        /// 影片等级
        /// </summary>
        public ObservableCollection<General> ScreenVideoABCDE
        {
            get => _ScreenVideoABCDE;
            set
            {
                _ScreenVideoABCDE = value;
                OnPropertyChanged(nameof(ScreenVideoABCDE));
            }
        }

        private ObservableCollection<General> _ScreenVideoLanguage;

        /// <summary>
        /// 影片语言
        /// </summary>
        public ObservableCollection<General> ScreenVideoLanguage
        {
            get => _ScreenVideoLanguage;
            set
            {
                _ScreenVideoLanguage = value;
                OnPropertyChanged(nameof(ScreenVideoLanguage));
            }
        }

        private ObservableCollection<General> _ScreenVideoYear;

        /// <summary>
        /// 影片年份
        /// </summary>
        public ObservableCollection<General> ScreenVideoYear
        {
            get => _ScreenVideoYear;
            set
            {
                _ScreenVideoYear = value;
                OnPropertyChanged(nameof(ScreenVideoYear));
            }
        }

        private ObservableCollection<General> _ScreenVideoRating;

        /// <summary>
        /// 影片评分
        /// </summary>
        public ObservableCollection<General> ScreenVideoRating
        {
            get => _ScreenVideoRating;
            set
            {
                _ScreenVideoRating = value;
                OnPropertyChanged(nameof(ScreenVideoRating));
            }
        }

        /// <summary>
        /// 刷新影片筛选
        /// </summary>
        public ICommand ReLoadCommand => _ReLoadCommand.Value;

        private Lazy<RelayCommand> _ReLoadCommand => new(() =>
        {
            return new RelayCommand(() =>
            {
                GetVideoInfoItems();
            });
        });

        /// <summary>
        /// 设置影片类型
        /// </summary>
        public ICommand SetVideoTypeCommand => _SetVideoTypeCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoTypeCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoType);
        });

        /// <summary>
        /// 设置影片地区
        /// </summary>
        public ICommand SetVideoRegionCommand => _SetVideoRegionCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoRegionCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoRegion);
        });

        /// <summary>
        /// 设置影片评分
        /// </summary>
        public ICommand SetVideoRatingCommand => _SetVideoRatingCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoRatingCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoRating);
        });

        /// <summary>
        /// 设置影片评分(通过评分Event)
        /// </summary>
        public ICommand SetVideoRatingByEventCommand=> _SetVideoRatingByEventCommand.Value;

        private Lazy<RelayCommand<FunctionEventArgs<double>>> _SetVideoRatingByEventCommand => new(() =>
        {
            return new RelayCommand<FunctionEventArgs<double>>(SetVideoRatingByEvent);
        });

        /// <summary>
        /// 设置影片编剧
        /// </summary>
        public ICommand SetVideoWriterCommand => _SetVideoWriterCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoWriterCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoWriter);
        });

        /// <summary>
        /// 设置影片年龄
        /// </summary>
        public ICommand SetVideoAgeCommand => _SetVideoAgeCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoAgeCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoAge);
        });

        /// <summary>
        /// 设置影片ABCDE级评分
        /// </summary>
        public ICommand SetVideoLevelCommand => _SetVideoLevelCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoLevelCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoGrade);
        });

        /// <summary>
        /// 设置影片语言
        /// </summary>
        public ICommand SetVideoLanguageCommand => _SetVideoLanguageCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoLanguageCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoLanguage);
        });


        /// <summary>
        /// 设置影片年份
        /// </summary>
        public ICommand SetVideoYearCommand => _SetVideoYearCommand.Value;

        private Lazy<RelayCommand<string>> _SetVideoYearCommand => new(() =>
        {
            return new RelayCommand<string>(SetVideoYear);
        });

        /// <summary>
        /// 设置影片仅喜欢
        /// </summary>
        public ICommand SetVideoIsOnlyLoveCommand => _SetVideoIsOnlyLoveCommand.Value;

        private Lazy<RelayCommand<bool?>> _SetVideoIsOnlyLoveCommand => new(() =>
        {
            return new RelayCommand<bool?>(SetVideoVideoIsOnlyLove);
        });

        /// <summary>
        /// 设置影片仅未观看
        /// </summary>
        public ICommand SetVideoIsOnlyNoSeenCommand => _SetVideoIsOnlyNoSeenCommand.Value;

        private Lazy<RelayCommand<bool?>> _SetVideoIsOnlyNoSeenCommand => new(() =>
        {
            return new RelayCommand<bool?>(SetVideoIsOnlyNoSeen);
        });

        /// <summary>
        /// 设置影片仅私密
        /// </summary>
        public ICommand SetVideoIsOnlyPrivateCommand => _SetVideoIsOnlyPrivateCommand.Value;

        private Lazy<RelayCommand<bool?>> _SetVideoIsOnlyPrivateCommand => new(() =>
        {
            return new RelayCommand<bool?>(SetVideoIsOnlyPrivate);
        });

        /// <summary>
        /// 设置影片联合系列
        /// </summary>
        public ICommand SetVideoIsUnionSeriesCommand => _SetVideoIsUnionSeriesCommand.Value;

        private Lazy<RelayCommand<bool?>> _SetVideoIsUnionSeriesCommand => new(() =>
        {
            return new RelayCommand<bool?>(SetVideoIsUnionSeries);
        });

        /// <summary>
        /// 重置筛选
        /// </summary>
        public ICommand ReSetVideoWhereCommand => _ReSetVideoWhereCommand.Value;

        private Lazy<RelayCommand> _ReSetVideoWhereCommand => new(() =>
        {
            return new RelayCommand(() => 
            {
                ReSetScreenItems();
                GetVideoInfoItems();
            });
        });

        private string _CurrentSearchKeyt;

        /// <summary>
        /// 查询当前搜索的关键词
        /// </summary>
        public string CurrentSearchKeyt
        {
            get => _CurrentSearchKeyt;
            set
            {
                _CurrentSearchKeyt = value;
                OnPropertyChanged(nameof(CurrentSearchKeyt));
            }
        }

        /// <summary>
        /// 搜索影片
        /// </summary>
        public ICommand SearchVideoCommand => _SearchVideoCommand.Value;

        private Lazy<RelayCommand<string>> _SearchVideoCommand => new(() =>
        {
            return new RelayCommand<string>(param =>
            {
                // Empty input only shows a notice and leaves the current filters and results as
                // they are.
                if (param.IsNothing())
                {
                    GlobalData.ShowMainWindowGrowlMessage("关键词不能为空！", MessageboxImageType.Info);
                    return;
                }

                // Reset comes first because ReSetScreenItems clears CurrentSearchKeyt; setting the
                // keyword after it is what keeps the keyword for the query.
                ReSetScreenItems();
                CurrentSearchKeyt = param.ToString();
                GetVideoInfoItems();
            });
        });

        /// <summary>
        /// 设置类型筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoType(string select)
        {
            // Channels marked IsSelectMulti allow several entries at once. Otherwise a new pick
            // replaces the previous one, and region, writer and language follow the same rule.
            if (CurrentChannel.IsSelectMulti)
            {
                SelectJudgeApplyAndGetVideoCollection(select, ScreenVideoType);
            }
            else
            {
                SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoType);
            }
        }

        /// <summary>
        /// 设置地区筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoRegion(string select)
        {
            if (CurrentChannel.IsSelectMulti)
            {
                SelectJudgeApplyAndGetVideoCollection(select, ScreenVideoRegion);
            }
            else
            {
                SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoRegion);
            }
        }

        /// <summary>
        /// 设置影片评分筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoRating(string select)
        {
            // Rating, age, grade and year are single-select whatever the channel says.
            SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoRating);
        }

        private double _CurrentSelectRating;

        /// <summary>
        /// 当前筛选的评分
        /// </summary>
        public double CurrentSelectRating
        {
            get => _CurrentSelectRating;
            set
            {
                _CurrentSelectRating = value;
                OnPropertyChanged(nameof(CurrentSelectRating));
            }
        }

        /// <summary>
        /// 设置影片评分筛查相关(通过评分Event)
        /// </summary>
        /// <param name="info"></param>
        public void SetVideoRatingByEvent(FunctionEventArgs<double> info)
        {
            // Unchecking every rating entry, 全部 included, makes BuilderKeytByGenral return nothing
            // for this list, so only the star threshold applies. If 未评分 stayed checked, it would
            // also require an empty rating, and no video could meet both conditions.
            foreach (var item in ScreenVideoRating)
            {
                item.IsChecked = false;
            }

            // The control's value is stored in stars and doubled in BuilderQuerySQL; 0 means no
            // threshold.
            CurrentSelectRating = info.Info;
            GetVideoInfoItems();
        }

        /// <summary>
        /// 设置编剧筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoWriter(string select)
        {
            if (CurrentChannel.IsSelectMulti)
            {
                SelectJudgeApplyAndGetVideoCollection(select, ScreenVideoWriter);
            }
            else
            {
                SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoWriter);
            }
        }

        /// <summary>
        /// 设置年龄筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoAge(string select)
        {
            SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoAge);
        }

        /// <summary>
        /// 设置ABCD等级筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoGrade(string select)
        {
            SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoABCDE);
        }

        /// <summary>
        /// 设置年份筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoYear(string select)
        {
            SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoYear);
        }

        /// <summary>
        /// 设置语言筛查相关
        /// </summary>
        /// <param name="select"></param>
        public void SetVideoLanguage(string select)
        {
            if (CurrentChannel.IsSelectMulti)
            {
                SelectJudgeApplyAndGetVideoCollection(select, ScreenVideoLanguage);
            }
            else
            {
                SelectJudgeApplyOnlyAndGetVideoCollection(select, ScreenVideoLanguage);
            }
        }

        private bool _CurrentVideoIsOnlyLove;

        /// <summary>
        /// 仅查询喜欢的影片
        /// </summary>
        public bool CurrentVideoIsOnlyLove
        {
            get => _CurrentVideoIsOnlyLove;
            set
            {
                _CurrentVideoIsOnlyLove = value;
                OnPropertyChanged(nameof(CurrentVideoIsOnlyLove));
            }
        }

        /// <summary>
        /// 仅查询喜欢的影片
        /// </summary>
        /// <param name="value"></param>
        public void SetVideoVideoIsOnlyLove(bool? value)
        {
            // The toggle value replaces the flag and the list reloads from page one; the filter
            // lists are left as they are.
            CurrentVideoIsOnlyLove = value.Value;
            GetVideoInfoItems();
        }

        private bool _CurrentVideoIsOnlyNoSeen;

        /// <summary>
        /// 仅查询未观看的影片
        /// </summary>
        public bool CurrentVideoIsOnlyNoSeen
        {
            get => _CurrentVideoIsOnlyNoSeen;
            set
            {
                _CurrentVideoIsOnlyNoSeen = value;
                OnPropertyChanged(nameof(CurrentVideoIsOnlyNoSeen));
            }
        }

        /// <summary>
        /// 仅查询未观看的影片
        /// </summary>
        /// <param name="value"></param>
        public void SetVideoIsOnlyNoSeen(bool? value)
        {
            CurrentVideoIsOnlyNoSeen = value.Value;
            GetVideoInfoItems();
        }

        private bool _CurrentVideoIsOnlyPrivate;

        /// <summary>
        /// 仅查询私密的影片
        /// </summary>
        public bool CurrentVideoIsOnlyPrivate
        {
            get => _CurrentVideoIsOnlyPrivate;
            set
            {
                _CurrentVideoIsOnlyPrivate = value;
                OnPropertyChanged(nameof(CurrentVideoIsOnlyPrivate));
            }
        }

        /// <summary>
        /// 仅查询私密的影片
        /// </summary>
        /// <param name="value"></param>
        public void SetVideoIsOnlyPrivate(bool? value)
        {
            CurrentVideoIsOnlyPrivate = value.Value;
            GetVideoInfoItems();
        }

        /// <summary>
        /// Hidden by ReSetScreenItems while the private lock is on or the channel is private-only.
        /// In both cases the query's private rule is already fixed, so the toggle would change
        /// nothing.
        /// </summary>
        private Visibility _CurrentVideoIsOnlyPrivateVisible;

        /// <summary>
        /// 当前是否显示 仅查私密影片
        /// </summary>
        public Visibility CurrentVideoIsOnlyPrivateVisible
        {
            get => _CurrentVideoIsOnlyPrivateVisible;
            set
            {
                _CurrentVideoIsOnlyPrivateVisible = value;
                OnPropertyChanged(nameof(CurrentVideoIsOnlyPrivateVisible));
            }
        }


        /// <summary>
        /// Starts from the configured default. ReSetScreenItems does not touch it, so it survives
        /// channel changes and searches.
        /// </summary>
        private bool _CurrentVideoIsUnionSeries = GlobalData.Config.IsVideoLibAutoUnionSeries;

        /// <summary>
        /// 是否按系列联合查询影片
        /// </summary>
        public bool CurrentVideoIsUnionSeries
        {
            get => _CurrentVideoIsUnionSeries;
            set
            {
                _CurrentVideoIsUnionSeries = value;
                OnPropertyChanged(nameof(CurrentVideoIsUnionSeries));
            }
        }

        /// <summary>
        /// A snapshot of CurrentVideoIsUnionSeries taken when a query is built. The per-item
        /// callback reads this value, not the live toggle, so series lookups match the way the
        /// shown page was queried.
        /// </summary>
        private bool _IsVieoViewItemUnionSeries;

        /// <summary>
        /// 显示的视频是否联合查询？
        /// </summary>
        public bool IsVieoViewItemUnionSeries
        {
            get => _IsVieoViewItemUnionSeries;
            set
            {
                _IsVieoViewItemUnionSeries = value;
                OnPropertyChanged(nameof(IsVieoViewItemUnionSeries));
            }
        }

        /// <summary>
        /// 按系列联合查询影片
        /// </summary>
        /// <param name="value"></param>
        public void SetVideoIsUnionSeries(bool? value)
        {
            CurrentVideoIsUnionSeries = value.Value;
            GetVideoInfoItems();
        }

        /// <summary>
        /// 重置筛选条件
        /// </summary>
        public void ReSetScreenItems()
        {
            // The null-conditional skips the scroll when the page does not exist yet.
            GlobalTabPage.Instance.VideoMainVideoPanelPage?.SetMainVideoScrollToTop();

            // Each list goes back to only 全部 checked; lists that are still null before the first
            // channel is chosen are skipped.
            SubReSetScreenItems(ScreenVideoType,"全部");
            SubReSetScreenItems(ScreenVideoRegion, "全部");
            SubReSetScreenItems(ScreenVideoWriter, "全部");
            SubReSetScreenItems(ScreenVideoAge, "全部");
            SubReSetScreenItems(ScreenVideoABCDE, "全部");
            SubReSetScreenItems(ScreenVideoLanguage, "全部");
            SubReSetScreenItems(ScreenVideoYear, "全部");
            SubReSetScreenItems(ScreenVideoRating, "全部");

            // The star threshold and the three toggles are cleared; union series is left alone.
            CurrentSelectRating = 0;
            CurrentVideoIsOnlyLove = false;
            CurrentVideoIsOnlyNoSeen = false;
            CurrentVideoIsOnlyPrivate = false;


            // Reads CurrentChannel, so this method needs a channel to be selected.
            if (GlobalData.IsPrivateLock || CurrentChannel.IsOnlyPrivate)
            {
                CurrentVideoIsOnlyPrivateVisible = Visibility.Collapsed;
            }
            else
            {
                CurrentVideoIsOnlyPrivateVisible = Visibility.Visible;
            }
            CurrentSearchKeyt = string.Empty;
        }

        /// <summary>
        /// 子重置复位
        /// </summary>
        /// <param name="items"></param>
        private void SubReSetScreenItems(ObservableCollection<General> items,string DefaultName)
        {
            if (items == null) return;
            foreach (var item in items)
            {
                if (item.Name.Trim() == DefaultName)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 将字符串转换为筛选实体
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private ObservableCollection<General> ConvertScreenByNameString(string str)
        {
            // Always begins with a checked 全部 entry at index 0.
            var obj = new ObservableCollection<General>();
            obj.Add(new General() { Name = "全部", IsChecked = true });
            // Full-width and ASCII commas both become slashes, so all three separators split the
            // same way. For example, 动作，喜剧/动作 gives 全部, 动作 and 喜剧.
            var chars = str.Replace("，",",").Replace(",", "/").Split('/');
            foreach (var item in chars)
            {
                // Skipped parts are blank ones, a literal 全部, any that contain the current
                // channel's name, and any whose trimmed text is already listed. The last rule
                // removes the second 动作 in the example above.
                if (string.IsNullOrWhiteSpace(item) || item == "全部" || item=="/" || item.Contains(CurrentChannel.Name) || obj.Any(g => g.Name.Equals(item.Trim())))
                {
                    continue;
                }
                obj.Add(new General() { Name = item.Trim() });
            }
            return obj;
        }

        /// <summary>
        /// 选择判定申请并获取影片集合
        /// </summary>
        /// <returns></returns>
        private void SelectJudgeApplyAndGetVideoCollection(string selectvalue, ObservableCollection<General> items)
        {
            // Multi-select rules. This method does not toggle the clicked entry itself; it works
            // from the checked flags as they already stand and assumes index 0 is 全部. A missing or
            // empty list returns without reloading.
            if (items == null || items.Count == 0) return;

            // Choosing 全部 clears every other entry, so the list stops filtering.
            if (selectvalue.Trim() == "全部")
            {
                items[0].IsChecked = true;
                foreach (var item in items)
                {
                    if (item.Name != "全部")
                    {
                        item.IsChecked = false;
                    }
                }
            }
            else if (items.Where(item => item.IsChecked).FirstOrDefault() == null)
            {
                // Nothing is left checked, so 全部 is checked again and the list once more means no
                // filter.
                items[0].IsChecked = true;
            }
            else
            {
                // Some other entry is checked, so 全部 is turned off. With 动作 and 科幻 checked, the
                // query keeps videos whose genres contain either one.
                items[0].IsChecked = false;
            }
            GetVideoInfoItems();
        }

        /// <summary>
        /// 选择判定申请并获取影片集合
        /// </summary>
        /// <returns></returns>
        private bool SelectJudgeApplyOnlyAndGetVideoCollection(string selectvalue, ObservableCollection<General> items)
        {
            // Single-select: only the entry whose name equals the trimmed value stays checked.
            // Choosing 喜剧 unchecks 全部 and every other entry. A value that matches no entry leaves
            // all unchecked, which BuilderKeytByGenral treats as no filter.
            string newvalue = selectvalue.Trim();

            foreach (var item in items)
            {
                if (item.Name == newvalue)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            GetVideoInfoItems();
            return false;
        }

        private SqlSugarJumpHelper<Video> _SqlSugarJumpHelper;

        #endregion

        #region 加载影片-分页加载工具

        /// <summary>
        /// 获取或设置-影片分页跳转帮助工具
        /// </summary>
        public SqlSugarJumpHelper<Video>  PageJumpHelper
        {
            get => _SqlSugarJumpHelper;
            set
            {
                _SqlSugarJumpHelper = value;
                OnPropertyChanged(nameof(PageJumpHelper));
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitializeSqlSugarJumpHelper()
        {
            // The helper gets BuilderQuerySQL as a delegate and the page size as a lambda. Each
            // jump therefore builds the query from the current filters and reads
            // VideoOnceLoadNumber at that time.
            PageJumpHelper = new(BuilderQuerySQL, () => GlobalData.Config.VideoOnceLoadNumber, Application.Current.MainWindow);
            // Before a jump, only pagination mode scrolls the list to the top; other modes are not
            // scrolled here.
            PageJumpHelper.ContinueWithByJumpBefore = () =>
            {
                if (GlobalData.Config.VideoMainPageLoadMode == VideoMainPageLoadMode.Pagination)
                {
                    GlobalTabPage.Instance.VideoMainVideoPanelPage?.SetMainVideoScrollToTop();
                }
            };
            // Runs for each loaded video: it loads the poster and view info. In union mode it also
            // links the video to a Series row named after its trimmed GroupName. When no such row
            // exists, it inserts one with that Name and Include and saves a poster for it. This
            // means one database lookup per grouped video.
            PageJumpHelper.ContinueWithByJumpingAddItem = (item) =>
            {
                item.FetchVideoImage(VideoGetImagePathMode.Poster);
                item.FetchVideoViewItemInfo();
                if (IsVieoViewItemUnionSeries && !item.GroupName.IsNothing())
                {
                    var name = item.GroupName.Trim();
                    var saveSeries = MainDb.ORM.Queryable<Series>().Where(i => i.Name == name).First();
                    if (saveSeries == null)
                    {
                        saveSeries = MainDb.ORM.Insertable(new Series() { Name = name, Include = name }).ExecuteReturnEntity();
                        VideoSeriesCenter.SaveSeriesPosterByHasVideoPoster(saveSeries);
                    }

                    item.Series = saveSeries ;
                }
            };
            // Scrolls up only while the collection holds at most one batch. With a batch of 40, a
            // collection of 40 items scrolls up, and one that has grown to 80 does not.
            PageJumpHelper.ContinueWithByJumped = (param) =>
            {
                if (PageJumpHelper.Collection.Count <= GlobalData.Config.VideoOnceLoadNumber)
                {
                    GlobalTabPage.Instance.VideoMainVideoPanelPage?.SetMainVideoScrollToTop();
                }
            };
        }

        /// <summary>
        /// Scrolls to the top whatever the load mode, unlike ContinueWithByJumpBefore, then jumps
        /// to the given page.
        /// </summary>
        public void JumpAsync(int index)
        {
            GlobalTabPage.Instance.VideoMainVideoPanelPage?.SetMainVideoScrollToTop();
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }

        public void JumpLazyLoadAsync()
        {
            // Returns only when the collection exists and is empty; a null collection falls
            // through to the helper.
            if (PageJumpHelper.Collection?.Count == 0) return;
            PageJumpHelper.JumpLazyLoadShowWaitDialogAsync();
        }

        /// <summary>
        /// 是否为懒加载模式
        /// </summary>
        public bool IsLazyMode => GlobalData.Config.VideoMainPageLoadMode == VideoMainPageLoadMode.LazyLoad;

        #region SQLSAgar

        /// <summary>
        /// 按当前频道、文件频道、筛选项及搜索关键词构建影片查询（新添加的在前）
        /// </summary>
        private ISugarQueryable<Video> BuilderQuerySQL()
        {
            // The snapshot taken here decides both the union filter below and the series linking
            // in the per-item callback.
            IsVieoViewItemUnionSeries = CurrentVideoIsUnionSeries;
            // The channel may be null, and its checks are then skipped. Otherwise the load type
            // limits results to non-TV or TV rows, and IsOnlyLove requires loved videos.
            var channel = CurrentChannel;
            // Every condition is ANDed onto ID > 0. The private lock wins: it hides rows whose
            // IsPrivate is true and keeps null or false. Only when the lock is off can the
            // private-only toggle or channel require IsPrivate to be true.
            var where = new Expressionable<Video>();
            where.And(i => i.ID > 0);

            //私密
            if (GlobalData.IsPrivateLock)
                where.And(i => i.IsPrivate != true);
            else if (CurrentVideoIsOnlyPrivate || channel?.IsOnlyPrivate == true)
                where.And(i => i.IsPrivate == true);

            //频道
            if (channel != null)
            {
                where.AndIF(channel.ChannelLoadType == VideoChannelLoadType.OnlyMovie, i => i.VideoType != VideoDBType.TVShow);
                where.AndIF(channel.ChannelLoadType == VideoChannelLoadType.OnlyTV, i => i.VideoType == VideoDBType.TVShow);
                where.AndIF(channel.IsOnlyLove, i => i.IsLove == true);
                // The 4K channel is matched by name and filters on Pixel above 1980 instead of its
                // genre keywords; private-only channels also ignore their main keywords.
                if (channel.Name == "4K专区")
                    where.And(i => i.Pixel > 1980);
                else if (!channel.IsOnlyPrivate && !channel.ChannelMainKeyt.IsNothing())
                    where.And(BuilderSQLByChannelMainTypeKety(channel.ChannelMainKeyt).ToExpression());
                // Ignore keywords still apply to those channels.
                if (!channel.ChannelIgnoreKeyt.IsNothing())
                    where.And(BuilderSQLByChannelIgonreTypeKety(channel.ChannelIgnoreKeyt).ToExpression());
            }

            //文件频道：影片路径在该目录下
            if (CurrentFolderChannel != null)
            {
                // Collects, once each, every non-empty path from the raw entries that share the
                // selected title, plus the selected entry's own path. Two folders with the same
                // title at /a and /b give the condition that Path starts with either one.
                var folders = (FolderChannelOriginalList ?? new List<FolderChannel>())
                    .Where(f => f.Title == CurrentFolderChannel.Title && !f.FolderPath.IsNothing())
                    .Select(f => f.FolderPath).Append(CurrentFolderChannel.FolderPath).Where(f => !f.IsNothing()).Distinct();
                // The paths are ORed among themselves, and that group is ANDed into the query.
                var folderWhere = new Expressionable<Video>();
                foreach (var folder in folders)
                {
                    folderWhere.Or(i => i.Path.StartsWith(folder));
                }
                where.And(folderWhere.ToExpression());
            }

            //筛选项
            AndScreenKeyts(where, ScreenVideoType, v => i => i.Genres.ToString().Contains(v));
            // Each list adds one group: its selected names are ORed and the group is ANDed. So
            // Type 动作 and 科幻 with Region 美国 keeps videos whose genres contain either type and
            // whose regions contain 美国. Type, region, writer and language match by substring, and
            // age matches by equality.
            AndScreenKeyts(where, ScreenVideoRegion, v => i => i.Regions.ToString().Contains(v));
            AndScreenKeyts(where, ScreenVideoWriter, v => i => i.Writers.ToString().Contains(v));
            AndScreenKeyts(where, ScreenVideoLanguage, v => i => i.Languages.ToString().Contains(v));
            AndScreenKeyts(where, ScreenVideoAge, v => i => i.Age == v);
            // 未分级 matches an empty grade, N or N/A; any other grade must be equal.
            AndScreenKeyts(where, ScreenVideoABCDE, v => v == "未分级"
                ? i => SqlFunc.IsNullOrEmpty(i.ABCDE) || i.ABCDE == "N" || i.ABCDE == "N/A"
                : i => i.ABCDE == v);
            // The selected name is not used. The only non-全部 rating entry is 未评分, and it keeps
            // unrated videos, meaning a null rating or 0.
            AndScreenKeyts(where, ScreenVideoRating, v => i => i.Rating == null || i.Rating == 0);
            AndScreenKeyts(where, ScreenVideoYear, v =>
            {
                // A year entry such as 2019-2010 becomes an inclusive numeric range with its ends
                // sorted, so it matches 2010 through 2019 by converting the stored year with
                // SqlFunc.ToInt32. Any other entry matches by substring, so 2020 keeps any Year
                // that contains 2020.
                var match = System.Text.RegularExpressions.Regex.Match(v, @"^(\d{4})-(\d{4})$");
                if (!match.Success)
                    return i => i.Year.Contains(v);
                int from = Math.Min(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
                int to = Math.Max(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
                return i => SqlFunc.ToInt32(i.Year) >= from && SqlFunc.ToInt32(i.Year) <= to;
            });
            // Stars are doubled, so 3.5 stars keeps ratings of 7 or more. The love and unseen
            // toggles follow; unseen keeps rows whose IsSeen is false or null.
            var rating = CurrentSelectRating * 2; //星级 1–5，评分 0–10
            where.AndIF(rating > 0, i => i.Rating >= rating);
            where.AndIF(CurrentVideoIsOnlyLove, i => i.IsLove == true);
            where.AndIF(CurrentVideoIsOnlyNoSeen, i => i.IsSeen != true);

            //搜索关键词
            if (!CurrentSearchKeyt.IsNothing())
            {
                // The trimmed keyword is searched in the name, the path and SubNames, and a match
                // in any one is enough.
                var key = CurrentSearchKeyt.Trim();
                where.And(i => i.Name.Contains(key) || i.Path.Contains(key) || i.SubNames.ToString().Contains(key));
            }

            var queryable = MainDb.ORM.Queryable<Video>().Where(where.ToExpression());
            // Union mode runs the same filter once more, reading only ID and GroupName into
            // memory. It groups the rows that have a group name and keeps the smallest ID in each
            // group. For a group at IDs 5, 9 and 12, only 5 survives, and ungrouped videos are all
            // kept.
            if (IsVieoViewItemUnionSeries)
            {
                //按系列联合：同一系列只显示其中最早添加的一部
                var firstIds = MainDb.ORM.Queryable<Video>().Where(where.ToExpression())
                    .Select(i => new { i.ID, i.GroupName }).ToList()
                    .Where(i => !string.IsNullOrEmpty(i.GroupName))
                    .GroupBy(i => i.GroupName)
                    .Select(g => g.Min(i => i.ID)).ToList();
                // Ungrouped rows pass the first test; grouped rows pass only if their ID is among
                // the collected minimums.
                queryable = queryable.Where(i => SqlFunc.IsNullOrEmpty(i.GroupName) || firstIds.Contains(i.ID));
            }
            // Sorting uses the configured video order and is applied after all conditions.
            return queryable.OrderBy(GlobalData.OrderByConfig.OrderConfigVideo.GetOrderByString());
        }

        /// <summary>
        /// 加上一组筛选项的条件：选中的任一项符合即可，选“全部”时不筛选
        /// </summary>
        private void AndScreenKeyts(Expressionable<Video> where, ObservableCollection<General> items, Func<string, System.Linq.Expressions.Expression<Func<Video, bool>>> condition)
        {
            // A null list, as before the first channel is chosen, adds nothing.
            if (items == null) return;
            var keyts = BuilderKeytByGenral(items);
            // No selected names means 全部 is checked or nothing is, and the list then adds no
            // condition.
            if (keyts.Count == 0) return;
            var or = new Expressionable<Video>();
            foreach (var keyt in keyts)
            {
                or.Or(condition(keyt));
            }
            where.And(or.ToExpression());
        }

        /// <summary>
        /// 通过频道过滤关键词构建Lamdba
        /// </summary>
        /// <param name="channelMainKeyt"></param>
        /// <returns></returns>
        private Expressionable<Video> BuilderSQLByChannelMainTypeKety(string channelMainKeyt)
        {
            // Each non-blank part of the slash-separated string is ORed as a genre substring test,
            // so 动作/科幻 keeps videos whose genres contain either. Blank parts, such as one left by
            // a trailing slash, add nothing.
            Expressionable<Video> where = new Expressionable<Video>();
            foreach (var item in channelMainKeyt.Split('/'))
            {
                where = where.OrIF(!string.IsNullOrWhiteSpace(item?.Trim()), i => i.Genres.ToString().Contains(item.Trim()));
            }
            return where;
        }

        /// <summary>
        /// 创建忽略的类型关键词
        /// </summary>
        /// <returns></returns>
        private Expressionable<Video> BuilderSQLByChannelIgonreTypeKety(string channelKeyt)
        {
            // Keeps a video when its genres are null or empty, or contain none of the ignore
            // keywords. The keyword tests are ANDed into one group, and that group is ORed with
            // the empty checks.
            Expressionable<Video> where = new Expressionable<Video>();
            where.And(i => SqlFunc.IsNullOrEmpty(i.Genres));
            where.Or(i => i.Genres.ToString() == "");

            Expressionable<Video> or = new Expressionable<Video>();
            // With ignore keywords 恐怖/惊悚, a video whose genres are 动作 passes and one with 恐怖/动作 is
            // excluded.
            foreach (var item in channelKeyt.Split('/'))
            {
                or = or.AndIF(!string.IsNullOrWhiteSpace(item?.Trim()), i => !i.Genres.ToString().Contains(item.Trim()));
            }

            where.Or(or.ToExpression());
            return where;
        }

        /// <summary>
        /// 类型筛选构建-筛选的关键词
        /// </summary>
        /// <returns></returns>
        private List<string> BuilderKeytByGenral(ObservableCollection<General> items)
        {
            // Relies on 全部 being the first entry. When it is checked, the loop stops before
            // collecting anything, so the list means no filter; otherwise every checked name is
            // returned.
            var list = new List<string>();
            foreach (var item in items)
            {
                if (item.Name == "全部" && item.IsChecked)
                {
                    break;
                }

                if (item.IsChecked)
                {
                    list.Add(item.Name);
                }
            }
            return list;
        }

        #endregion

        #endregion
    }
    #endregion
}
