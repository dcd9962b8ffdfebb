/*
 * Generates uppercase 32-digit hex GUID strings, and kind-tagged ids for orgs, departments and
 * users in which a two-digit prefix replaces the first two hex digits. The Is* checks recognise a
 * kind only by total length and prefix.
 */
using System;
using Lanrotec.BaseCenter.Core;

namespace Lanrotec.BaseCenter.Core
{
    public static class IdManager
    {
        public const string OrgIdStart = "80";
        public const string DepartmentIdStart = "40";
        public const string UserIdStart = "20";

        public static string GeneralId()
        {
            return Guid.NewGuid().ToString("N").ToUpper(); 
        }

        public static string OrgId()
        {
            // Substring(2) drops two of the 32 hex digits, so "80" plus the remaining 30 keeps the
            // id at 32 characters.
            return OrgIdStart + Guid.NewGuid().ToString("N").ToUpper().Substring(2);
        }

        public static string DepartmentId()
        {
            return DepartmentIdStart + Guid.NewGuid().ToString("N").ToUpper().Substring(2);
        }

        public static string UserId()
        {
            return UserIdStart + Guid.NewGuid().ToString("N").ToUpper().Substring(2);
        }

        public static bool IsOrgId(string id)
        {
            // Null becomes empty and fails the length test before StartsWith runs; because only
            // length and prefix are checked, a GeneralId that begins with "80" also passes.
            return (id ?? "").Length == OrgIdStart.Length + 30 && id.StartsWith(OrgIdStart);
        }

        public static bool IsDelpartmentId(string id)
        {
            return (id ?? "").Length == DepartmentIdStart.Length + 30 && id.StartsWith(DepartmentIdStart);
        }

        public static bool IsUserId(string id)
        {
            return (id ?? "").Length == UserIdStart.Length + 30 && id.StartsWith(UserIdStart);
        }
    }
}
