using System;
using System.Collections.Generic;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Core;
using Lanrotec.Box.Data;
using EntityFramework.Extensions;
using Lanrotec.Box.FileConverters;

namespace Lanrotec.Box.Services
{
	public class ShareService : ServiceBase
	{
		/// <summary>
		/// 分享提取码
		/// </summary>
		public static string FetchCode
		{
			get
			{
				var code = Request["code"];
				if (!string.IsNullOrEmpty(code))
				{
					return code;
				}
				return Id;
			}
		}

		public static ActionResult<object> GetFileInfo()
		{
			throw new Exception();
		}

		public static ActionResult SetNeedLogin()
		{
			var code = FetchCode;
			var needLogin = RForm["needLogin"] == "true";
			using (var db = NewDB)
			{
				db.Share.Update(m => m.FetchCode == code, m => new Share
				{
					NeedLogin = needLogin
				});
				return ActionResult.Success();
			}
		}

		public static ActionResult CreateShareLink()
		{
			var fileIds = (RForm["fileIds"] ?? "").Split(',');
			var isPublic = RForm["isPublic"] == "true";
			if (fileIds.Length == 0)
			{
				return ActionResult.Faild("cpc.server.share.service.createShareLink.argsError");//请指定文件ID
			}
			var normalStatus = ExObject.ToInt(InfoStatus.Normal);

			using (var db = NewDB)
			{
				using (var transaction = BoxTransaction.CreateTransaction(db))
				{
					//如果已存在包含相同文件的公共分享，则直接返回

					if (isPublic)
					{
						var fileCount = fileIds.Length;

						var share = db
							.Share
							.Where(m => m.Status == normalStatus && m.IsPublic == isPublic
								&& db.ShareFile.Any(m2 => m2.FetchCode == m.FetchCode && fileIds.Contains(m2.SpaceFileId))
								&& db.ShareFile.Count(m2 => m2.FetchCode == m.FetchCode) == fileCount
								)
							.Select(m => new
							{
								m.FetchCode,
								m.NeedLogin,
								m.Title,
								m.Summary
							})
							.FirstOrDefault();
						if (share != null)
						{
							return ActionResult.Success(new
							{
								Code = share.FetchCode,
								ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, share.FetchCode),
								Title = share.Title,
								Summary = share.Summary,
								NeedLogin = share.NeedLogin
							});
						}
					}

					//否则创建新的分享
					var newCode = FetchCodeServiceBase.NewFetchCode(!isPublic, false, isPublic ? 6 : 20);
					var password = isPublic ? null : FetchCodeServiceBase.NewFetchPassword();
					var newPublicCode = FetchCodeServiceBase.GetPublicCode(newCode);
					var firstFileId = fileIds[0];
					var firstFileName = db.SpaceFile.Where(m => m.Id == firstFileId).Select(m => m.Name).FirstOrDefault();
					if (fileIds.Length > 1)//设置标题为第一个文件的名字( 3 )这样的格式
					{
						firstFileName += ExString.format("({0})", fileIds.Length);
					}
					var totalSize = db.SpaceFile.Where(m => fileIds.Contains(m.Id)).Sum(m => m.Size);
					var newShare = new Share
					{
						ShareUserId = CurrentUserId,
						Time = DateTime.Now,
						IsPublic = isPublic,
						NeedLogin = false,//默认不需要登录
						FetchCode = newCode,
						FetchPassword = password,
						Title = firstFileName,
						Size = totalSize,
						Status = normalStatus,
					};
					db.Share.AddObject(newShare);
					fileIds.ForEach(m => db.ShareFile.AddObject(new ShareFile
					{
						Id = IdManager.GeneralId(),
						FetchCode = newShare.FetchCode,
						SpaceFileId = m
					}));
					db.SaveChanges();
					UpdateShareCount(db, fileIds);

					transaction.Commit();
					return ActionResult.Success(new
					{
						Code = newShare.FetchCode,
						ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, newPublicCode),
						NeedLogin = newShare.NeedLogin,
						Password = password
					});
				}
			}
		}

		public static ActionResult SendNotifyMail()
		{
			var code = FetchCode;
			var toEmails = RForm["toEmails"];
			var subject = RForm["subject"];
			var body = RForm["body"];

			if (string.IsNullOrEmpty(toEmails) || string.IsNullOrEmpty(body))
			{
				return ActionResult.Faild("cpc.server.share.service.sendMail.argsError");//请输入收件人邮箱与邮箱正文
			}

			using (var db = NewDB)
			{
				var share = db.Share.Where(m => m.FetchCode == code).Select(m => new
				{
					m.FetchCode,
					m.FetchPassword
				}).FirstOrDefault();

				//邮箱正文中必须包含分享码与分享密码

				if (share == null
					|| !body.ToLower().Contains(share.FetchCode.ToLower())
					|| (!string.IsNullOrEmpty(share.FetchPassword) && !body.Contains(share.FetchPassword.ToLower())))
				{
					return ActionResult.Faild("cpc.server.share.service.sendMail.argsError.2");//正文中必须包含分享码与分享密码，但正文中未找到
				}

				MyContext.MailSender.Send(toEmails, true, subject, body);
				db.MailLog.AddObject(new MailLog
				{
					Id = IdManager.GeneralId(),
					Emails = toEmails,
					Subject = subject,
					Body = body,
					UserId = CurrentUserId,
					Type = "Share",
					Time = DateTime.Now
				});
				db.SaveChanges();
				return ActionResult.Success();
			}
		}

		internal static void UpdateShareCount(BoxDataEntities db, IEnumerable<string> fileIds)
		{
			var normalStatus = ExObject.ToInt(InfoStatus.Normal);
			fileIds.ForEach(m =>
			{
				var shareCount = db.ShareFile.Count(m3 =>
					m3.SpaceFileId == m
					&& db.Share.Any(
						m4 => m4.FetchCode == m3.FetchCode && m4.Status == normalStatus));
				db.SpaceFile.Update
				(
					m2 => m2.Id == m,
					m2 => new SpaceFile
						{
							ShareCount = shareCount
						}
				);
			});
		}

		/// <summary>
		/// 更新与该文件相关分享的总文件数
		/// </summary>
		internal static void UpdateShareCount2(BoxDataEntities db, IEnumerable<string> shareIds)
		{
			var fileIds = db
				.ShareFile
				.Where(m => shareIds.Contains(m.FetchCode))
				.Select(m => m.SpaceFileId)
				.ToArray();
			UpdateShareCount(db, fileIds);
		}

		/// <summary>
		/// 取消某个文件的分享（<br/>
		/// 取消时，若该文件是一个目录则还需取消其子文件的分享<br/>
		/// 若其父分享中只有这一个文件则解散该分享
		/// </summary>
		public static ActionResult CancelAll()
		{
			var ids = RForm["ids"].Split(',');

			using (var db = NewDB)
			{
				db.SpaceFile.Update(m => ids.Contains(m.Id) && m.UserId == CurrentUserId,
					m => new SpaceFile
						{
							State = m.State | (int)FileStates.IsShareSubDeleting
						}
				);
				return ActionResult.Success();
			}
		}

		/// <summary>
		/// 增加分享访问记录中的喜欢类型记录
		/// </summary>
		public static ActionResult Praise()
		{
			var code = FetchCode;
			using (var db = NewDB)
			{
				var praiseType = ExObject.ToInt(ShareVisitTypes.Praise);
				var hasPrased = db
					.ShareVisitLog
					.Any(m => m.VisitUserId == MyContext.CurrentUserId
						&& m.FetchCode == code
						&& m.Type == praiseType);
				if (!hasPrased)
				{
					db.ShareVisitLog.AddObject(new ShareVisitLog
					{
						Id = IdManager.GeneralId(),
						IP = WebUtils.RequestIP,
						Referer = Request.UrlReferrer.ToString(),
						FetchCode = code,
						Time = DateTime.Now,
						Type = praiseType,
						VisitUserId = CurrentUserId
					});
					db.SaveChanges();
				}
				int praiseCount = db.ShareVisitLog.Count(m => m.FetchCode == code && m.Type == praiseType);
				return ActionResult.Success(praiseCount);
			}
		}

		public static ActionResult UnPraise()
		{
			var code = FetchCode;
			using (var db = NewDB)
			{
				var praiseType = ExObject.ToInt(ShareVisitTypes.Praise);
				db.ShareVisitLog.Delete(m => m.VisitUserId == MyContext.CurrentUserId
					&& m.FetchCode == code
					&& m.Type == praiseType);
				int praiseCount = db.ShareVisitLog.Count(m => m.FetchCode == code && m.Type == praiseType);
				return ActionResult.Success(praiseCount);
			}
		}

		public static ActionResult Comment()
		{
			var code = FetchCode;
			var content = RForm["content"];
			using (var db = NewDB)
			{
				var comment = new Comment
				{
					Id = IdManager.GeneralId(),
					InfoId = code,
					Content = content,
					State = CommentStates.Normal.ToInt(),
					Time = DateTime.Now,
					UserId = CurrentUserId,
					IP = WebUtils.RequestIP
				};
				db.Comment.AddObject(comment);
				db.ShareVisitLog.AddObject(new ShareVisitLog
				{
					Id = IdManager.GeneralId(),
					IP = WebUtils.RequestIP,
					Referer = Request.UrlReferrer.ToString(),
					FetchCode = code,
					Time = DateTime.Now,
					Type = ShareVisitTypes.Comment.ToInt(),
					VisitUserId = CurrentUserId
				});
				db.SaveChanges();
				return ActionResult.Success(new
				{
					Id = comment.Id,
					UserId = CurrentUserId,
					NickName = CurrentUser.NickName
				});
			}
		}

		/// <summary>
		/// 验证提取密码是否正确
		/// </summary>
		public static ActionResult ValidatePassword()
		{
			var id = Id;//只能是是主码，不能是别名

			var password = RForm["password"];
			using (var db = NewDB)
			{
				var share = db
					.Share
					.Where(m => !m.IsPublic && m.FetchCode.StartsWith(id))
					.Select(m => new
					{
						m.FetchCode,
						m.Status,
						m.EndTime,
						m.FetchPassword
					})
					.FirstOrDefault();
				if (share == null)
				{
					return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError");
				}
				if (share.Status != ExObject.ToInt(InfoStatus.Normal))
				{
					return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError.2");//分享已失效
				}
				if (share.EndTime != null && share.EndTime < DateTime.Now)
				{
					return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError.3");//分享已过期
				}
				if (share.FetchPassword != password.Trim().ToLower())
				{
					return ActionResult.Faild("cpc.server.share.service.validatePassword.shareError.4");//密码错误
				}

				return ActionResult.Success(new
					{
						Code = share.FetchCode,
						ShareUrl = ExString.format(FetchCodeServiceBase.ShareUrlFormat, share.FetchCode)
					});
			}
		}
	}
}
