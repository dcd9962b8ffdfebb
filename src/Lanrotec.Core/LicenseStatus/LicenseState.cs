/*
 * License states; every non-zero value is a power of two, with Unknown at 0 and FileLose at 1024.
 */
namespace LicenseStatus
{
    internal enum LicenseState
    {
        Unknown = 0,
        OK = 1,
        None = 2,
        Error = 4,
        Disabled = 8,
        Trial = 16,
        TrialEnd = 32,
        FileLose = 1024
    }
}
