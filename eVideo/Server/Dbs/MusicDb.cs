/*
 * Stores music records in a SqlSugar database named "music" and keeps an Album table in the same
 * database. Updates to a music row either write only LastWriteTime or overwrite the whole row with
 * metadata read again from the file. Song-list lookups branch on one reserved title, which selects
 * loved tracks; any other list matches on its Guid. Album lookups match by title and by artist
 * names wrapped in double quotes inside the stored Artists text, so a name does not match as part
 * of a longer quoted name.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using eVideo.Tools.Extension;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace eVideo.Server.Dbs
{
    public class MusicDb : SqlSugarDbAbstract<Models.Music>
    {
        public override string DbFileName => "music";


        public MusicDb() : base(false)
        {
            // Creates the Album table next to the Music table so the album helpers below can query
            // it.
            ORM.CodeFirst.InitTables(typeof(Models.Album));
        }
        /// <summary>
        /// 更新文件最后修改时间
        /// </summary>
        /// <returns>成功返回true反之返回false</returns>
        public bool UpdateMusicWithLastWriteTime(Music music)
        {
            // Returns false before any database work when the music is null or its file no longer
            // exists.
            if (music == null || !File.Exists(music.Path)) return false;
            FileInfo fileInfo = new FileInfo(music.Path);
            music.LastWriteTime = fileInfo.LastWriteTime;
            // Writes only the LastWriteTime column for the row with this ID; zero affected rows,
            // for example when the ID is not stored, gives false.
            if (GetUpdateable(music).UpdateColumns(it => new
            {
                LastWriteTime = it.LastWriteTime
            }).Where(it => it.ID == music.ID).ExecuteCommand() <= 0) return false;
            return true;
        }
        /// <summary>
        /// 更新重新获取文件信息
        /// </summary>
        /// <param name="oldMusic">旧的Music对象</param>
        /// <returns>成功返回true反之返回false</returns>
        public bool UpdateReGetFileInfo(Music oldMusic)
        {
            try
            {
                // Any exception from reading the file or running the update is printed and ends in
                // the false below.
                var newMusic = eVideo.MediaCenter.MusicCenter.GetMusicByFile(oldMusic.Path);
                // Copying the old ID makes the full-row update overwrite the existing record
                // instead of targeting a new one.
                newMusic.ID = oldMusic.ID;
                return GetUpdateable(newMusic).ExecuteCommand() > 0;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return false;

        }

        /// <summary>
        /// 通过SongList获取相关Music列表
        /// </summary>
        public List<Music> GetSongListMusicList(eVideo.Data.Model.SongList songList)
        {
            // The reserved title means the loved tracks rather than a Guid match; both branches
            // list the highest ID first.
            if(songList.Title == "我的最爱")
            {
                return GetQueryable().Where(i => i.IsLove == true).OrderBy(i => i.ID, SqlSugar.OrderByType.Desc).ToList();
            }
            else
            {
                return GetQueryable().Where(i => i.SongListColleciton.Contains(songList.Guid)).OrderBy(i => i.ID, SqlSugar.OrderByType.Desc).ToList();
            }
           
        }

   

      /// <summary>
      /// Uses the same branching as GetSongListMusicList but only checks whether any row matches.
      /// </summary>
      public bool IsMusicDbHaveSongList(eVideo.Data.Model.SongList songList)
        {
            if (songList.Title == "我的最爱")
            {
                return GetQueryable().Where(i => i.IsLove == true).Any();
            }
            else
            {
               return GetQueryable().Where(i => i.SongListColleciton.Contains(songList.Guid)).Any();
            }
        }

        /// <summary>
        /// 获取音乐数量
        /// </summary>
        public int GetMusicCount()
        {
            return GetQueryable().Count();
        }

        #region Album 

        public SqlSugar.ISugarQueryable<Album> GetQueryableAlbum()
        {
           return ORM.Queryable<Album>();
        }

        public SqlSugar.IInsertable<Album> GetInsertableAlbum(Album album)
        {
            return ORM.Insertable(album);
        }
        public SqlSugar.IDeleteable<Album> GetDeleteableAlbum(Album album)
        {
            return ORM.Deleteable(album);
        }

        public SqlSugar.IUpdateable<Album> GetUpdateableAlbum(Album album)
        {
            return ORM.Updateable(album);
        }
        public SqlSugar.IStorageable<Album> GetStorageableAlbum(Album album)
        {
            return ORM.Storageable(album);
        }

      


        /// <summary>
        /// 通过Music对象 查出专辑信息
        /// </summary>
        internal Album GetAlbum(Music music)
        {
			if (music == null) return null;
			if (music.Album.IsNothing()) return null;
			// Only the stored title is trimmed here, so music.Album must already be trimmed to
			// match.
			var query =  GetQueryableAlbum().Where(i => i.Title.Trim().Equals(music.Album));
			// Each artist adds an OR clause, so an album matches if any one of the music's artists
			// appears in its Artists text.
			if (music.Artists.Any())
			{
				SqlSugar.Expressionable<Album> expressionable = new SqlSugar.Expressionable<Album>();
				foreach (var item in music.Artists)
				{
					string writeName = $"\"{item.Trim()}\"";
					expressionable.Or(i => i.Artists.ToString().Contains(writeName));
				}

				return query.Where(expressionable.ToExpression()).First();
			}
			else
			{
			   return query.First();

			}

        }

        public SqlSugar.ISugarQueryable<Album> GetAlbumsQueryableByPersonName(string mainName, string[] subName)
        {
           
            // Returns null instead of a query for a blank main name, so callers must check for
            // null.
            if (string.IsNullOrWhiteSpace(mainName)) return null;

            var exp = new SqlSugar.Expressionable<Album>();
            // Blank sub names are skipped. The main name and each sub name become OR clauses, e.g.
            // "A" plus ["B", " "] gives two clauses, "A" or "B".
            if (subName != null && subName.Any())
            {
                var or = new SqlSugar.Expressionable<Album>();

                List<string> allnames = new List<string> { mainName.Trim() };

                foreach (var item in subName)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                        allnames.Add(item.Trim());
                }

                foreach (var item in allnames)
                {
                    or.Or(GetExp(item));
                }

                exp.And(or.ToExpression());
            }
            else
            {
                exp.And(GetExp(mainName));
            }

            var list = ORM.Queryable<Album>().Where(exp.ToExpression()).OrderBy(i => i.Artists, SqlSugar.OrderByType.Asc);

                return list;
        }


        /// <summary>
        /// Wrapping the trimmed name in quotes makes "Li" search for "\"Li\"", which is not found
        /// inside "\"Lisa\"".
        /// </summary>
        System.Linq.Expressions.Expression<Func<Album, bool>> GetExp(string name)
        {
            string whereName = $"\"{name.Trim()}\"";
            return i => i.Artists.ToString().Contains(whereName);
        }

        internal Album InsertAlbum(Music music)
        {
            try
            {
               
                if (music.Album.IsNothing())
                {
                    return null;
                }
				// The lookup compares Title exactly without trimming, while new albums are stored
				// with a trimmed title.
				Album album = GetQueryableAlbum().First(a => a.Title == music.Album);
				if (album == null)
				{
					var newAlbum = new Album()
					{
						Title = music.Album.Trim()
					};

					// A null artist list becomes an empty collection, so later Contains and Add
					// calls on Artists have a collection to work on.
					newAlbum.Artists = music.Artists ?? new System.Collections.ObjectModel.ObservableCollection<string>();

					// The "N" format gives 32 hex digits with no hyphens.
					newAlbum.Guid = Guid.NewGuid().ToString("N");
					album = GetInsertableAlbum(newAlbum).ExecuteReturnEntity();
					return album;
				}
                else
                {
                    // For an existing album, trimmed artists not yet listed are added and saved.
                    // The album is returned only when something was added; otherwise, or after an
                    // exception, the method returns null.
                    bool isNeedUpdate = false;

                    if (music.Artists != null && music.Artists.Any())
                    {
                        foreach (var item in music.Artists)
                        {
                            if (!album.Artists.Contains(item.Trim()))
                            {
                                album.Artists.Add(item.Trim());
                                isNeedUpdate = true;
                            }

                        }

                        if(isNeedUpdate)
                        {
                            GetUpdateableAlbum(album).ExecuteCommand();

                            return album;
                        }
                    }

                }
              
            }
            catch
            {

            }

            return null;

        }

      

        /// <summary>
        /// 删除Album
        /// </summary>
        internal void DeleteAlbum(Album currentAlbum)
        {
            // The row is deleted before the poster file, and exceptions from either step are
            // swallowed; if the row delete throws, the file delete is not attempted.
            try
            {
                GetDeleteableAlbum(currentAlbum).ExecuteCommand();
                File.Delete(AppPathInfo.GetAlbumPoster(currentAlbum));
            }
            catch
            {

            }
        }


        #endregion Album
    }
}
