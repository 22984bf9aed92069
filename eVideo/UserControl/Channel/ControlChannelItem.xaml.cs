/*
 * Colors a channel item's border by its selection state, which arrives through the Tag property as
 * a bool.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace eVideo.UserControl.Channel
{
    public partial class ControlChannelItem : HandyControl.Controls.SimplePanel
    {
        public ControlChannelItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Border.TagProperty is the FrameworkElement Tag property that this panel also inherits. A
        /// true tag paints UIBorder with the PrimaryColor application resource, which must be a
        /// Color or the cast fails. A false tag paints it gray (88, 88, 88). Any non-bool tag,
        /// including null, leaves the background unchanged.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == Border.TagProperty)
            {
                if (e.NewValue is bool)
                {
                    bool isSelected = (bool)e.NewValue;
                    UIBorder.Background = isSelected ? new SolidColorBrush((System.Windows.Media.Color)Application.Current.FindResource("PrimaryColor")) : new SolidColorBrush(System.Windows.Media.Color.FromRgb(88, 88, 88));
                }
            }
        }
    }
}
