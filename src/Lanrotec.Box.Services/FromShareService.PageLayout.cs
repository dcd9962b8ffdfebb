/*
 * Builds the share-management page layout (a title, two toolbar buttons and seven columns) inside
 * a builder lambda passed to the inherited PageData overload.
 */
using Lanrotec.Box.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using System.Web;
using Lanrotec.Box.FileConverters.Document;
using System.Security.Cryptography;

namespace Lanrotec.Box.Services
{
    public class FromShareService:ServiceBase
    {
        public static PageResult PageData()
        {
            // The builder never reads its argument q, so every call produces the same layout.
            return PageData(q=>{
                var result = new PageResult();
                result.Title = "分享管理";

                result.AddToolButton(new ToolButtonInfo { ID = "Appoint", Name = "指派人员" });
                result.AddToolButton(new ToolButtonInfo { ID = "Self", Name = "设置自己" });
                // Each column pairs a header label with a data field name, uses the default column
                // type and is 120 wide.
                result.AddColumn("文件ID", "ID", null, ColumnType.Default, 120);
                result.AddColumn("文件编码", "Code", null, ColumnType.Default, 120);
                result.AddColumn("文件名称", "Name", null, ColumnType.Default, 120);

                result.AddColumn("数量", "Count", null, ColumnType.Default, 120);
                result.AddColumn("已接受", "RecivedCount", null, ColumnType.Default, 120);

                result.AddColumn("文件类型", "Extension", null, ColumnType.Default, 120);

                result.AddColumn("条目创建时间", "CreationTime", null, ColumnType.Default, 120);



                // The filled result goes back to the enclosing PageData call.
                return result;
                });
        }
    }
}
