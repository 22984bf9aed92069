/*
 * Builds the SqlSugar query for books from WhereObj, the global private lock and the ordering
 * settings inherited from QueryHelperBase. GetSugarQueryable gathers every condition into one
 * ExpressionableS builder and applies the combined expression to the queryable from the base
 * class, adding an ID ordering when IsOrder is set. Text filters are split on a slash, and each
 * piece becomes a Contains test.
 */
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;
using System.Linq;

namespace eVideo.Server.QueryHelper
{
    public class QueryBookHelper : QueryHelperBase<Models.Book>
    {
        /// <summary>
        /// Reached through base.GetSugarQueryable; each access asks the book database's ORM for a
        /// new queryable, so filters from one call do not carry into the next.
        /// </summary>
        public override ISugarQueryable<Models.Book> SugarQueryable => Db.BookDb.ORM.Queryable<Models.Book>();
        public override ISugarQueryable<Models.Book> GetSugarQueryable()
        {
            var wheres = new ExpressionableS<Models.Book>();
            // An always-true seed, so the builder holds a condition even when no filter is set and
            // later And calls have something to join to.
            wheres.And(i => i.ID > 0);
            // With the private lock on, private books are hidden whatever WhereObj asks; only with
            // the lock off does WhereObj.IsPrivate narrow the result to private books.
            wheres.AndIF(Data.GlobalData.IsPrivateLock, i => i.IsPrivate != true);
            wheres.AndIF(WhereObj.IsLove == true, i => i.IsLove == true);
            wheres.AndIF(Data.GlobalData.IsPrivateLock == false && WhereObj.IsPrivate == true, i => i.IsPrivate == true);

            if (!WhereObj.Title.IsNothing())
            {
                // Title, SubTitle and Path pieces are ORed in this separate builder, so a book
                // passes if any piece appears in any of those fields, and the group is then ANDed
                // into the main conditions. SubTitle and Path are only read when Title is set,
                // because they sit inside this block.
                var titleWhere = new ExpressionableS<Models.Book>();

                var temp = WhereObj.Title.StringSplitMultiArray(["/"]);
                titleWhere.SetWheresIf(temp is not null && temp.Any(), temp, (_, i) =>
                {
                    titleWhere.Or(m => m.Title.Contains(i));
                });

                if (!WhereObj.SubTitle.IsNothing())
                {
                    temp = WhereObj.SubTitle.StringSplitMultiArray(["/"]);
                    titleWhere.SetWheresIf(temp is not null && temp.Any(), temp, (_, i) =>
                    {
                        titleWhere.Or(m => m.SubTitle.Contains(i));
                    });
                }
                if (!WhereObj.Path.IsNothing())
                {
                    temp = WhereObj.Path.StringSplitMultiArray(["/"]);
                    titleWhere.SetWheresIf(temp is not null && temp.Any(), temp, (_, i) =>
                    {
                        titleWhere.Or(m => m.Path.Contains(i));
                    });
                }

                wheres.And(titleWhere.ToExpression());
            }

            if (!WhereObj.Genre.IsNothing())
            {
                // Unlike the title group, each piece is ANDed: a Genre of A/B keeps only books
                // whose Genre contains both A and B, and the same holds for the fields below.
                var temp = WhereObj.Genre.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Genre.Contains(i));
                });
            }

            if (!WhereObj.Author.IsNothing())
            {
                var temp = WhereObj.Author.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Author.Contains(i));
                });
            }

            if (!WhereObj.Translator.IsNothing())
            {
                var temp = WhereObj.Translator.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Translator.Contains(i));
                });
            }

            if (!WhereObj.Press.IsNothing())
            {
                var temp = WhereObj.Press.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Press.Contains(i));
                });
            }

            if (!WhereObj.Language.IsNothing())
            {
                var temp = WhereObj.Language.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Language.Contains(i));
                });
            }

            if (!WhereObj.Intro.IsNothing())
            {
                var temp = WhereObj.Intro.StringSplitMultiArray(["/"]);
                wheres.SetWheres(temp, (w, i) =>
                {
                    w.And(m => m.Intro.Contains(i));
                });
            }

            // 年代
            wheres.AndIF(WhereObj.Year > 0, i => i.Year == WhereObj.Year);
            // 评分
            wheres.AndIF(WhereObj.Rating > 0, i => i.Rating >= WhereObj.Rating && i.Rating <= WhereObj.Rating);



            // Ordering is by ID only, in the direction held in OrderByType; without IsOrder no
            // ordering is added.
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
