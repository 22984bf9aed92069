/*
 * Turns a path string from a binding into an image source. An existing local file is decoded fully
 * into memory as a frozen BitmapImage, so the file is not held open after conversion. A string
 * that is a URL is passed through unchanged for the binding target to load, and every other value
 * yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace eVideo.Resources.Styles.Convert
{
    public class ConvertImage2Memory : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string imageUrl = value as string;

                if (File.Exists(imageUrl))
                {
                    try
                    {
                        BitmapImage bitmapImage = new BitmapImage();

                        // IgnoreImageCache stops WPF from reusing an earlier cached bitmap, so a
                        // file that changed on disk shows its new content.
                        bitmapImage.CreateOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache;

                        bitmapImage.BeginInit();

                        // OnLoad makes EndInit read the whole stream at once, which is why the
                        // stream can be closed when the using block ends.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                        using (FileStream fileStream = File.Open(imageUrl, FileMode.Open, FileAccess.Read))
                        {
                            bitmapImage.StreamSource = fileStream;
                          
                            bitmapImage.EndInit();

                            // Freezing makes the bitmap read-only, so it can be used by UI
                            // elements on other threads.
                            bitmapImage.Freeze();
                            fileStream.Close();
                            fileStream.Dispose();
                        }

                        bitmapImage.Freeze();

                        return bitmapImage;
                    }
                    catch (Exception)
                    {
                        // A file that cannot be opened or decoded gives null instead of an error.
                        return null;
                    }
                }
                else
                {
                    // A missing path ending in ".emp" gives null before any URL check is made.
                    if (imageUrl.EndsWith(".emp"))
                    {
                        return null;
                    }
                    else if (HandyControl.Tools.RegexJudgment.IsUrl(imageUrl))
                    {
                        return imageUrl;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
