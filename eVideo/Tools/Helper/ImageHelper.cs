/*
 * Image file and format utilities for posters and pictures. SaveToSkia copies an image, or
 * re-encodes it smaller with SkiaSharp according to user settings. The other methods convert
 * images between WPF types, System.Drawing Bitmaps and byte arrays, and resize with GDI+. They
 * also download images, pick them through DialogHelper, list image files in a folder, and save a
 * clipboard bitmap to a temporary PNG.
 */
using eVideo.Data;
using eVideo.Tools.Extension;
using SkiaSharp;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace eVideo.Tools.Helper
{
    public class ImageHelper
    {

        /// <summary>
        /// Returns true only when the file was copied or re-encoded; a missing codec or any
        /// exception gives false.
        /// </summary>
        public static bool SaveToSkia(string sourceFile, string destFile, bool compress = true, bool isBigImage = false)
        {
            try
            {
                if (compress)
                {
                    using SKCodec codec = SKCodec.Create(sourceFile);
                    if (codec == null) { return false; }

                    // Big images target a height of 1000 pixels, others 300.
                    // SkiaHelper.GetReSizeFixedHeight derives the output size from the source
                    // dimensions and that height.
                    int heigth = isBigImage ? 1000 : 300;
                    var reSkSizeI = SkiaHelper.GetReSizeFixedHeight(codec.Info.Width, codec.Info.Height, heigth);

                    //默认是WEBP
                    SKEncodedImageFormat imageFormat = SKEncodedImageFormat.Webp;
                    // Any configured format other than WebP is written as JPEG.
                    if (GlobalData.Config.CompressPosterFormat != Data.Enum.Base.CompressPosterFormat.Webp)
                    {
                        imageFormat = SKEncodedImageFormat.Jpeg;
                    }
                    int supportUserQuality = 80;
                    // A configured quality outside 50–100 is ignored in favour of 80.
                    if (GlobalData.Config.CompressPosterQuality >= 50 && GlobalData.Config.CompressPosterQuality <= 100)
                    {
                        supportUserQuality = GlobalData.Config.CompressPosterQuality;
                    }
                    var result = SkiaHelper.SaveTo(codec, destFile, reSkSizeI, imageFormat, supportUserQuality);
                    return result;
                }
                else
                {
                    // Without compression the source is copied as-is, overwriting an existing
                    // destination.
                    File.Copy(sourceFile, destFile, true);
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// ImageSource 保存图片 需要通过桥接器对象从UI的image缓存中加载源图，否则会报 OMG OBJECT IS ALDREDY SEALED
        /// </summary>
        /// <param name="imageSource"></param>
        /// <param name="imageFilePath"></param>
        /// <returns></returns>
        internal static bool SaveImage(System.Windows.Media.ImageSource imageSource, string imageFilePath)
        {
            try
            {
                // The old file is deleted first because File.OpenWrite does not truncate, so
                // writing a smaller PNG over a larger file would leave trailing bytes. The cast to
                // BitmapSource throws for other ImageSource kinds; this is caught and returns
                // false.
                if (File.Exists(imageFilePath))
                {
                    File.Delete(imageFilePath);
                }
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageSource));

                using var fileStream = File.OpenWrite(imageFilePath);
                encoder.Save(fileStream);
                fileStream?.Dispose();
                fileStream?.Close();
                encoder = null;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 重设图片尺寸
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Bitmap ReSizeBitmap(Bitmap bmp, int width, int height)
        {
            return new Bitmap(ReSizeImage(bmp, width, height));
        }
        /// <summary>
        /// 重设图片尺寸
        /// </summary>
        /// <param name="imgSource"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Image ReSizeImage(Image imgSource, int width, int height)
        {
            // A zero width or height is derived from the other to keep the aspect ratio, using
            // integer division. Example: an 800×600 source with height 356 gets width 356*800/600
            // = 474.
            if (width == 0)
            {
                width = height * imgSource.Width / imgSource.Height;
            }

            if (height == 0)
            {
                height = width * imgSource.Height / imgSource.Width;
            }
            Bitmap img = new Bitmap(width, height);
            var g = Graphics.FromImage(img);

            g.Clear(Color.Transparent);

            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgSource, new(0, 0, width, height + 1), 0, 0, imgSource.Width, imgSource.Height, GraphicsUnit.Pixel);

            g.Dispose();
            // The source image is disposed here, so the caller's image, including the Bitmap given
            // to ReSizeBitmap, cannot be used afterwards.
            imgSource.Dispose();
            return img;
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static bool TryDownLoadImage(string Url, out string filePath)
        {
            filePath = "";
            // When Url.IsNothing() is true, the method fails without a request. Otherwise
            // NetWebHelper.HttpClient.DownloadFile performs the download and sets filePath.
            if (Url.IsNothing())
            {
                return false;
            }
            return NetWebHelper.HttpClient.DownloadFile(Url, out filePath);
        }
        /// <summary>
        /// 获取选择本机的图片文件
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="initPath"></param>
        /// <returns></returns>
        internal static bool SelectLocalImageFile(out string imgPath, string initPath = "")
        {
            string init = "";
            if (!initPath.IsNothing())
            {
                // The initial folder is the file's directory or the folder itself, with a trailing
                // backslash. ShowOpenFileDialog applies it only if that folder exists.
                if (System.IO.File.Exists(initPath))
                {
                    init = Path.GetDirectoryName(initPath) + "\\";
                }
                else if (Directory.Exists(initPath))
                {
                    init = initPath + "\\";
                }
            }
            bool result = DialogHelper.ShowOpenFileDialog(out imgPath, GlobalConstValue.ImageExtend, "选择文件", init);
            return result;
        }

        /// <summary>
        /// 获取图片地址
        /// </summary>
        /// <param name="path"></param>
        public static List<string> GetImageFileByFolderPath(string path)
        {
            List<string> result = new List<string>();
            try
            {
                // Both searches run before anything is added, so if either throws (missing folder,
                // denied access) the result is empty. JPG paths come before PNG paths.
                var jpg = Directory.GetFiles(path, "*.jpg", SearchOption.AllDirectories);
                var png = Directory.GetFiles(path, "*.png", SearchOption.AllDirectories);
                result.AddRange(jpg);
                result.AddRange(png);
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// 剪切板获取图片文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetImagePathByClipBorad()
        {
            var data = System.Windows.Clipboard.GetDataObject();
            if (data == null)
            {
                return "";
            }
            try
            {
                if (data.GetDataPresent(System.Windows.DataFormats.Bitmap))
                {
                    // The clipboard bitmap goes through PNG bytes into a GDI+ Bitmap so that it
                    // can be resized and saved with System.Drawing.
                    using var bmp = ConvertBytesToBitmap(ConvertBitmapSourceToByte((BitmapSource)data.GetData(System.Windows.DataFormats.Bitmap, true)));
                    var tempPath = AppPathInfo.GetTempEMPFilePath();
                    //以Background为准大2倍
                    if (bmp.Height > 356)
                    {
                        // Images taller than 356 pixels are scaled to that height, with width kept
                        // in proportion; ReSizeImage disposes bmp itself.
                        var bmpResize = ReSizeImage(bmp, 0, 356);
                        bmpResize.Save(tempPath, ImageFormat.Png);
                        bmpResize.Dispose();
                    }
                    else
                    {
                        bmp.Save(tempPath, ImageFormat.Png);
                    }
                    bmp.Dispose();
                    return tempPath;
                }
            }
            catch
            {
            }
            // Reached when the clipboard holds no bitmap or any step throws.
            return "";
        }
        /// <summary>
        /// 将图片文件的byte格式转换成Bitmap格式
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public static Bitmap ConvertBytesToBitmap(byte[] Bytes)
        {
            System.IO.MemoryStream stream = null;
            try
            {
                stream = new System.IO.MemoryStream(Bytes);
                // A GDI+ Bitmap built from a stream needs that stream for its whole lifetime. It
                // is therefore copied into a new Bitmap that does not depend on the stream before
                // finally closes it. Argument exceptions are rethrown to the caller.
                return new Bitmap(new System.Drawing.Bitmap(stream));
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (ArgumentException ex)
            {
                throw ex;
            }
            finally
            {
                stream.Close();
                stream.Dispose();
                stream = null;
            }
        }
        /// <summary>
        /// 将文件转为图片格式
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImageByFile(string file)
        {
            if (file == null || !File.Exists(file))
            {
                return null;
            }
            var bitmapImage = new BitmapImage();
            // IgnoreImageCache makes WPF read the file again instead of reusing a cached image for
            // the same path. OnLoad decodes everything during EndInit, so the file stream can be
            // closed and the file is not kept locked.
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            try
            {
                using var fs = File.Open(file, FileMode.Open, FileAccess.Read);
                bitmapImage.StreamSource = fs;
                bitmapImage.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that loaded it.
                bitmapImage.Freeze();
                fs.Close();
                fs.Dispose();
                return bitmapImage;

            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        ///  将BitmapSource格式转换成byte[]格式，[BitmapSource类型对象可以被Image直接赋值显示]
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] ConvertBitmapSourceToByte(System.Windows.Media.Imaging.BitmapSource source)
        {
            var encoder = new PngBitmapEncoder();

            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                bytes = stream.ToArray();
                stream.Close();
            }
            return bytes;
        }
        /// <summary>
        /// 将BitmapSource格式转换成Bitmap格式
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Bitmap ConvertBitmapSourceToBitmap(BitmapSource source)
        {
            Bitmap bmp = new Bitmap(source.PixelWidth, source.PixelHeight, PixelFormat.Format32bppPArgb);
            BitmapData data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            // Int32Rect.Empty copies the whole image straight into the locked buffer in the
            // source's own pixel layout. The result is therefore correct only when the source is
            // 32-bit premultiplied BGRA, like the target.
            source.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary> 
        ///  byte[]格式转换成BitmapImage 
        /// </summary> 
        /// <param name="bytearray"></param> <returns></returns> 
        public static BitmapImage ConvertByteToBitmapImage(byte[] bytearray)
        {
            BitmapImage bitmap = null;
            try
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                // No CacheOption is set, so the image may keep reading from this MemoryStream
                // after EndInit, and the stream is not disposed here. Any failure returns null.
                bitmap.StreamSource = new System.IO.MemoryStream(bytearray);
                bitmap.EndInit();
            }
            catch
            {
                bitmap = null;
            }
            return bitmap;
        }

        /// <summary> 
        /// BitmapImage格式转换成byte[]格式
        /// </summary> 
        /// <param name="bmp"></param> 
        /// <returns></returns> 
        public static byte[] ConvertBitmapImageToByte(BitmapImage bmp)
        {
            byte[] bt = null;
            try
            {
                // Re-encodes as JPEG, which is lossy and drops any alpha channel; a failure
                // returns null.
                JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();//JPG编码器 
                jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(bmp));//添加要编码的对象
                using (var ms = new MemoryStream())
                {//确保ms已经关闭 
                    jpegBitmapEncoder.Save(ms);
                    bt = ms.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bt;
        }
    }
}
