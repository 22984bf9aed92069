/*
 * Builds `Photo` records and square 180-pixel thumbnails, decoding with SkiaSharp first and
 * falling back to ImageMagick when Skia cannot decode the file. Thumbnails are written as WebP or
 * JPEG according to `CompressPosterFormat`. It also finds an album's newest thumbnail, opens
 * photos in the configured viewer and computes a file's MD5 as lowercase hex.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using HandyControl.Controls;
using ImageMagick;
using SkiaSharp;
using SqlSugar;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace eVideo.MediaCenter;

public class PhotoCenter
{

	/// <summary>
	/// 根据文件路径获取文件图片信息
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	public static Photo GetPhotoByFile(string filePath)
	{
		try
		{
			var fileInfo = new FileInfo(filePath);
			var photo = new Photo();

			// A fresh Guid names the thumbnail file, which is written before the record is
			// finished. A later exception returns null, and the thumbnail may already exist on
			// disk by then.
			photo.Guid = Guid.NewGuid().ToString("N");
			var pathTempToSave = AppPathInfo.GetPhotoThumbnailPath(photo.Guid);

			using (SKBitmap bitmap = SKBitmap.Decode(filePath))
			{
				if (bitmap != null)
				{
					photo.Height = bitmap.Info.Height;
					photo.Width = bitmap.Info.Width;
					photo.Extension = Path.GetExtension(filePath).Replace(".", "").ToLower();

					using var avatar = SkiaHelper.GetRectangleThubm(bitmap, 180, SKFilterQuality.High);
					var format = GlobalData.Config.CompressPosterFormat == CompressPosterFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
					using SKData d = avatar.Encode(format, 80);
					using var stream = File.Create(pathTempToSave);
					d.SaveTo(stream);
					//垃圾清理
					bitmap.Dispose();
					d.Dispose();
					stream.Close();
				}
				else
				{
					using (MagickImage image = new MagickImage(fileInfo))
					{
						// Unsupported formats return null before any thumbnail is written.
						if (image.Format == MagickFormat.Unknown) return null; //如果不支持格式则跳过
						photo.Height = (int)image.Height;
						photo.Width = (int)image.Width;
						photo.Extension = image.Format.ToString().ToLower();
						// `FillArea` with aspect ratio kept scales the image to cover 180x180, and
						// the center crop then trims the overflow. For example, 400x200 becomes
						// 360x180 and is cropped to 180x180.
						var size = new MagickGeometry(180, 180);
						////允许裁剪
						size.IgnoreAspectRatio = false;
						size.FillArea = true;
						image.Thumbnail(size);
						image.Crop(size, Gravity.Center);
						var format = GlobalData.Config.CompressPosterFormat == CompressPosterFormat.Webp ? MagickFormat.WebP : MagickFormat.Jpeg;
						image.Write(pathTempToSave, format);
						image.Dispose();
					}
				}

				photo.Path = filePath;
				// The hash reads the whole file again, separately from decoding.
				photo.Hash = ComputeMD5(filePath);
				photo.Length = fileInfo.Length;
				photo.Title = Path.GetFileNameWithoutExtension(filePath);
				photo.CreationTime = fileInfo.CreationTime;
				photo.LastWriteTime = fileInfo.LastWriteTime;
				return photo;
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// 创建缩略图封面
	/// </summary>
	/// <param name="sourceFilePath"></param>
	/// <param name="destFilepath"></param>
	public static bool CreateThumbnal(string sourceFilePath, string destFilepath)
	{
		// Returns false when Skia decodes the file but making or encoding the thumbnail fails.
		// ImageMagick is tried only when Skia cannot decode at all.
		using (SKBitmap bitmap = SKBitmap.Decode(sourceFilePath))
		{
			if (bitmap != null)
			{
				using var avatar = SkiaHelper.GetRectangleThubm(bitmap, 180, SKFilterQuality.High);
				if (avatar != null)
				{
					try
					{
						var format = GlobalData.Config.CompressPosterFormat == CompressPosterFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
						using SKData d = avatar.Encode(format, 80);
						using var stream = File.Create(destFilepath);
						d.SaveTo(stream);
						//垃圾清理
						bitmap.Dispose();
						d.Dispose();
						return true;
					}
					catch (Exception)
					{
					}
				}

				return false;
			}

			try
			{
				using (MagickImage image = new MagickImage(sourceFilePath))
				{
					if (image.Format == MagickFormat.Unknown) return false; //如果不支持格式则跳过
					var size = new MagickGeometry(180, 180);
					////允许裁剪
					size.IgnoreAspectRatio = false;
					size.FillArea = true;
					image.Thumbnail(size);
					image.Crop(size, Gravity.Center);
					var format = GlobalData.Config.CompressPosterFormat == CompressPosterFormat.Webp ? MagickFormat.WebP : MagickFormat.Jpeg;
					image.Write(destFilepath, format);
					image.Dispose();
					return true;
				}
			}
			catch (Exception)
			{
				//可能是不支持的格式，需要依赖图像库
			}

			return false;
		}
	}

	/// <summary>
	/// 获取专辑中最新一张图片的缩略图
	/// </summary>
	/// <param name="albumGuid"></param>
	public static string GetAlbumPosterByGuid(string albumGuid)
	{
		// The Guid is matched as a substring of the album column converted to text. The highest ID
		// counts as newest, and only its Guid is fetched.
		var image= PhotoDb.GetQueryable().Where(i => i.Album.ToString().Contains(albumGuid))
								.Select(i => new Photo { ID = i.ID, Guid = i.Guid }).OrderBy(i => i.ID, OrderByType.Desc).First()?.Guid;
		if (image != null)
			return AppPathInfo.GetPhotoThumbnailPath(image);
		return "";
	}
	public static void OpenPhotoUseDefaultApp(string filePath, bool isThrowMsg = true)
	{
		try
		{
			if (File.Exists(filePath))
			{
				var exePath = "";
				// `Default` leaves `exePath` empty, so `File.Exists` fails and the file is opened
				// through the single-argument `Run`. The same happens when the configured or
				// bundled viewer is missing.
				switch (GlobalData.Config.PhotoViewerDefault)
				{
					case ConfigUserPlayer.Default:
						exePath = "";
						break;
					case ConfigUserPlayer.Diy:
						exePath = GlobalData.Config.PhotoViewerFile;
						break;
					case ConfigUserPlayer.Inside:
						exePath = @".\Lib\HONEYVIEW-PORTABLE\Honeyview32.exe";
						break;
				}

				if (File.Exists(exePath))
					ProcessStartHelper.Run(exePath, "\"" + filePath + "\"", true);
				else
					ProcessStartHelper.Run("\"" + filePath + "\"", true);
			}
			else
			{
				// The missing-file message is always shown; `isThrowMsg` only controls reporting
				// of exceptions.
				HandyControl.Controls.MessageBox.Error("文件不存在或已删除！", "打开失败");
			}
		}
		catch (Exception e)
		{
			if (isThrowMsg)
				HandyControl.Controls.MessageBox.Error(e.ToString());
		}
	}

	/// <summary>
	/// Formats each of the 16 hash bytes as two lowercase hex digits, giving a 32-character string.
	/// </summary>
	private static string ComputeMD5(string filePath)
	{
		using (var fs = File.OpenRead(filePath))
		{
			using var md5 = MD5.Create();
			var fileMD5Bytes = md5.ComputeHash(fs);
			md5.Clear();
			fs.Close();

			var sb = new StringBuilder();
			for (var i = 0; i < fileMD5Bytes.Length; i++)
				sb.Append(fileMD5Bytes[i].ToString("x2"));
			return sb.ToString();
		}
	}
}
