/*
 * Image helpers built on SkiaSharp: a centre-cropped square thumbnail, a fixed-height size
 * calculation, and saving to a file. The public SaveTo overloads only decode their input into a
 * bitmap. The private SaveTo then resizes, encodes and writes it.
 */
using SkiaSharp;
using System;
using System.IO;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// SkiaSharp 图片处理（缩略图、缩放、压缩保存）
    /// </summary>
    public static class SkiaHelper
    {
        /// <summary>
        /// 取居中裁剪的正方形缩略图
        /// </summary>
        /// <param name="bitmap">源图</param>
        /// <param name="size">缩略图边长</param>
        /// <param name="quality">缩放质量</param>
        /// <returns>缩略图（用完需释放）</returns>
        public static SKImage GetRectangleThubm(SKBitmap bitmap, int size, SKFilterQuality quality)
        {
            // The crop is the largest centred square: a 1920×1080 image gives side 1080, starting
            // at x 420, y 0.
            int side = Math.Min(bitmap.Width, bitmap.Height);
            var source = SKRect.Create((bitmap.Width - side) / 2f, (bitmap.Height - side) / 2f, side, side);
            // The crop is drawn into a size×size surface, so it is scaled up or down to fit. The
            // canvas is cleared to transparent before drawing.
            using var surface = SKSurface.Create(new SKImageInfo(size, size));
            using var paint = new SKPaint { FilterQuality = quality, IsAntialias = true };
            surface.Canvas.Clear(SKColors.Transparent);
            surface.Canvas.DrawBitmap(bitmap, source, SKRect.Create(size, size), paint);
            return surface.Snapshot();
        }

        /// <summary>
        /// 按固定高度等比计算尺寸（原图不高于该高度时保持原尺寸，不放大）
        /// </summary>
        /// <param name="width">原宽</param>
        /// <param name="height">原高</param>
        /// <param name="fixedHeight">固定高度</param>
        public static SKSizeI GetReSizeFixedHeight(int width, int height, int fixedHeight)
        {
            // Heights at or below fixedHeight, and non-positive heights, return the size
            // unchanged, so images are never enlarged.
            if (height <= fixedHeight || height <= 0)
            {
                return new SKSizeI(width, height);
            }
            // Keeps the aspect ratio with a width of at least 1. For example, 1920×1080 at 720
            // gives 1280×720. And 10×1000 at 50 gives 0.5, which rounds to even 0 and is then
            // raised to 1.
            int newWidth = Math.Max(1, (int)Math.Round((double)width * fixedHeight / height));
            return new SKSizeI(newWidth, fixedHeight);
        }

        /// <summary>
        /// 解码图片，缩放到指定尺寸后按格式压缩保存
        /// </summary>
        /// <param name="codec">图片解码器</param>
        /// <param name="path">保存路径</param>
        /// <param name="size">保存尺寸</param>
        /// <param name="format">保存格式</param>
        /// <param name="quality">压缩质量（0-100）</param>
        /// <returns>成功返回true</returns>
        public static bool SaveTo(SKCodec codec, string path, SKSizeI size, SKEncodedImageFormat format, int quality)
        {
            // The decoded bitmap is disposed after saving. A null bitmap from a failed decode
            // makes the private SaveTo return false.
            using var bitmap = SKBitmap.Decode(codec);
            return SaveTo(bitmap, path, size, format, quality);
        }

        /// <summary>
        /// 把图片数据缩放到指定尺寸后按格式压缩保存
        /// </summary>
        /// <param name="data">图片文件数据</param>
        /// <param name="path">保存路径</param>
        /// <param name="size">保存尺寸</param>
        /// <param name="format">保存格式</param>
        /// <param name="quality">压缩质量（0-100）</param>
        /// <returns>成功返回true</returns>
        public static bool SaveTo(byte[] data, string path, SKSizeI size, SKEncodedImageFormat format, int quality)
        {
            using var bitmap = SKBitmap.Decode(data);
            return SaveTo(bitmap, path, size, format, quality);
        }

        private static bool SaveTo(SKBitmap bitmap, string path, SKSizeI size, SKEncodedImageFormat format, int quality)
        {
            // A null bitmap or a non-positive target size fails without touching the file.
            if (bitmap == null || size.Width <= 0 || size.Height <= 0)
            {
                return false;
            }
            // When the size already matches, resizing is skipped and only the re-encode is
            // applied.
            bool sameSize = size.Width == bitmap.Width && size.Height == bitmap.Height;
            // resized is null in the same-size case, which using allows. The original bitmap is
            // then encoded directly.
            using var resized = sameSize ? null : bitmap.Resize(new SKImageInfo(size.Width, size.Height), SKFilterQuality.High);
            if (!sameSize && resized == null)
            {
                return false;
            }
            using var image = SKImage.FromBitmap(resized ?? bitmap);
            using var encoded = image.Encode(format, quality);
            // No file is created when encoding gives null.
            if (encoded == null)
            {
                return false;
            }
            // The file is opened only after encoding succeeded. File.Create replaces any existing
            // file.
            using var stream = File.Create(path);
            encoded.SaveTo(stream);
            return true;
        }
    }
}
