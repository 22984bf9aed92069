/*
 * Builds the SqlSugar query for people from WhereObj, a free-text Keytword and the global private
 * lock. GetSugarQueryable joins every condition into one ExpressionableS builder and applies it to
 * a queryable from the person database, optionally ordered by ID. Name filtering is refused; free
 * text goes through Keytword, while Sex, Star, Profession and Region pieces split on a slash must
 * all match.
 */
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;
using System;

namespace eVideo.Server.QueryHelper
{
    public class QueryPersonHelper : QueryHelperBase<Models.Person>
    {
        public override ISugarQueryable<Models.Person> SugarQueryable => Db.PersonDb.GetQueryable();

        public string Keytword { get; set; }

        /// <summary>
        /// Keytword lives outside WhereObj, so it is cleared here; doing it before the base reset
        /// means anything reacting to the WhereObj change notification already sees the empty
        /// keyword.
        /// </summary>
        public override void ReSetWhere()
        {
            Keytword = "";
            base.ReSetWhere();
        }

        public override ISugarQueryable<Models.Person> GetSugarQueryable()
        {
            var wheres = new ExpressionableS<Models.Person>();
            wheres.And(i => i.ID > 0);
            wheres.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);
            wheres.AndIF(WhereObj.IsLove == true, i => i.IsLove == true);
            wheres.AndIF(Data.GlobalData.IsPrivateLock == false && WhereObj.IsPrivate == true, i => i.IsPrivate == true);

            // 搜索框
            if (!WhereObj.Name.IsNothing())
            {
                // Any non-empty WhereObj.Name makes the whole query fail, so callers must leave
                // Name empty and put search text in Keytword.
                throw new Exception("不支持这个哦~请使用keyword");
            }

            if (!string.IsNullOrWhiteSpace(Keytword))
            {
                // One OR group over Name, SubNames as text, Text, Region and Profession: a person
                // passes if any of them contains the keyword, and the group is ANDed with the
                // other conditions.
                var or = new Expressionable<Models.Person>();
                or.Or(i => i.Name.Contains(Keytword) || 
                i.SubNames.ToString().Contains(Keytword) ||
                i.Text.Contains(Keytword) || 
                i.Region.Contains(Keytword) ||
                i.Profession.Contains(Keytword));
                wheres.And(or.ToExpression());
            }

            if (!WhereObj.Sex.IsNothing())
            {
                var temp = WhereObj.Sex.StringSplitMultiArray(["/"]);
                // Each piece is ANDed, so a Sex of A/B keeps only people whose Sex contains both A
                // and B; the fields below work the same way.
                wheres.SetWheres(temp, (w, v) =>
                {
                    w.And(p => p.Sex.Contains(v));
                });
            }

            if (!WhereObj.Star.IsNothing())
            {
                var temp = WhereObj.Star.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, v) =>
                {
                    w.And(p => p.Star.Contains(v));
                });
            }

            if (!WhereObj.Profession.IsNothing())
            {
                var temp = WhereObj.Profession.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, v) =>
                {
                    w.And(p => p.Profession.Contains(v));
                });
            }

            if (!WhereObj.Region.IsNothing())
            {
                var temp = WhereObj.Region.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, v) =>
                {
                    w.And(p => p.Region.Contains(v));
                });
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
