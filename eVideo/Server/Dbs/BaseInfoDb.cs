/*
 * Gives read access to a reference SQLite database of country codes, languages, ISO 3166 and ISO
 * 639 entries, video genres and cities. A field initializer builds the connection scope, and the
 * constructor seeds missing tables through it. Each getter then runs a single-row query on that
 * same scope, using a filter expression supplied by the caller.
 */
using eVideo.Server.Models.BaseInfo;
using SqlSugar;
using System;
using System.Linq.Expressions;

namespace eVideo.Server.Dbs
{
    public class BaseInfoDb
    {
        public BaseInfoDb()
        {
            // 程序不附带 BaseInfo.db：没有数据时建表并写入常用对照数据
            BaseInfoSeed.EnsureCreated(ORM);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this scope already exists when
        /// the seed call uses it. Connections close after each operation, and table keys come from
        /// attributes on the model classes.
        /// </summary>
        private SqlSugarScope _ORM = new SqlSugarScope(new ConnectionConfig()
        {
            ConnectionString = $"DataSource={Data.AppPathInfo.GetLocalBaseInfoDB()}",
            DbType = DbType.Sqlite,
            IsAutoCloseConnection = true,
            InitKeyType = InitKeyType.Attribute
        },
            config =>
            {

            });

        /// <summary>
        /// Replacing the scope sends all later queries to the new one, but seeding only ran against
        /// the scope that existed at construction.
        /// </summary>
        public SqlSugarScope ORM
        {
            get
            {
                return _ORM;
            }
            set
            {
                _ORM = value;
            }
        }


        public eVideo.Server.Models.BaseInfo.CountryCode GetCountryCode(Expression<Func<eVideo.Server.Models.BaseInfo.CountryCode, bool>> where)
        {
            // SqlSugar translates the filter into SQL, and no ordering is applied. When several
            // rows match, only one row comes back, for example from a filter on a shared prefix.
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.CountryCode>().Where(where).First();
        }


        public eVideo.Server.Models.BaseInfo.Language GetLanguage(Expression<Func<eVideo.Server.Models.BaseInfo.Language, bool>> where)
        {
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.Language>().Where(where).First();
        }

        public eVideo.Server.Models.BaseInfo.ISO3166 GetISO3166(Expression<Func<eVideo.Server.Models.BaseInfo.ISO3166, bool>> where)
        {
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.ISO3166>().Where(where).First();
        }

        public eVideo.Server.Models.BaseInfo.ISO639 GetISO639(Expression<Func<eVideo.Server.Models.BaseInfo.ISO639, bool>> where)
        {
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.ISO639>().Where(where).First();
        }

        public eVideo.Server.Models.BaseInfo.VideoGenre GetVideoGenre(Expression<Func<eVideo.Server.Models.BaseInfo.VideoGenre, bool>> where)
        {
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.VideoGenre>().Where(where).First();
        }

        public eVideo.Server.Models.BaseInfo.City GetCity(Expression<Func<eVideo.Server.Models.BaseInfo.City, bool>> where)
        {
            return ORM.Queryable<eVideo.Server.Models.BaseInfo.City>().Where(where).First();
        }
    }
}
