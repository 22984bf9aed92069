/*
 * Fills display fields and image paths on video records. FetchVideoViewItemInfo builds VideoView
 * from rating, grade and pixel values through ConvertHelper. For each requested flag,
 * FetchVideoImage prefers a per-ID cached file and otherwise asks VideoCenter for an image near
 * the video's path, possibly copying it into that cache. SetVideoPosterDefaultPath only picks up
 * an already cached poster, and FetchTvShowPoster fills in missing season posters in cover mode.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server.Models;
using eVideo.Server.Models.Extend;
using eVideo.Server.Models.Json;
using eVideo.Tools.Helper;

namespace eVideo.Tools.Extension;
public static class VideoExtension
{
    public static void FetchVideoViewItemInfo(this Video video)
    {
        // Any earlier VideoView is discarded, so all six fields are recomputed from the raw
        // Rating, ABCDE and Pixel values.
        video.VideoView = new VideoView();
        video.VideoView.Rating = ConvertHelper.ConvertToDouble(video.Rating);
        video.VideoView.RatingColor = ConvertHelper.ConvertVideoRatingToColor(video.Rating);
        video.VideoView.Grade = video.ABCDE;
        video.VideoView.GradeColor = ConvertHelper.ConvertVideoGradeToColor(video.ABCDE);
        video.VideoView.Pixel = ConvertHelper.ConvertVideoPixelToQuality(video.Pixel);
        video.VideoView.PixelColor = ConvertHelper.ConvertVideoPixelToColor(video.Pixel);
    }

    public static void FetchVideoImage(this Video video, VideoGetImagePathMode getImagePathMode)
    {
        // Cache paths are keyed by ID, so a record without a positive ID gets no images at all.
        if (video.ID <= 0) return;
        if (getImagePathMode.HasFlag(VideoGetImagePathMode.Poster))
        {
            var imageFile = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Poster, video.ID);
            if (File.Exists(imageFile))
            {
                video.Image = imageFile;
            }
            else
            {
                // TV shows use the show poster rule and are flagged as shows; every other type
                // uses the movie poster rule.
                video.Image = VideoCenter.GetTMMVideoImage(video.Path,
                    video.VideoType == VideoDBType.TVShow,
                    video.VideoType == VideoDBType.TVShow ? TMMImageRuleType.ShowPoster : TMMImageRuleType.MovieInMoviePoster);
                if (File.Exists(video.Image))
                {
                    // The poster is copied into the cache whenever it is found, whereas background
                    // and logo below are cached only when IsCacheVideoImageByFolder is on.
                    ImageHelper.SaveToSkia(video.Image, imageFile, GlobalData.Config.IsZipCover);
                }
            }
        }

        if (getImagePathMode.HasFlag(VideoGetImagePathMode.Background))
        {
            var imageFile = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Background, video.ID);
            if (File.Exists(imageFile))
            {
                video.ImageBackground = imageFile;
            }
            else
            {
                video.ImageBackground = VideoCenter.GetTMMVideoImage(video.Path,
                    video.VideoType == VideoDBType.TVShow,
                    video.VideoType == VideoDBType.TVShow ? TMMImageRuleType.ShowFanart : TMMImageRuleType.MovieFanart);
                if (GlobalData.Config.IsCacheVideoImageByFolder && File.Exists(video.ImageBackground))
                {
                    ImageHelper.SaveToSkia(video.ImageBackground, imageFile, GlobalData.Config.IsZipBackground, true);
                }
            }

            // Falls back to video.Image, which this call sets only when Poster was also requested;
            // otherwise it holds whatever was there before.
            if (GlobalData.Config.IsUseVideoPosterToBackgournd && string.IsNullOrWhiteSpace(video.ImageBackground))
            {
                video.ImageBackground = video.Image;
            }
        }

        if (getImagePathMode.HasFlag(VideoGetImagePathMode.Logo))
        {
            var imageFile = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Logo, video.ID);
            if (File.Exists(imageFile))
            {
                video.ImageLogo = imageFile;
                // Returning here skips only the lookup, because the logo block is the last step.
                return;
            }

            video.ImageLogo = VideoCenter.GetTMMVideoImage(video.Path,
                 video.VideoType == VideoDBType.TVShow,
                 TMMImageRuleType.Logo);

            if (GlobalData.Config.IsCacheVideoImageByFolder && File.Exists(video.ImageLogo))
            {
                ImageHelper.SaveToSkia(video.ImageLogo, imageFile);
            }
        }
    }

    public static void SetVideoPosterDefaultPath(this Video video)
    {
        var imageFile = AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Poster, video.ID);
        if (File.Exists(imageFile))
        {
            video.Image = imageFile;
        }
    }

    public static void FetchTvShowPoster(this TvShowInfo tvShowInfo)
    {
        // A null show, a null season list or an empty one leaves nothing to fill.
        if (tvShowInfo?.Seasons?.Any() != true) return;

        if (GlobalData.Config.TvShowSeasonViewMode == TvShowSeasonViewMode.Cover && tvShowInfo?.Seasons?.Any() == true)
        {
            foreach (var item in tvShowInfo.Seasons)
            {
                // Only seasons whose Poster passes IsNothing are looked up, using the season's own
                // folder and the season poster rule.
                if (item.Poster.IsNothing())
                {
                    item.Poster = VideoCenter.GetTMMVideoImage(item.FolderPath, true, TMMImageRuleType.SeasonPoster);
                }
            }
        }
    }
}
