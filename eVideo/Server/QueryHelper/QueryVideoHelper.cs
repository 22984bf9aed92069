/*
 * Turns the where-settings held on this helper and in the inherited WhereObj into one SqlSugar
 * filter over Video rows of the main database. GetSugarQueryable starts from an ID > 0 seed, adds
 * flag filters, an OR group of keywords and substring filters per field, and parses year and
 * rating text as ranges or single values. It then applies the filter to a new queryable and
 * optionally orders by ID. ReSetWhere clears the two local criteria before the base reset.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using SqlSugar;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace eVideo.Server.QueryHelper
{
    /// <summary>
    /// 本地数据库 顶级无where
    /// </summary>
    public class QueryVideoHelper : QueryHelperBase<Video>
    {
        /// <summary>
        /// Each read builds a new queryable from the main database ORM, so every GetSugarQueryable
        /// call starts without earlier Where clauses.
        /// </summary>
        public override ISugarQueryable<Video> SugarQueryable => Db.MainDb.ORM.Queryable<Video>();

        string _WhereVideoNumber;

        /// <summary>
        /// Where影片编号
        /// </summary>
        public string WhereVideoNumber
        {
            get { return _WhereVideoNumber; }
            set
            {
                // The value is stored before notifying so that listeners reading WhereVideoNumber
                // see the new text; ReSetWhere goes through this setter, so a reset is announced
                // too.
                _WhereVideoNumber = value;
                OnPropertyChanged(nameof(WhereVideoNumber));
            }
        }

        /// <summary>
        /// Where关键字
        /// </summary>
        public string WhereKeytword { get; set; }

        public override void ReSetWhere()
        {

            WhereVideoNumber = "";
            WhereKeytword = "";

            base.ReSetWhere();
        }

        public override ISugarQueryable<Video> GetSugarQueryable()
        {
            var exp = new ExpressionableS<Video>();
            // This seed condition holds for every row with a positive ID, so exp has at least one
            // condition even when no filter is set.
            exp.And(i => i.ID > 0);
            // While the private lock is on, private rows are excluded and the private-only filter
            // below is suppressed, so the two never apply together.
            exp.AndIF(GlobalData.IsPrivateLock, i => i.IsPrivate != true);
            exp.AndIF(WhereObj.IsLove == true, i => i.IsLove == true);
            exp.AndIF(WhereObj.IsSeen == true, i => i.IsSeen == false);
            exp.AndIF(WhereObj.IsPrivate == true && !GlobalData.IsPrivateLock, i => i.IsPrivate == true);

            if (!WhereKeytword.IsNothing())
            {

                // A separate Expressionable joins the keyword alternatives with Or, so a row
                // matches when any key appears in its name, path or sub-names. The whole group
                // then joins exp as a single And term.
                var whereKey = new Expressionable<Video>();

                var keys = ConvertHelper.StringSplitMultiArray(WhereKeytword);

                foreach (var item in keys)
                {
                    whereKey.Or(i => i.Name.Contains(item) || i.Path.Contains(item) || i.SubNames.ToString().Contains(item));
                }

                exp.And(whereKey.ToExpression());
            }

            if (!WhereObj.Type.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Type);

                // Each split value goes to a lambda that adds an And condition on the genres text.
                // The blocks below repeat this for actors, directors, regions, writers, languages,
                // text and group name.
                exp.SetWheres(types, (e, v) => e.And(i => i.Genres.ToString().Contains(v)));
            }

            if (!WhereObj.Stars.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Stars);

                exp.SetWheres(types, (e, v) => e.And(i => i.Actors.ToString().Contains(v)));
            }

            if (!WhereObj.Director.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Director);

                exp.SetWheres(types, (e, v) => e.And(i => i.Directors.ToString().Contains(v)));
            }

            if (!WhereObj.Region.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Region);

                exp.SetWheres(types, (e, v) => e.And(i => i.Regions.ToString().Contains(v)));
            }

            if (!WhereObj.Writer.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Writer);

                exp.SetWheres(types, (e, v) => e.And(i => i.Writers.ToString().Contains(v)));
            }

            if (!WhereObj.Language.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Language);

                exp.SetWheres(types, (e, v) => e.And(i => i.Languages.ToString().Contains(v)));
            }

            if (!WhereObj.Text.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.Text);

                exp.SetWheres(types, (e, v) => e.And(i => i.Text.ToString().Contains(v)));
            }

            if (!WhereObj.GroupName.IsNothing())
            {
                var types = ConvertHelper.StringSplitMultiArray(WhereObj.GroupName);

                exp.SetWheres(types, (e, v) => e.And(i => i.GroupName.ToString().Contains(v)));
            }

            if (!WhereObj.Year.IsNothing())
            {
                var tem = WhereObj.Year.Trim();

                // Two four-digit years joined by a hyphen form a range: "1990-2000" and
                // "2000-1990" both keep rows whose Year converts to an integer from 1990 to 2000.
                Match match = Regex.Match(tem, @"(\d{4})-(\d{4})");

                if (match.Success)
                {
                    int year1 = int.Parse(match.Groups[1].Value);
                    int year2 = int.Parse(match.Groups[2].Value);

                    if (year2 > year1)
                    {

                        exp.And(i => SqlFunc.ToInt32(i.Year) >= year1 && SqlFunc.ToInt32(i.Year) <= year2);
                    }
                    else if (year2 < year1)
                    {
                        exp.And(i => SqlFunc.ToInt32(i.Year) >= year2 && SqlFunc.ToInt32(i.Year) <= year1);
                    }
                    else
                    {
                        // Equal ends such as "2005-2005" fall back to a substring test on the Year
                        // text.
                        exp.And(i => i.Year.Contains(year1.ToString()) || i.Year.Contains(year2.ToString()));
                    }
                }
                else
                {
                    exp.And(i => i.Year.Contains(tem));
                }
            }

            if (!WhereVideoNumber.IsNothing())
            {
                var tem = WhereVideoNumber.Trim();

                // For "7.5-9", group 1 is "7.5" and group 2 is "9", which keeps ratings from 7.5
                // to 9 inclusive, whichever end comes first.
                Match match = Regex.Match(tem, @"(\d{1}\.*\d{0,1})-(\d{1,2}\.?\d{0,1})");

                if (match.Success)
                {
                    // When either end fails to parse, or both ends are equal as in "8-8", no
                    // rating condition is added.
                    if (double.TryParse(match.Groups[1].Value, out double rating1) && double.TryParse(match.Groups[2].Value, out double rating2))
                    {
                        if (rating2 > rating1)
                        {
                            exp.And(i => i.Rating >= rating1 && i.Rating <= rating2);
                        }
                        else if (rating2 < rating1)
                        {
                            exp.And(i => i.Rating >= rating2 && i.Rating <= rating1);
                        }

                    }

                }
                else
                {
                    // Text without a hyphenated pair, such as "8.5", is parsed as one number and
                    // matched exactly against Rating.
                    if (double.TryParse(tem, out var rating))
                    {
                        exp.And(i => i.Rating == rating);
                    }

                }
            }

            // The result is ordered by ID with the inherited OrderByType only when IsOrder is set;
            // otherwise it is returned unordered.
            if (IsOrder)
                return SugarQueryable.Where(exp.ToExpression()).OrderBy(i => i.ID, OrderByType);

            return SugarQueryable.Where(exp.ToExpression());
        }


    }
}
