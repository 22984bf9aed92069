/*
 * Starts the WPF application. The constructor hooks UI-thread unhandled exceptions, startup
 * applies the dark skin before GlobalData.Init and then creates and shows the main window, and
 * exit saves through AppManager once a configuration exists. Skins are applied by keeping exactly
 * one generated or HandyControl skin dictionary in the application's merged resources and swapping
 * it on each change.
 */
using eVideo.Data;
using eVideo.Data.Enum;
using eVideo.Tools.Extension;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace eVideo
{
    /// <summary>
    /// 应用程序：启动时先初始化全局数据（配置、数据库），再打开主窗口；退出时保存配置
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 当前应用的皮肤资源
        /// </summary>
        private ResourceDictionary _SkinDictionary;

        public App()
        {
            // Subscribed in the constructor so that exceptions raised on the UI thread during
            // OnStartup are also caught.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //默认皮肤（GlobalData.Init 只在配置不是默认皮肤时切换）
            UpdateSkin(eSkinType.Dark);
            // Runs before the main window is constructed, so the window is created only after
            // initialization finishes.
            GlobalData.Init();

            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            //主窗口关闭时已保存并结束进程，这里处理其它方式的退出（如托盘菜单、退出命令）
            if (GlobalData.Config != null)
            {
                // Skipped when Config is null, so exiting before initialization has loaded a
                // configuration does not try to save.
                AppManager.SaveByAppExitEvent();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// 切换皮肤
        /// </summary>
        /// <param name="skin">皮肤类型</param>
        public void UpdateSkin(eSkinType skin)
        {
            var dictionary = CreateSkinDictionary(skin);
            // _SkinDictionary holds the exact instance this method added last, so only that entry
            // is removed and other merged dictionaries stay in place. On the first call it is null
            // and nothing is removed.
            if (_SkinDictionary != null)
            {
                Resources.MergedDictionaries.Remove(_SkinDictionary);
            }
            //放在主题之后，覆盖主题中的同名颜色
            Resources.MergedDictionaries.Add(dictionary);
            _SkinDictionary = dictionary;
            // Re-applies the main window's template so the new resources show; during the call
            // from OnStartup no main window exists yet.
            MainWindow?.OnApplyTemplate();
        }

        /// <summary>
        /// 取得皮肤资源：暗黑、白色用 HandyControl 的深色、默认皮肤，其它皮肤生成主色、区域、文字、边框的颜色与画刷
        /// </summary>
        private static ResourceDictionary CreateSkinDictionary(eSkinType skin)
        {
            // 主色, 区域, 次区域, 主文字, 次文字, 边框
            string[] colors = skin switch
            {
                eSkinType.Black => ["#326CF3", "#000000", "#141414", "#E0E0E0", "#9E9E9E", "#2A2A2A"],
                eSkinType.Silver => ["#5B6B7D", "#E6E8EB", "#D9DDE1", "#1F2328", "#59636E", "#C3C8CE"],
                eSkinType.DarkBlue => ["#3A7BD5", "#14213D", "#1C2D50", "#E8EEF8", "#A9B8D0", "#2E4570"],
                eSkinType.Green => ["#2E9D4F", "#F1F8F2", "#E1F0E3", "#1B3A21", "#4E6B54", "#C3DEC8"],
                eSkinType.Red => ["#D93B3B", "#FFF5F5", "#FDE5E5", "#3D1414", "#7A4A4A", "#F1C4C4"],
                _ => null,
            };
            // Dark, White and any undefined value reach this branch. White maps to HandyControl's
            // Default skin and every other value to Dark.
            if (colors == null)
            {
                return HandyControl.Tools.ResourceHelper.GetSkin(skin == eSkinType.White ? HandyControl.Data.SkinType.Default : HandyControl.Data.SkinType.Dark);
            }

            // Same order as each colors array, so index i pairs a key with its color. Example: Red
            // gives "PrimaryColor" = #D93B3B and a matching "PrimaryBrush".
            string[] keys = ["Primary", "Region", "SecondaryRegion", "PrimaryText", "SecondaryText", "Border"];
            var dictionary = new ResourceDictionary();
            for (int i = 0; i < keys.Length; i++)
            {
                // The strings are "#RRGGBB", which ColorConverter reads as fully opaque.
                var color = (Color)ColorConverter.ConvertFromString(colors[i]);
                dictionary[keys[i] + "Color"] = color;
                dictionary[keys[i] + "Brush"] = new SolidColorBrush(color);
            }
            return dictionary;
        }

        /// <summary>
        /// 未处理的异常：记录日志并提示，程序继续运行
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // A failure while logging is swallowed so the error dialog below is still shown.
            try
            {
                AppManager.Log(e.Exception);
            }
            catch { }
            HandyControl.Controls.MessageBox.Error(e.Exception.GetAllMessages(), "错误");
            // Marking the exception handled keeps the application running instead of terminating.
            e.Handled = true;
        }
    }
}
