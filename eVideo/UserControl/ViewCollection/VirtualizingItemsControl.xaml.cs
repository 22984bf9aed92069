/*
 * Defers moving the list while the scrollbar is dragged. Each Scroll event stamps a tick-count
 * token and schedules a call 100 ms later, and only the call whose token is still current moves
 * the ScrollViewer to the thumb's position. The ScrollViewer and ScrollBar are found in the visual
 * tree when the panel initializes.
 */
using EControl.Tools.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace eVideo.UserControl;

public partial class VirtualizingItemsControl : WpfToolkit.Controls.VirtualizingItemsControl
{
    private ScrollViewer ScrollViewer;

    private readonly DoubleAnimation doubleAnimation = new();

    private long Token = 0;

    public VirtualizingItemsControl()
    {
        InitializeComponent();
    }

    private void VirtualizingItemsControl_Scroll(object sender, ScrollEventArgs e)
    {
        Token = DateTime.Now.Ticks;
        SetTimeOut(Token,e.NewValue);
    }

    private async void SetTimeOut(long token,double newValue)
    {
        await  System.Threading.Tasks.Task.Delay(100);
        
        // A newer Scroll event has replaced Token, so this stale call does nothing and only the
        // last event of a burst scrolls.
        if (token != Token)
        {
            return;
        }
        ScrollViewer.ScrollToVerticalOffset(newValue);
    }

    private void VirtualizingWrapPanel_Initialized(object sender, EventArgs e)
    {
        this.ScrollViewer = EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(this);
        ScrollViewer.IsDeferredScrollingEnabled = true;
        EControl.Tools.Helper.VisualHelper.GetChild<ScrollBar>(this).Scroll += VirtualizingItemsControl_Scroll;
    }
}
