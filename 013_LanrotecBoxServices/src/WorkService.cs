using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    public class WorkService : WorkServiceBase
    {

        #region 待办

        public static PageResult Inbox()
        {
            return ExecutePageResult((pr) =>
            {
                using (var db = new BoxDataEntities())
                {
                    //处理中
                    var inbox = db.GetWorkInbox(UserId).Select(o => new
                    {
                        name = (o.ProcessUserName ?? o.PlanUserName),
                        userId = (o.ProcessUserId ?? o.PlanUserId),
                        flowId = o.FlowType,
                        title = o.Title ?? "无标题",
                        start = o.RecTime,
                        flowName = o.FlowName,
                        flowNO = o.FlowNO,
                        operateType = o.SubFlowType,
                        time = o.PlanStartTime,
                        shared = o.IsProcessorShared,
                        workProcessID = o.WorkProcessID
                    });
                    pr.Data = inbox;
                }
            });

        }

        public static ActionResult GetAssignToMeWork()
        {
            return ExecuteResult((rd) =>
            {

                using (var db = new BoxDataEntities())
                {
                    var inbox = (from workprocess in db.RoutineWorkInbox
                                 where workprocess.ProcessUserID == UserId
                                 select new
                                 {
                                     workProcessID = workprocess.WorkProcessID,
                                     title = workprocess.WorkTitle,
                                     name = workprocess.ProcessUserName ?? workprocess.PlanUserName,
                                     userId = workprocess.ProcessUserID ?? workprocess.PlanUserID,
                                     flowId = workprocess.WFFlowType,
                                     flowName = workprocess.WFFlowNodeName,
                                     flowNO = workprocess.WFFlowNO,
                                     start = workprocess.FlowInitDate,
                                     operateType = workprocess.WFFlowOperateType,
                                     time = workprocess.EndTime,
                                     shared = workprocess.IsProcessorShared ?? false
                                 }).ToList();


                    rd.SetData("data", inbox);
                }
            });
        }

        public static ActionResult ProcessWork()
        {
            return ExecuteResult(rd =>
            {
                using (var db = new BoxDataEntities())
                {
                    var id = Request["id"];
                    var state = GetParameterValue<int>("state");

                    WorkProcessManager.ProcessWork(id, UserId, state);
                    rd.AddMessage("处理成功");

                }
            });

        }

        public static ActionResult InboxDelete()
        {
            return ExecuteResult(rd =>
            {
                using (var db = new BoxDataEntities())
                {
                    var id = Request["id"];

                    var work = db.WorkProcess
                                 .Where(o => o.ProcessID == id)
                                 .FirstOrDefault();
                    if (work == null)
                    {
                        rd.AddError("待办工作不存在");
                    }
                    else if (work.ProcessUserID != UserId)
                    {
                        rd.AddError("没有权限操作");
                    }
                    else
                    {
                        if (work.DeleteState == 1 || work.DeleteState == 3)
                        {
                            db.WorkProcess.Remove(work);
                            rd.AddMessage("删除成功");
                        }
                        else
                        {
                            rd.AddError("工作状态未完成,不能删除");
                        }
                        db.SaveChanges();
                    }
                }
            });


        }

        #endregion

        #region 提醒
        public static string NewFlowNO(BoxDataEntities db)
        {
            string nextNO = string.Empty;
            string prefix = string.Empty;
            int nextNum = 0;
            int len = 0;
            var flow = @"
create table #t(前缀  nvarchar(30),流水长度 int)
insert into #t
SELECT TOP 1 前缀 = REPLACE(
          REPLACE(
              flowNumberRule,
              '{yyyyMMdd}',
              convert(varchar, getdate(), 112)
          ),
          '{n+}',
          ''
      ),
      LEN(flowNumber) - LEN(
                            REPLACE(
                                REPLACE(
                                    flowNumberRule,
                                    '{yyyyMMdd}',
                                    convert(varchar, getdate(), 112)
                                ),
                                '{n+}',
                                ''
                            )
                        ) 流水长度

FROM dbo.SchemeInfor
WHERE schemeType = '交换文件'
ORDER BY CreateDate DESC;

select top 1 前缀 from #t
";
            prefix = db.Database.SqlQuery<string>(flow).First();


            var lastNo = db.FlowNumber
                           .Where(o => o.FlowNo.StartsWith(prefix))
                           .OrderByDescending(o => o.FlowNo)
                           .Select(o => o.FlowNo)
                           .FirstOrDefault();
            if (lastNo == null)
            {
                nextNum = 1;
                len = len == 0 ? 4 : len;
            }
            else
            {
                nextNum = Convert.ToInt32(lastNo.Substring(prefix.Length)) + 1;
                len = lastNo.Length - prefix.Length;
            }

            nextNO = prefix + StringExtensions.CombinString("0", len - nextNum.ToString().Length) + nextNum.ToString();

            return nextNO;
        }

        public static ActionResult MessageRemind()
        {
            return ExecuteResult(rd =>
            {
                var start = StringExtensions.ToDateTime(Request["start"], MinDate);
                var end = StringExtensions.ToDateTime(Request["end"], MaxDate);
                using (var db = new BoxEntities())
                {
                    var msg = new List<Message>();
                    var day = start.Date;
                    var dayEnd = end.Date;
                    for (; day <= dayEnd; day = day.AddDays(1))
                    {
                        AsyncExecute(() =>
                        {
                            var list = from o in db.Sch_Document(day, day, day, day)
                                       select new Message
                                       {
                                           id = o.ScheduleID,
                                           title = o.Title,
                                           time = o.ScheduleTime,
                                           type = "1",
                                           url = "Meet/Meet.aspx?id=" + o.ScheduleID,
                                           important = 0
                                       };
                            msg.AddRange(list);
                        });

                    }


                    var msgs = db.GetWorkInbox(UserId).Select(o => new Message
                    {
                        id = o.WorkProcessID,
                        title = o.Title,
                        type = o.SubFlowType + "," + o.FlowType,
                        important = o.Important ?? 0,
                        time = (DateTime)(o.PlanStartTime),
                        url = GetWorkDealUrl(o.FlowType, o.SubFlowType, o.AssistFlowInfo == null).Replace("{id}", o.WorkProcessID)
                    });
                    var message = msg.Union(msgs);
                    var result = message.Where(o => o.time >= start && o.time <= end).ToArray();

                    rd.AddData(result);
                }


            }, "get", false);

        }
        #endregion

        #region 通知

        public static void SendNotify(string followId, string title, string url, bool reSendOnExists, string[] toUserIds)
        {
            using (var db = new BoxDataEntities())
            {
                var msg = new Work()
                {
                    ID = Utils.NewId32("R"),
                    FlowNO = "0",
                    FlowType = "Notice",
                    SubFlowType = GetMessageFlowType(),
                    Title = title,
                    Url = url,
                    PlanUserID = UserId,
                    PlanUserName = UserName,
                    FollowID = followId,
                    PlanUserOrgID = OUId,
                    PlanUserOrgName = OUName
                };
                foreach (var item in toUserIds)
                {
                    if (reSendOnExists || !db.WorkProcess.Any(o => o.FollowID == followId && o.ProcessUserID == item && o.FlowType == "Notice"))
                    {
                        db.Work.Add(msg);
                        var user = db.User.Where(o => o.Id == item).Select(o => new { name = o.Name, ouId = o.OUID, ouName = o.OUName }).FirstOrDefault();
                        db.WorkProcess.Add(new WorkProcess()
                        {
                            ID = Utils.NewId32("R"),
                            RecUnitID = user.ouId,
                            RecUnitName = user.ouName,
                            RecTime = DateTime.Now,
                            ProcessUserID = item,
                            ProcessUserName = user.name,
                            WorKID = msg.ID,
                            FollowID = followId,
                            FlowType = msg.FlowType,
                            SubFlowType = msg.SubFlowType,
                            Title = msg.Title,
                            PlanUserID = msg.PlanUserID,
                            PlanUserName = msg.PlanUserName,
                            PlanUserOrgID = msg.PlanUserOrgID,
                            PlanUserOrgName = msg.PlanUserOrgName,
                            Url = msg.Url,
                            FlowNO = msg.FlowNO
                        });
                    }
                }
                db.SaveChanges();
            }
        }
        #endregion

        #region 发件箱
        public static PageResult Outbox()
        {
            return ExecutePageResult((rd) =>
            {
                using (var db = new BoxDataEntities())
                {
                    var user = UserId;
                    var outbox = (from pro in db.WorkProcess
                                  where pro.PlanUserID == user && (pro.DeleteState == 0 || pro.DeleteState == 1 || pro.DeleteState == 3)
                                  orderby pro.RecTime descending
                                  orderby pro.IsRead ascending
                                  select new
                                  {
                                      name = pro.ProcessUserName ?? pro.PlanUserName,
                                      userId = pro.ProcessUserID ?? pro.PlanUserID,
                                      flowId = pro.FlowType,
                                      title = pro.Title ?? "无标题",
                                      start = pro.RecTime,
                                      flowName = string.Empty,
                                      flowNO = pro.FlowNO,
                                      operateType = pro.SubFlowType,
                                      time = pro.PlanStartTime,
                                      shared = pro.IsProcessorShared,
                                      workProcessID = pro.WorkProcessID,
                                      read = pro.IsRead
                                  }
                      ).ToList();

                    rd.Data = outbox;



                }
            });
        }

        public static ActionResult OutboxDelete()
        {
            return ExecuteResult(rd =>
            {
                using (var db = new BoxDataEntities())
                {
                    var id = Request["id"];
                    var pro = db.WorkProcess.Where(o => o.WorkProcessID == id).FirstOrDefault();
                    var user = UserId;
                    if (pro == null)
                    {
                        rd.AddError("工作不存在");
                    }
                    else if (!(pro.DeleteState == 0 || pro.DeleteState == 1))
                    {
                        rd.AddError("工作已被删除");
                    }
                    else if (pro.PlanUserID != user)
                    {
                        rd.AddError("没有权限删除工作");
                    }

                    if (rd.IsSuccess)
                    {
                        if (pro.DeleteState == 0)
                        {
                            pro.DeleteState = 2;
                            rd.AddMessage("删除成功");
                        }
                        else if (pro.DeleteState == 1)
                        {
                            pro.DeleteState = 3;
                            rd.AddMessage("删除成功");
                        }
                    }

                    db.SaveChanges();
                }
            });
        }
        #endregion

        #region 转交
        public static ActionResult ReplyTarget()
        {
            return ExecuteResult(rd =>
            {
                using (var db = new BoxDataEntities())
                {
                    var id = Request["id"];
                    var workProcessId = Request["workProcessId"];
                    var targets = Parser.FromJson<string[]>(Request["targets"]);

                    var pro = (from o in db.WorkProcess
                               where o.WorkProcessID == id
                               select o).FirstOrDefault();

                    foreach (var item in targets)
                    {
                        if (String.IsNullOrEmpty(pro.RelationID) && pro.FlowType == "Send" && pro.SubFlowType == "Main")
                            pro.RelationID = id;

                        var _pro = db.WorkProcess.Where(o => o.WorkProcessID == pro.WorkProcessID).FirstOrDefault();

                        string flowType;
                        var isDelete = false;

                        if (pro.FlowType == "Send")
                        {
                            flowType = "SendView";
                        }
                        //如果是查阅工作被归档
                        else if (pro.FlowType == "View" && _pro == null)
                        {
                            flowType = "View";
                            isDelete = true;
                        }

                        else
                        {
                            flowType = "View";
                        }


                        var newPro = new WorkProcess()
                        {
                            WorKID = pro.WorKID,
                            FlowType = flowType,
                            ProcessUserID = item,
                            ProcessUserName = Request["userName"],
                            postName = null,
                            processOrder = null,
                            RecTime = Now,
                            ProcessStartTime = null,
                            ProcessEndTime = null,
                            DeleteState = 0,
                            Extra = Parser.ToJson(new
                            {
                                AssistWorkId = workProcessId,
                                PlanUserId = pro.PlanUserID,
                                PlanUserName = pro.PlanUserName
                            }),
                            FollowID = pro.FollowID,
                            ProcessTypeID = "个人办理",
                            ProcessTypeName = "个人办理",
                            RecUnitID = Request["unit"],
                            RecUnitName = Request["unitName"],
                            State = 3,
                            Remind = false,
                            RemindContent = null,
                            RelationID = pro.WorkProcessID,
                            HangUpContent = null,
                            IsProcessorShared = false,
                            IsTop = false,
                            Title = pro.Title,
                            WorkContent = pro.WorkContent,
                            Url = pro.Url,
                            PlanEndTime = null,
                            PlanStartTime = null,
                            PlanUserID = pro.PlanUserID,//被查阅人ID
                            PlanUserOrgID = pro.PlanUserOrgID,//被查阅人单位ID
                            PlanUserOrgName = pro.PlanUserOrgName,//被查阅人单位名称
                        };

                        if (isDelete)
                        {
                            newPro.DeleteState = 9;
                        }
                        db.WorkProcess.Add(newPro);
                    }
                    db.SaveChanges();
                    rd.AddMessage("转交完成");

                }
            });


        }


        #endregion

        #region 全程办
        public static ActionResult AllTargetSummary()
        {
            return ExecuteResult(rd =>
            {
                using (var db = new BoxDataEntities())

                {
                    if (Request["workProcessId"] != "")
                    {
                        var workProcessId = Request["workProcessId"];
                        var query = from process in db.WorkProcess
                                    join recTarget in db.RecTarget on process.ProcessID equals recTarget.RelationID
                                    where process.WorkProcessID == workProcessId && process.ProcessUserID == UserId && recTarget.DisplayTag == 1
                                    select new
                                    {
                                        recTarget.TargetID,
                                        userName = recTarget.Name,
                                        userId = recTarget.ID,
                                        process.ProcessUserID
                                    };

                        var date = query.ToList();

                        rd.SetData("data", date);
                    }
                }



            });

        }

        #endregion

        #region 工作事项
        public static ActionResult WorkProcessDetail()
        {
            return ExecuteResult((rd) =>
            {
                using (var db = new BoxDataEntities())
                {
                    var notes = Request["notes"];
                    var workProcessId = Request["workProcessId"];

                    string _notes;
                    if (string.IsNullOrEmpty(notes))
                    {
                        _notes = "  ";
                    }
                    else
                    {
                        _notes = notes;
                    }

                    var pro = db.WorkProcess
                                .Where(o => o.WorkProcessID == workProcessId)
                                .FirstOrDefault();
                    if (pro != null && pro.ProcessUserID == UserId)
                    {

                        pro.Notes = _notes;
                        pro.IsRead = true;
                        pro.ReadTime = DateTime.Now;
                        db.SaveChanges();
                    }

                }
            });
        }
        #endregion

        #region 查阅
        public static ActionResult GetByTargets()
        {
            return ExecuteResult((rd) =>
            {
                using (var db = new BoxDataEntities())
                {
                    var targets = Parser.ParseDictionary<string>(Request["json"]).Values;

                    Func<string, int, object> getData = (name, px) =>
                    {
                        return
                            db.WorkProcess.Where(
                                m =>
                                m.State <= 3 && m.ProcessUserID == UserId && m.PlanUserName == name &&
                                m.DeleteState != 2 && m.DeleteState != 3 && m.SubFlowType == "Main"
                                )
                              .OrderByDescending(o => o.PlanLimitTime)
                              .Select(
                                   m =>
                                   new
                                   {
                                       id = m.WorKID,
                                       fid = m.ProcessID,
                                       title = m.Title,
                                       limit = (DateTime)m.PlanLimitTime,
                                       type = m.SubFlowType + "|" + m.FlowType
                                   }).Skip((px - 1) * 5).Take(5);
                    };

                    if (targets != null)
                    {
                        if (targets.Count == 0)
                            rd.AddWarning("没有可以转交的工作,请先设置交换处置信息");
                        else
                        {
                            List<object> re = new List<object>();
                            foreach (var key in targets)
                            {
                                re.Add(new
                                {
                                    target = key,
                                    data = getData(key, GetParameterValue<int>("p" + key, 1))
                                });
                            }

                            rd.SetData("ary", re);
                        }
                    }



                }
            });

        }
        #endregion

        #region 执行工作
        /// <summary>
        /// 根据工作对象查看工作
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetById()
        {
            return ExecuteResult((rd) =>
            {
                using (var db = new BoxDataEntities())
                {
                    var fId = Request["fId"];
                    var pId = Request["pId"];
                    var action = Request["action"];


                    rd.SetData("data", db.Work.Where(m => m.ID == fId)
                                         .Select(m => new
                                         {
                                             ID = m.ID,
                                             FlowNO = m.FlowNO,
                                             UserID = m.PlanUserID,
                                             Unit = m.WorkProcesses.Where(p => p.WorKID == fId)
                                         })
                                         .FirstOrDefault());
                    rd.SetData("sendData", db.SendFile.Where(m => m.WorkID == fId)
                                               .Select(m => new
                                               {
                                                   SendFileId = m.SendFileId,
                                                   WorkId = m.WorkID,
                                                   AttachmentId = m.WorkObject
                                               })
                                               .FirstOrDefault());
                    //工作历程
                    if (!string.IsNullOrEmpty(pId) && action != "fromNewFlow")
                    {
                        var pro = db.WorkProcess.Where(m => m.WorkProcessID == pId)
                                    .FirstOrDefault();
                        if (pro != null)
                        {
                            if (pro.ProcessUserID == pro.PlanUserID)
                            {
                                pro.ProcessType = 2;
                                pro.State += pro.State == 0 ? 1 : 0;
                                pro.ProcessStartTime = DateTime.Now;
                            }

                            rd.SetData("flowDataState", pro.State);

                            db.SaveChanges();
                        }
                    }

                }

            });


        }
        #endregion

        #region 设置办理主体

        public static ActionResult AssignWork()
        {
            return ExecuteResult(rd =>
            {

                using (var db = new BoxDataEntities())
                {
                    var workId = Request["id"];
                    var tidValue = Request["tid"];
                    var flowType = Request["flowType"];

                    var pro = db.WorkProcess.Where(o => o.WorKID == workId && o.FlowType == flowType && o.SubFlowType == "Main" && o.ProcessType == 1).FirstOrDefault();
                    if (pro == null)
                    {
                        rd.AddError("设置失败");
                    }
                    else
                    {
                        pro.RelationID = tidValue;
                        db.SaveChanges();
                        rd.AddMessage("成功指定办理主体");
                    }
                }
            });

        }
        #endregion

        #region 处理过程

        /// <summary>
        /// 保存工作
        /// </summary>
        /// <returns></returns>
        public static ActionResult SaveWork()
        {
            return ExecuteResult(rd =>
            {

                using (var db = new BoxDataEntities())
                {
                    var formData = Parser.ParseDictionary<string>(Request["formData"]);
                    var flowId = Request["flowId"];
                    var stepId = Request["stepId"];
                    var pId = Request["pId"];
                    var flowTypeId = Request["flowType"];

                    var isNew = false;

                    var pro = default(WorkProcess);
                    if (pId != null)
                    {
                        pro = db.WorkProcess
                                .Where(o => o.WorkProcessID == pId && o.DeleteState != 2 && o.DeleteState != 3)
                                .FirstOrDefault();
                    }
                    if (pro != null && pro.Extra != null)
                    {
                        var proExtra = Parser.ParseDictionary<string>(pro.Extra);
                        if (proExtra != null)
                        {
                            if (proExtra["formData"] != null)
                            {
                                proExtra["formData"] = Request["formData"];
                                pro.Extra = Parser.ToJson(proExtra);
                            }
                            else
                            {
                                proExtra = null;
                            }
                        }
                        if (proExtra == null)
                        {
                            pro.Extra = Parser.ToJson(new
                            {
                                formData = Request["formData"]
                            });
                        }
                    }

                    var flow = default(Flow);
                    if (Request["action"] == "fromNewFlow")
                    {
                        flow = db.Flow.Where(o => o.FlowID == flowTypeId).First();
                    }
                    else
                    {
                        flow = db.Flow.Where(o => o.FlowID == flowId).FirstOrDefault();
                        if (flow == null || (stepId != flow.MainStep && stepId != flow.AfforStep))
                        {
                            flow = db.Flow.Where(o => o.FlowID == flowTypeId).First();
                            isNew = true;
                        }
                    }
                    if (flow != null)
                    {
                        flowId = flow.FlowID;
                    }

                    var flowType = formData.Get("flowType");
                    if (flow != null && flow.StartReceive == true && (flowType == "Send" || flowType == null))
                    {
                        var AttId = formData.Get("docId");
                        var title = formData.Get("subject");
                        var docTypeKey = formData.Get("docType"); //书面形式
                        var receiveType = formData.Get("receiveType"); //来源渠道
                        var secLevel = formData.Get("secLevel");
                        var opinion = formData.Get("opinion");
                        var issueOrgID = formData.Get("orgId");
                        var issueOrgName = formData.Get("orgName");
                        var signDate = formData.Get("signDate").ToDateTimeOrNull();
                        var senceLevelKey = formData.Get("sceneLevel"); //业务场景等级
                        var timeLevel = formData.Get("timeLevel"); //时间等级
                        var limitDate = formData.Get("limitDate").ToDateTimeOrNull();

                        rd.SetData("AttId", AttId);
                        rd.SetData("title", title);
                        rd.SetData("WorkForm", docTypeKey);
                        rd.SetData("SecretDegreeName", secLevel);
                        rd.SetData("issueOrgName", issueOrgName);
                        rd.SetData("IssueDate", signDate);
                        rd.SetData("CaseLevelName", senceLevelKey);
                        rd.SetData("limitDate", limitDate);
                        rd.SetData("ofdoc", new
                        {
                            IssueOrgID = issueOrgID,
                            IssueOrgName = issueOrgName,
                            SecLevel = secLevel,
                            SecLimitDate = GetValidSecLimitDate(secLevel, signDate.ToDateTime()),
                            SceneLevel = senceLevelKey,
                            TimeLevel = timeLevel,
                            TimeLimitDate = limitDate,
                            Opinion = opinion,
                            DocType = docTypeKey,
                            SubDocType = receiveType
                        });
                        rd.SetData("docType", 1);

                        var workid = pro == null ? null : pro.WorKID;
                        if (string.IsNullOrEmpty(pId))
                        {
                            workid = Utils.NewId32("W");
                            pId = Utils.NewId32("P");

                            db.Work.Add(new Work()
                            {
                                ID = workid,
                                Title = title,
                                FlowType = "External" + docTypeKey, //外部来文
                                FlowNO = pro == null || string.IsNullOrEmpty(pro.FlowNO) ? NewFlowNO(db) : pro.FlowNO,
                                State = 0,
                                PlanUserID = UserId,
                                PlanUserName = UserName,
                                PlanUserOrgID = OUId,
                                PlanUserOrgName = OUName
                            });
                            pro = db.WorkProcess.Add(new WorkProcess()
                            {
                                WorKID = workid,
                                WorkProcessID = pId,
                                FlowType = "External" + (docTypeKey ?? ""), //外部来文
                                SubFlowType = "Main",
                                FlowNO = pro == null || string.IsNullOrEmpty(pro.FlowNO) ? NewFlowNO(db) : pro.FlowNO,
                                ProcessUserID = UserId,
                                ProcessUserName = UserName,
                                IsRead = true,
                                ReadTime = Now,
                                Title = title,
                                RecTime = Now,
                                PlanUserID = UserId,
                                PlanUserName = UserName,
                                PlanUserOrgID = OUId,
                                PlanUserOrgName = OUName,
                                RecUnitID = Request["orgId"],
                                RecUnitName = Request["orgName"],
                                ProcessType = 1,
                                State = 1,
                                ProcessStartTime = Now
                            });
                        }

                        var proExtra = Parser.ParseDictionary<string>(pro.Extra);
                        var attachments = pro.Extra == null
                                   ? default(JsonData)
                                   : Parser.FromJson<JsonData>(proExtra["beforChangeAttachments"]);
                        var temp = Request["attachments"];
                        if (temp != null)
                        {
                            var attachmentIds = Parser.FromJson<string[]>(temp);
                            if (attachments == null || attachments.Count != attachmentIds.Length)
                            {
                                var datas = new JsonData();
                                foreach (var item in attachmentIds)
                                {
                                    AddAttachment(db, datas, "", item, item, workid);
                                }
                                proExtra["beforChangeAttachments"] = Parser.ToJson(datas);
                            }
                            else
                            {
                                var newData = new JsonData();
                                var datas = attachments as JsonData;
                                foreach (var item in attachmentIds)
                                {
                                    AddAttachment(db, newData, datas[item], item, item, workid);
                                }

                                proExtra["beforChangeAttachments"] = Parser.ToJson(newData);

                            }

                            temp = Request["text_archiveVersion"];
                            if (!string.IsNullOrEmpty(temp))
                            {
                                proExtra["text_archiveVersion"] = temp;
                            }
                            else
                            {
                                proExtra.Remove("text_archiveVersion");
                            }
                            pro.Extra = Parser.ToJson(proExtra);
                        }

                        if (formData != null && formData.Count > 0)
                        {
                            proExtra["formData"] = Parser.ToJson(formData);
                            pro.Extra = Parser.ToJson(proExtra);
                        }

                        var recUnitId = Request["recUnitId"];
                        var recUnitName = Request["recUnitName"];
                        var recTarId = Request["recTarId"];
                        if (recTarId != null)
                        {
                            var ary = Parser.FromJson<string[]>(recTarId);
                            var recTar = db.RecTarget
                                           .Where(o => ary.Contains(o.TargetID) && o.RelationID == pId)
                                           .Select(o => new
                                           {
                                               postId = o.PostID,
                                               postName = o.PostName,
                                               userId = o.ID,
                                               userName = o.Name
                                           }).ToArray();

                            var handler = default(IEnumerable<WorkProcess>);
                            if (recTar.Length > 0)
                            {
                                handler = recTar.Select(o => new WorkProcess
                                {
                                    WorKID = workid,
                                    WorkProcessID = Utils.NewId32("P"),
                                    ProcessID = Utils.NewId32("A"),
                                    FlowType = pro.FlowType,
                                    SubFlowType = "Main",
                                    FlowNO = pro.FlowNO,
                                    ProcessUserID = o.userId,
                                    ProcessUserName = o.userName,
                                    Title = pro.Title,
                                    RecTime = Now,
                                    PlanUserID = UserId,
                                    PlanUserName = UserName,
                                    PlanUserOrgID = OUId,
                                    PlanUserOrgName = OUName,
                                    RecUnitID = recUnitId,
                                    RecUnitName = recUnitName,
                                    postName = o.postName,
                                    ProcessType = 0
                                });
                            }

                            else
                            {
                                handler = new[]
                                {
                                    new WorkProcess()
                                    {
                                        WorKID=workid,
                                        WorkProcessID=Utils.NewId32("P"),
                                        ProcessID=Utils.NewId32("A"),
                                        FlowType=pro.FlowType,

                                        SubFlowType="Main",
                                        FlowNO=pro.FlowNO,
                                        ProcessUserID=UserId,
                                        ProcessUserName=UserName,
                                        Title=pro.Title,
                                        RecTime=Now,
                                        PlanUserID=UserId,
                                        PlanUserName=UserName,
                                        PlanUserOrgID=OUId,
                                        PlanUserOrgName=OUName,
                                        RecUnitID=recUnitId,
                                        RecUnitName=recUnitName,
                                        ProcessType = 0
                                    }
                                };

                            }

                            db.WorkProcess.AddRange(handler);
                            db.SaveChanges();
                        }
                    }

                    if (pro != null)
                    {
                        if (isNew)
                        {
                            if (flow.StartReceive == true)
                            {
                                var workid = Utils.NewId32("W");
                                pId = Utils.NewId32("P");
                                db.Work.Add(new Work()
                                {
                                    ID = workid,
                                    Title = Request["subject"],
                                    FlowType = flowId,
                                    FlowNO = NewFlowNO(db),
                                    State = 0,
                                    PlanUserID = UserId,
                                    PlanUserName = UserName,
                                    PlanUserOrgID = OUId,
                                    PlanUserOrgName = OUName
                                });
                                db.WorkProcess.Add(new WorkProcess()
                                {
                                    WorKID = workid,
                                    WorkProcessID = pId,
                                    FlowType = flowId,
                                    SubFlowType = "Main",
                                    FlowNO = NewFlowNO(db),
                                    ProcessUserID = UserId,
                                    ProcessUserName = UserName,
                                    IsRead = false,
                                    Title = Request["subject"],
                                    RecTime = Now,
                                    PlanUserID = UserId,
                                    PlanUserName = UserName,
                                    PlanUserOrgID = OUId,
                                    PlanUserOrgName = OUName,
                                    RecUnitID = Request["orgId"],
                                    RecUnitName = Request["orgName"],
                                    ProcessType = 1,
                                    State = 1,
                                    ProcessStartTime = Now
                                });
                                db.SaveChanges();
                            }
                        }
                        rd.SetData("flowDataState", pro.State);
                    }
                }
            });
        }


        #endregion

        /*插入附加信息的附件*/

        private static void AddAttachment(BoxDataEntities db, JsonData datas, object objOfAtt, string old, string att, string workId)
        {
            var _objOfAtt = objOfAtt == null ? "" : objOfAtt.asString();
            if (!db.Attachment.Any(o => o.AttachID == att))
            {
                var attId = db.AttachmentInfo.Where(o => o.AttTypeID == _objOfAtt)
                              .Select(o =>
                                         new
                                         {
                                             RelationID = o.RelationID,
                                             RelationName = o.RelationName,
                                             ReltionType = o.ReltionType
                                         })
                              .FirstOrDefault();

                if (attId != null)
                {

                    db.Database.ExecuteSqlCommand("update Attachment set attType=1,RelationID={0},ObjOfAtt=1,ModuleID=1,ModuleType=3,RelationName={1},ReltionType={2} where attachid={3} and (RelationID is null or RelationID='')",
                                    attId.RelationID ?? "",
                                    attId.RelationName ?? "",
                                    attId.ReltionType ?? 0,
                                    att);
                    db.Database.ExecuteSqlCommand("INSERT INTO dbo.OfficialAttachments ( IsMain ,[AttId] ,[AttName] ,[WorkID],RelationId ,[AttOrder] , FileType ) values(0 ,{0} ,(select top 1 title from Attachment where AttachId={0})  ,{1},{2} ,1, 0 )",
                        att,
                        workId,
                                    attId.RelationID == null ? "" : attId.RelationID);
                }

            }
            datas.Add(old,
                         new
                         {
                             AttachmentId = att,
                             Title = db.Attachment.Where(o => o.AttachID == att).Select(o => o.Title).FirstOrDefault(),
                             ObjectOfAtt = _objOfAtt,
                             FileTypeName = db.Document_Type.Where(o => o.Document_ID == _objOfAtt).Select(o => o.Type_Name).FirstOrDefault()
                         });
        }

        public class Message
        {
            public string id;
            public string title;
            public DateTime time;
            public string type;
            public int important;
            public string url;

        }
    }
}
