/*
 * Lets the user drag a crop rectangle over a displayed image and publishes the cropped pixels as
 * ClipImageSource. The rectangle is kept in _Selection as fractions (0 to 1) of the displayed
 * image, so resizing only needs a redraw. While the mouse is captured, the canvas handlers either
 * draw a new rectangle or move the existing one. UpdateSelectionView draws the frame and a mask
 * over the rest. UpdateClipImage maps the fractions to source pixels when a drag ends or the image
 * changes, and vector sources are first rendered to a bitmap.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace eVideo.UserControl.ImageClipControl.Control
{
    /// <summary>
    /// 图片裁剪控件：显示 <see cref="ImageSource"/>，用户在图片上拖出裁剪框，
    /// 裁剪结果（原图像素的裁剪）为 <see cref="ClipImageSource"/>
    /// </summary>
    public partial class ImageClipControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 拖动方式
        /// </summary>
        private enum DragMode
        {
            None,
            /// <summary>
            /// New spans a rectangle from the press point to the pointer; Move shifts the existing
            /// rectangle and keeps its size.
            /// </summary>
            New,
            Move,
        }

        /// <summary>
        /// 裁剪框，以显示图片的宽高为 1 的相对坐标保存（控件缩放时不变）
        /// </summary>
        private Rect _Selection = new Rect(0, 0, 1, 1);

        private DragMode _DragMode = DragMode.None;
        /// <summary>
        /// The press point, in relative coordinates, and the selection at that moment. Moves are
        /// computed from these and not from the previous mouse event, so rounding does not build
        /// up.
        /// </summary>
        private Point _DragStart;
        private Rect _DragStartSelection;

        public ImageClipControl()
        {
            InitializeComponent();
        }

        #region 依赖属性

        /// <summary>
        /// Changing the image resets the selection to the whole image through OnImageSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            nameof(ImageSource), typeof(ImageSource), typeof(ImageClipControl), new PropertyMetadata(null, OnImageSourceChanged));

        /// <summary>
        /// 要裁剪的图片
        /// </summary>
        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public static readonly DependencyProperty ClipImageSourceProperty = DependencyProperty.Register(
            nameof(ClipImageSource), typeof(ImageSource), typeof(ImageClipControl), new PropertyMetadata(null));

        /// <summary>
        /// 裁剪结果（图片按裁剪框裁出的部分，未选择时为整张图片）
        /// </summary>
        public ImageSource ClipImageSource
        {
            get => (ImageSource)GetValue(ClipImageSourceProperty);
            // The setter is private, so only the control's own cropping writes the result.
            private set => SetValue(ClipImageSourceProperty, value);
        }

        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageClipControl)d;
            control.UIImage.Source = e.NewValue as ImageSource;
            // A new image starts with the whole image selected.
            control._Selection = new Rect(0, 0, 1, 1);
            // A bitmap that is still downloading has no pixels yet and GetBitmapSource returns
            // null for it, so the crop is redone when the download completes.
            if (e.NewValue is BitmapSource { IsDownloading: true } bitmap)
            {
                bitmap.DownloadCompleted += (s, a) => control.UpdateClipImage();
            }
            control.UpdateSelectionView();
            control.UpdateClipImage();
        }

        #endregion

        #region 拖动裁剪框

        private void UICanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Until layout gives the image a size, relative coordinates cannot be computed, so
            // presses are ignored.
            if (UIImage.ActualWidth <= 0 || UIImage.ActualHeight <= 0)
            {
                return;
            }
            _DragStart = ToRelative(e.GetPosition(UICanvas));
            _DragStartSelection = _Selection;
            // A press inside a partial selection moves it. A press elsewhere starts a new one, and
            // so does any press while the whole image is selected, since a full selection cannot
            // move.
            _DragMode = _Selection.Contains(_DragStart) && !IsFullSelection() ? DragMode.Move : DragMode.New;
            // Capturing keeps move and up events coming when the pointer leaves the canvas;
            // ToRelative clamps such points to the image edge.
            UICanvas.CaptureMouse();
            e.Handled = true;
        }

        private void UICanvas_MouseMove(object sender, MouseEventArgs e)
        {
            var point = ToRelative(e.GetPosition(UICanvas));
            if (_DragMode == DragMode.None)
            {
                // When not dragging, only the cursor changes, to show whether a press would move
                // the selection or start a new one.
                UICanvas.Cursor = _Selection.Contains(point) && !IsFullSelection() ? Cursors.SizeAll : Cursors.Cross;
                return;
            }

            if (_DragMode == DragMode.Move)
            {
                // Example: a selection at X 0.6 with width 0.3, dragged right by 0.2, gives 0.8,
                // which is clamped to 1 - 0.3 = 0.7 so the box stays inside the image.
                double x = Clamp(_DragStartSelection.X + point.X - _DragStart.X, 0, 1 - _DragStartSelection.Width);
                double y = Clamp(_DragStartSelection.Y + point.Y - _DragStart.Y, 0, 1 - _DragStartSelection.Height);
                _Selection = new Rect(x, y, _DragStartSelection.Width, _DragStartSelection.Height);
            }
            else
            {
                // A Rect built from two points is normalized, so dragging up or left still gives a
                // positive width and height.
                _Selection = new Rect(_DragStart, point);
            }
            UpdateSelectionView();
        }

        private void UICanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_DragMode == DragMode.None)
            {
                return;
            }
            _DragMode = DragMode.None;
            UICanvas.ReleaseMouseCapture();

            //点击而没有拖出区域时恢复为整张图片
            double minWidth = 4 / Math.Max(1, UIImage.ActualWidth);
            double minHeight = 4 / Math.Max(1, UIImage.ActualHeight);
            // A selection under 4 displayed pixels wide or tall counts as a click; e.g. on a
            // 400-pixel-wide image the limit is 4/400 = 0.01.
            if (_Selection.Width < minWidth || _Selection.Height < minHeight)
            {
                _Selection = new Rect(0, 0, 1, 1);
                UpdateSelectionView();
            }
            // The crop is recomputed only at the end of a drag, not on every move.
            UpdateClipImage();
        }

        private void UIImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The relative selection does not change on resize; only the drawn frame and mask are
            // rescaled.
            UpdateSelectionView();
        }

        #endregion

        #region 显示与裁剪

        /// <summary>
        /// 把裁剪框与遮罩画到显示的图片上
        /// </summary>
        private void UpdateSelectionView()
        {
            double width = UIImage.ActualWidth, height = UIImage.ActualHeight;
            bool hasImage = UIImage.Source != null && width > 0 && height > 0;
            // The frame and mask are hidden when there is no image or it has not been laid out
            // yet.
            UISelection.Visibility = UIMask.Visibility = hasImage ? Visibility.Visible : Visibility.Collapsed;
            if (!hasImage)
            {
                return;
            }

            var rect = new Rect(_Selection.X * width, _Selection.Y * height, _Selection.Width * width, _Selection.Height * height);
            System.Windows.Controls.Canvas.SetLeft(UISelection, rect.X);
            System.Windows.Controls.Canvas.SetTop(UISelection, rect.Y);
            UISelection.Width = rect.Width;
            UISelection.Height = rect.Height;
            // The mask is the whole image with the selection cut out, so everything outside the
            // crop is covered.
            UIMask.Data = new CombinedGeometry(GeometryCombineMode.Exclude,
                new RectangleGeometry(new Rect(0, 0, width, height)),
                new RectangleGeometry(rect));
        }

        /// <summary>
        /// 按裁剪框从原图裁出结果
        /// </summary>
        private void UpdateClipImage()
        {
            var bitmap = GetBitmapSource(ImageSource);
            if (bitmap == null || bitmap.PixelWidth <= 0 || bitmap.PixelHeight <= 0)
            {
                ClipImageSource = null;
                return;
            }

            // Fractions are scaled to source pixels; e.g. X 0.25 and width 0.5 on a
            // 1000-pixel-wide bitmap give x 250 and w 500.
            int x = (int)Math.Round(_Selection.X * bitmap.PixelWidth);
            int y = (int)Math.Round(_Selection.Y * bitmap.PixelHeight);
            x = Math.Clamp(x, 0, bitmap.PixelWidth - 1);
            y = Math.Clamp(y, 0, bitmap.PixelHeight - 1);
            // The width is at least 1 and at most what remains to the right of x, and the same
            // holds for the height, so the crop rectangle always lies inside the bitmap.
            int w = Math.Clamp((int)Math.Round(_Selection.Width * bitmap.PixelWidth), 1, bitmap.PixelWidth - x);
            int h = Math.Clamp((int)Math.Round(_Selection.Height * bitmap.PixelHeight), 1, bitmap.PixelHeight - y);

            // A selection that covers every pixel returns the source itself instead of a
            // CroppedBitmap.
            if (x == 0 && y == 0 && w == bitmap.PixelWidth && h == bitmap.PixelHeight)
            {
                ClipImageSource = bitmap;
                return;
            }

            var cropped = new CroppedBitmap(bitmap, new Int32Rect(x, y, w, h));
            // Freezing makes the result immutable and usable from other threads.
            cropped.Freeze();
            ClipImageSource = cropped;
        }

        /// <summary>
        /// 取图片的位图（矢量图按其大小渲染为位图）
        /// </summary>
        private static BitmapSource GetBitmapSource(ImageSource imageSource)
        {
            switch (imageSource)
            {
                case null:
                    return null;
                case BitmapSource bitmap:
                    // A bitmap still downloading gives null, which leaves ClipImageSource null
                    // until DownloadCompleted triggers another crop.
                    return bitmap.IsDownloading ? null : bitmap;
                default:
                    // Other image sources, such as drawings, are rendered at their own size
                    // rounded up, at 96 DPI, so one pixel matches one device-independent unit.
                    int width = (int)Math.Ceiling(imageSource.Width), height = (int)Math.Ceiling(imageSource.Height);
                    if (width <= 0 || height <= 0)
                    {
                        return null;
                    }
                    var visual = new DrawingVisual();
                    using (var context = visual.RenderOpen())
                    {
                        context.DrawImage(imageSource, new Rect(0, 0, width, height));
                    }
                    var render = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    render.Render(visual);
                    render.Freeze();
                    return render;
            }
        }

        /// <summary>
        /// 控件坐标转为相对于显示图片的坐标（0 到 1）
        /// </summary>
        private Point ToRelative(Point point)
        {
            // Taking the max with 1 avoids dividing by zero before layout.
            double width = Math.Max(1, UIImage.ActualWidth), height = Math.Max(1, UIImage.ActualHeight);
            return new Point(Clamp(point.X / width, 0, 1), Clamp(point.Y / height, 0, 1));
        }

        /// <summary>
        /// True when the selection fills the whole image, as it does after a reset.
        /// </summary>
        private bool IsFullSelection() => _Selection.X <= 0 && _Selection.Y <= 0 && _Selection.Width >= 1 && _Selection.Height >= 1;

        /// <summary>
        /// Unlike Math.Clamp, this returns min instead of throwing when max is less than min.
        /// </summary>
        private static double Clamp(double value, double min, double max) => max < min ? min : Math.Min(Math.Max(value, min), max);

        #endregion
    }
}
