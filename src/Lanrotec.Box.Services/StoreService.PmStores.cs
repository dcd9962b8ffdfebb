/*
 * Pages, saves and deletes store rows in pm_stores. PageData builds a SQL Server or non-SQL Server
 * paging query from request values, optionally adding extension fields for a customer type, a mark
 * filter and an arrears sum. Save inserts or updates one store, replaces its mark links when m_id
 * is posted, and writes one pm_p_defines row of type 3 for each posted store column. It works from
 * the posted s_id: 0 means insert, and the new id is read back afterwards. Delete removes a single
 * store row by s_id inside a transaction.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Models;
using Lanrotec.Box.Models;
using Lanrotec.Box.Panda.TalreRex.IIS;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using Lanrotec.Core.Utils;
using System;
using System.Data;
using System.Linq;

namespace Lanrotec.Box.Services
{
    public class StoreService : ServiceBase
    {
        public static PageResult PageData()
        {
            // This connection serves only the customer-type lookup below.
            Conn escape_string_conn = Db.SelectIf(UserInfo.IsCustomer, "pm_stores", "s_id");
            var loadstr = MyRequest.RequestString("load");
            string p_id = MyRequest.RequestString("p_id");
            DataTable dataTable = Db.Table("pm_stores");
            // Falls back to "s_id desc" as the sort.
            string sort = dataTable.Sort("s_id desc");
            // 扩展字段
            string extendsFields = "";
            long cid = MyRequest.RequestLong("c_id");
            // Extension fields are added only when c_id is positive and that type has
            // _extends_fields set; the text goes into slot {3} of the query.
            if (cid > 0)
            {
                pm_customers_type customers_Type = escape_string_conn.Single<pm_customers_type>("select * from pm_customers_type where c_id = @0", new object[] { cid });
                if (customers_Type != null && !string.IsNullOrEmpty(customers_Type._extends_fields))
                {

                    using (PeopleDB pdb = new PeopleDB())
                    {
                        extendsFields = pdb.Pm_CustomerExtBiz.GetQueryExtendFields(customers_Type, p_id, "pm_stores", "s_id");
                    }
                }
            } 
            // Keeps rows whose m_id is linked in pm_stores_marks to any store id passed in "load".
            // An empty "load" or a true "isTask" removes the filter.
            var loadFilter = " where m_id in (select m_id from pm_stores_marks where s_id in (" + _Validate.Int(loadstr) + "))";
            if (loadstr.IsNullOrEmpty())
            {
                loadFilter = "";
            }
            if (MyRequest.RequestBool("isTask"))
            {
                loadFilter = "";
            } 
            int total = 0;
            DataTable dataTable2;
            // The arrears total is fetched first as a separate query. Its currency-formatted value
            // then becomes the select list text in {8}, so this branch selects that value instead
            // of a.*.
            if (MyRequest.RequestBool("isSum"))
            {
                Conn conn =Db.SelectIf(UserInfo.IsCustomer, "pm_accounts a", "a.a_id");
                      // On sqlsrv, {0} becomes "top n" (n = start + limit) and the sort moves to {7} with
                      // the alias; on other engines {0} is SQL_CALC_FOUND_ROWS and the unaliased
                      // sort goes in {6}.
                      string query = string.Format("select {0} {8} from {1}{2} {3} {4} {5} {6} {7}"
                , conn.EngineName == "sqlsrv" ? "top " + (MyRequest.RequestInt("start", 0) + MyRequest.RequestInt("limit", 20)) : "SQL_CALC_FOUND_ROWS"
                , "pm_stores a", loadFilter, extendsFields, "", ""
                , conn.EngineName == "sqlsrv" ? "" : sort, conn.EngineName == "sqlsrv" ? dataTable.Sort("a.s_id desc") : ""
                , Db.Result<object>("select sum(arears) from (select  arears = (select ABS(sum(f_money)))  from         pm_stores store         left join pm_finances finance on store.s_id = finance.s_id         left join pm_finances_types type on finance.ft_id = type.ft_id         where (type.ft_is_arrears = 1) and finance.s_id =store.s_id and f_audit = 1)a").ToCurrency(0, 0)
                );
                dataTable2 = conn.GetDataTable(query);
                if (MyRequest.RequestBool("withExtend"))
                {
                    // With withExtend, the total is limit plus the returned row count. For
                    // example, limit 20 with 20 rows gives 40, and FOUND_ROWS is not queried.
                    return new PageResult(dataTable2, MyRequest.RequestInt("limit", 20) + dataTable2.Rows.Count);
                }
                // FOUND_ROWS is read on the same connection right after the query, so it reports
                // the count captured by SQL_CALC_FOUND_ROWS.
                total = conn.ExecuteScalar("select FOUND_ROWS()").ToInt(0);
            }
            else
            {
                // Same query shape as the sum branch, but it selects a.* and uses the Db.SingleIf
                // connection.
                Conn conn = Db.SingleIf(UserInfo.IsCustomer, "pm_stores a", "s_id");
                string query = string.Format("select {0} a.* from {1}{2} {3} {4} {5} {6} {7}"
                    , conn.EngineName == "sqlsrv" ? "top " + (MyRequest.RequestInt("start", 0) + MyRequest.RequestInt("limit", 20)) : "SQL_CALC_FOUND_ROWS"
                    , "pm_stores a", loadFilter, extendsFields, "", ""
                    , conn.EngineName == "sqlsrv" ? "" : sort, conn.EngineName == "sqlsrv" ? dataTable.Sort("a.s_id desc") : ""
                    );

                dataTable2 = conn.GetDataTable(query);
                if (MyRequest.RequestBool("withExtend"))
                {
                    return new PageResult(dataTable2, MyRequest.RequestInt("limit", 20) + dataTable2.Rows.Count);
                }
                total = conn.ExecuteScalar("select FOUND_ROWS()").ToInt(0);

            }

                // total stays 0 only if FOUND_ROWS gives nothing convertible.
                return new PageResult(dataTable2, total);
        }

        public static ActionResult Save()
        {
            // A posted s_id of 0, or a missing s_id, means a new store.
            int num = MyRequest.RequestInt("s_id", 0);
            // The insert connection is paired with the insert case, where num == 0, and the update
            // connection with an existing id.
            Conn conn = Db.Single(num == 0, new Conn[]
            {
                Db.InsertIf(UserInfo.IsCustomer, "pm_stores"),
                Db.UpdateIf(UserInfo.IsCustomer, "pm_stores", "s_id")
            });
            TableValue tableValue = new TableValue("s_id", MyRequest.RequestInt("s_id", 0));
            // s_is_open and s_in are always written as 1, and s_checkdate as the current time,
            // whatever the request sends.
            tableValue.Put("s_is_open", 1);
            tableValue.Put("s_in", 1);
            tableValue.Put("s_checkdate", UI.DateTime());
            tableValue.Put("s_isenablehplogin", MyRequest.RequestBool("s_isenablehplogin"));
            tableValue.Put("s_create", MyRequest.RequestDateTime("s_create"));
            pm_stores_model pm_stores_model = new pm_stores_model();
            object obj = pm_stores_model;
            Type typeFromHandle2 = typeof(pm_stores);
            // Columns of pm_stores are passed with their default values, keyed by name, so the row
            // can be built against the full column list.
            DataRow dataRow = tableValue.ToDataRow(obj, typeFromHandle2.GetColumns(false).ToList<Column>().ToDictionary((Column th) => th.Name, (Column th) => th.DefaultValue));
            conn.Save<int?>("pm_stores", "s_id", dataRow);
            // num2 keeps the posted id so the later steps can still tell that this save was an
            // insert, while num becomes the real id.
            int num2 = num;
            int? num3;
            if (num2 == 0)
            {
                // @@identity is read on the same connection straight after the insert to get the
                // new s_id.
                num3 = new int?(conn.ScalarToInt("select @@identity", new object[0]));
                num2 = num3.Value;
            }
            else
            {
                num3 = new int?(num2);
            }
            num = num3.Value;
            // Mark links are rewritten only when m_id is posted. Links whose ids are listed in
            // "marks" are deleted, then one link is saved per m_id value.
            if (MyRequest.RequestString("m_id") != "")
            {
                conn.ExecuteNonQuery("delete from pm_stores_marks where s_id=@0 and m_id in(" + _Validate.Int(MyRequest.RequestString("marks")) + ")", new object[]
                {
                    num
                });
                foreach (string value in MyRequest.RequestArray("m_id"))
                {
                    conn.Save("pm_stores_marks", new TableValue
                    {
                        {
                            "m_id",
                            value
                        },
                        {
                            "s_id",
                            num
                        }
                    });
                }
            }
            // For every posted pm_stores column except s_id, the previous type-3 pm_p_defines row
            // for this store and key is deleted before a new one is inserted.
            foreach (Column column in typeof(pm_stores).GetColumns(false))
            {
                if (column.Name != "s_id" && MyRequest.Has(column.Name))
                {
                    Db.ExecuteNonQuery("delete from pm_p_defines where p_type=3 and p_src_id=@0 and p_key=@1", new object[]
                    {
                        num,
                        column.Name
                    });
                    TableValue tableValue2 = new TableValue("p_id", 0);
                    tableValue2.Add("p_key", column.Name);
                    object value3 = dataRow[column.Name];
                    // Date columns are stored as "yyyy-MM-dd" and datetime columns as "yyyy-MM-dd
                    // HH:mm:ss". If a column reports both, the datetime format wins because it
                    // runs last.
                    if (column.IsDate())
                    {
                        value3 = value3.ToDateTime().ToString("yyyy-MM-dd");
                    }
                    if (column.IsDateTime())
                    {
                        value3 = value3.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    tableValue2.Add("p_val", value3.SafeString());
                    tableValue2.Add("p_src_id", num.ToString());
                    tableValue2.Add("p_type", "3");
                    tableValue2.Put("p_userid", UserInfo.UserId().ToString());
                    tableValue2.Add("p_username", "");
                    tableValue2.Put("p_date", UI.DateTime());
                    // Parameter names follow key order, so keys p_key, p_val, ... become @0, @1,
                    // ... and line up with Values taken in that same order.
                    Db.ExecuteNonQuery("insert into pm_p_defines(" + tableValue2.Keys.Join(",") + ") values(" + string.Join(",", tableValue2.Keys.Select((key, index) => "@" + index)) + ")", tableValue2.Values.ToArray<object>());
                }
            }
            if (num2 == 0)
            {
                // Only for a new store, this update joins pm_p_defines on p_id and the store's
                // s_id both equal to the new id.
                conn.Execute("update pm_stores set s_id=p_id from pm_p_defines where p_id=@0 and pm_stores.s_id=@0", new object[]
                {
                    num
                });
            }
            // Only for a new store, and only when the first ten characters of the table's digit
            // version differ from the constant, s_checkdate is reset to the database's getdate().
            if (num2 == 0 && "2016060607" != conn.GetDataTable("select top 1 * from pm_stores", new object[0]).GetDigitVersion().Substr(0, 10))
            {
                conn.Execute("update pm_stores set s_checkdate=getdate() where s_id=@0", new object[]
                {
                    num
                });
            }
            return ActionResult.SuccessNoData();
        }

        public static ActionResult Delete()
        {
            // Only the pm_stores row is deleted; the label passed to Transaction depends on
            // whether the user is a customer.
            return Transaction(delegate (Conn conn)
            {
                conn.ExecuteNonQuery("delete from pm_stores where s_id=@0", MyRequest.RequestLong("s_id"));
                return ActionResult.SuccessNoData();
            }, UserInfo.IsCustomer ? "客户" : "客户端");
        }
    }
}
