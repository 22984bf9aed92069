/*
 * Lets the user edit the lyric window's two font colours, font size and font family. The
 * constructor copies the current values from Data.GlobalData.MusicConfig into the controls.
 * Picking a preset name, or clicking a colour rectangle and confirming the picker, changes only
 * the rectangles' fills. Nothing is written back until the save button converts the fills to
 * Colors, stores them with the size and UIShowLyric's font family, and asks an open lyric window
 * to reload through SetConfig.
 */
using EControl.Controls;
using eVideo.Resources.Styles.Convert;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using ComboBox = HandyControl.Controls.ComboBox;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace eVideo.Window
{
    /// <summary>
    /// LyricSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LyricSettingWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Preset names shown in UIColorListComboBox; each must match a case label in
        /// LyricColorList exactly, or selecting it leaves both fills unchanged.
        /// </summary>
        public Array ColorList { get; set; } = new string[]
        {
            "黄茶绿","中国红","落日晖",
            "可爱粉","天际蓝","清新绿",
            "活力紫","温柔黄","低调灰"
        };
        public LyricSettingWindow()
        {
            InitializeComponent();
            // The config stores plain Colors, so they are wrapped in brushes for display;
            // Button_Click converts the fills back to Colors when saving.
            UIColor1.Fill = new SolidColorBrush(Data.GlobalData.MusicConfig.LyricWindowFontColor1);
            UIColor2.Fill = new SolidColorBrush(Data.GlobalData.MusicConfig.LyricWindowFontColor2);
            UIFontSize.Value = Data.GlobalData.MusicConfig.LyricWindowFontSize;
            UIColorListComboBox.ItemsSource = ColorList;
            // Display names follow the order of Fonts.SystemFontFamilies, each converted by
            // GetFontCnName, so the preselection below must use the same conversion to match an
            // entry.
            List<string> cnNameFontFamily = new List<string>();
            foreach (var item in Fonts.SystemFontFamilies)
            {
                cnNameFontFamily.Add(GetFontCnName(item));
            }
            UIFontListComboBox.ItemsSource = cnNameFontFamily;
            //选择当前换行字体
            UIFontListComboBox.SelectedItem = GetFontCnName(Data.GlobalData.MusicConfig.LyricWindowFontFamily??FontFamily);
            // When the config has no font family, the window's own FontFamily is used instead, so
            // the box still shows a name.
            UIFontListComboBox.Text = GetFontCnName(Data.GlobalData.MusicConfig.LyricWindowFontFamily??FontFamily);
        }

        private string GetFontCnName(FontFamily fontFamily)
        {
            string cnName;
            // Looks up the family name registered for the zh-cn language; a font without one falls
            // back to its Source, e.g. a family with only an English name returns that Source
            // string.
            if (!fontFamily.FamilyNames.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out cnName))
            {
                return fontFamily.Source;
            }
                
            return cnName;   
            
        }
        /// <summary>
        /// Maps the selected preset name to a pair of fills, light tone for UIColor1 and darker
        /// tone for UIColor2; a null or unmatched selection leaves the current fills as they are.
        /// </summary>
        void LyricColorList() {
            var color = UIColorListComboBox.SelectedItem;
            if (color != null)
            {
                switch (color as string)
                {
                    case "黄茶绿":
                        UIColor1.Fill = Brushes.Wheat;
                        UIColor2.Fill = Brushes.YellowGreen;
                        break;
                    case "中国红":
                        // ColorConverter parses the hex string and returns an object, hence the
                        // cast to Color before building the brush.
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F8A0A0"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F35858"));
                        break;
                    case "落日晖":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF833B"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A763F0"));
                        break;
                    case "可爱粉":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCE7"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EA6AAC"));
                        break;
                    case "天际蓝":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DAFFFC"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#61BABE"));
                        break;
                    case "清新绿":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D1FFD1"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#74BD6A"));
                        break;
                    case "活力紫":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E3FF"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#998EC8"));
                        break;
                    case "温柔黄":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFECCA"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EBB54E"));
                        break;
                    case "低调灰":
                        UIColor1.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EAEAEA"));
                        UIColor2.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A1A1A1"));
                        break;
                }
            }
        }
        private void Rectangle_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only rectangles react; their Fill must be a SolidColorBrush for the cast below to
            // succeed, and it seeds the picker with the current colour.
            if (sender is Rectangle rect)
            {
                var colorDialog = new HandyControl.Controls.ColorPicker
                {
                    SelectedBrush = (SolidColorBrush)rect.Fill
                };

                // The dialog is shown first and the handlers close it; only Confirmed copies the
                // picked brush into the clicked rectangle, so Canceled keeps the old fill.
                var dialog = EControl.Controls.Dialog.Show(this, colorDialog);

                colorDialog.Canceled += (o, a) =>
                {
                    dialog.Close();
                };
                colorDialog.Confirmed += (o, b) =>
                {

                    rect.Fill = colorDialog.SelectedBrush;

                    dialog.Close();
                };
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //保存
            ConvertBrush2Color convertBrush2Color = new ConvertBrush2Color();
            // The converter is called directly with null target type, parameter and culture, and
            // its object result is cast to Color.
            Data.GlobalData.MusicConfig.LyricWindowFontColor1 = (Color)convertBrush2Color
                .Convert(UIColor1.Fill, null, null, null);
            Data.GlobalData.MusicConfig.LyricWindowFontColor2 = (Color)convertBrush2Color
                .Convert(UIColor2.Fill, null, null, null);
            Data.GlobalData.MusicConfig.LyricWindowFontFamily = UIShowLyric.FontFamily; 
            Data.GlobalData.MusicConfig.LyricWindowFontSize = UIFontSize.Value;
            // Both parts are null-conditional: if the player page or the lyric window does not
            // exist, the settings are still saved but nothing is refreshed.
            eVideo.ViewModel.ViewModelLocator.Instance.PageMusicPlayer?.LyricShowWindow?.SetConfig();
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closes without touching MusicConfig, so any colour, font or size changes made in
            // this window are discarded.
            this.Close();
        }

        private void UISelectFontBtn_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void UIColorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection change applies the preset at once, overwriting colours picked by hand
            // through the rectangles.
            LyricColorList();
        }
    }
}
