/*
 * Stores book records, and when a book is deleted, removes its poster file before deleting the
 * record.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;
using SqlSugar;
using System.Collections.Concurrent;

namespace eVideo.Server.Dbs
{
    public class BookDb : SqlSugarDbAbstract<Book>
    {
        public readonly object locker = new object();

        public BookDb() : base(false)
        {
        }

        public override string DbFileName => @"book";

        public override bool Delete(Book obj)
        {
            try
            {
                // A missing or locked poster file must not stop the row removal, so any failure
                // here is swallowed.
                System.IO.File.Delete(Data.AppPathInfo.GetBookItemPosterPathByID(obj.ID));
            }
            catch
            {

            }
            return base.Delete(obj);
        }
    }
}
