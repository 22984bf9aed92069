/*
 * A ContentControl whose code-behind only loads its XAML and passes initialization on to the base
 * class.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace eVideo.UserControl;

public partial class AlbumViewItem : ContentControl
{
    public AlbumViewItem()
    {
        InitializeComponent();
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
    }
}
