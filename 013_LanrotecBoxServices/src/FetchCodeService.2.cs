using System;
using System.IO;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using CoreFile = Lanrotec.Box.Core.FileInfo;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 共享文件提取码服务
    /// </summary>
    public partial class FetchCodeService : ShareServiceBase
    {
        /// <summary>
        /// 将提取码中的不安全字符过滤掉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string CleanStr(string input)
        {
            // Drops angle brackets, parentheses and both quote kinds from a fetch code; every
            // other character passes through unchanged. An input of only such characters yields an
            // empty string.
            var temp = new System.Text.StringBuilder();

            var arr = input.ToCharArray();
            foreach (var item in arr)
            {
                if (item == '<' || item == '>' || item == '(' || item == ')' || item == '\"' || item == '\'')
                    continue;

                temp.Append(item);
            }

            return temp.ToString();
        }

        public static int DeleteBySpaceFileId(params string[] fileIds)
        {
            return 0;
        }


        /// <summary>
        /// 生成一个过期提取码
        /// </summary>
        /// <param name="spaceFileIds"></param>
        /// <returns></returns>
        public static Share AddTempFetchCode(string[] spaceFileIds, DateTime? endTime = null)
        {
            // A null or empty id array returns null instead of creating a share.
            if (spaceFileIds.IsNullOrEmpty()) return null;

            //获取提取码
            var fileCount = spaceFileIds.Count();
            // The temporary share starts in the InitUnCompleted state with the file count taken
            // from the raw ids, before any existence check.
            var tempState = (int)ShareStateInfo.InitUnCompleted;

            //设置过期时间为两天
            var endDate = endTime ?? DateTime.Now.AddDays(2);

            // With no endTime given, the share expires two days after the call, for example a call
            // at 10:00 on one day expires at 10:00 two days later.
            return ShareService.AddTemp(c =>
            {
                //设置文件数量
                c.FileCount.SetValue(fileCount);
                c.EndTime.SetValue(endDate);
                c.State.SetValue(tempState);
            });
        }


        /// <summary>
        /// 获取可以下载的提取码
        /// </summary>
        /// <param name="spaceFileIds">文件ids</param>
        /// <returns>提取码</returns>
        public static string GetCanDownloadFetchCode(string[] spaceFileIds)
        {
            var name = string.Empty;
            return GetCanDownloadFetchCode(spaceFileIds, ref name);
        }

        public static string GetCanDownloadFetchCode(string[] spaceFileIds, ref string name)
        {
            // Null or empty input returns null; a non-empty list whose ids match nothing throws
            // FileNotExists.
            if (spaceFileIds.IsNullOrEmpty()) return null;

            using (var db = BoxEntities.Default)
            {
                //判断文件是否都还存在
                var dbFiles = db.SpaceFileInfo.Where(c => spaceFileIds.Contains(c.Id)).ToArray();

                if (dbFiles.IsNullOrEmpty()) throw new BusinessException(ErrorCodes.FileNotExists, "文件不存在");


                // Files whose FileId is not a system id are checked against UserTempFileInfo; a
                // user file with no matching row is treated as lost and the whole call fails,
                // listing the lost file names.
                var userFiles = dbFiles.Where(c => !AppHelper.IsSysFileId(c.FileId)).Select(c => c.FileId).ToArray();
                var userTempFiltInfos = userFiles.IsNullOrEmpty() ? new UserTempFileInfo[0] : db.UserTempFileInfo.Where(c => userFiles.Contains(c.FileId)).ToArray();

                var lostFiles = dbFiles.Where(c => c.IsUser && (userTempFiltInfos.IsNullOrEmpty() || !userTempFiltInfos.Any(d => d.FileId == c.FileId))).ToArray();

                if (!lostFiles.IsNullOrEmpty())
                {
                    var names = lostFiles.Select(c => Path.GetFileName(c.FilePath)).ToArray();
                    throw new BusinessException(ErrorCodes.FileNotExists, "以下文件不存在，请修改分享文件后继续执行 \r\n{0}", string.Join("\r\n", names));
                }

                //防止不同状态的文件共享到一起
                if (dbFiles.Select(c => c.IsUser).Distinct().Count() > 1)
                {
                    throw new BusinessException(ErrorCodes.ShareStateNotAllow, "系统文件不允许和我的文件一起分享请分别分享");
                }



                var mineFiles = dbFiles.Where(c => c.IsUser).Select(c => c.FileId);
                // The share-file queries stay deferred, so each Contains below runs against the
                // database per file.
                var mineShareFiles = mineFiles.IsNullOrEmpty() ? null : db.MineShareFileInfo.Where(c => mineFiles.Contains(c.FileId)).Select(c => c.FileId);

                var sysFiles = dbFiles.Where(c => !c.IsUser).Select(c => c.FileId);
                var sysShareFiles = sysFiles.IsNullOrEmpty() ? null : db.SysShareFileInfo.Where(c => sysFiles.Contains(c.FileId)).Select(c => c.FileId);


                var shareFiles = new List<SpaceFileInfo>();

                //查找
                foreach (var file in dbFiles)
                {
                    if (!file.IsUser)
                    {
                        if (sysShareFiles != null && sysShareFiles.Contains(file.FileId))
                        {
                            shareFiles.Add(file);
                        }
                        continue;
                    }

                    if (mineShareFiles != null && mineShareFiles.Contains(file.FileId))
                    {
                        // A user file whose ParentId is "0" sits at the root and is shared as is.
                        if (file.ParentId == "0")//根目录
                        {
                            shareFiles.Add(file);
                        }
                        else
                        {
                            // Walks up through parents that were also selected and keeps only the
                            // topmost selected ancestor. For a folder A holding B, with both
                            // selected, A is added for A and A is added again while walking up
                            // from B, so the list can hold duplicates.
                            var current = file;
                            while (true)
                            {
                                var parent = dbFiles.FirstOrDefault(c => c.FileId == current.ParentId);
                                if (parent != null)//如果上一级文件也存在
                                {
                                    if (!spaceFileIds.Contains(parent.Id))
                                    {
                                        shareFiles.Add(current);
                                        break;
                                    }

                                    current = parent;//换爹
                                }
                                else
                                {
                                    shareFiles.Add(current);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Nothing passed the share-table checks, so there is no file to share.
                if (shareFiles.IsNullOrEmpty()) throw new BusinessException(ErrorCodes.FileNotExists, "没有能用于分享的文件");


                //重新赋值
                spaceFileIds = shareFiles.Select(c => c.Id).ToArray();




                //判断是否已经存在提取码
                var hasSuccess = (int)ShareFetchCode.SuccessState;
                var inGInit = (int)ShareStateInfo.InitUnCompleted;
                // Ids become @id0, @id1 and so on, so three ids give the list "@id0,@id1,@id2"
                // inside the SQL, and the values travel as parameters.
                var idParameters = spaceFileIds.Select((c, i) => new SqlParameter("@id" + i, c)).ToArray();
                var idList = string.Join(",", idParameters.Select(p => p.ParameterName));
                // Reuses an existing code for these files: either a successful code whose share is
                // InitUnCompleted or successful and not yet expired, or any code not in the
                // success state.
                var fetchCode = db.ShareFetchCode.SqlQuery($"select sfc.* from sharefetchcode sfc\r\nwhere sfc.fileid in (\r\nselect sf.Id from spacefiles sf \r\nwhere (case sf.IsUser when 1 then \r\n\tsf.FileId in (SELECT fileid from mineusers_0 where hashcode in ({idList}) )\t\r\n\telse\r\n\tsf.FileId in (SELECT fileid from sysshareusers_0 where hashcode in ({idList})) end)\r\n)\r\nand \r\n(\r\n(\r\nsfc.state={hasSuccess} \r\nand \r\nexists (\r\nselect su.* from share_0 su \r\nwhere \r\n(su.state={inGInit} or su.state={hasSuccess})\r\nand \r\n\tsu.EndTime > GETDATE()\r\nand \r\nsu.FetchCodeId=sfc.Id\r\n)\r\n)\r\nor\r\nsfc.State!={hasSuccess})\r\n", idParameters).FirstOrDefault();

                if (fetchCode != null)
                {
                    //更新当前文件的提取码并返回
                    db.ShareFetchCode.Where(c => c.Id == fetchCode.Id).Update(c => new ShareFetchCode
                    {
                        CreateTime = DateTime.Now
                    });

                    // The caller's name is only filled in when it came in empty; a given name is
                    // left as is even though the reused code's value is returned.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = fetchCode.Value;
                    }

                    return fetchCode.Value;
                }


                //获取提取码
                var fileCount = spaceFileIds.Length;
                var successState = (int)ShareFetchCode.SuccessState;
                var customName = name;
                return ShareService.Add(db, c =>
                {
                    c.FileCount.SetValue(fileCount);

                    var code = customName;
                    // Tries the caller's name first. If it is blank or already used by a
                    // successful code, it falls back to a newly generated value and repeats until
                    // a code no successful row uses. The check and the insert are not atomic.
                    do
                    {
                        code = string.IsNullOrWhiteSpace(code) ? c.NewValue : code;
                        code = CleanStr(code);
                        // The uniqueness check runs on its own context, separate from the outer
                        // db.
                        using (var sdb = BoxEntities.Default)
                        {
                            var count = sdb.ShareFetchCode.Where(f => f.State == successState && f.Value == code).Select(f => f.Id).Count();
                            if (count <= 0)
                                break;

                            code = string.Empty;
                        }
                    }
                    while (true);

                    var configs = new ShareConfig();
                    configs.FetchCode = code;

                    //一小时过期
                    c.EndTime.SetValue(DateTime.Now.AddHours(1));

                    c.ShareConfigs.SetValue(configs);

                }, s =>
                {
                    //保存下载文件的关联关系
                    foreach (var file in dbFiles)
                    {
                        db.ShareDownloadFileInfo.Add(new ShareDownloadFileInfo
                        {
                            Id = BaseConvert.NewId(),
                            FileId = file.IsUser ? file.FileId : null,
                            SysFileId = file.IsUser ? null : file.FileId,

                            Size = file.Size,
                            CreateTime = DateTime.Now,
                            ShareId = null,
                            FetchCodeId = s.FetchCodeId,
                            Name = Path.GetFileName(file.FilePath),
                            Type = file.Type,
                            ParentId = "0",
                        });
                    }

                    db.SaveChanges();
                });

            }
        }


        /// <summary>
        /// 检查用户访问文件权限
        /// </summary>
        /// <param name="code">提取码</param>
        /// <param name="spaceFileIds">访问的文件ids</param>
        /// <returns>可以用于下载文件信息</returns>
        public static SpaceFileInfo[] CheckAuth(string code, IEnumerable<string> spaceFileIds)
        {
            // Both the code and the id list are required; empty values throw ParamIsEmpty.
            if (string.IsNullOrEmpty(code)) throw new BusinessException(ErrorCodes.ParamIsEmpty, code, "code");

            if (spaceFileIds.IsNullOrEmpty()) throw new BusinessException(ErrorCodes.ParamIsEmpty, spaceFileIds, "spaceFileIds");

            //检查提取码
            FetchCodeService.CheckFetchCode(code);

            using (var db = BoxEntities.Default)
            {

                var hashCodes = new System.Text.StringBuilder();
                var parameters = new List<object>();

                // Count and ElementAt run on each pass, so a lazy sequence is enumerated again
                // every time.
                for (int i = 0; i < spaceFileIds.Count(); i++)
                {
                    var id = spaceFileIds.ElementAt(i);
                    var parameterName = "@id" + i;

                    // A null id is sent as DBNull so the parameter stays typed.
                    parameters.Add(new SqlParameter(parameterName, (object)id ?? DBNull.Value));
                    hashCodes.Append(parameterName);

                    if (i != spaceFileIds.Count() - 1)
                    {
                        hashCodes.Append(",");
                    }

                }

                parameters.Add(new SqlParameter("@code", code));


                // Returns a file only when its link row's id is among the requested ids and its
                // code is a successful one with a share in the InitUnCompleted or Success state.
                // Expiry time is not checked here.
                var data = db.SpaceFileInfo.SqlQuery($"select sf.* from spacefiles sf\r\nwhere\r\n(sf.IsUser=1 and sf.FileId in (select mf.FileId from sharedownloadfileinfo_0 mf\r\nwhere mf.Id IN ({hashCodes}) and mf.FetchCodeId in\r\n(select sfc.Id from sharefetchcode sfc\r\nwhere sfc.Value=@code\r\nand sfc.State={(int)ShareFetchCode.SuccessState}\r\nand  exists\r\n( select sh.Id from share_0 sh where sh.FetchCodeId=sfc.Id \r\nand\r\nsh.[State] IN ({(int)ShareStateInfo.InitUnCompleted},{(int)ShareStateInfo.Success})\r\n))\r\n))\r\n\r\nor\r\n\r\n(sf.IsUser=0 and sf.FileId in (select mf.SysFileId from sharedownloadfileinfo_0 mf where mf.Id IN ({hashCodes}) and mf.FetchCodeId in\r\n(select sfc.Id from sharefetchcode sfc\r\nwhere sfc.Value=@code\r\nand sfc.State={(int)ShareFetchCode.SuccessState}\r\nand  exists\r\n( select sh.* from share_0 sh where sh.FetchCodeId=sfc.Id \r\nand \r\nsh.[State] IN ({(int)ShareStateInfo.InitUnCompleted},{(int)ShareStateInfo.Success})\r\n))))", parameters.ToArray()).ToArray();



                // An empty result means the code no longer grants these files.
                if (data.IsNullOrEmpty()) throw new BusinessException(ErrorCodes.FileNotAllow_Down, "文件已经失效，请联系分享用户");

                return data;
            }
        }


        /// <summary>
        /// 分享文件下载
        /// </summary>
        /// <param name="info">下载信息</param>
        /// <returns></returns>
        public static string Download(DownloadInfo info)
        {
            // A null file means the code does not grant this file, and the call throws instead of
            // building a link.
            var file = File.DownloadFile(info.FetchCode, info.SpaceId, info.IsUser);
            if (file == null)
                throw new BusinessException(ErrorCodes.NoFilePower_ForDownloadFetchCode, "没有下载文件的权限，请输入提取码后下载文件");

            var json = CoreFile.ToJson(file);
            var box = new ShareBox(json);
            var app = new BrowserResourceOption(box);
            // Download links redirect through "/SC" with the file JSON wrapped in a ShareBox.
            return Lanrotec.Box.Core.UrlHelper.GetRedirectUrl("/SC", app);
        }


        static void SetClickToday(SpaceFileInfo file)
        {
            // Always records a zero-count row first, so today's record for this size exists before
            // it is incremented.
            new Lanrotec.Base.Center.Report.ClickInfo
            {
                Size = file.Size,
                ClickOver = 0,
                ClickUser = 0,
                UploadCount = 0
            }.CreateOrUpdate();

            // It counts as ClickOver when the id kind agrees with IsUser, either a system id on a
            // system file or a non-system id on a user file. A mismatch counts as ClickUser.
            var isOver = false;
            if (AppHelper.IsSysFileId(file.FileId) && file.IsUser == false)
            {
                isOver = true;
            }
            else if (!AppHelper.IsSysFileId(file.FileId) && file.IsUser == true)
            {
                isOver = true;
            }
            // 如果是用户自己的文件那么是每个过来的人次
            if (isOver == true)
            {
                new Lanrotec.Base.Center.Report.ClickInfo
                {
                    Size = file.Size,
                    ClickOver = 1,
                    ClickUser = 0,
                    UploadCount = 0
                }.CreateOrUpdate();
            }
            else
            {
                new Lanrotec.Base.Center.Report.ClickInfo
                {
                    Size = file.Size,
                    ClickOver = 0,
                    ClickUser = 1,
                    UploadCount = 0
                }.CreateOrUpdate();
            }
        }

        /// <summary>
        /// 预览分享文件
        /// </summary>
        /// <param name="info">预览文件相关信息</param>
        /// <returns>redirecutrl</returns>
        public static string Open(DownloadInfo info)
        {
            // Opening a file counts a click, while downloading does not.
            var file = File.OpenFile(info.FetchCode, info.SpaceId, info.IsUser);
            if (file == null)
                throw new BusinessException(ErrorCodes.NoFilePower_ForDownloadFetchCode, "没有下载文件的权限，请输入提取码后下载文件");

            //把今日点击数加1
            SetClickToday(file);

            var json = CoreFile.ToJson(file);
            // State "1" marks the box for preview, which redirects through "/PF" instead of "/SC".
            var box = new ShareBox(json) { State = "1" };
            var app = new BrowserResourceOption(box);
            return Lanrotec.Box.Core.UrlHelper.GetRedirectUrl("/PF", app);
        }
    }
}
