using System;
using System.Linq;
using Lanrotec.Core.Ajax;
using Lanrotec.Core;
using Lanrotec.Core.Encrypt;
using Lanrotec.Core.File;
using System.Data.Entity.Core.Objects;
using Lanrotec.BaseCenter.Core;
using Lanrotec.BaseCenter.Message.Contracts.Model;
using Lanrotec.BaseCenter.Message.Contracts.Entity;
using Lanrotec.BaseCenter.Data;
using Aspose.Cells;

namespace Lanrotec.BaseCenter.Services
{
    public class SysService : ServiceBase
    {
        public static ActionResult RegistInit()
        {
            return ResultData(new
            { 
                OfficeList = LanrotecBaseCenterEntities.Office.Where(d => d.IsDelete == false).Select(d => new { OfficeId = d.OfficeId, OfficeName = d.OfficeName }).ToList(),
                LogonName = Request.GetValue("LogonName"),
                UserName = Request.GetValue("UserName")
            }, false);
        }

        public static ActionResult RegistUser()
        {
            string logonName = Request.GetValue("LogonName");
            string officeId = Request.GetValue("OfficeId");
            string PromotionCode = Request.GetValue("PromotionCode");
            bool IsAdmin = Request.GetValue("IsAdmin").ToBool();

			User model = new User();
            model.UserName = Request.GetValue("UserName");
            model.LogonName = logonName;
            model.LogonPassword = Request.GetValue("LogonPassword").NotNull().MD5();
            model.OfficeId = officeId;
            model.State = true;
            model.PinYin = Lanrotec.Core.String.ChineseFormatting.GetSpellCode(model.UserName);
            model.QPinYin = Lanrotec.Core.String.ChineseFormatting.GetSpell(model.UserName);
			model.EntryDate = DateTime.Now;
			model.AreaId = "520100";
            model.Address = "示例省;示例市;示例路";
            model.PromotionCode = PromotionCode;
            model.IsAdmin = IsAdmin;
            LanrotecBaseCenterEntities.User.AddObject(model);

            Role role = LanrotecBaseCenterEntities.Role.Where(d => d.RoleName == "财务管理").Take(1).First();
            UserRole newUserRole= new UserRole {
                RoleId = role.RoleId,
                UserId = model.UserId
            };
            LanrotecBaseCenterEntities.UserRole.AddObject(newUserRole);

            CDictionary cDictionary = LanrotecBaseCenterEntities.CDictionary.Where(d=>d.CDictionaryName=="企业类型").Take(1).First();
            DictionaryData dictionaryData = LanrotecBaseCenterEntities.DictionaryData.Where(d => d.DicId == cDictionary.DicId).Take(1).First();
            var Register = Regulator.Service("Lanrotec.BaseCenter.Services", "OfficeService", "Register", new Lanrotec.Core.Parameter.TableParameter
			{
				Table = "Office",
                Proc = new
                {
                    OfficeId = officeId,
                    EntryDate = DateTime.Now,
                    CreateUserId = model.UserId,
                    OfficeNo = Request.GetValue("OfficeNo"),
                    OfficeName = Request.GetValue("OfficeName"),
                    DictionaryDataId = dictionaryData.DictionaryDataId,
                    UnifiedSocialCreditCode = Request.GetValue("UnifiedSocialCreditCode"),
                    TaxationNo = Request.GetValue("TaxationNo"),
                    FoundI人门 = Request.GetValue("FoundI人门"),
                    EconomicType = Request.GetValue("EconomicType"),
                    IndustryId = Request.GetValue("IndustryId").ToInt32(),
                    BusinessScope = Request.GetValue("BusinessScope"),
                    BusinessLicense = Request.GetValue("BusinessLicense"),
                    CertificationLicense = Request.GetValue("CertificationLicense")
                }
			});
            if (Register.Result == ResultType.Success)
            {
                LanrotecBaseCenterEntities.SaveChanges();
            }

            AreaService.Regedit(Request.GetValue("AreaId"), model.UserId, model.PromotionCode);//注册用户地区
            return ResultNull();
        }
    }
}
