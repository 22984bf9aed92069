/*
 * Builds the SqlSugar query for series from the main database, applying the private lock, the
 * IsLove and IsPrivate flags and an optional name filter, then ordering by ID when IsOrder is set.
 */
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;

namespace eVideo.Server.QueryHelper
{
    public class QuerySeriesHelper : QueryHelperBase<Series>
    {
        public override ISugarQueryable<Series> SugarQueryable => Db.MainDb.ORM.Queryable<Models.Series>();

        public override ISugarQueryable<Series> GetSugarQueryable()
        {
            var wheres = new ExpressionableS<Series>();

            wheres.And(i => i.ID > 0);
            wheres.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);
            wheres.AndIF(WhereObj.IsLove == true, i => i.IsLove == true);
            wheres.AndIF(Data.GlobalData.IsPrivateLock == false && WhereObj.IsPrivate == true, i => i.IsPrivate == true);
            if (!WhereObj.Name.IsNothing())
            {
                var _or = new Expressionable<Series>();
                // Pieces of Name are ORed, so a series passes if its Name contains any of them;
                // StringSplitMultiArray is called with no separators here, and the group is then
                // ANDed with the flag filters.
                foreach (var item in WhereObj.Name.StringSplitMultiArray([]))
                {
                    _or.Or(i => i.Name.Contains(item));
                }

                wheres.And(_or.ToExpression());
            }


            if (IsOrder)
            {
                return base.GetSugarQueryable().Where(wheres.ToExpression()).OrderBy(i => i.ID, OrderByType);
            }
            else
            {
                return base.GetSugarQueryable().Where(wheres.ToExpression());
            }
        }
    }
}
