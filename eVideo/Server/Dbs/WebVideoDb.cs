/*
 * Stores web video entries. Deleting one also removes its poster file, named by the entry's ID,
 * and ignores any file error before deleting the row.
 */
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.Server.Models.Abstract;

namespace eVideo.Server.Dbs
{
    public class WebVideoDb : SqlSugarDbAbstract<WebVideo>
    {
        public override string DbFileName => "webvideo";

        public readonly object locker = new object();
        public WebVideoDb():base(false)
        {
           
        }

        
        public override bool Delete(WebVideo obj)
        {
            try
            {
                System.IO.File.Delete(AppPathInfo.GetWebVideoItemPosterPathByID(obj.ID));
            }
            catch
            {

            }

            return base.Delete(obj);
        }
    }
}
