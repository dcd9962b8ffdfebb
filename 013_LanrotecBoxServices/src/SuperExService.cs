using Lanrotec.Core.Web;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.FileConverters;
using System.Web;
using Lanrotec.Core;

namespace Lanrotec.Box.Services
{
    public class SuperExService:ServiceBase
    {
        public static ActionResult Delete()
        {
            // The primary key comes from the request parameter "id", so the call fails or deletes
            // nothing when the client omits it.
            Command c = new Command("DelteByPk", Mod);
            c.AddParama("id", null);
            return c.DoResult();
        }

        public static ActionResult Save()
        {
            Command c = CreateSaveExCommand("saveSuperES");

            return c.DoResult();
        }

        public static ActionResult GetById()
        {
            Command c = new Command("GetDTOByPk", Mod);
            c.AddParama("id", null);
            return c.DoResult();
        }

        
        /// <summary>
        /// 页面分页
        /// </summary>
        public static PageResult PageData()
        {
            Command c = new Command("pageData", Mod);
            // Page index and size are read as integers from the request before the paged query
            // runs.
            c.Param.IntParam("pageIndex");
            c.Param.IntParam("pageSize");
            
            return c.DoResult<PageResult>();
        }

       
        static string nearestLoc;

        static double personCount;

        public static void RenderToPage()
        {

            SuperEx se = LanrotecData.GetDTOByPk<SuperEx>(Param["id"]);

            // nearestLoc is never assigned here, so the output ends with an empty value unless it
            // is set elsewhere.
            HttpContext.Current.Response.Write(se.Id + "处理完毕不过不保存到数据库，离最近的人为：" + nearestLoc);
        }

        /// <summary>
        /// 压力测试
        /// </summary>
        static SuperExService()
        {
            // Runs once per AppDomain before any static member is used.
            personCount = 10;
        }
    }
}
