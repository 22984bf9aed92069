/*
 * Registers the application's page view models as singletons in the CommunityToolkit Ioc.Default
 * container when constructed. It also exposes one property per view model for XAML bindings. Each
 * property resolves from the container on every read. Because every registration is a singleton,
 * all bindings to a given type share one instance, created on first request. Instance finds the
 * locator stored as the "Locator" application resource.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using eVideo.Pages.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace eVideo.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {


        /// <summary>
        /// Ioc.Default accepts configuration only once, and constructing a second ViewModelLocator
        /// throws InvalidOperationException, so only one locator may be created per process.
        /// </summary>
        public ViewModelLocator()
        {
            Ioc.Default.ConfigureServices(new ServiceCollection()
                .AddSingleton<MainViewModel>()
                .AddSingleton<PageVideoMainPanelViewModel>()
                .AddSingleton<PageWebVideoMainPanelViewModel>()
                .AddSingleton<PagePersonMainPanelViewModel>()
                .AddSingleton<PagePersonDetailsInfoViewModel>()
                .AddSingleton<PageSeriesMainPanelViewModel>()
                .AddSingleton<PageSeriesDetailsInfoViewModel>()
                .AddSingleton<PageMusicPanelViewModel>()
                .AddSingleton<PageMusicDetailsInfoViewModel>()
                .AddSingleton<PageMusicAlbumMainPanelViewModel>()
                .AddSingleton<PageMusicPlayerViewModel>()
                .AddSingleton<PageBookMainPanelViewModel>()
                .AddSingleton<PagePhotoMainPanelViewModel>()
                .AddSingleton<PagePhotoAlbumMainPanelViewModel>()
                .BuildServiceProvider());

        }


        /// <summary>
        /// Returns null when there is no current Application, no resource keyed "Locator", or a
        /// resource of another type.
        /// </summary>
        public static ViewModelLocator Instance => Application.Current?.TryFindResource("Locator") as ViewModelLocator;

        /// <summary>
        /// the mainviewmodel for the application. 
        /// </summary>
		public MainViewModel Main => Ioc.Default.GetService<MainViewModel>();


        /// <summary>
        /// GetService returns null rather than throwing for an unregistered type, so any property
        /// added here needs a matching AddSingleton in the constructor.
        /// </summary>
        public PageVideoMainPanelViewModel PageVideoMainPanelViewModel => Ioc.Default.GetService<PageVideoMainPanelViewModel>();

        public PageWebVideoMainPanelViewModel PageWebVideoMainPanelViewModel => Ioc.Default.GetService<PageWebVideoMainPanelViewModel>();


        /// <summary>
        /// From here on, property names differ from their type names, and XAML bindings must use
        /// the property name, for example PagePersonMainPanel for PagePersonMainPanelViewModel.
        /// </summary>
        public PagePersonMainPanelViewModel PagePersonMainPanel => Ioc.Default.GetService<PagePersonMainPanelViewModel>();


        public PagePersonDetailsInfoViewModel PagePersonDetailsInfo => Ioc.Default.GetService<PagePersonDetailsInfoViewModel>();

        public PageSeriesMainPanelViewModel PageSeriesMainPanel => Ioc.Default.GetService<PageSeriesMainPanelViewModel>();


        public PageSeriesDetailsInfoViewModel PageSeriesDetailsInfo => Ioc.Default.GetService<PageSeriesDetailsInfoViewModel>();

        /// <summary>
        /// The property is named for a main panel but resolves PageMusicPanelViewModel.
        /// </summary>
        public PageMusicPanelViewModel PageMusicMainPanel => Ioc.Default.GetService<PageMusicPanelViewModel>();

        public PageMusicAlbumMainPanelViewModel PageMusicAlbumMainPanel => Ioc.Default.GetService<PageMusicAlbumMainPanelViewModel>();

        public PageMusicDetailsInfoViewModel PageMusicDetailsInfo => Ioc.Default.GetService<PageMusicDetailsInfoViewModel>();

        public PageMusicPlayerViewModel PageMusicPlayer => Ioc.Default.GetService<PageMusicPlayerViewModel>();

        public PageBookMainPanelViewModel PageBookMainPanel => Ioc.Default.GetService<PageBookMainPanelViewModel>();


        public PagePhotoMainPanelViewModel PhotoMainPanelViewModel => Ioc.Default.GetService<PagePhotoMainPanelViewModel>();

        public PagePhotoAlbumMainPanelViewModel PhotoAlbumMainPanelViewModel => Ioc.Default.GetService<PagePhotoAlbumMainPanelViewModel>();
    }
}
