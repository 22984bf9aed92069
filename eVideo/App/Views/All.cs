using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using HandyControl.Data;

namespace App.Views
{
	public sealed class ChannelSettingsWindow :
		HandyControl.Controls.GlowWindow,
		IComponentConnector,
		IStyleConnector
	{
		private ChannelSettingsViewModel viewModel;
		internal Button addButton;
		internal HandyControl.Controls.SimplePanel channelDialog;
		internal TextBox nameTextBox;
		internal CheckBox regionCheckBox;
		internal CheckBox languageCheckBox;
		internal CheckBox writerCheckBox;
		internal CheckBox customChannelCheckBox;
		internal CheckBox newChannelCheckBox;
		internal CheckBox autoScanCheckBox;
		internal CheckBox enabledCheckBox;
		private bool contentLoaded;
		
		public ChannelSettingsWindow()
		{
			InitializeComponent();
			base.DataContext = viewModel = new ChannelSettingsViewModel();
			channelDialog.Visibility = Visibility.Collapsed;
		}
		
		protected override void OnClosing(CancelEventArgs e)
		{
			if (channelDialog.IsVisible)
			{
				e.Cancel = true;
				channelDialog.Visibility = Visibility.Collapsed;
			}

			base.OnClosing(e);
		}
		
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			AppHost.Instance.PageVideoMainPanelViewModel.ChannelCollection = new ObservableCollection<ChannelInfo>(
				ChannelService.ri(true)
			);
			AppHost.Instance.PageVideoMainPanelViewModel.agz(ResourceStrings.pj(-1785812498));
		}
		
