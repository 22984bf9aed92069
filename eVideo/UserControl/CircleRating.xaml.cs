/*
 * Code-behind that only loads its companion XAML layout when constructed.
 */
using eVideo.Data;
using System.Windows;

namespace eVideo.UserControl;

public partial class CircleRating
{
    public CircleRating()
    {
        InitializeComponent();
    }
}
