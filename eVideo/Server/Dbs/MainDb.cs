/*
 * Manages the main video library: videos, series, a single stored password, and patches, in a
 * database whose path comes from the ConnectionString override. Save methods insert or update a
 * video, copy its images into per-ID files, create a missing series from the group name, and then
 * pass detail data to the movie or TV show stores. Delete methods remove image files and detail
 * rows before the main row. Query methods that filter add a condition hiding private items while
 * the global private lock is on. Several of them return unexecuted queryables for callers to sort
 * or page.
 */
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using eVideo.Tools.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using eVideo.Server.Models.Json;

namespace eVideo.Server.Dbs
{
    public class MainDb : SqlSugarDbAbstract<Models.Video>
    {
        public readonly object locker = new object();

        public MainDb() : base(false)
        {
            // Creates any of these four tables that do not yet exist, so a fresh database file
            // works before anything is saved.
            ORM.CodeFirst.InitTables(typeof(Video), typeof(User), typeof(Series), typeof(Patch));
        }

        /// <summary>
        /// Reading this throws; the connection comes from the ConnectionString override below
        /// instead.
        /// </summary>
        public override string DbFileName => throw new Exception();

        public override string ConnectionString => Data.AppPathInfo.GetLocalDBRandomOrFristFilePath();

        public ObservableCollection<string> SearchSeriesCollectionNameList(string name, bool isNullLast)
        {
            // A blank name with isNullLast returns a page of ten series names, newest ID first. A
            // blank name without isNullLast returns null.
            if (string.IsNullOrWhiteSpace(name) & isNullLast)
            {
                return new ObservableCollection<string>(
                    ORM.Queryable<Series>()
                    .WhereIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate == false)
                    .OrderBy(i => i.ID, OrderByType.Desc)
                    .Select(i => i.Name)
                    .ToPageList(0, 10));
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            name = name.Trim();
            // Matches the trimmed text anywhere in the series name, so " Wars " becomes "Wars" and
            // finds "Star Wars". No ordering or row limit is applied.
            return new ObservableCollection<string>(
                                ORM.Queryable<Series>()
                    .WhereIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate == false)
                    .Where(i => i.Name.Contains(name) && SqlFunc.IsNullOrEmpty(i.Name) == false)
                    .Select(i => i.Name)
                    .ToList());

        }

        /// <summary>
        /// Removes the series poster file if present, ignoring file errors, and then deletes the
        /// series row. Videos whose GroupName matches the series are left in place. Returns false
        /// when no row had this ID.
        /// </summary>
        public bool DeleteSeriesAndData(Series series)
        {
            string zp = eVideo.Data.AppPathInfo.GetSeriesItemPosterPathByID(series.ID);
            if (System.IO.File.Exists(zp))
            {
                try
                {
                    System.IO.File.Delete(zp);
                }
                catch
                {

                }
            }
            int re = ORM.Deleteable<Series>().Where(i => i.ID == series.ID).ExecuteCommand();
            if (re <= 0)
            {
                return false;
            }
            return true;
        }

        internal bool UserIsHasPassword()
        {
            // The password lives on the first User row. A null or empty value counts as no
            // password, because a null length compared with zero gives false.
            string p = ORM.Queryable<User>().First()?.Password;
            return p?.Length > 0;
        }
        internal string GetUserPassword()
        {
            return ORM.Queryable<User>().First()?.Password;
        }

        internal int SetUserPassword(string pwd)
        {
            User user = ORM.Queryable<User>().First();
            if (user == null)
            {
                user = new();
            }
            // Only the MD5 hash of the input is stored. Storageable inserts the user when it is
            // new and updates it otherwise, and the result is the affected row count.
            user.Password = Tools.Helper.MD5Helper.Md5(pwd);
            return ORM.Storageable(user).ExecuteCommand();
        }

        internal bool ValidateUserPassword(string inputPWD)
        {
            string password = GetUserPassword();
            // This compares hashes, so the stored value must have been written by SetUserPassword.
            return password == Tools.Helper.MD5Helper.Md5(inputPWD);
        }

        internal void DeleteUserPassword()
        {
            ORM.Deleteable<User>().ExecuteCommand();
        }

        public Video GetVideo(int id)
        {
            return ORM.Queryable<Video>().First(i => i.ID == id);
        }

        public ISugarQueryable<Video> GetVideosQueryableByPersonName(string mainName, string[] subName)
        {
            // Returns null for a blank main name and otherwise returns the query unexecuted,
            // sorted by name ascending.
            if (string.IsNullOrWhiteSpace(mainName))
                return null;

            Expressionable<Video> ep = new();

            ep.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);


