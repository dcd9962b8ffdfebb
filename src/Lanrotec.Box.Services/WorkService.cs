/*
 * Serves the task workflow for the logged-in user: creating and editing tasks, assigning handlers,
 * forwarding, notices, reminders, reading and deletion. Each public method opens its own data
 * context, reads its parameters from Request and the caller from CurrentUserId, and answers with
 * an ActionResult or PageResult. A task is a Work row, and each handler gets a WorkTarget row
 * whose AssignTime, ReceiveTime, CompleteTime and view times drive the inbox, outbox and reminder
 * queries. Attachments are WorkAttachment rows pointing at space files, and handler notes are
 * Comment rows keyed to a WorkTarget. Every target row is built by NewTarget, and GetUsers narrows
 * requested user ids to existing users before targets are added from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using Lanrotec.Box.Data;
using Lanrotec.Core;
using Lanrotec.Core.Ajax;

namespace Lanrotec.Box.Services
{
    /// <summary>
    /// 任务：Work 为任务，WorkTarget 为各处理人(分派、接收处理、完成、查看)，WorkAttachment 为附件(空间文件)
    /// </summary>
    public class WorkService : WorkServiceBase
    {

        #region 待办

        /// <summary>
        /// Lists every task assigned to the caller, completed or not, newest assignment first,
        /// wrapped as a page result.
        /// </summary>
        public static PageResult Inbox()
        {
            using (var db = NewDB)
            {
                //收到的任务
                return new PageResult(GetInbox(db, false));
            }

        }

        /// <summary>
        /// Uses the same query as Inbox but keeps only the caller's targets that have no
        /// CompleteTime.
        /// </summary>
        public static ActionResult GetAssignToMeWork()
        {
            using (var db = NewDB)
            {
                //未完成的任务
                return ActionResult.Success(GetInbox(db, true));
            }
        }

        /// <summary>
        /// Joins the caller's WorkTarget rows to their Work and to the creator's user row, so a
        /// target whose work or creator row is missing drops out. When undone is false the
        /// CompleteTime test is skipped entirely. Each row carries both the work id and the target
        /// id (workProcessID), the two ids that GetById and ProcessWork take back.
        /// </summary>
        private static IList GetInbox(BoxDataEntities db, bool undone)
        {
            var user = CurrentUserId;
            return (from o in db.WorkTarget
                    join w in db.Work on o.WorkId equals w.Id
                    join u in db.User on w.CreatorId equals u.Id
                    where o.UserId == user && (!undone || o.CompleteTime == null)
                    orderby o.AssignTime descending
                    select new
                    {
                        // name is the creator's nickname because the user join is on CreatorId,
                        // and read becomes true once TargetViewTime has been set.
                        name = u.NickName,
                        userId = w.CreatorId,
                        flowId = w.Type,
                        title = w.Title ?? "无标题",
                        start = o.AssignTime,
                        flowNO = w.FlowNO,
                        time = w.ProposalCompleteTime,
                        workId = w.Id,
                        workProcessID = o.Id,
                        read = o.TargetViewTime != null,
                        receiveTime = o.ReceiveTime,
                        completeTime = o.CompleteTime
                    }).ToList();
        }

        /// <summary>
        /// state 为 WorkStateFilter.Processing 时开始处理，为 Completed 时完成
        /// </summary>
        public static ActionResult ProcessWork()
        {
            using (var db = NewDB)
            {
                var id = Request["id"];
                var state = Parser.ToInt(Request["state"]);
                var user = CurrentUserId;

                // id is a WorkTarget id and is matched together with UserId, so a caller can only
                // act on their own targets.
                var work = db.WorkTarget.FirstOrDefault(o => o.Id == id && o.UserId == user);
                if (work == null)
                {
                    return ActionResult.Faild("待办工作不存在");
                }
                // ReceiveTime is stamped only on the first call, so repeated processing keeps the
                // original receive time.
                if (work.ReceiveTime == null)
                    work.ReceiveTime = DateTime.Now;
                work.LastUpdateTime = DateTime.Now;
                // The completion flag passed on is true only when state equals
                // WorkStateFilter.Completed. Processing or any other number passes false, which
                // just records the receive and the read.
                SetWorkReceiveReaded(db, id, user, state == (int)WorkStateFilter.Completed);
                return ActionResult.Success("处理成功");
            }

        }

        public static ActionResult InboxDelete()
        {
            using (var db = NewDB)
            {
                var id = Request["id"];

                var work = db.WorkTarget
                             .Where(o => o.Id == id)
                             .FirstOrDefault();
                if (work == null)
                {
                    return ActionResult.Faild("待办工作不存在");
                }
                else if (work.UserId != CurrentUserId)
                {
                    return ActionResult.Faild("没有权限操作");
                }
                else if (work.CompleteTime == null)
                {
                    return ActionResult.Faild("工作状态未完成,不能删除");
                }
                db.DeleteObject(work);
                db.SaveChanges();
                return ActionResult.Success("删除成功");
            }


        }

        #endregion

        #region 提醒
        /// <summary>
        /// 流水号：当天日期 + 序号(至少4位)，最后发出的流水号存在配置 FlowNO 中
        /// </summary>
        public static string NewFlowNO(BoxDataEntities db)
        {
            string nextNO = string.Empty;
            string prefix = string.Empty;
            int nextNum = 0;
            int len = 0;
            prefix = DateTime.Now.ToString("yyyyMMdd");

            var flow = db.Config.FirstOrDefault(o => o.For == ConfigFor.SoltaLix && o.Type == ConfigType.OA && o.Name == ConfigName.MaxFlowNO);
            if (flow == null)
            {
                flow = new Config() { For = ConfigFor.SoltaLix, Type = ConfigType.OA, Name = ConfigName.MaxFlowNO };
                db.Config.AddObject(flow);
            }
            // A stored value from an earlier day does not start with today's yyyyMMdd prefix and
            // counts as absent, so numbering restarts each day.
            var lastNo = flow.Value != null && flow.Value.StartsWith(prefix) ? flow.Value : null;
            if (lastNo == null)
            {
                nextNum = 1;
                // len is still 0 here, so a new day always starts with four digits, that is the
                // prefix followed by 0001.
                len = len == 0 ? 4 : len;
            }
            else
            {
                // Continuing from the prefix plus 0009 gives nextNum 10 and keeps width 4, which
                // produces the prefix plus 0010.
                nextNum = Convert.ToInt32(lastNo.Substring(prefix.Length)) + 1;
                len = lastNo.Length - prefix.Length;
            }

            // PadLeft never truncates, so after the prefix plus 9999 comes the prefix plus 10000,
            // and the width read back next time becomes 5.
            nextNO = prefix + nextNum.ToString().PadLeft(len, '0');
            flow.Value = nextNO;
            db.SaveChanges();

            return nextNO;
        }

        /// <summary>
        /// start 与 end 之间到期(没有建议完成时间时按分派时间)的未完成任务
        /// </summary>
        public static ActionResult MessageRemind()
        {
            DateTime start, end;
            // A missing or unparsable bound leaves that side open, so with neither bound given
            // every unfinished target of the caller is returned.
            if (!DateTime.TryParse(Request["start"], out start)) start = DateTime.MinValue;
            if (!DateTime.TryParse(Request["end"], out end)) end = DateTime.MaxValue;
            using (var db = NewDB)
            {
                var user = CurrentUserId;
                // The join runs in the database and is materialized by ToList. Building Message
                // objects and the date filter then run in memory.
                var msgs = (from o in db.WorkTarget
                            join w in db.Work on o.WorkId equals w.Id
                            where o.UserId == user && o.CompleteTime == null
                            select new { o.Id, w.Title, w.Type, w.Url, w.ProposalCompleteTime, o.AssignTime }).ToList()
                    .Select(o => new Message
                    {
                        id = o.Id,
                        title = o.Title,
                        type = o.Type,
                        important = 0,
                        time = o.ProposalCompleteTime ?? o.AssignTime,
                        url = o.Url
                    });
                // time falls back to AssignTime when no suggested completion time is set, and both
                // ends of the range are inclusive.
                var result = msgs.Where(o => o.time >= start && o.time <= end).ToArray();

                return ActionResult.Success(result);
            }

        }
        #endregion

        #region 通知

        /// <summary>
        /// Creates one notice Work with FlowNO "0" and Type "Notice", and one target per recipient
        /// who qualifies.
        /// </summary>
        public static void SendNotify(string followId, string title, string url, bool reSendOnExists, string[] toUserIds)
        {
            using (var db = NewDB)
            {
                var msg = new Work()
                {
                    Id = IdManager.GeneralId(),
                    FlowNO = "0",
                    Type = "Notice",
                    Title = title,
                    Url = url,
                    CreatorId = CurrentUserId,
                    FollowId = followId,
                    CreateTime = DateTime.Now
                };
                var added = false;
                foreach (var item in toUserIds)
                {
                    // Unless reSendOnExists is set, a recipient is skipped when they already hold
                    // a target on any Work with the same FollowId, which keeps repeated notices
                    // for the same item from piling up.
                    if (reSendOnExists || !db.WorkTarget.Any(o => o.UserId == item && db.Work.Any(w => w.Id == o.WorkId && w.FollowId == followId)))
                    {
                        // The Work is added only together with its first target, so when every
                        // recipient is skipped nothing is written.
                        if (!added)
                            db.Work.AddObject(msg);
                        added = true;
                        db.WorkTarget.AddObject(NewTarget(msg.Id, item));
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// All three times share one now value. CreatorViewTime is set so the creator starts out
        /// counted as having seen the target. TargetViewTime, ReceiveTime and CompleteTime stay
        /// unset, which makes the target unread and unfinished in the inbox and reminder queries.
        /// </summary>
        private static WorkTarget NewTarget(string workId, string userId)
        {
            var now = DateTime.Now;
            return new WorkTarget() { Id = IdManager.GeneralId(), WorkId = workId, UserId = userId, AssignTime = now, LastUpdateTime = now, CreatorViewTime = now };
        }
        #endregion

        #region 发件箱
        public static PageResult Outbox()
        {
            using (var db = NewDB)
            {
                var user = CurrentUserId;
                // Returns one row per handler of each task the caller created, newest task first.
                // A task with no targets, or a handler without a user row, does not appear.
                var outbox = (from pro in db.WorkTarget
                              join w in db.Work on pro.WorkId equals w.Id
                              join u in db.User on pro.UserId equals u.Id
                              where w.CreatorId == user
                              orderby w.CreateTime descending
                              select new
                              {
                                  name = u.NickName,
                                  userId = pro.UserId,
                                  flowId = w.Type,
                                  title = w.Title ?? "无标题",
                                  start = pro.AssignTime,
                                  flowNO = w.FlowNO,
                                  time = w.ProposalCompleteTime,
                                  workId = w.Id,
                                  workProcessID = pro.Id,
                                  main = w.MainTargetId != null && w.MainTargetId == pro.Id,
                                  read = pro.TargetViewTime != null,
                                  receiveTime = pro.ReceiveTime,
                                  completeTime = pro.CompleteTime
                              }
                  ).ToList();

                return new PageResult(outbox);
            }
        }

        /// <summary>
        /// 删除发出的任务(id 为任务)，连同各处理人与附件
        /// </summary>
        public static ActionResult OutboxDelete()
        {
            using (var db = NewDB)
            {
                var id = Request["id"];
                var work = db.Work.Where(o => o.Id == id).FirstOrDefault();
                var user = CurrentUserId;
                if (work == null)
                {
                    return ActionResult.Faild("工作不存在");
                }
                else if (work.CreatorId != user)
                {
                    return ActionResult.Faild("没有权限删除工作");
                }

                // Targets and attachments are marked for deletion before the Work itself, and one
                // SaveChanges then writes all removals together.
                db.WorkTarget.Where(o => o.WorkId == id).ToList().ForEach(db.DeleteObject);
                db.WorkAttachment.Where(o => o.WorkId == id).ToList().ForEach(db.DeleteObject);
                db.DeleteObject(work);
                db.SaveChanges();
                return ActionResult.Success("删除成功");
            }
        }
        #endregion

        #region 转交
        /// <summary>
        /// 把收到的任务(id)转交给 targets(用户Id 的 JSON 数组)，已是处理人的不再添加
        /// </summary>
        public static ActionResult ReplyTarget()
        {
            using (var db = NewDB)
            {
                var id = Request["id"];
                var user = CurrentUserId;
                var targets = Parser.FromJson<string[]>(Request["targets"]);

                // Only a holder of the target may forward it. The new users are added to the same
                // Work, not to this target.
                var pro = (from o in db.WorkTarget
                           where o.Id == id && o.UserId == user
                           select o).FirstOrDefault();
                if (pro == null)
                {
                    return ActionResult.Faild("待办工作不存在");
                }

                // GetUsers has already dropped unknown and duplicate ids. An id that already holds
                // a target on the work is skipped, so forwarding twice to the same user adds
                // nothing.
                foreach (var item in GetUsers(db, targets))
                {
                    if (!db.WorkTarget.Any(o => o.WorkId == pro.WorkId && o.UserId == item))
                        db.WorkTarget.AddObject(NewTarget(pro.WorkId, item));
                }
                db.SaveChanges();
                return ActionResult.Success("转交完成");

            }


        }

        /// <summary>
        /// ids 中存在的用户
        /// </summary>
        private static string[] GetUsers(BoxDataEntities db, string[] ids)
        {
            // A null input becomes empty and duplicates are removed. An empty list returns at once
            // without querying.
            ids = (ids ?? new string[0]).Distinct().ToArray();
            // The result holds only ids found in User, so it can be shorter than the input.
            return ids.Length == 0 ? ids : db.User.Where(o => ids.Contains(o.Id)).Select(o => o.Id).ToArray();
        }


        #endregion

        #region 全程办
        public static ActionResult AllTargetSummary()
        {
            using (var db = NewDB)

            {
                var workProcessId = Request["workProcessId"];
                if (!string.IsNullOrEmpty(workProcessId))
                {
                    var user = CurrentUserId;
                    // Self-join: the first WorkTarget must be the caller's own record with the
                    // given id, and the second yields every target of the same work, the caller's
                    // included. If the id is not the caller's, the list is empty.
                    var query = from process in db.WorkTarget
                                join recTarget in db.WorkTarget on process.WorkId equals recTarget.WorkId
                                join u in db.User on recTarget.UserId equals u.Id
                                where process.Id == workProcessId && process.UserId == user
                                select new
                                {
                                    TargetID = recTarget.Id,
                                    userName = u.NickName,
                                    userId = recTarget.UserId,
                                    receiveTime = recTarget.ReceiveTime,
                                    completeTime = recTarget.CompleteTime
                                };

                    return ActionResult.Success(query.ToList());
                }
                // Without workProcessId the call still succeeds, but with no data.
                return ActionResult.Success();
            }

        }

        #endregion

        #region 工作事项
        /// <summary>
        /// 处理人的意见(记为对 WorkTarget 的评论)，同时标记已读
        /// </summary>
        public static ActionResult WorkProcessDetail()
        {
            using (var db = NewDB)
            {
                var notes = Request["notes"];
                var workProcessId = Request["workProcessId"];
                var user = CurrentUserId;

                string _notes;
                // An empty note is stored as two spaces rather than as an empty string.
                if (string.IsNullOrEmpty(notes))
                {
                    _notes = "  ";
                }
                else
                {
                    _notes = notes;
                }

                var pro = db.WorkTarget
                            .Where(o => o.Id == workProcessId)
                            .FirstOrDefault();
                // When the target is missing or belongs to someone else nothing changes, yet
                // success is still returned.
                if (pro != null && pro.UserId == user)
                {
                    // Each user keeps one comment per target, so a later call overwrites Content
                    // and Time instead of adding another comment.
                    var note = db.Comment.FirstOrDefault(o => o.InfoType == DataTypes.WorkTarget && o.InfoId == workProcessId && o.UserId == user);
                    if (note == null)
                    {
                        note = new Comment() { Id = IdManager.GeneralId(), InfoType = DataTypes.WorkTarget, InfoId = workProcessId, UserId = user, IP = Request.UserHostAddress };
                        db.Comment.AddObject(note);
                    }
                    note.Content = _notes;
                    note.Time = DateTime.Now;
                    SetWorkReceiveReaded(db, workProcessId, user, false);
                }
                return ActionResult.Success();
            }
        }
        #endregion

        #region 查阅
        /// <summary>
        /// json 的值为发出人(用户Id)：每个发出人发给我的未完成任务，每页5条，页码为参数 p+用户Id
        /// </summary>
        public static ActionResult GetByTargets()
        {
            using (var db = NewDB)
            {
                // Only the dictionary values are used, and each one is a creator's user id.
                var targets = Parser.ParseDictionary<string>(Request["json"]).Values;
                var user = CurrentUserId;

                // Pages hold five rows, ordered by suggested completion time, latest first. For
                // example, page 3 skips 10 rows and takes rows 11 to 15.
                Func<string, int, object> getData = (name, px) =>
                {
                    return
                        (from m in db.WorkTarget
                         join w in db.Work on m.WorkId equals w.Id
                         where m.UserId == user && w.CreatorId == name && m.CompleteTime == null
                         orderby w.ProposalCompleteTime descending
                         select new
                         {
                             id = w.Id,
                             fid = m.Id,
                             title = w.Title,
                             limit = w.ProposalCompleteTime,
                             type = w.Type
                         }).Skip((px - 1) * 5).Take(5).ToList();
                };

                // An empty dictionary returns success with a message instead of a list.
                if (targets.Count == 0)
                    return ActionResult.Success("没有可以转交的工作,请先设置交换处置信息");
                List<object> re = new List<object>();
                foreach (var key in targets)
                {
                    // The page for each creator is read from the parameter "p" followed by that
                    // creator's id, and any value below 1 becomes 1.
                    re.Add(new
                    {
                        target = key,
                        data = getData(key, Math.Max(1, Parser.ToInt(Request["p" + key])))
                    });
                }

                return ActionResult.Success(re);
            }

        }
        #endregion

        #region 执行工作
        /// <summary>
        /// 根据工作对象查看工作：fId 为任务，pId 为处理人记录；查看即标记已读
        /// </summary>
        /// <returns></returns>
        public static ActionResult GetById()
        {
            using (var db = NewDB)
            {
                var fId = Request["fId"];
                var pId = Request["pId"];
                var action = Request["action"];
                var user = CurrentUserId;

                // fId is a Work id. A missing work throws instead of returning a failed result.
                var work = db.Work.FirstOrDefault(m => m.Id == fId);
                if (work == null)
                    throw new MessageException("#record not find");
                // Targets whose user row is missing are left out of Unit.
                var targets = (from t in db.WorkTarget
                               join u in db.User on t.UserId equals u.Id
                               where t.WorkId == fId
                               select new { t.Id, t.UserId, u.NickName, t.AssignTime, t.ReceiveTime, t.CompleteTime, t.TargetViewTime }).ToList();
                var targetIds = targets.Select(t => t.Id).ToArray();
                var result = ActionResult.Success(new
                {
                    ID = work.Id,
                    FlowNO = work.FlowNO,
                    Title = work.Title,
                    Content = work.Content,
                    UserID = work.CreatorId,
                    CreateTime = work.CreateTime,
                    ProposalCompleteTime = work.ProposalCompleteTime,
                    Url = work.Url,
                    MainTargetId = work.MainTargetId,
                    Unit = targets
                });
                result["attachments"] = db.WorkAttachment.Where(m => m.WorkId == fId)
                                           .Select(m => new { m.Id, m.FileId, m.Name })
                                           .ToList();
                // The notes are the handler comments on any of this work's targets. With no
                // targets the value is null and the query is skipped.
                result["notes"] = targetIds.Length == 0 ? null : db.Comment.Where(m => m.InfoType == DataTypes.WorkTarget && targetIds.Contains(m.InfoId))
                                           .Select(m => new { m.InfoId, m.UserId, m.Content, m.Time })
                                           .ToList();
                //工作历程
                if (!string.IsNullOrEmpty(pId) && action != "fromNewFlow")
                {
                    // Read marking happens after the result was built, so the returned view times
                    // show the state before this visit. It is skipped when pId is empty or action
                    // is "fromNewFlow". The creator marks the work as seen by the creator, and
                    // anyone else marks target pId.
                    if (work.CreatorId == user)
                        SetWorkCreatorReaded(db, fId);
                    else
                        SetWorkReceiveReaded(db, pId, user, false);
                }
                return result;
            }


        }
        #endregion

        #region 设置办理主体

        public static ActionResult AssignWork()
        {
            using (var db = NewDB)
            {
                var workId = Request["id"];
                var tidValue = Request["tid"];
                var user = CurrentUserId;

                var work = db.Work.Where(o => o.Id == workId && o.CreatorId == user).FirstOrDefault();
                // Only the creator may choose a main target, and tid must be a target of this same
                // work. Either failure gives the same message.
                if (work == null || !db.WorkTarget.Any(o => o.WorkId == workId && o.Id == tidValue))
                {
                    return ActionResult.Faild("设置失败");
                }
                work.MainTargetId = tidValue;
                db.SaveChanges();
                return ActionResult.Success("成功指定办理主体");
            }

        }
        #endregion

        #region 处理过程

        /// <summary>
        /// 保存工作：id 为空时新建(须有办理人)。subject 标题，content 内容，limitDate 建议完成时间，
        /// recTarId 办理人(用户Id 的 JSON 数组，追加)，attachments 附件(空间文件Id 的 JSON 数组，给出时重设)
        /// </summary>
        /// <returns></returns>
        public static ActionResult SaveWork()
        {
            using (var db = NewDB)
            {
                var id = Request["id"];
                var user = CurrentUserId;
                var isNew = string.IsNullOrEmpty(id);
                DateTime limit;
                // A missing or unparsable limitDate yields null, and it is assigned below, so
                // saving an existing work without it clears the suggested completion time.
                var limitDate = DateTime.TryParse(Request["limitDate"], out limit) ? limit : (DateTime?)null;

                var work = default(Work);
                if (!isNew)
                {
                    // Editing is limited to the creator.
                    work = db.Work.FirstOrDefault(o => o.Id == id && o.CreatorId == user);
                    if (work == null)
                        return ActionResult.Faild("工作不存在");
                }

                var recTarId = Request["recTarId"];
                // A new work needs at least one existing user. On an edit, an empty list simply
                // adds nobody.
                var recTar = GetUsers(db, recTarId == null ? null : Parser.FromJson<string[]>(recTarId));
                if (isNew && recTar.Length == 0)
                    return ActionResult.Faild("请选择办理人");

                if (isNew)
                {
                    // NewFlowNO runs inside this initializer and saves the counter in its own
                    // SaveChanges before the Work is added.
                    work = new Work()
                    {
                        Id = IdManager.GeneralId(),
                        FlowNO = NewFlowNO(db),
                        Type = WorkTypes.Work,
                        CreatorId = user,
                        CreateTime = DateTime.Now
                    };
                    db.Work.AddObject(work);
                }
                // Title and Content are always replaced by the request values, on edits as well as
                // on creation.
                work.Title = Request["subject"];
                work.Content = Request["content"];
                work.ProposalCompleteTime = limitDate;
                var workid = work.Id;
                foreach (var item in recTar)
                {
                    // For a new work no target exists yet, so the existence query is skipped.
                    // recTar is already distinct.
                    if (isNew || !db.WorkTarget.Any(o => o.WorkId == workid && o.UserId == item))
                        db.WorkTarget.AddObject(NewTarget(workid, item));
                }

                var attachments = Request["attachments"];
                // When attachments is absent, existing attachments are left alone. When it is
                // given, even as an empty array, the set is replaced: rows whose file is not
                // listed are deleted, and listed files are added through AddAttachment.
                if (attachments != null)
                {
                    var attachmentIds = Parser.FromJson<string[]>(attachments).Distinct().ToArray();
                    db.WorkAttachment.Where(o => o.WorkId == workid).ToList()
                        .Where(o => !attachmentIds.Contains(o.FileId)).ToList().ForEach(db.DeleteObject);
                    foreach (var item in attachmentIds)
                    {
                        AddAttachment(db, item, workid);
                    }
                }
                db.SaveChanges();
                return ActionResult.Success(new { id = workid, flowNO = work.FlowNO });
            }
        }


        #endregion

        /*插入附加信息的附件*/

        private static void AddAttachment(BoxDataEntities db, string att, string workId)
        {
            // Skips a file already attached to the work (checked in the database, not among
            // pending adds) and any file id with no SpaceFile row. The attachment name is copied
            // from the file at this moment.
            if (!db.WorkAttachment.Any(o => o.WorkId == workId && o.FileId == att))
            {
                var name = db.SpaceFile.Where(o => o.Id == att).Select(o => o.Name).FirstOrDefault();
                if (name != null)
                    db.WorkAttachment.AddObject(new WorkAttachment() { Id = IdManager.GeneralId(), WorkId = workId, FileId = att, Name = name });
            }
        }

        /// <summary>
        /// Row shape returned by MessageRemind, where important is always 0 and time is the due
        /// time or, failing that, the assignment time.
        /// </summary>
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
