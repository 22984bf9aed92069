using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace App.Views
{
    public sealed partial class SingleInstanceApp : Application
    {
        public SingleInstanceApp()
        {
            Current.DispatcherUnhandledException += HandlerCache.UnhandledExceptionHandler ??
                (HandlerCache.UnhandledExceptionHandler = HandlerCache.Instance.bam);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            bool createdNew;
            this.mutex = new Mutex(true, ResourceStrings.pj(-1785814674), out createdNew);
            if (!createdNew)
            {
                var firstOrDefault = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName)
                    .Where(HandlerCache.ProcessFilter ??
                           (HandlerCache.ProcessFilter = HandlerCache.Instance.bam))
                    .FirstOrDefault();
                if (firstOrDefault != null)
                {
                    IntPtr mainWindowHandle = firstOrDefault.MainWindowHandle;
                    if (mainWindowHandle != IntPtr.Zero)
                    {
                        ShowWindow(mainWindowHandle, 10);
                        SetForegroundWindow(mainWindowHandle);
                    }
                }

                base.Shutdown();
                return;
            }

            AppContext.yc();
            Current.MainWindow = new MainWindow2();
            if (AppContext.GetSettings().Skin != SkinType.Dark)
            {
                this.ApplySkin(AppContext.GetSettings().Skin);
            }

            try
            {
                Directory.Delete(ImagePathResolver.qa(), true);
            }
            catch
            {
            }

            Current.MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            AppContext.yd();
        }

        [DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("User32", EntryPoint = "SetForegroundWindow", CharSet = CharSet.Unicode)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        internal void ApplySkin(SkinType skin)
        {
            HandyControl.Themes.SharedResourceDictionary.SharedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(
                this.GetSkinDictionary(skin));
            Application.Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                {
                    Source = new Uri(ResourceStrings.pj(-1785814661))
                });
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(ResourceStrings.pj(-1785814723))
            });
            Application.Current.MainWindow?.OnApplyTemplate();
        }

        private ResourceDictionary GetSkinDictionary(SkinType skin)
        {
            switch (skin)
            {
                case SkinType.Default:
                    return HandyControl.Tools.ResourceHelper.GetSkin(
                        HandyControl.Data.SkinType.Default);
                case SkinType.Dark:
                    return HandyControl.Tools.ResourceHelper.GetSkin(
                        HandyControl.Data.SkinType.Dark);
                case SkinType.Violet:
                    return HandyControl.Tools.ResourceHelper.GetSkin(
                        HandyControl.Data.SkinType.Violet);
                default:
                    return new ResourceDictionary
                    {
                        Source = new Uri(ResourceStrings.pj(-1785814388) + skin.ToString() + ResourceStrings.pj(-1785814438))
                    };
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeApp()
        {
            if (this.contentLoaded)
            {
                return;
            }

            this.contentLoaded = true;
            Uri resourceLocator
                = new Uri(ResourceStrings.pj(-1785814426), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var application = new SingleInstanceApp();
            application.InitializeApp();
            application.Run();
        }

        private Mutex mutex;

        private bool contentLoaded;

        [Serializable]
        private sealed partial class HandlerCache
        {
            public static DispatcherUnhandledExceptionEventHandler UnhandledExceptionHandler;

            public static Func<Process, bool> ProcessFilter;

            public static readonly HandlerCache Instance = new HandlerCache();
        }
    }
}