            // The main name and each non-blank alias are trimmed and ORed, and the result is ANDed
            // with the private filter. For example, (" Ann ", ["A. Lee", " "]) gives the keys Ann
            // and A. Lee.
            if (subName != null && subName.Any())
            {
                Expressionable<Video> ep1 = new();



                var keys = new List<string>() { mainName.Trim() };
                foreach (var item in subName)
                {
                    if (string.IsNullOrWhiteSpace(item))
                        continue;

                    keys.Add(item.Trim());
                }

                foreach (var name in keys)
                {
                    ep1.Or(GetExp(name));
                }

                ep.And(ep1.ToExpression());
            }
            else
            {
                ep.And(GetExp(mainName));
            }


            return ORM.Queryable<Video>().Where(ep.ToExpression()).OrderBy(i => i.Name, OrderByType.Asc);

            Expression<Func<Video, bool>> GetExp(string name)
            {
                // Wrapping the name in double quotes matches only whole quoted entries in the
                // stored text of the actor, director and writer lists. So Ann matches ["Ann","Bo"]
                // but not ["Anna"].
                string whereName = '"' + name.Trim() + '"';
                return i => i.Actors.ToString().Contains(whereName) || i.Directors.ToString().Contains(whereName) || i.Writers.ToString().Contains(whereName);
            }
        }

        public ISugarQueryable<Video> GetVideosQueryableBySeries(Series series)
        {
            Expressionable<Video> ep = new();

            ep.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);

            // Compares lower-cased group and series names, so "Alien" and "ALIEN" match. No
            // trimming happens here, while the save methods create series from trimmed group
            // names.
            ep.And(i => i.GroupName.ToLower().Equals(series.Name.ToLower()));

            return ORM.Queryable<Video>().Where(ep.ToExpression()).OrderBy(i => i.Name, OrderByType.Asc);
        }

        public ObservableCollection<Video> GetReCommendVideos(Video video, int Count = 10)
        {
            // Without any genre there is nothing to match on, so null is returned rather than an
            // empty list.
            if (video?.Genres?.Any() != true)
            {
                return null;
            }

            Expressionable<Video> ep = new();
            Expressionable<Video> ep1 = new();

            ep.AndIF(Data.GlobalData.IsPrivateLock, it => it.IsPrivate != true);

            ep.And(it => it.ID != video.ID && it.ID > 0 && it.VideoType == video.VideoType);

            int n = 0;
            for (int l = 0; l < video.Genres.Count; l++)
            {
                string keyt = video.Genres[l];
                if (string.IsNullOrWhiteSpace(keyt))
                {
                    continue;
                }

                // At most five non-blank genres become OR conditions, and blanks don't count
                // toward the limit. For example, ["", "Drama", "Comedy"] yields Drama OR Comedy.
                if (n >= 5)
                {
                    break;
                }
                ep1.Or(it => it.Genres.ToString().Contains(keyt));
                n++;
            }

            ep.And(ep1.ToExpression());


            // Random ordering returns a different sample of up to Count matches on each call.
            List<Video> vs = ORM.Queryable<Video>().Where(ep.ToExpression()).OrderBy(item => SqlSugar.SqlFunc.GetRandom(), SqlSugar.OrderByType.Asc).Take(Count).ToList();

            if (vs != null)
            {
                foreach (var item in vs)
                {
                    // Each result gets its poster and view info loaded before the list is
                    // returned.
                    item.FetchVideoImage(Data.Enum.Base.VideoGetImagePathMode.Poster);
                    item.FetchVideoViewItemInfo();
                }

                return new ObservableCollection<Video>(vs);
            }

            return null;
        }

        public ISugarQueryable<Video> GetVideosQueryableBySearch(string keyt)
        {
            ISugarQueryable<Video> a = ORM.Queryable<Video>();

            // A blank keyword returns the plain queryable, with neither the ID condition nor the
            // private filter applied.
            if (string.IsNullOrWhiteSpace(keyt))
            {
                return a;
            }

            // Splits on single spaces, and empty pieces from repeated spaces are skipped. So "war
            // 1999" searches for war OR 1999 across name, alternate names, directors, actors and
            // path.
            var needSearches = keyt.Trim().Split(' ');

            var ep = new Expressionable<Video>();

            ep.And(i => i.ID > 0);
            ep.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);

            var ep1 = new Expressionable<Video>();

            foreach (var item in needSearches)
            {
                if (string.IsNullOrWhiteSpace(item))
                    continue;

                ep1.Or(it =>
                    it.Name.Contains(item)
                    ||
                    it.SubNames.ToString().Contains(item)
                    ||
                    it.Directors.ToString().Contains(item)
                    ||
                    it.Actors.ToString().Contains(item)
                    ||
                    it.Path.Contains(item));
            }

            ep.And(ep1.ToExpression());


            return a.Where(ep.ToExpression());
        }

        public void SaveVideoWithMovieInfo(Models.Video video, MovieInfo movieInfo)
        {
            // When no info is passed, it is probed from the file. A failed probe leaves it null,
            // so the fields below are derived from empty inputs, with Pixel becoming 0.
            if (movieInfo == null)
            {
                try
                {
                    movieInfo = MediaCenter.VideoCenter.GetMovieInfo(video.Path);
                }
                catch
                {

                }
            }

            video.FileSize = Tools.Helper.FileSizeConverHelper.HumanReadableFilesize(movieInfo?.FilePath ?? "");
            video.Pixel = movieInfo?.MetaData?.PrimaryVideoStream?.Height ?? 0;
            video.Timer = (new Resources.Styles.Convert.ConvertTimeSpanToMinString().Convert(movieInfo?.MetaData?.Duration, default, default, default)).ToString();

            // Image is captured before the insert and written back after it, so the object keeps
            // the path it had when passed in.
            string vi = video.Image;
            bool isSaveImage = false;
            // A video without an ID is inserted to obtain one. isSaveImage then marks it as new,
            // so the update near the end is skipped for it.
            if (video.ID <= 0)
            {
                lock (locker)
                {
                    video.ID = Db.MainDb.ORM.Insertable(video).ExecuteReturnIdentity();
                    video.Image = vi;
                    isSaveImage = true;
                }
            }

            // If the insert produced no ID, nothing else is saved, because image paths and detail
            // rows are keyed by it.
            if (video.ID <= 0)
            {
                return;
            }

            SaveVideoImages(video);

            if (video.GroupName.IsNothing() is false)
            {
                string seriesName = video.GroupName.Trim();

                // The existence check and the insert share the lock, so two saves with the same
                // group name can't both create the series. The new series takes this video's image
                // as its poster.
                lock (locker)
                {
                    if (!Db.MainDb.ORM.Queryable<Series>().Where(i => i.Name == seriesName).Any())
                    {
                        var sid = Db.MainDb.ORM.Insertable(new Series()
                        {
                            Name = seriesName,
                            Include = seriesName,
                        }).ExecuteReturnIdentity();

                        eVideo.MediaCenter.VideoSeriesCenter.SaveSeriesPosterByImagePath(sid, video.Image);
                    }
                }
            }
            else
            {
                // When IsNothing reports true, the group is stored as null.
                video.GroupName = null;
            }

            // Only videos that already had an ID are updated here, writing back the image path and
            // group name set above.
            if (!isSaveImage)
            {
                lock (locker)
                {
                    ORM.Updateable(video).ExecuteCommand();
                }
            }



            if (movieInfo != null)
            {
                // Detail data is saved last, once video.ID and video.Image are final, because the
                // detail record copies both.
                Db.MovieInfoDb.SaveMovieInfo(movieInfo, video);
            }
        }

        public void SaveVideoWithTvShowInfo(Models.Video video, Models.TvShowInfo tvShowInfo)
        {
            if (tvShowInfo == null)
            {
                try
                {
                    tvShowInfo = MediaCenter.VideoCenter.GetTvShowInfo(video.Path, false, false);
                }
                catch
                {

                }
            }

            // Duration is read from the first episode of the first season and labelled as a
            // per-episode length. Timer stays empty if that file's metadata can't be read.
            if (tvShowInfo?.Seasons?.FirstOrDefault()?.Episodes?.Count > 0)
            {
                video.Timer = "";

                var f = tvShowInfo.Seasons?.FirstOrDefault()?.Episodes?.FirstOrDefault()?.FilePath;
                var metadata = MediaCenter.VideoCenter.GetMovieMetaData(f, false);
                if (metadata != null)
                {
                    video.Timer = "单集：" + new Resources.Styles.Convert.ConvertTimeSpanToMinString().Convert(metadata?.Duration, default, default, default);
                }
            }


            string vi = video.Image;
            bool isSaveImage = false;
            if (video.ID <= 0)
            {
                lock (locker)
                {
                    video.ID = Db.MainDb.ORM.Insertable(video).ExecuteReturnIdentity();
                    video.Image = vi;
                    isSaveImage = true;
                }
            }
            // Unlike the movie path, there is no early return when the insert gives no ID;
            // SaveVideoImages skips the images itself in that case.
            SaveVideoImages(video);

            if (video.GroupName.IsNothing() is false)
            {
                string seriesName = video.GroupName.Trim();

                if (!Db.MainDb.ORM.Queryable<Series>().Where(i => i.Name == seriesName).Any())
                {
                    lock (locker)
                    {
                        var sid = Db.MainDb.ORM.Insertable(new Series()
                        {
                            Name = seriesName,
                            Include = seriesName
                        }).ExecuteReturnIdentity();

                        eVideo.MediaCenter.VideoSeriesCenter.SaveSeriesPosterByImagePath(sid, video.Image);
                    }
                }
            }
            else
            {
                video.GroupName = null;
            }

            if (!isSaveImage)
            {
                lock (locker)
                {
                    ORM.Updateable(video).ExecuteCommand();
                }
            }



            if (tvShowInfo != null)
            {
                Db.TvShowInfoDb.SaveTvShowInfo(tvShowInfo, video);
            }
        }

        public void SaveVideoImages(Models.Video video)
        {
            // Image target paths are derived from the ID, so unsaved videos are skipped.
            if (video.ID <= 0)
                return;

            // Copies a source image to the per-ID path for the given mode through SaveToSkia,
            // passing the compression and large-image flags, and returns the source path. If the
            // source is missing, already is the target, or the copy throws, it returns the source
            // only when that file exists, and otherwise an empty string.
            string SaveImage(Data.Enum.Base.VideoGetImagePathMode videoGetImagePath, string imagePath, bool isZip, bool isBigImage)
            {
                try
                {
                    string zp = eVideo.Data.AppPathInfo.GetVideoItemImagePathByID(videoGetImagePath, video.ID);
                    if (zp != imagePath && System.IO.File.Exists(imagePath))
                    {
                        Tools.Helper.ImageHelper.SaveToSkia(imagePath, zp, isZip, isBigImage);
                        return imagePath;
                    }
                }
                catch (Exception)
                {

                }
                return System.IO.File.Exists(imagePath) ? imagePath : "";
            }


            if (!string.IsNullOrWhiteSpace(video.Image))
            {
                // Only the poster result is written back, so a poster path whose file is gone
                // becomes an empty string.
                video.Image = SaveImage(Data.Enum.Base.VideoGetImagePathMode.Poster, video.Image, Data.GlobalData.Config.IsZipCover, false);
            }
            // A background is skipped when it is the poster's per-ID file, so the poster is not
            // copied over as a background.
            if (!string.IsNullOrWhiteSpace(video.ImageBackground) && Data.AppPathInfo.GetVideoItemImagePathByID(Data.Enum.Base.VideoGetImagePathMode.Poster, video.ID) != video.ImageBackground)
            {
                SaveImage(Data.Enum.Base.VideoGetImagePathMode.Background, video.ImageBackground, Data.GlobalData.Config.IsZipBackground, true);
            }
            if (!string.IsNullOrWhiteSpace(video.ImageLogo))
            {
                // Logos are never compressed or treated as large images.
                SaveImage(Data.Enum.Base.VideoGetImagePathMode.Logo, video.ImageLogo, false, false);
            }
        }

        public bool DeleteVideoAndData(Models.Video video)
        {
            // Deletes one per-ID image file. A missing file or an I/O error is ignored so the
            // database cleanup still runs.
            void ctw(eVideo.Data.Enum.Base.VideoGetImagePathMode videoGetImagePath)
            {
                try
                {
                    System.IO.File.Delete(eVideo.Data.AppPathInfo.GetVideoItemImagePathByID(videoGetImagePath, video.ID));
                }
                catch
                {
                    
                }
            }

            ctw(Data.Enum.Base.VideoGetImagePathMode.Poster);
            ctw(Data.Enum.Base.VideoGetImagePathMode.Background);
            ctw(Data.Enum.Base.VideoGetImagePathMode.Logo);

            // Detail rows live in separate stores keyed by MainId, so only the store matching the
            // video type is cleared. Other types have no detail rows removed.
            switch (video.VideoType)
            {
                case eVideo.Data.Enum.Base.VideoDBType.Movie:
                    Db.MovieInfoDb.GetDeleteable().Where(i => i.MainId == video.ID).ExecuteCommand();
                    break;
                case eVideo.Data.Enum.Base.VideoDBType.TVShow:
                    Db.TvShowInfoDb.GetDeleteable().Where(i => i.MainId == video.ID).ExecuteCommand();
                    break;
            }

            // True only when the video row itself was deleted.
            return ORM.Deleteable<Video>().Where(i => i.ID == video.ID).ExecuteCommand() > 0;
        }
    }
}
