/*
 * Provides Ajax endpoints for the current user's share records: a paged listing, deletion, and a
 * name update. PageData takes its page settings from the query built by DbSortQuery.Create. It
 * lists the user's share records through one data context, fetches the matching shared-file rows
 * through a second context, and merges those file fields into each record's JSON. Delete and
 * Rename pass the bound record to Json helpers with a callback that applies the change.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core.Ajax;
using Lanrotec.Core.Data;
using Lanrotec.Core.Data.Filters;
using Lanrotec.Core.Data.Sorts;
using System;
using System.Collections.Generic;

namespace Lanrotec.Box.Services
{
    public class ShareToService : ServiceBase
    {

        [Lanrotec.Core.Ajax.AjaxMethod]
        public static PageResult PageData()
        {
            return WithDB<Box_ShareTo_Data, Box_ShareFile_Data, PageResult>((dbMy, dbShareFile) =>
            {
                DbSortQuery sortQuery = DbSortQuery.Create();
                DbFilterQuery filterQuery = DbFilterQuery.Create();

                // When the sort query carries no values, the page size falls back to 20 and the
                // page number to 0.
                Int32 pageSize = sortQuery.PageSize ?? 20;
                Int32 pageIndex = sortQuery.PageNo ?? 0;

                //系统级别的过滤，仅显示我共享出来的
                filterQuery.AddFilter(new DbFilter
                {
                    Name = "UserId",
                    Operation = Operation.Equal,
                    Value = CurrUserId
                });

                DbPaging paging = DbPaging.Create();
                paging.PageSize = pageSize;
                // The paging index is one less than the page number, so page 1 reads index 0;
                // PageResult reports back the unchanged page number.
                paging.PageIndex = pageIndex-1;
                paging.RowCount = pageSize;
                dbMy.Paging = paging;

                // Paging is set on dbMy before this call, so this listing is paged; the file
                // lookup below runs on dbShareFile, which gets no paging here.
                IList<Box_ShareTo_Data> list = dbMy.List(filterQuery, null);
                List<string> keys= new List<string>();
                foreach(var item in list)
                {
                    keys.Add(item.ShareFileKey);
                }
                // The keys are joined with commas into one "in" filter on Key, so every file on
                // the page comes back from a single query.
                FilterGroup needFilterGroup = DataHelper.CreateFilterGroupIn(keys.JoinString(","), "Key");
                
                IList<Box_ShareFile_Data> shareList = dbShareFile.List(DbFilterQuery.Create(needFilterGroup.Filters),null);
                List<object> objs = new List<object>();

                // Each record scans shareList for the first file whose Key equals its
                // ShareFileKey. A record with no match is still added, carrying only its own JSON
                // fields.
                foreach (var channelItem in list)
                {
                    dynamic obj = channelItem.ToJson();
                    foreach (var finItem in shareList)
                    {
                        if (channelItem.ShareFileKey == finItem.Key)
                        {
                            // The flag is true only when Password is neither null nor empty.
                            obj.Y_IsHavePassword = false;
                            if (!string.IsNullOrEmpty(finItem.Password))
                            {
                                obj.Y_IsHavePassword = true;
                            }
                            obj.Key = finItem.Key;
                            obj.Size = finItem.Size;
                            obj.Times = finItem.Times;
                            obj.ExpireDateTime = finItem.ExpireDateTime;
                            obj.CreateDateTime = finItem.CreateDateTime;
                            obj.ModifyDateTime = finItem.ModifyDateTime;
                            obj.Name = finItem.Name;
                            obj.FilePath = finItem.FilePath;
                            obj.Folder = finItem.Folder;
                            obj.Password = finItem.Password;
                            break;
                        }
                    }
                    objs.Add(obj);

                }

                // Count is the number of records on this page; TotalCount and TotalPage are read
                // from paging after the list call.
                return new PageResult
                {
                    Data = objs,
                    PageNo = pageIndex,
                    PageSize = pageSize,
                    TotalCount = paging.RowCount,
                    TotalPage = paging.PageCount,
                    Count = list.Count
                };
            });
        }

        [Lanrotec.Core.Ajax.AjaxMethod]
        public static ActionResult Delete()
        {
            return Json<Box_ShareTo_Data>("ShareTo_Id", (data) =>
            {
                data.Delete();
            });
        }

        [Lanrotec.Core.Ajax.AjaxMethod]
        public static ActionResult Rename()
        {
            return Json<Box_ShareTo_Data>((data) =>
            {
                // A record with an Id is edited, and one without is created; in both cases only
                // Name is written and CheckExist is off.
                if (data.Id.HasValue)
                {
                    data.Edit((form) =>
                    {
                        form.CheckExist = false;
                        form.AddField(data.Name);
                    });
                }
                else
                {
                    data.Create((form) =>
                    {
                        form.CheckExist = false;
                        form.AddField(data.Name);
                    });
                }
            });
        }
    }
}
