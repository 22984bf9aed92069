/*
 * Loads an image into cutCustoms, from a caller through SetImage or from a file picked with the
 * import button, and returns image2's image when Enter is pressed. Enter sets IsSave and Result,
 * then closes; Cancel closes with IsSave still false, so callers check IsSave after the window
 * closes.
 */
using eVideo.Tools.Helper;
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using eVideo.Data;

namespace eVideo.UserControl.ImageClipControl;

public partial class ImageClipWindow : HandyControl.Controls.Window
{
    public bool IsSave { get; set; } = false;
    public ImageSource Result { get; set; }

    public ImageClipWindow()
    {
        InitializeComponent();
        btnImport.Click += OnImportClickHandler;
        btnEnter.Click += BtnEnter_Click;
        btnCancel.Click += BtnCancel_Click;
    }

    void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    public void SetImage(ImageSource imageSource)
    {
        // A null source is ignored, so cutCustoms keeps whatever image it already shows.
        if (imageSource is null)
        {
            return;
        }
        cutCustoms.ImageSource = imageSource;
    }

    public void SetImage(string imagePath)
    {
        // new Uri needs an absolute path or URI; a relative path throws UriFormatException.
        cutCustoms.ImageSource = new  BitmapImage(new Uri(imagePath));
    }

    void BtnEnter_Click(object sender, RoutedEventArgs e)
    {
        IsSave = true;
        // Result takes image2's source at the moment Enter is pressed, not cutCustoms' source.
        Result = image2.ImageSource;
        Close();
    }

    /// <summary>
    /// 单击导入图片按钮。
    /// </summary>
    /// <param name="sender">触发事件的对象。</param>
    /// <param name="e">包含事件数据的对象。</param>
    void OnImportClickHandler(object sender, RoutedEventArgs e)
    {
        // If the dialog is cancelled, the current image stays.
        if (DialogHelper.ShowOpenFileDialog(out string fileName, GlobalConstValue.ImageExtend, "选择文件",""))
        {
            cutCustoms.ImageSource = new BitmapImage(new Uri(fileName));
        }
    }

    /// <summary>
    /// 单击保存图片按钮。
    /// </summary>
    /// <param name="sender">触发事件的对象。</param>
    /// <param name="e">包含事件数据的对象。</param>
    void BtnSave_Click(object sender, RoutedEventArgs e)
    {
        if (DialogHelper.ShowSaveFileDialog(out string fileName, new[] { "jpg" }, "保存文件", ""))
        {
            // Writes image2's image, the same one Enter returns, to the chosen path.
            ImageHelper.SaveImage(image2.ImageSource, fileName);
        }
    }
}
