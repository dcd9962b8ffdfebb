/*
 * Adds a ShareUser string to Share; nothing here ties it to ShareUserId.
 */
namespace Lanrotec.Box.Data
{
    public class ShareEx : Share
    {
        public string ShareUser { get; set; }
    }
}
