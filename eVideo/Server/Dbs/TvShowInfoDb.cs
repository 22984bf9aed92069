/*
 * Keeps one TV show info row per main video, keyed by MainId. SaveTvShowInfo stamps the info with
 * the video's ID and poster, then updates the existing row or inserts a new one.
 */
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using System.Linq;

namespace eVideo.Server.Dbs
{
    public class TvShowInfoDb : SqlSugarDbAbstract<TvShowInfo>
    {
        public TvShowInfoDb() : base(false)
        {

        }

        private readonly object _locker = new object();

        public override string DbFileName => "tvshow";

        public TvShowInfo GetTvShowInfo(int mainId)
        {
            // Returns null when the video has no stored show info.
            TvShowInfo tvShowInfo = GetQueryable().Where(i => i.MainId == mainId).First();
            if(tvShowInfo == null)
            {
                tvShowInfo = null;
            }
            return tvShowInfo;
        }

        public void SaveTvShowInfo(TvShowInfo tvShowInfo,Video video)
        {
            if(tvShowInfo == null||video == null)
            {
                return;
            }
            tvShowInfo.MainId = video.ID;
            tvShowInfo.Poster = video.Image;
            // The season count comes from Seasons and is 0 when Seasons is null.
            tvShowInfo.SeasonCount = tvShowInfo.Seasons?.Count() ?? 0;

            // The lock makes the existence check and the insert one step for callers sharing this
            // instance, so two concurrent saves for one video cannot both insert.
            lock(_locker)
            {
                if (GetQueryable().Any(i => i.MainId == video.ID))
                {
                    // The update targets the row by MainId, not by the object's own primary key.
                    GetUpdateable(tvShowInfo).Where(i => i.MainId == video.ID).ExecuteCommand();
                }
                else
                {
                    Insert(tvShowInfo);
                }
            }
            
        }
    }
}
