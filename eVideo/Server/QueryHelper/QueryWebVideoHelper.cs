/*
 * Builds a SqlSugar filter over WebVideo rows from the helper's episode key and the inherited
 * WhereObj criteria, and applies it to the queryable returned by the base GetSugarQueryable.
 * Filtering starts from an ID > 0 seed, then applies privacy and favourite flags, then
 * '/'-separated terms for title or episodes, genre and intro, with optional ordering by ID.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;
using System;
using System.Linq;

namespace eVideo.Server.QueryHelper
{
    /// <summary>
    /// 本地数据库 顶级无where
    /// </summary>
    public class QueryWebVideoHelper : QueryHelperBase<WebVideo>
    {
        public override ISugarQueryable<WebVideo> SugarQueryable => Db.WebVideoDb.ORM.Queryable<WebVideo>();

        public string WhereEpisodesKey { get; set; }

        public override void ReSetWhere()
        {
            WhereEpisodesKey = "";

            base.ReSetWhere();
        }

        public override ISugarQueryable<WebVideo> GetSugarQueryable()
        {

            var exp = new ExpressionableS<WebVideo>();
            exp.And(i => i.ID > 0);
            exp.AndIF(GlobalData.IsPrivateLock, i => i.IsPrivate != true);
            exp.AndIF(WhereObj.IsLove == true, i => i.IsLove == true);
            // When the private lock is on, private rows are excluded and this private-only filter
            // is skipped, so the two conditions never combine.
            exp.AndIF(!GlobalData.IsPrivateLock && WhereObj.IsPrivate == true, i => i.IsPrivate == true);

            if (!WhereEpisodesKey.IsNothing())
            {
                // The input is split on '/', and the lambda adds an And condition for each piece,
                // requiring that piece in the title or in the episodes text.
                exp.SetWheres(ConvertHelper.StringSplitMultiArray(WhereEpisodesKey, "/"), (o, v) => o.And(i => i.Title.Contains(v) || i.Episodes.ToString().Contains(v)));
            }

            if (!WhereObj.Genre.IsNothing())
            {
                exp.SetWheres(ConvertHelper.StringSplitMultiArray(WhereObj.Genre, "/"), (o, v) => o.And(i => i.Genre.Contains(v)));
            }
            if (!WhereObj.Intro.IsNothing())
            {
                exp.SetWheres(ConvertHelper.StringSplitMultiArray(WhereObj.Intro, "/"), (o, v) => o.And(i => i.Intro.Contains(v)));
            }

            if (IsOrder)
                return base.GetSugarQueryable().Where(exp.ToExpression()).OrderBy(i => i.ID, OrderByType);

            return base.GetSugarQueryable().Where(exp.ToExpression());
        }

    }
}
