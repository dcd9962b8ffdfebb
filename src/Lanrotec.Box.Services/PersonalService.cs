/*
 * Exposes static handlers that read and update the current user's profile icon and signature, each
 * wrapping its result in an Ajax ActionResult. Both values are stored through ConfigHelper.
 * SetIcon uploads the posted file first and then stores its absolute URL, so later GetIcon calls
 * return that URL.
 */
using Lanrotec.Box.Core;
using Lanrotec.Box.Core.Configuration;
using static Lanrotec.Box.Core.MyContext;
using Lanrotec.Core;
using Lanrotec.Core.IO;
using System;
using System.Web;

namespace Lanrotec.Box.Services
{
    public class PersonalService : Lanrotec.Box.Core.ServiceBase
    {
        /// <summary>
        /// 获取个性头像
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetIcon()
        {
            // When no icon has been stored, the site-relative path of the bundled default image is
            // resolved and returned instead.
            return Lanrotec.Core.Ajax.ActionResult.Success(new
            {
                icon = ConfigHelper.MyIcon ?? WebUtils.ResolveUrl("~/static/images/usercenter/personal/personalbg.png")
            });
        }

        /// <summary>
        /// 设置个人头像
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult SetIcon()
        {
            HttpPostedFile file = Request.Files["filedata"];
            // A missing upload and a zero-length upload are both refused before the extension
            // check runs.
            if (file == null || file.ContentLength <= 0)
            {
                return Lanrotec.Core.Ajax.ActionResult.Faild("必须选择一个文件");
            }

            //检测图片
            MyIOHelper.CheckExtension(file.FileName, MyIOHelper.ImageExtensions.Split(','), "头像", null);
            // The name is built from the user id with a fixed .png suffix, so each upload by the
            // same user targets one path whatever the original extension.
            string activeFilePath = "userdata/icon/" + CurrentUserId + ".png";
            PathManager.UploadFile(file, activeFilePath, null, null);
            string src = PathManager.GetAbsoluteUrl(activeFilePath);

            // The URL is saved only after the upload call has returned.
            ConfigHelper.MyIcon = src;
            return Lanrotec.Core.Ajax.ActionResult.Success(new
            {
                icon = src
            });
        }

        /// <summary>
        /// 获取个性签名
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult GetSign()
        {
            string sign = ConfigHelper.GetUserSign(Lanrotec.Box.Core.ServiceBase.CurrentUserId);
            return Lanrotec.Core.Ajax.ActionResult.Success(new
            {
                sign = sign
            });
        }

        /// <summary>
        /// 设置个性签名
        /// </summary>
        /// <returns></returns>
        public static Lanrotec.Core.Ajax.ActionResult SetSign()
        {
            // The sign field from the posted form is stored under the current user's id as it was
            // read.
            string sign = RForm["sign"];
            ConfigHelper.SetUserSign(CurrentUserId, sign);
            return Lanrotec.Core.Ajax.ActionResult.Success(null, null);
        }
    }
}
