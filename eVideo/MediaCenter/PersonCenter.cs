/*
 * Finds a head image for a `Person` in order: an existing `Image` file, then `<name>.jpg` or
 * `<name>.png` in the head-pack folder, then the .actors folder beside the video. The last source
 * also inserts unsaved people into the database and copies the image to an ID-based poster path.
 */
using eVideo.Data;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Helper;
using SqlSugar;
using System;
using System.IO;

namespace eVideo.MediaCenter;

internal class PersonCenter
{
	internal static bool SetPersonImageByHeadPack(Person person)
	{
		if (person == null) return false;

		try
		{
			if (!string.IsNullOrWhiteSpace(person.Name))
			{
				// Fills `Image` only when it does not already point to an existing file, trying
				// .jpg before .png.
				if (!File.Exists(person?.Image))
				{
					var image = AppPathInfo.PersonImageHeadFolder + person.Name + ".jpg";
					if (File.Exists(image))
					{
						person.Image = image;
						return true;
					}

					image = AppPathInfo.PersonImageHeadFolder + person.Name + ".png";
					if (File.Exists(image))
					{
						person.Image = image;
						return true;
					}
				}
			}
		}
		catch
		{
		}

		return false;
	}


	internal static bool SetPersonImageByVideoFolder(Person person, string videoFolder, bool isMovie)
	{
		// For movies the directory of `videoFolder` is used, otherwise `videoFolder` itself.
		// Spaces become underscores, so "Actor One" maps to .actors\Actor_One.jpg.
		var personImage = (isMovie ? Path.GetDirectoryName(videoFolder) : videoFolder) + "\\.actors\\" +
		                  $"{person.Name?.Trim()?.Replace(" ", "_")}.jpg";
		if (File.Exists(personImage))
		{
			// An ID of 0 or below means the person is not stored yet. The insert supplies the ID
			// that the poster path needs.
			if (person.ID <= 0)
			{
				person.Profession = "演员";
				person = PersonDb.GetInsertable(person).ExecuteReturnEntity();
			}

			ImageHelper.SaveToSkia(personImage, AppPathInfo.GetPersonItemPosterPathByID(person.ID),
				GlobalData.Config.IsZipCover);
			// `Image` points at the .actors source file, not at the copied poster.
			person.Image = personImage;
			return true;
		}

		return false;
	}

	internal static bool SetPersonImageByHeadPackWithVideoFolder(Person person, string videoFolder, bool isMovie)
	{
		if (File.Exists(person.Image))
			return true;

		if (SetPersonImageByHeadPack(person))
			return true;

		if (SetPersonImageByVideoFolder(person, videoFolder, isMovie))
			return true;

		return false;
	}
}