		private void SaveButton_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrWhiteSpace(viewModel.CurrentChannel.Type))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818822), ResourceStrings.pj(-1785811262));
				return;
			}

			if (viewModel.CurrentChannel.IsShowRegion && string.IsNullOrWhiteSpace(viewModel.CurrentChannel.Region))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818417), ResourceStrings.pj(-1785811262));
				return;
			}

			if (viewModel.CurrentChannel.IsShowLanguage && string.IsNullOrWhiteSpace(viewModel.CurrentChannel.Language))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818396), ResourceStrings.pj(-1785811262));
				return;
			}

			if (viewModel.CurrentChannel.IsShowWriter && string.IsNullOrWhiteSpace(viewModel.CurrentChannel.Writer))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818371), ResourceStrings.pj(-1785811262));
				return;
			}

			if (StringHelper.nd(viewModel.CurrentChannel.Name) || viewModel.CurrentChannel.Name.Trim() == ResourceStrings.pj(-1785807963))
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818470), ResourceStrings.pj(-1785811262));
				return;
			}

			if (viewModel.CurrentChannel.IsCostomChannel)
			{
				if (string.IsNullOrWhiteSpace(viewModel.CurrentChannel.ChannelMainKeyt) || viewModel.CurrentChannel.ChannelMainKeyt.Trim() == ResourceStrings.pj(-1785812015))
				{
					HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818441), ResourceStrings.pj(-1785811262));
					return;
				}

				if (viewModel.CurrentChannel.IsNewChannel && File.Exists(ImagePathResolver.pr(viewModel.CurrentChannel.Name.Trim())))
				{
					HandyControl.Controls.MessageBox.Error(
						ResourceStrings.pj(-1785818542) + viewModel.CurrentChannel.Name + ResourceStrings.pj(-1785818529),
						ResourceStrings.pj(-1785811262)
					);
					return;
				}

				if (viewModel.CurrentChannel.IsNewChannel)
				{
					viewModel.ChannelCostomColleciton.Add((ChannelInfo)viewModel.CurrentChannel.Clone());
				}
			}

			ChannelService.ri(viewModel.CurrentChannel, viewModel.ChannelHistoryName);
			if (viewModel.CurrentChannel.IsCostomChannel && !viewModel.CurrentChannel.IsNewChannel)
			{
				viewModel.ChannelCostomColleciton = new ObservableCollection<ChannelInfo>(ChannelService.ri());
			}

			channelDialog.Visibility = Visibility.Collapsed;
		}
		
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			channelDialog.Visibility = Visibility.Collapsed;
		}
		
		private void RestoreButton_Click(object sender, RoutedEventArgs e)
		{
			if (HandyControl.Controls.MessageBox.Show(ResourceStrings.pj(-1785818516), ResourceStrings.pj(-1785818601), MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.None) == MessageBoxResult.Yes)
			{
				viewModel.CurrentChannel = ChannelService.ri(false, viewModel.CurrentChannel.Name);
			}
		}
		
		private void ChannelItem_MouseDown(object sender, MouseButtonEventArgs e)
		{
			ChannelInfo channel = (sender as Border).DataContext as ChannelInfo;
			viewModel.CurrentChannel = channel.IsCostomChannel ? ChannelService.rj(true, channel.Name) : ChannelService.ri(true, channel.Name);
			channelDialog.Visibility = Visibility.Visible;
		}
		
		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.CurrentChannel.IsNewChannel || StringHelper.nd(viewModel.ChannelHistoryName))
			{
				channelDialog.Visibility = Visibility.Collapsed;
				return;
			}

			MessageBoxResult messageBoxResult = HandyControl.Controls.MessageBox.Ask(ResourceStrings.pj(-1785818588) + viewModel.ChannelHistoryName + ResourceStrings.pj(-1785818175));
			if (messageBoxResult == MessageBoxResult.OK)
			{
				viewModel.ChannelCostomColleciton.Remove(viewModel.ChannelCostomColleciton.FirstOrDefault(channel => channel.Name == viewModel.ChannelHistoryName));
				ChannelService.bpb(viewModel.ChannelHistoryName);
				channelDialog.Visibility = Visibility.Collapsed;
			}
		}
		
		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			if (ChannelService.bpa() >= 16)
			{
				HandyControl.Controls.MessageBox.Error(ResourceStrings.pj(-1785818156), ResourceStrings.pj(-1785811262));
				return;
			}

			viewModel.CurrentChannel = ChannelService.rj(false, string.Empty);
			channelDialog.Visibility = Visibility.Visible;
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785818125), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 2:
					addButton = (Button)target;
					addButton.Click += AddButton_Click;
					break;
				case 4:
					channelDialog = (HandyControl.Controls.SimplePanel)target;
					break;
				case 5:
					nameTextBox = (TextBox)target;
					break;
				case 6:
					regionCheckBox = (CheckBox)target;
					break;
				case 7:
					languageCheckBox = (CheckBox)target;
					break;
				case 8:
					writerCheckBox = (CheckBox)target;
					break;
				case 9:
					customChannelCheckBox = (CheckBox)target;
					break;
				case 10:
					newChannelCheckBox = (CheckBox)target;
					break;
				case 11:
					autoScanCheckBox = (CheckBox)target;
					break;
				case 12:
					enabledCheckBox = (CheckBox)target;
					break;
				case 13:
					((Button)target).Click += RestoreButton_Click;
					break;
				case 14:
					((Button)target).Click += DeleteButton_Click;
					break;
				case 15:
					((Button)target).Click += SaveButton_Click;
					break;
				case 16:
					((Button)target).Click += CancelButton_Click;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((Border)target).MouseDown += ChannelItem_MouseDown;
					break;
				case 3:
					((Border)target).MouseDown += ChannelItem_MouseDown;
					break;
			}
		}
	}
	
	
	public sealed class PersonPanel :
		HandyControl.Controls.SimplePanel,
		IComponentConnector,
		IStyleConnector
	{
		public HandyControl.Controls.ScrollViewer scrollViewerHost;
		public UniformGrid personGrid;
		internal HandyControl.Controls.ScrollViewer scrollViewer;
		internal HandyControl.Controls.Pagination pagination;
		private bool contentLoaded;
		
		public PersonPanel()
		{
			InitializeComponent();
		}
		
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}
		
		private void PersonGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			(sender as UniformGrid).Columns = (int)Math.Floor(e.NewSize.Width / 185.0);
		}
		
		private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
		{
			scrollViewer.ScrollToVerticalOffset(0.0);
		}
		
		private void ScrollViewer_Initialized(object sender, EventArgs e)
		{
			scrollViewerHost = sender as HandyControl.Controls.ScrollViewer;
		}
		
		private void PersonGrid_Initialized(object sender, EventArgs e)
		{
			personGrid = sender as UniformGrid;
		}
		
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			AppHost.Instance.PagePersonMainPanel.RefreshCommand.Execute(1);
			pagination.PageIndex = 1;
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785817964), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((Button)target).Click += RefreshButton_Click;
					break;
				case 2:
					scrollViewer = (HandyControl.Controls.ScrollViewer)target;
					scrollViewer.Initialized += ScrollViewer_Initialized;
					break;
				case 4:
					pagination = (HandyControl.Controls.Pagination)target;
					pagination.PageUpdated += Pagination_PageUpdated;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 3)
			{
				((UniformGrid)target).Initialized += PersonGrid_Initialized;
				((UniformGrid)target).SizeChanged += PersonGrid_SizeChanged;
			}
		}
	}
	
	
	public sealed class SplashWindow :
		System.Windows.Window,
		IComponentConnector
	{
		private bool contentLoaded;
		
		public SplashWindow()
		{
			InitializeComponent();
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785818253), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			contentLoaded = true;
		}
	}
	
	
	public sealed class VideoManageWindow :
		HandyControl.Controls.GlowWindow,
		IComponentConnector
	{
		private eVideo.Window.Pages.ViewModel.VideoManageViewModel viewModel;
		internal VideoManageWindow rootWindow;
		internal Button filterButton;
		internal Popup filterPopup;
		internal HandyControl.Controls.SearchBar searchBar;
		internal Button sortButton;
		internal Popup sortPopup;
		internal ContentControl contentHost;
		internal DataGrid videoGrid;
		internal HandyControl.Controls.Pagination pager;
		internal HandyControl.Controls.SimplePanel loadingPanel;
		private bool contentLoaded;
		
		public VideoManageWindow()
		{
			InitializeComponent();
		}
		
		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);
			base.Title = ResourceStrings.pj(-1785797553);
			HandyControl.Controls.Dialog.SetToken(this, TokenFactory.qj());
			contentHost.Content = new OptionPanel();
			viewModel = new eVideo.Window.Pages.ViewModel.VideoManageViewModel(HandyControl.Controls.Dialog.GetToken(this));
			viewModel.PageJumpHelper.JumpPageAsync(1);
			base.DataContext = viewModel;
		}
		
		private void Pager_PageUpdated(object sender, FunctionEventArgs<int> e)
		{
			if (videoGrid.Items.Count > 0)
			{
				videoGrid.ScrollIntoView(videoGrid.Items[0]);
			}
		}
		
		private void CloseBatchEditButton_Click(object sender, RoutedEventArgs e)
		{
			viewModel.UIBatchEditVideoVisibility = Visibility.Collapsed;
		}
		
		private void SortButton_Click(object sender, RoutedEventArgs e)
		{
			sortPopup.IsOpen = true;
		}
		
		private void FilterButton_Click(object sender, RoutedEventArgs e)
		{
			filterPopup.IsOpen = true;
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785797538), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					rootWindow = (VideoManageWindow)target;
					break;
				case 2:
					filterButton = (Button)target;
					filterButton.Click += FilterButton_Click;
					break;
				case 3:
					filterPopup = (Popup)target;
					break;
				case 4:
					searchBar = (HandyControl.Controls.SearchBar)target;
					break;
				case 5:
					sortButton = (Button)target;
					sortButton.Click += SortButton_Click;
					break;
				case 6:
					sortPopup = (Popup)target;
					break;
				case 7:
					contentHost = (ContentControl)target;
					break;
				case 8:
					videoGrid = (DataGrid)target;
					break;
				case 9:
					pager = (HandyControl.Controls.Pagination)target;
					pager.PageUpdated += Pager_PageUpdated;
					break;
				case 10:
					loadingPanel = (HandyControl.Controls.SimplePanel)target;
					break;
				case 11:
					((Button)target).Click += CloseBatchEditButton_Click;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}
	}
	
	
	public sealed class LocalImagePathConverter :
		IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			string text = (string)value;
			if (!string.IsNullOrEmpty(text) && File.Exists(text))
			{
				try
				{
					BitmapImage bitmapImage = new BitmapImage();
					bitmapImage.BeginInit();
					bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
					bitmapImage.UriSource = new Uri(text);
					int num = 248;
					if (parameter != null)
					{
						int.TryParse(parameter.ToString(), out num);
					}

					bitmapImage.DecodePixelHeight = ((num > 0) ? num : 248);
					bitmapImage.EndInit();
					return bitmapImage.Clone();
				}
				catch (Exception)
				{
				}
			}

			if (text.EndsWith(ResourceStrings.pj(-1785812609)))
			{
				return null;
			}

			if (HandyControl.Tools.RegexJudgment.IsUrl(text))
			{
				return text;
			}

			return null;
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
	
	
	public sealed partial class MainWindow2 :
		HandyControl.Controls.GlowWindow,
		IComponentConnector
	{
		private VideoMainPage downloadPage;
		private VideoDetailsPanel searchPage;
		private AdaptiveGridPanel2 favoritesPage;
		private PosterWallPanel localVideoPage;
		private HistoryPage historyPage;
		private PersonPanel personPage;
		private PagedScrollPanel videoListPage;
		private PageNavigator navigator;
		internal RadioButton navDownloadRadio;
		internal RadioButton navLocalRadio;
		internal RadioButton navPersonRadio;
		internal Button backButton;
		internal HandyControl.Controls.Drawer settingsDrawer;
		internal Button menuButton1;
		internal ContextMenu menuContextMenu1;
		internal Button menuButton2;
		internal ContextMenu menuContextMenu2;
		internal Button menuButton3;
		internal TabControl tabControl;
		internal Button forwardButton;
		internal Button refreshButton;
		internal ContentControl pageHost;
		internal HandyControl.Controls.SimpleStackPanel growlPanel;
		private bool contentLoaded;
		
		public MainWindow2()
		{
			InitializeComponent();
			base.Width = AppContext.GetSettings().MainWindowWidth;
			base.Height = AppContext.GetSettings().MainWindowHeight;
		}
		
		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);
			HandyControl.Controls.Dialog.SetToken(this, ResourceStrings.pj(-1785812524));
			HandyControl.Controls.Growl.SetToken(growlPanel, ResourceStrings.pj(-1785813315));
			pageHost.Content = new TitleBarPanel();
			AppHost.Instance.PageVideoMainPanelViewModel.agz(ResourceStrings.pj(-1785812498));
			InitializePages();
			AppContext.yc(null);
			if (AppContext.GetSettings().IsAutoScanEnabled)
			{
				AppContext.yd(false);
			}

			if (AppContext.GetSettings().IsCheckNewVersion && ImagePathResolver.boo())
			{
				HandyControl.Controls.Growl.Ask(
					ResourceStrings.pj(-1785812487),
					CallbackCache.CheckUpdateCallback ?? (CallbackCache.CheckUpdateCallback = new Func<bool, bool>(CallbackCache.Instance.arv)),
					ResourceStrings.pj(-1785813315)
				);
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (base.WindowState == WindowState.Maximized)
			{
				base.WindowState = WindowState.Normal;
			}
			AppContext.GetSettings().MainWindowWidth = base.Width;
			AppContext.GetSettings().MainWindowHeight = base.Height;
			base.OnClosing(e);
		}
		
		private void NavRadio_Click(object sender, RoutedEventArgs e)
		{
			PageNavigator.PageKind kind;
			string tag = (sender as Control).Tag.ToString();
			if (tag == ResourceStrings.pj(-1785812584))
			{
				kind = PageNavigator.PageKind.Download;
			}
			else if (tag == ResourceStrings.pj(-1785812572))
			{
				kind = PageNavigator.PageKind.Person;
			}
			else if (tag == ResourceStrings.pj(-1785812559))
			{
				kind = PageNavigator.PageKind.LocalVideo;
			}
			else
			{
				return;
			}

			NavigateTo(kind);
		}
		
		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			if (!AppContext.bpy())
			{
				settingsDrawer.IsOpen = true;
			}
		}
		
		private void MenuButton_Click(object sender, RoutedEventArgs e)
		{
			(sender as Button).ContextMenu.IsOpen = true;
		}
		
		public VideoMainPage GetDownloadPage()
		{
			return downloadPage;
		}
		
		public void SetDownloadPage(VideoMainPage value)
		{
			downloadPage = value;
		}
		
		public VideoDetailsPanel GetSearchPage()
		{
			return searchPage;
		}
		
		public void SetSearchPage(VideoDetailsPanel value)
		{
			searchPage = value;
		}
		
		public AdaptiveGridPanel2 GetFavoritesPage()
		{
			return favoritesPage;
		}
		
		public void SetFavoritesPage(AdaptiveGridPanel2 value)
		{
			favoritesPage = value;
		}
		
		public PosterWallPanel GetLocalVideoPage()
		{
			return localVideoPage;
		}
		
		public void SetLocalVideoPage(PosterWallPanel value)
		{
			localVideoPage = value;
		}
		
		public HistoryPage GetHistoryPage()
		{
			return historyPage;
		}
		
		public void SetHistoryPage(HistoryPage value)
		{
			historyPage = value;
		}
		
		public PersonPanel GetPersonPage()
		{
			return personPage;
		}
		
		public void SetPersonPage(PersonPanel value)
		{
			personPage = value;
		}
		
		public PagedScrollPanel GetVideoListPage()
		{
			return videoListPage;
		}
		
		public void SetVideoListPage(PagedScrollPanel value)
		{
			videoListPage = value;
		}
		
		public PageNavigator GetNavigator()
		{
			return navigator;
		}
		
		public void SetNavigator(PageNavigator value)
		{
			navigator = value;
		}
		
		private void InitializePages()
		{
			SetDownloadPage(new VideoMainPage());
			tabControl.Items.Add(GetDownloadPage());
			SetSearchPage(new VideoDetailsPanel());
			tabControl.Items.Add(GetSearchPage());
			SetFavoritesPage(new AdaptiveGridPanel2());
			tabControl.Items.Add(GetFavoritesPage());
			SetPersonPage(new PersonPanel());
			tabControl.Items.Add(GetPersonPage());
			forwardButton.IsEnabled = false;
			refreshButton.IsEnabled = false;
			PageNavigator value = new PageNavigator();
			value.jk(new Action<PageNavigator.PageKind>(ShowPage));
			value.jk(forwardButton);
			value.jl(refreshButton);
			SetNavigator(value);
			NavigateTo(PageNavigator.PageKind.Download);
		}
		
		public void NavigateTo(PageNavigator.PageKind kind)
		{
			GetNavigator().jl(kind);
		}
		
		private void ForwardButton_Click(object sender, RoutedEventArgs e)
		{
			GetNavigator().bni();
		}
		
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			GetNavigator().bnk();
		}
		
		private void ShowPage(PageNavigator.PageKind kind)
		{
			object page;
			switch (kind)
			{
				case PageNavigator.PageKind.Search:
					page = GetSearchPage();
					navDownloadRadio.IsChecked = true;
					break;
				case PageNavigator.PageKind.Favorites:
					page = GetFavoritesPage();
					break;
				case PageNavigator.PageKind.Person:
					page = GetPersonPage();
					navPersonRadio.IsChecked = true;
					if (AppHost.Instance.PagePersonMainPanel.PersonCollection?.Count == 0)
					{
						AppHost.Instance.PagePersonMainPanel.PageJumpHelper.JumpPageAsync(1);
					}

					break;
				case PageNavigator.PageKind.VideoList:
					if (GetVideoListPage() == null)
					{
						SetVideoListPage(new PagedScrollPanel());
						tabControl.Items.Add(GetVideoListPage());
					}

					page = GetVideoListPage();
					navPersonRadio.IsChecked = true;
					break;
				case PageNavigator.PageKind.LocalVideo:
					if (GetLocalVideoPage() == null)
					{
						SetLocalVideoPage(new PosterWallPanel());
						tabControl.Items.Add(GetLocalVideoPage());
					}

					page = GetLocalVideoPage();
					navLocalRadio.IsChecked = true;
					break;
				case PageNavigator.PageKind.History:
					if (GetHistoryPage() == null)
					{
						SetHistoryPage(new HistoryPage());
						tabControl.Items.Add(GetHistoryPage());
					}

					page = GetHistoryPage();
					navLocalRadio.IsChecked = true;
					break;
				default:
					page = GetDownloadPage();
					navDownloadRadio.IsChecked = true;
					break;
			}

			tabControl.SelectedItem = page;
		}
		
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785812670), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					navDownloadRadio = (RadioButton)target; 
					navDownloadRadio.Click += NavRadio_Click;
					break;
				case 2:
					navLocalRadio = (RadioButton)target;
					navLocalRadio.Click += NavRadio_Click;
					break;
				case 3:
					navPersonRadio = (RadioButton)target;
					navPersonRadio.Click += NavRadio_Click;
					break;
				case 4:
					backButton = (Button)target;
					backButton.Click += BackButton_Click;
					break;
				case 5:
					settingsDrawer = (HandyControl.Controls.Drawer)target;
					break;
				case 6:
					menuButton1 = (Button)target; 
					menuButton1.Click += MenuButton_Click;
					break;
				case 7:
					menuContextMenu1 = (ContextMenu)target; 
					break;
				case 8:
					menuButton2 = (Button)target;
					menuButton2.Click += MenuButton_Click;
					break;
				case 9:
					menuContextMenu2 = (ContextMenu)target;
					break;
				case 10:
					menuButton3 = (Button)target;
					menuButton3.Click += MenuButton_Click;
					break;
				case 11:
					tabControl = (TabControl)target;
					break;
				case 12:
					forwardButton = (Button)target;
					forwardButton.Click += ForwardButton_Click;
					break;
				case 13:
					refreshButton = (Button)target;
					refreshButton.Click += RefreshButton_Click;
					break;
				case 14:
					pageHost = (ContentControl)target; 
					break;
				case 15:
					growlPanel = (HandyControl.Controls.SimpleStackPanel)target;
					break;
				default:
					contentLoaded = true;
					break;
			}
		}
		
		[Serializable]
		private sealed partial class CallbackCache
		{
			public static Func<bool, bool> CheckUpdateCallback;
			public static readonly CallbackCache Instance = new CallbackCache();
		}
	}
	
	
	public sealed class StatusPanel :
		HandyControl.Controls.SimplePanel,
		IComponentConnector
	{
		private bool contentLoaded;
		
		public StatusPanel()
		{
			InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}

			contentLoaded = true;
			Uri resourceLocator = new Uri(ResourceStrings.pj(-1785820038), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
		
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			contentLoaded = true;
		}
	}
}
