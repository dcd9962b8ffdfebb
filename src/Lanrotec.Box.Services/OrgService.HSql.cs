/*
 * Reports each organization's storage space and fills in default quotas, using the HSQL query
 * builder and a bind context over Org and OrgSize. OrgsSpace left-joins OrgSize onto Org and
 * returns a paged result, optionally narrowed by a name prefix. SetSpaceSize runs in two steps: it
 * first inserts an OrgSize row for organizations that have none, and only if that succeeds does it
 * fill AllSize on rows where it is still null.
 */
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Core.Data;
using Lanrotec.Core.Web;
using Lanrotec.Box.Data;

namespace Lanrotec.Box.Services
{
    public class OrgService : ServiceBase
    {

        //空间分页
        #region
        /// <summary>
		/// 组织--空间管理
		/// </summary>
		public static PageResult OrgsSpace()
		{
			K k = null;
			HSQLContext hsql = HSQLContext.New;

			// The left join keeps organizations that have no OrgSize row, so they are listed too.
			hsql.From<Org>(a => a)

			.LeftJoin<OrgSize>(out k, (a, b) => a.OrgId == b.Org.Id).ScatteredSelect()
				.Select(a => new 
				{
					Org=new AttachedExpr(b=>new {b.Id,b.Name,b.SortCode}),
					AllSize=a.AllSize,
					UsedSize=a.UsedSize,
					CurnSize=a.CurnSize,
					SpaceRate=a.SpaceRate,
					AlarmRate=a.AlarmRate


				});

			// 如果有查询 语句
			if (Param.Has("filter"))
				hsql.Where(a => a.Like((Org k1) => k1.Name, prefix: Param["filter"]));

			return hsql.DoResult<PageResult>();

		}
        #endregion

        /// <summary>
        /// 设置空间大小
        /// </summary>
        public static  ActionResult SetSpaceSize()
        {
            ActionResult r;
            K k;

            HBindContext ctx = HBindContext.New;
            ctx.BindFrom<Org>(a=>a.Page(1, 10000).Select(b=>b.Id))
            .LeftJoin<OrgSize>(out k, (a, b) => a.Id == b.Org.Id).WhereNull(a => a.Id__)
            .BindInsert(a => new OrgSize()
            {
                Id = a.NewGuid(),
                Org = new OrgSize.EmbbedOrg(a.Id__),

                CurnSize = (long)Param["size"].ToDouble(0)
            });//id类型采用的即是guid
            r=ctx.DoResult();
            // r is replaced by the update's result, so the caller sees the outcome of the second
            // step whenever the insert succeeded.
            if(r.Success){
                HSQLContext ctx2 = HSQLContext.New;
                // Only the rows just made (no AllSize yet) get AllSize as CurnSize times 100, e.g.
                // 5000 becomes 500000; the quotas already set stay.
                ctx2.From<OrgSize>(a=>a).WhereNull(a => a.AllSize).Update(a=>new OrgSize(){AllSize=a.Round(a.Floor(a.CurnSize*100),0)});
                r=ctx2.DoResult();
            }
            return r;
        }

        /// <summary>
        /// 顶级单位
        /// </summary>
        public static Org TopOrg {
            get {
                // No value is cached, so each access runs a new query for the first Org whose
                // IsTop is 1.
                return LanrotecData.FindFirst<Org>("", new { IsTop = 1 });
            }
        }
    }
}
