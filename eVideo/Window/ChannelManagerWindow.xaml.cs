/*
 * Lets the user edit, add and delete video channels in an edit panel bound to a
 * ChannelManagerViewModel that this window creates. Clicking an item loads that channel from
 * VideoChannelCenter into VM.CurrentChannel and shows the panel. Save validates the channel,
 * stores it and updates the in-window lists. The panel's visibility marks whether an edit is open.
 * Closing the window rebuilds the main video panel's channel list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using eVideo.Data;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Tools.Extension;
using eVideo.UserControl.Channel;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using Window = HandyControl.Controls.Window;

namespace eVideo.Window;

/// <summary>
/// ChannelManagerWindow.xaml 的交互逻辑
/// </summary>
public partial class ChannelManagerWindow
{
    private readonly ChannelManagerViewModel VM;

    public ChannelManagerWindow()
    {
        InitializeComponent();

        DataContext = VM = new ChannelManagerViewModel(this);

        UIEditPanel.Visibility = Visibility.Hidden;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // A close request while editing cancels the close and hides the panel instead, so the
        // first close leaves the editor and a second one closes the window.
        if (UIEditPanel.IsVisible)
        {
            e.Cancel = true;
            UIEditPanel.Visibility = Visibility.Hidden;
        }

        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // Reloads every channel from VideoChannelCenter into the main panel and selects a fixed
        // channel, so saves and deletions made here show up after the window is gone.
        eVideo.ViewModel.ViewModelLocator.Instance.PageVideoMainPanelViewModel.ChannelCollection =
            new ObservableCollection<VideoChannel>(VideoChannelCenter.GetAllChannelList(true));
        eVideo.ViewModel.ViewModelLocator.Instance.PageVideoMainPanelViewModel.SetCurrentChannel("全部影片");
    }

    private void Button_Save_Click(object sender, RoutedEventArgs e)
    {
        // Checks run in order and stop at the first failure with an error box; nothing is saved or
        // hidden until all of them pass.
        if (string.IsNullOrWhiteSpace(VM.CurrentChannel.Type))
        {
            HandyControl.Controls.MessageBox.Error("类型不能为空！", "错误");
            return;
        }

        // Region, language and writer are required only when their matching IsShow flag is on.
        if (VM.CurrentChannel.IsShowRegion && string.IsNullOrWhiteSpace(VM.CurrentChannel.Region))
        {
            HandyControl.Controls.MessageBox.Error("地区启用不能为空！", "错误");
            return;
        }

        if (VM.CurrentChannel.IsShowLanguage && string.IsNullOrWhiteSpace(VM.CurrentChannel.Language))
        {
            HandyControl.Controls.MessageBox.Error("语言启用不能为空！", "错误");
            return;
        }

        if (VM.CurrentChannel.IsShowWriter && string.IsNullOrWhiteSpace(VM.CurrentChannel.Writer))
        {
            HandyControl.Controls.MessageBox.Error("出品启用不能为空！", "错误");
            return;
        }

        // Rejects an empty name and one that, once trimmed, equals the fixed default text, so that
        // text can't be saved as a channel name.
        if (VM.CurrentChannel.Name.IsNothing() || VM.CurrentChannel.Name.Trim() == "自定义频道")
        {
            HandyControl.Controls.MessageBox.Error("请确认频道名称后重试！", "错误");
            return;
        }

        // IsOnlyPrivate implies IsPrivate, so the saved channel carries both flags.
        if (VM.CurrentChannel.IsOnlyPrivate)
        {
            VM.CurrentChannel.IsPrivate = true;
        }

        if (VM.CurrentChannel.IsCostomChannel)
        {
            // An empty keyword, or one that is just "/", needs confirmation; any answer other than
            // OK aborts the save.
            if (string.IsNullOrWhiteSpace(VM.CurrentChannel.ChannelMainKeyt) || VM.CurrentChannel.ChannelMainKeyt.Trim() == "/")
            {
                if (HandyControl.Controls.MessageBox.Ask("未发现频道关键词，将会加载全部类型的影片，是否继续保存？", "错误") != MessageBoxResult.OK)
                {
                    return;
                }
            }

            // The duplicate check applies to new channels only and looks for a custom channel file
            // built from the trimmed name, so an edited existing channel may keep its name.
            if (VM.CurrentChannel.IsNewChannel &&
                File.Exists(AppPathInfo.GetVideoChannelCostomPath(VM.CurrentChannel.Name.Trim())))
            {
                HandyControl.Controls.MessageBox.Error($"频道 {VM.CurrentChannel.Name} 已存在！", "错误");
                return;
            }

            if (VM.CurrentChannel.IsNewChannel)
            {
                // The list gets a clone rather than the edited instance, and a new channel is
                // added here rather than reloaded after saving.
                VM.ChannelCostomColleciton.Add((VideoChannel)VM.CurrentChannel.Clone());
            }
        }

        VideoChannelCenter.SaveChannel(VM.CurrentChannel, VM.ChannelHistoryName);
        if (VM.CurrentChannel.IsCostomChannel && !VM.CurrentChannel.IsNewChannel)
        {
            // An edited existing custom channel causes the whole custom list to be rebuilt from
            // VideoChannelCenter instead of one item being patched.
            VM.ChannelCostomColleciton =
                new ObservableCollection<VideoChannel>(VideoChannelCenter.GetChanenlCostomList());
        }
        else if (!VM.CurrentChannel.IsCostomChannel)
        {
            // For a built-in channel only IsVisible is copied onto the entry with the same name;
            // other edited fields are not pushed into this list.
            foreach (VideoChannel channel in VM.ChannelDefaultColleciton)
            {
                if (channel.Name != VM.CurrentChannel.Name)
                {
                    continue;
                }

                channel.IsVisible = VM.CurrentChannel.IsVisible;
                break;
            }
        }

        UIEditPanel.Visibility = Visibility.Hidden;
    }

    private void Button_Cancel_Click(object sender, RoutedEventArgs e)
    {
        UIEditPanel.Visibility = Visibility.Hidden;
    }

    private void Button_Default_Click(object sender, RoutedEventArgs e)
    {
        if (HandyControl.Controls.MessageBox.Show("设置默认值将无法还原，是否继续？", "恢复默认值", MessageBoxButton.YesNo,
                MessageBoxImage.Information, MessageBoxResult.None) == MessageBoxResult.Yes)
        {
            // Replaces the bound channel with one fetched by name, passing false where opening an
            // item passes true; this handler does not call SaveChannel itself.
            VM.CurrentChannel = VideoChannelCenter.GetOrCreateChannel(false, VM.CurrentChannel.Name);
        }
    }

    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        VideoChannel data = (sender as ControlChannelItem)?.DataContext as VideoChannel;
        VM.CurrentChannel = data.IsCostomChannel
            ? VideoChannelCenter.GetOrCreateCostomDefaultChannel(true, data.Name)
            : VideoChannelCenter.GetOrCreateChannel(true, data.Name);

        // The check runs after CurrentChannel is replaced, so a locked private channel is loaded
        // into the view model but the panel stays hidden.
        if (VM.CurrentChannel.IsPrivate && GlobalData.IsPrivateLock)
        {
            HandyControl.Controls.MessageBox.Error("该频道为私密频道，请先解除私密模式后进行编辑！", "错误");
            return;
        }

        UIEditPanel.Visibility = Visibility.Visible;
    }

    private void Button_Delete_Click(object sender, RoutedEventArgs e)
    {
        if (VM.CurrentChannel.IsNewChannel || VM.ChannelHistoryName.IsNothing())
        {
            UIEditPanel.Visibility = Visibility.Hidden;
            return;
        }

        if (HandyControl.Controls.MessageBox.Ask($"确认要删除原名称为： {VM.ChannelHistoryName} 的频道吗？", null) ==
            MessageBoxResult.OK)
        {
            // Both the list item and the stored channel are found by ChannelHistoryName, not by
            // the possibly edited current name.
            VM.ChannelCostomColleciton.Remove(VM.ChannelCostomColleciton.FirstOrDefault(i =>
                i.Name == VM.ChannelHistoryName));
            VideoChannelCenter.DeleteCostomChannel(VM.ChannelHistoryName);
            UIEditPanel.Visibility = Visibility.Hidden;
        }
    }

    private void UIAddCostomChannelBtn_Click(object sender, RoutedEventArgs e)
    {
        // Allows at most 16 custom channels, counted by VideoChannelCenter rather than from the
        // in-window list.
        if (VideoChannelCenter.GetChannelCostomCount() >= 16)
        {
            HandyControl.Controls.MessageBox.Error("自定义频道已达上限！", "错误");
            return;
        }

        VM.CurrentChannel = VideoChannelCenter.GetOrCreateCostomDefaultChannel(false, "");
        UIEditPanel.Visibility = Visibility.Visible;
    }
}
