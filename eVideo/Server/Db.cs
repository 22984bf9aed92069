/*
 * Holds one static instance of each sub-database and applies one-time data migrations to them.
 * InitializeDb must be called first: it stores the config and builds every sub-database object,
 * and UpgradeDatabase relies on those objects being set. UpgradeDatabase runs numbered fixes
 * through KBFix, which records each fix number as a Patch row in MainDb so that the fix runs only
 * on the first start that sees it. Between those fixes it splits music and person data out of the
 * main database file into their own files. Errors in each step are caught and discarded, so
 * startup continues when a step fails.
 */
using System;
using System.Linq;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Dbs;
using eVideo.Server.Models;
using eVideo.Server.Models.Config;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;

namespace eVideo.Server
{
    public class Db
    {
        /// <summary>
        /// Guard for InitializeDb: once it is true, later calls return at once and any different
        /// config they pass is ignored.
        /// </summary>
        private static bool _Initialized = false;
        public static void InitializeDb(DbConfig config)
        {
            if (_Initialized)
                return;
            // The flag is set before the objects are built, so if a constructor throws, a later
            // call returns early and does not try again.
            _Initialized = true;
            DbConfig = config;

            MainDb = new MainDb();
            BookDb = new BookDb();
            MusicDb = new MusicDb();
            PersonDb = new PersonDb();
            PhotoDb = new PhotoDb();
            MovieInfoDb = new MovieInfoDb();
            TvShowInfoDb = new TvShowInfoDb();
            WebVideoDb = new WebVideoDb();
            BaseInfoDb = new BaseInfoDb();
        }

        /// <summary>
        /// These stay null until InitializeDb has run.
        /// </summary>
        public static MainDb MainDb { get; private set; }
        public static BookDb BookDb { get; private set; }
        public static MusicDb MusicDb { get; private set; }
        public static PersonDb PersonDb { get; private set; }
        public static PhotoDb PhotoDb { get; private set; }
        public static MovieInfoDb MovieInfoDb { get; private set; }
        public static TvShowInfoDb TvShowInfoDb { get; private set; }
        public static WebVideoDb WebVideoDb { get; private set; }
        public static BaseInfoDb BaseInfoDb { get; private set; }

        public static DbConfig DbConfig { get; private set; }

