/*
 * Stores one movie detail record per video, linked by MainId. It offers an upsert for saving and a
 * lookup by video ID.
 */
using eVideo.MediaCenter;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using SqlSugar;

namespace eVideo.Server.Dbs
{
    public class MovieInfoDb : SqlSugarDbAbstract<Models.MovieInfo>
    {
        readonly object _locker = new();
        public MovieInfoDb() : base(false)
        {
        }

        public override string DbFileName => "movie";


        public void SaveMovieInfo(Models.MovieInfo movieInfo, Models.Video video)
        {
            if (movieInfo == null || video == null)
                return;

            // The record copies the video's ID and poster path, so callers must pass a video that
            // already has its final ID.
            movieInfo.MainId = video.ID;
            movieInfo.Poster = video.Image;

            // Checking and writing under one lock keeps two saves for the same video on this
            // instance from both inserting.
            lock (_locker)
            {
                if (this.GetQueryable().Any(i => i.MainId == video.ID))
                {
                    this.GetUpdateable(movieInfo).Where(i => i.MainId == video.ID).ExecuteCommand();
                }
                else
                {
                    Insert(movieInfo);
                }
            }
        }

        public MovieInfo GetMovieInfo(int mainId)
        {
            var re = this.GetQueryable().Where(i => i.MainId == mainId).First();
            return re is null ? null : re;
        }
    }
}
