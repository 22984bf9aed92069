/*
 * View model behind an image-selection dialog. It holds the chosen ImagePath and notifies on each
 * change, and its commands replace that path from different sources: the original image, a local
 * file picker, a URL input box, the clipboard, an FFmpeg frame grabbed from the video, or a crop
 * of the current image; one command clears it. The file, URL, clipboard, FFmpeg and crop commands
 * change ImagePath only when their source gives a usable result, so a cancelled or failed attempt
 * keeps the earlier choice. OriginalImagePath stays fixed as the point to restore to, and
 * DialogView is the element that the URL and wait dialogs appear over.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data.Enum;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl.ImageClipControl;
using Microsoft.Win32;
using Newtonsoft.Json;
using ScraperLib.Model.Enums;
using MessageBox = HandyControl.Controls.MessageBox;
using Window = HandyControl.Controls.Window;
using System.Text.Json;

namespace eVideo.Data.Model;

#nullable disable
public class ImageViewerEditModel : ObservableObject
{
    private string _ImagePath;

    /// <summary>
    /// ImagePath starts out equal to OriginalImagePath. CanFFmpeg is worked out once here from
    /// whether the file exists, and it is not updated if VideoPath or the file changes later.
    /// </summary>
    public ImageViewerEditModel(string title, string originalImagePath, string initPath, FrameworkElement dialogView,
        string videoPath)
    {
        Title = title;
        OriginalImagePath = ImagePath = originalImagePath;
        InitFolderPath = initPath;
        DialogView = dialogView;
        VideoPath = videoPath;
        CanFFmpeg = File.Exists(VideoPath);
    }

    public string Title { set; get; }

    public string ImagePath
    {
        set
        {
            _ImagePath = value;
            OnPropertyChanged(nameof(ImagePath));
        }
        get => _ImagePath;
    }

    public string VideoPath { set; get; }

    public string OriginalImagePath { set; get; }

    public string InitFolderPath { set; get; }

    public FrameworkElement DialogView { set; get; }

    public bool CanFFmpeg { set; get; }

    /// <summary>
    /// The Lazy is built and read at once, so each read of this property, and of every command
    /// property below, returns a new RelayCommand.
    /// </summary>
    public ICommand UseDefaultImageCommand =>
        new Lazy<RelayCommand>(() => { return new RelayCommand(() => { ImagePath = OriginalImagePath; }); }).Value;

    public ICommand UseLocalPathImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // When the picker returns false, as on cancel, ImagePath is left as it was.
            if (ImageHelper.SelectLocalImageFile(out var filePath, InitFolderPath)) ImagePath = filePath;
        });
    }).Value;

    public ICommand UseInitPathImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            if (ImageHelper.SelectLocalImageFile(out var filePath, InitFolderPath)) ImagePath = filePath;
        });
    }).Value;

    public ICommand UseWebUrlImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(async () =>
        {
            var result = await VideoCenter.ShowGetImageByInputBoxUrlDialog(DialogView);
            // Only a result that fails the IsNothing check replaces the current path.
            if (!result.IsNothing()) ImagePath = result;
        });
    }).Value;

    public ICommand UseClipBoardImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // File.Exists is false for a null or missing path, so both cases end in the info
            // message and leave ImagePath unchanged.
            var path = ImageHelper.GetImagePathByClipBorad();
            if (File.Exists(path))
                ImagePath = path;
            else
                MessageBox.Info("未能加载剪贴板图片！");
        });
    }).Value;

    public ICommand UseFFmpegThumbnalImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(async () =>
        {
            // The file is checked again here because CanFFmpeg shows only what was true at
            // construction.
            if (!File.Exists(VideoPath))
            {
                MessageBox.Error("未找到影片文件，请确认影片路径正确！\n");
                return;
            }

            try
            {
                // Errors raised inside the wait dialog reach the catch below. If FFmpeg returns no
                // file, ImagePath stays the same and no message is shown.
                await eVideo.UserControl.Dialog.ShowWaitDialogAsync(async () =>
                {
                    var imageResult = await VideoCenter.TryGetVideoThumbnailByFFMpeg(VideoPath, null);
                    if (File.Exists(imageResult)) ImagePath = imageResult;
                }, DialogView, "");
            }
            catch (Exception ex)
            {
                MessageBox.Error("获取截图时发生错误！\n" + ex.GetAllMessages());
            }
        });
    }).Value;

    public ICommand ScraperImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
        });
    }).Value;


    public ICommand CutImageCommand => new Lazy<RelayCommand>(() =>
    {
        return new RelayCommand(() =>
        {
            // After DeleteImageCommand has set the path to an empty string, this check fails and
            // cropping is refused.
            if (!File.Exists(ImagePath))
            {
                MessageBox.Error("无可裁剪的内容！\n");
                return;
            }

            try
            {
                // ShowDialog blocks until the crop window closes. Only a saved result is written,
                // to a new temporary file, and ImagePath then points there, so the source image
                // file is never overwritten.
                var win = new ImageClipWindow();
                win.SetImage(ImagePath);
                win.ShowDialog();
                if (win.IsSave)
                {
                    var path = AppPathInfo.GetTempEMPFilePath();
                    ImageHelper.SaveImage(win.Result, path);
                    ImagePath = path;
                }
            }
            catch (Exception e)
            {
                MessageBox.Error("裁剪时发生错误！\n" + e.GetAllMessages());
            }
        });
    }).Value;

    public ICommand DeleteImageCommand =>
        new Lazy<RelayCommand>(() => { return new RelayCommand(() => { ImagePath = string.Empty; }); }).Value;
}