        /// <summary>
        /// Steps run in the order they are written, not in the order of their numbers: 20220502
        /// runs before 20220325. Each array step comes after the person split so that PersonDb
        /// already holds the Person table. The space trimming in 20220401 works on the columns
        /// filled in 20220325.
        /// </summary>
        public static void UpgradeDatabase()
        {
            //数据库升级
            KBFix(20210602, "新增影视库VideoType并校正已有信息", () =>
            {
                // Collection rows take FolderPath as their Path. The filter is a raw SQL fragment,
                // not a lambda.
                MainDb.ORM.Updateable<Video>()
                    .SetColumns(it => it.Path == it.FolderPath)
                    .Where(@"IsCollection == 1").ExecuteCommand();
                // Rows that are not collections become Movie, and rows that are collections become
                // TVShow. Together the two updates cover every row.
                MainDb.ORM.Updateable<Video>()
                    .SetColumns(it => it.VideoType == VideoDBType.Movie)
                    .Where(@"IsCollection != 1").ExecuteCommand();
                MainDb.ORM.Updateable<Video>()
                    .SetColumns(it => it.VideoType == VideoDBType.TVShow)
                    .Where(@"IsCollection == 1").ExecuteCommand();
            });
            KBFix(20210612, "校正影视库年份括号", () =>
            {
                // Runs twice, once for each bracket character in the year column, so both the
                // opening and the closing bracket are removed.
                MainDb.UpdateReplace("year", "(", "");
                MainDb.UpdateReplace("year", ")", "");
            });
            KBFix(20210614, "修正空系列，删除id0的Video", () =>
            {
                // Removes Video rows whose ID is 0 and Series rows whose Name is null or empty.
                MainDb.ORM.Deleteable<Video>().Where(it => it.ID == 0).ExecuteCommand();
                MainDb.ORM.Deleteable<Series>().Where(it => SqlFunc.IsNullOrEmpty(it.Name)).ExecuteCommand();
            });
            KBFix(20220502, "修正影视库旧版数值类型", () =>
            {
                // Rating and Pixel values that are null or empty are set to 0. Rows that already
                // hold a number are left as they are.
                MainDb.ORM.Updateable<Video>()
                    .SetColumns(it => it.Rating == 0)
                    .Where(it => SqlFunc.IsNullOrEmpty(it.Rating))
                    .ExecuteCommand();
                MainDb.ORM.Updateable<Video>()
                    .SetColumns(it => it.Pixel == 0)
                    .Where(it => SqlFunc.IsNullOrEmpty(it.Pixel))
                    .ExecuteCommand();
            });
            // 分离音乐库
            try
            {
                // Runs only while the music file does not exist and the main table holds at least
                // one Music row. If the main table holds no music, no file is created here and the
                // check runs again on the next start.
                var fn = AppPathInfo.GetLocalSubDBFilePath(MusicDb.DbFileName);
                if (!System.IO.File.Exists(fn))
                {
                    // 原表里存在音乐数据
                    if (MainDb.ORM.Queryable<Music>().Any())
                    {
                        // Copies the whole main database file, using the connection string as its
                        // path, and overwrites any file already there. The tables MusicDb does not
                        // need are then dropped from the copy.
                        System.IO.File.Copy(MainDb.ConnectionString, fn, true);

                        // Drops five tables from the copy: Video, Series, User, Patch and Person.
                        // Music stays. If the copy succeeds but a drop fails, the file now exists,
                        // so this block does not run again.
                        MusicDb.ORM.DbMaintenance.DropTable(MusicDb.ORM.EntityMaintenance.GetTableName<Video>());
                        MusicDb.ORM.DbMaintenance.DropTable(MusicDb.ORM.EntityMaintenance.GetTableName<Series>());
                        MusicDb.ORM.DbMaintenance.DropTable(MusicDb.ORM.EntityMaintenance.GetTableName<User>());
                        MusicDb.ORM.DbMaintenance.DropTable(MusicDb.ORM.EntityMaintenance.GetTableName<Patch>());
                        MusicDb.ORM.DbMaintenance.DropTable(MusicDb.ORM.EntityMaintenance.GetTableName<Person>());

                        // VACUUM rebuilds the SQLite file to give back the space the dropped
                        // tables used.
                        MusicDb.ORM.Ado.ExecuteCommand("VACUUM");
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // 分离明星库
            try
            {
                // Works like the music split, with Person as the table that stays and Music among
                // the five tables dropped.
                var fn = AppPathInfo.GetLocalSubDBFilePath(PersonDb.DbFileName);
                if (!System.IO.File.Exists(fn))
                {
                    // 原表里存在明星数据
                    if (MainDb.ORM.Queryable<Person>().Any())
                    {
                        System.IO.File.Copy(MainDb.ConnectionString, fn, true);

                        PersonDb.ORM.DbMaintenance.DropTable(PersonDb.ORM.EntityMaintenance.GetTableName<Video>());
                        PersonDb.ORM.DbMaintenance.DropTable(PersonDb.ORM.EntityMaintenance.GetTableName<Series>());
                        PersonDb.ORM.DbMaintenance.DropTable(PersonDb.ORM.EntityMaintenance.GetTableName<User>());
                        PersonDb.ORM.DbMaintenance.DropTable(PersonDb.ORM.EntityMaintenance.GetTableName<Patch>());
                        PersonDb.ORM.DbMaintenance.DropTable(PersonDb.ORM.EntityMaintenance.GetTableName<Music>());

                        PersonDb.ORM.Ado.ExecuteCommand("VACUUM");
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Turns delimited text fields into collection columns. Only the columns needed are
            // read. Each row then updates only the seven new columns, so the other fields, which
            // are not in the projection, are not overwritten with empty values.
            KBFix(20220325, "影视库数组化/明星库数组化", () =>
            {
                MainDb.TranInvoke(() =>
                {
                    MainDb.ForEach(MainDb.ORM.Queryable<Video>().Select(i => new Video()
                    {
                        ID = i.ID,
                        Type = i.Type,
                        Region = i.Region,
                        Language = i.Language,
                        SubName = i.SubName,
                        Stars = i.Stars,
                        Director = i.Director,
                        Writer = i.Writer
                    }), i =>
                    {
                        // The try/catch is per row, so one row that fails to split or update is
                        // skipped and the rest still go ahead inside the transaction.
                        try
                        {
                            i.Genres = ConvertHelper.StringSplitMultiCollection(i.Type);
                            i.Regions = ConvertHelper.StringSplitMultiCollection(i.Region);
                            i.Languages = ConvertHelper.StringSplitMultiCollection(i.Language);
                            i.SubNames = ConvertHelper.StringSplitMultiCollection(i.SubName);
                            i.Actors = ConvertHelper.StringSplitMultiCollection(i.Stars);
                            i.Directors = ConvertHelper.StringSplitMultiCollection(i.Director);
                            i.Writers = ConvertHelper.StringSplitMultiCollection(i.Writer);
                            MainDb.ORM.Updateable(i).UpdateColumns(p => new
                            {
                                Genres = p.Genres,
                                Regions = p.Regions,
                                Languages = p.Languages,
                                SubNames = p.SubNames,
                                Actors = p.Actors,
                                Directors = p.Directors,
                                Writers = p.Writers
                            }).ExecuteCommand();
                        }
                        catch
                        {
                        }
                    });
                });
                // The same conversion for PersonDb, where only SubName becomes SubNames.
                PersonDb.TranInvoke(() =>
                {
                    PersonDb.ForEach(PersonDb.ORM.Queryable<Person>().Select(i => new Person()
                    {
                        ID = i.ID,
                        SubName = i.SubName
                    }), i =>
                    {
                        try
                        {
                            i.SubNames = ConvertHelper.StringSplitMultiCollection(i.SubName);
                            PersonDb.ORM.Updateable(i).UpdateColumns(p => new
                            {
                                SubNames = p.SubNames
                            }).ExecuteCommand();
                        }
                        catch
                        {
                        }
                    });
                });
            });

            // Each column gets two passes. One removes a space that follows a quote, and the other
            // removes a space that comes before a quote. For example, the element " Drama" loses
            // its leading space in the first pass, and "Comedy " loses its trailing space in the
            // second.
            KBFix(20220401, "校正去除数组化空格", () =>
            {
                MainDb.UpdateWhileIfReplace("actors", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("actors", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("Genres", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("Genres", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("Regions", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("Regions", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("Languages", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("Languages", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("Directors", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("Directors", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("Writers", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("Writers", @" """, @""""); //去除逗号前的空格
                MainDb.UpdateWhileIfReplace("SubNames", @""" ", @""""); //去除逗号后的空格
                MainDb.UpdateWhileIfReplace("SubNames", @" """, @""""); //去除逗号前的空格
                PersonDb.UpdateWhileIfReplace("SubNames", @""" ", @""""); //去除逗号后的空格
                PersonDb.UpdateWhileIfReplace("SubNames", @" """, @""""); //去除逗号前的空格
            });
            // For each music row, Artists is filled by splitting Singer on "&", and an album is
            // then added from the row's Album value.
            KBFix(20220415, "音乐库歌手数组化，专辑表", () =>
            {
                MusicDb.TranInvoke(() =>
                {
                    MusicDb.ForEach(MusicDb.GetQueryable().Select(i => new Music()
                    {
                        ID = i.ID,
                        Singer = i.Singer,
                        Artists = i.Artists,
                        Album = i.Album
                    }), i =>
                    {
                        try
                        {
                            // Only "&" is passed as the separator here, unlike the other
                            // conversions, which use the helper's default separators.
                            i.Artists = ConvertHelper.StringSplitMultiCollection(i.Singer,new string[]{"&"});
                            MusicDb.GetUpdateable(i).UpdateColumns(p => new
                            {
                                Artists = p.Artists,
                            }).ExecuteCommand();
                        }
                        catch
                        {
                        }
                        // This is a separate try block, so the album is still inserted when the
                        // Artists update throws.
                        try
                        {
                            // Returning here leaves only this row's callback. Rows with an empty
                            // Album or one that reads "未知" add no album, but their Artists update
                            // has already run.
                            if (i.Album.IsNothing() || i.Album.Trim() == "未知")
                                return;
                            MusicDb.InsertAlbum(i);
                        }
                        catch
                        {
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Looks up kbNum in the Patch table. If it is found, the fix is skipped. Otherwise the
        /// Patch row is written before the action runs, and any exception from the action is
        /// discarded. A fix that fails part way is therefore still marked as applied and is never
        /// retried.
        /// </summary>
        private static void KBFix(int kbNum, string kbIntro, Action action)
        {
            if (MainDb.ORM.Queryable<Patch>().Where(i => i.KBNumber == kbNum).Any() == false)
            {
                MainDb.ORM.Insertable<Patch>(new Patch()
                {
                    KBNumber = kbNum,
                    KBIntro = kbIntro
                }).ExecuteCommand();
                try
                {
                    action.Invoke();
                }
                catch
                {
                }
            }
        }
    }
}
