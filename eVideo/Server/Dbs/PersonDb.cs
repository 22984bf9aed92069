/*
 * Looks up people by name or alias, creates them on demand, and can fill in unknown people from an
 * online scraper chosen by configuration. GetPersonIfNullWithScraper builds on GetPersonByName. It
 * first checks the database, then scrapes, then either adds the searched name to an existing
 * person's aliases or inserts the scraped person. In both cases it downloads a poster, and it
 * finally falls back to inserting a person with only the name. Deleting a person removes the
 * per-ID poster file before the row.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using eVideo.Tools;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using System;
using System.IO;
using System.Linq;

namespace eVideo.Server.Dbs
{
    public class PersonDb : SqlSugarDbAbstract<Person>
    {
        public override string DbFileName => "person";
        public PersonDb() : base(false)
        {
        }

        /// <summary>
        /// 根据名字查询Person 
        /// </summary>
        /// <param name="autoInsertNewPerson">如果数据库中没有则新增一条Person并更新</param>
        /// <param name="defaultProfession">如果有新增则使用该职业</param>
        public Person GetPersonByName(string name, bool autoInsertNewPerson,string defaultProfession = "演员")
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            name = name.Trim();
            // An alias is matched as a whole quoted entry in the stored SubNames text.
            var subname = $"\"{name}\"";
            // The main name is compared case-insensitively, while aliases must match exactly. The
            // first matching row wins.
            var person = this.GetQueryable().Where(a => a.Name.ToLower().Equals(name.ToLower()) || a.SubNames.ToString().Contains(subname)).First();
            if (person == null)
            {
                if (!autoInsertNewPerson) return null;
                // The default profession is applied only to a newly inserted person.
                person = GetInsertable(new Person() { Name = name, Profession = defaultProfession }).ExecuteReturnEntity();
            }
            return person;

        }


        /// <summary>
        /// 通过名字找人，如果没有则查询该人，找不到再返回新创建的数据库对象
        /// </summary>
        public Person GetPersonIfNullWithScraper(string name)
        {
            // The name must not be null here, because Trim would throw, unlike GetPersonByName,
            // which returns null for blank names.
            name = name.Trim();

            var person = GetPersonByName(name, false);

            // Scraping happens only when the person is not in the database and auto-scraping is
            // enabled in the config.
            if (person == null && GlobalData.Config.IsAutoGuaXiaoPerson)
            {
                // TMDb stays the provider for any configured mode not listed below.
                var mode = ScraperLib.Model.Enums.ScraperServerProvider.TMDb;

                switch (GlobalData.Config.AutoGuaXiaoPersonMode)
                {
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.DouBan:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.DouBan;
                        break;
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.Tian:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.TianApi;
                        break;
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.So360:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.So360;
                        break;
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.TMDB:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.TMDb;
                        break;
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.MiNi4k:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.MiNi4k;
                        break;
                    case Data.Enum.Base.AutoGuaXiaoPersonMode.BaiDuBaiKe:
                        mode = ScraperLib.Model.Enums.ScraperServerProvider.BaiDuBaiKe;
                        break;
                    default:
                        break;
                }

                var serverPerson = ScraperPersonHelper.ScraperPerson(name, mode, true);

                if (serverPerson != null)
                {
                    // The scraper may return a canonical name that differs from the searched one,
                    // so the database is checked again under that name.
                    person = GetPersonByName(serverPerson.Name, false);

                    if (person != null)
                    {
                        //现有的
                        if (person.Name != name && !person.SubNames.Contains(name))
                        {
                            person.SubNames.Add(name);
                        }
                        // Only the SubNames column is written, even when no alias was added.
                        GetUpdateable(person).UpdateColumns(i => new
                        {
                            SubNames = i.SubNames
                        }).ExecuteCommand();

                        // A poster is downloaded only when the person has no local image file. A
                        // copy is then saved to the per-ID poster path through Skia, compressed if
                        // IsZipCover is set.
                        if (!File.Exists(person.Image))
                        {
                            string str;
                            if (ImageHelper.TryDownLoadImage(serverPerson.Image, out str))
                            {
                                person.Image = str;

                                if (File.Exists(person.Image))
                                {
                                    ImageHelper.SaveToSkia(person.Image, AppPathInfo.GetPersonItemPosterPathByID(person.ID), GlobalData.Config.IsZipCover, false);
                                }

                            }
                        }


                    }
                    else
                    {

                        if (serverPerson.Name != name && !serverPerson.SubNames.Contains(name.Trim()))
                        {
                            serverPerson.SubNames.Add(name.Trim());
                        }


                        // The scraped image reference is kept so it can be downloaded after the
                        // insert has assigned the ID used for the poster path.
                        string oldPic = serverPerson.Image;

                        person = GetInsertable(serverPerson).ExecuteReturnEntity();
                        string str;
                        if (ImageHelper.TryDownLoadImage(oldPic, out str))
                        {

                            // The local image path is set on the returned object only; this method
                            // does not write it back to the row.
                            person.Image = str;

                            if (File.Exists(person.Image))
                            {
                                ImageHelper.SaveToSkia(person.Image, AppPathInfo.GetPersonItemPosterPathByID(person.ID), GlobalData.Config.IsZipCover, false);
                            }
                        }
                    }

                    // Refreshes the movie details page with the merged or inserted person.
                    Person.UpdateUIMovieDetailsPage(person);
                }



            }

            // When scraping is off, finds nothing, or cannot be matched, a person with only the
            // trimmed name is inserted and returned, so the result is never null.
            return person is null ? GetInsertable(new Person() { Name = name }).ExecuteReturnEntity() : person;
        }


       


        /// <summary>
        /// 删除人物并删除相关联的数据
        /// </summary>
        public bool DeletePersonAndData(Person person)
        {
            // Poster file errors are ignored so that the row is still deleted.
            string personPosterPath = AppPathInfo.GetPersonItemPosterPathByID(person.ID);

            if(File.Exists(personPosterPath))
            {
                try
                {
                    File.Delete(personPosterPath);
                }
                catch
                {

                }

            
            }

            // Returns false when no row with this ID was deleted.
            if (GetDeleteable().Where(i => i.ID == person.ID).ExecuteCommand() <= 0) return false;

            return true;
        }
    }
}
