/*
 * Exposes system-wide settings as static properties built on ServiceBase's GetSettingValue and
 * SaveSettingValue. Each property addresses one stored value by the triple ConfigFor.SoltaLix, a
 * ConfigType group (UserSpace, UserUI or IO) and a ConfigName. Flags map to the words "yes" and
 * "no", and FileMaxScore maps to its number as text. The class keeps no state of its own: every
 * get calls GetSettingValue anew and every set calls SaveSettingValue at once, so a read always
 * reflects whatever was last saved under that key.
 */
using Lanrotec.Core;
using Lanrotec.Box;
using Lanrotec.Box.Core.Configuration;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 系统设置类
    /// </summary>
    public class SettingServiceBase : ServiceBase
    {
        /// <summary>
        /// Each boolean setting below is stored as the text "yes" or "no" under ConfigFor.SoltaLix
        /// with its ConfigType group; changing the stored words breaks existing saved values.
        /// </summary>
        public static bool IsAllotSpaceByRole
        {
            get
            {
                // Only the exact string "yes" reads as true; a missing value, "Yes" or any other
                // text reads as false.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.AllotSpaceByRole) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                // Booleans are stored as "yes" or "no" so the getter's string comparison can read
                // them back.
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.AllotSpaceByRole, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.AllotSpaceByRole, "no");
                }
            }
        }

        /// <summary>
        /// Shares the UserSpace group with IsAllotSpaceByRole and differs only by ConfigName; when
        /// copying this pattern, a ConfigName left unchanged would make two properties read and
        /// write one stored value.
        /// </summary>
        public static bool CanCreateDirByNormal
        {
            get
            {
                // If nothing has been saved yet, this comparison fails and the setting reads as
                // false, as every flag in this class does.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.CanCreateDirByNormal) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.CanCreateDirByNormal, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserSpace, ConfigName.CanCreateDirByNormal, "no");
                }
            }
        }

        /// <summary>
        /// 是否允许未知用户注册用户
        /// </summary>
        public static bool CanRegistUser
        {
            get
            {
                // The registration flags sit in the UserUI group rather than UserSpace, so moving
                // one to another ConfigType would hide any value already saved under the old
                // group.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.CanRegistUser) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.CanRegistUser, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.CanRegistUser, "no");
                }
            }
        }

        /// <summary>
        /// 注册用户是否需要审核
        /// </summary>
        public static bool RegistUserNeedAudit
        {
            get
            {
                // An unset value reads as false here, so until someone saves "yes", registrations
                // are treated as not needing audit.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.RegistUserNeedAudit) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.RegistUserNeedAudit, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.RegistUserNeedAudit, "no");
                }
            }
        }

        /// <summary>
        /// 是否允许用户自己修改自己信息
        /// </summary>
        public static bool ModifyUserMainInfoBySelf
        {
            get
            {
                // The getter and both setter branches must use the same ConfigType and ConfigName;
                // a mismatch would let saves succeed while reads keep returning false.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.ModifyUserMainInfoBySelf) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.ModifyUserMainInfoBySelf, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.UserUI, ConfigName.ModifyUserMainInfoBySelf, "no");
                }
            }
        }

        /// <summary>
        /// 文件最大存储积分
        /// </summary>
        public static int FileMaxScore
        {
            get
            {
                // Unlike the flags, this value is not compared to a word but converted by
                // TryToInt, so the result for a missing or non-numeric stored text depends on that
                // helper.
                return GetSettingValue(ConfigFor.SoltaLix, ConfigType.IO, ConfigName.FileMaxScore).TryToInt();
            }
            set
            {
                // Any int, including zero or a negative number, is saved as its text with no range
                // check, and the getter parses it back.
                SaveSettingValue(ConfigFor.SoltaLix, ConfigType.IO, ConfigName.FileMaxScore, value.ToString());
            }
        }

        /// <summary>
        /// 删除是否到回收站
        /// </summary>
        public static bool DelInStore
        {
            get
            {
                // Like the other flags, a value never saved reads as false, so deletion starts
                // with this setting off until "yes" is stored.
                if (GetSettingValue(ConfigFor.SoltaLix, ConfigType.IO, ConfigName.DelInStore) == "yes")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value == true)
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.IO, ConfigName.DelInStore, "yes");
                }
                else
                {
                    SaveSettingValue(ConfigFor.SoltaLix, ConfigType.IO, ConfigName.DelInStore, "no");
                }
            }
        }
    }
}
