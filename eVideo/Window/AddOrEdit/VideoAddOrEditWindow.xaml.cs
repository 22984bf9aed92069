/*
 * Code-behind for a dialog that adds or edits a video record, with the view model built from the
 * video, the mode and the window itself. The constructor stamps the chosen database type onto the
 * video before the view model sees it. Once content is rendered, the window sets its title and
 * labels the path button. For an added film or show, it also tries to fill the video from NFO
 * data, fetching a poster when that works and otherwise running the view model's file-title
 * command. Click handlers pass a season item to the view model or open and close the translate
 * menu.
 */
using eVideo.Data.Enum.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;

namespace eVideo.Window;

public partial class VideoAddOrEditWindow
{
    internal ViewModel.VideoAddOrEditViewModel VM;
    public VideoAddOrEditWindow(eVideo.Data.Enum.Base.EditMode mode, Server.Models.Video video, eVideo.Data.Enum.Base.VideoDBType videoDBType)
    {
        InitializeComponent();
        eVideo.Data.GlobalData.RegisterWindowSizeConfig(this);
        // The type is set before the view model is built, so both switches in OnContentRendered
        // read the caller's choice from CurrentVideo.VideoType.
        video.VideoType = videoDBType;
        DataContext = VM = new(video, this, mode);
        // If the screen height is at most 90% of the window height, e.g. 900 against a 1000-tall
        // window (limit 900), the window drops to its MinHeight so it fits.
        if (Data.GlobalCustom.Instance.SystemSize.SysHeight <= this.Height * 0.9) this.Height = this.MinHeight;
    }
    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        switch (VM.EditMode)
        {
            case EditMode.Add:
                switch (VM.CurrentVideo.VideoType)
                {
                    case eVideo.Data.Enum.Base.VideoDBType.SingleVideo:
                    case eVideo.Data.Enum.Base.VideoDBType.TVShow:
                        this.Title = (VM.CurrentVideo.VideoType == eVideo.Data.Enum.Base.VideoDBType.SingleVideo ? "添加影片" : "添加剧集");
                        {
                            // When NFO data fills the video, its poster is fetched. When it does
                            // not, GetFileTitleCommand runs instead.
                            if (eVideo.MediaCenter.VideoNfoCenter.GetNFOInfoWithSetVideo(VM.CurrentVideo, false))
                            {
                                eVideo.Tools.Extension.VideoExtension.FetchVideoImage(VM.CurrentVideo, VideoGetImagePathMode.Poster);
                            }
                            else VM.GetFileTitleCommand.Execute(null);
                        }
                        break;
                    default:
                        break;
                }
                break;
            case EditMode.Edit:
                this.Title = "编辑 " + VM.CurrentVideo.Name + " 信息";
                VM.IsEditModel = true;
                break;
            default:
                break;
        }

        switch (VM.CurrentVideo.VideoType)
        {
            case eVideo.Data.Enum.Base.VideoDBType.SingleVideo:
            case eVideo.Data.Enum.Base.VideoDBType.TVShow:
                // TV shows pick a directory, single videos pick a file.
                UISelectPathBtn.Content = VM.CurrentVideo.VideoType == eVideo.Data.Enum.Base.VideoDBType.TVShow ? "选择目录" : "选择文件";
                break;
            default:
                break;
        }
    }
    private void SeasonViewItem_Click(object sender, RoutedEventArgs e)
    {
        // The clicked element's DataContext, the season item it displays, is the command
        // parameter.
        VM.SetSeasonCommand.Execute((sender as FrameworkElement).DataContext);
    }
    private void UITranslateBtn_Click(object sender, RoutedEventArgs e)
    {
        UITranslateMenu.IsOpen = true;
    }
    private void HideUITranslateMenu_Click(object sender, RoutedEventArgs e)
    {
        UITranslateMenu.IsOpen = false;
    }

}
