/*
 * Gives a series a cover when it lacks one. It takes the poster of the first video whose group
 * name equals the series name and saves a copy to the series cover path keyed by the series ID.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;

namespace eVideo.MediaCenter {
    public static class VideoSeriesCenter {
        /// <summary>
        /// 当没有合集封面的时候，使用视频的封面来替代保存
        /// </summary>
        /// <param name="series"></param>
        public static void SaveSeriesPosterByHasVideoPoster(Series series) {
            //有图片就不处理
            if (File.Exists(series.Image)) return;
            //获取第一个影片
            Video? videoAny = MainDb.ORM.Queryable<Video>().First(j => j.GroupName == series.Name);
            // The poster is fetched in Poster mode before videoAny.Image is read and passed on.
            // When no video belongs to the series, nothing happens.
            if (videoAny is not null) {
                videoAny.FetchVideoImage(VideoGetImagePathMode.Poster);
                SaveSeriesPosterByImagePath(series.ID, videoAny.Image);
            }
        }
        /// <summary>
        /// 保存合集图片
        /// </summary>
        /// <param name="seriesID"></param>
        /// <param name="videoPosterPath">视频图片路径(优先使用视频的封面图)</param>
        public static void SaveSeriesPosterByImagePath(int seriesID, string? videoPosterPath) {
            // Skips non-positive IDs, empty paths and missing files. The image is written to the
            // series poster path with the IsZipCover setting passed through, and any error is
            // swallowed.
            if (seriesID > 0
                && !videoPosterPath.IsNothing()) {
                try {
                    if (File.Exists(videoPosterPath)) {
                        ImageHelper.SaveToSkia(videoPosterPath!, AppPathInfo.GetSeriesItemPosterPathByID(seriesID), GlobalData.Config.IsZipCover, false);
                    }
                } catch (Exception) {
                }
            }
        }
    }
}
