/*
 * Adds a UserName string to Comment; nothing here ties it to UserId.
 */
namespace Lanrotec.Box.Data
{
    public class CommentEx : Comment
    {
        public string UserName { get; set; }
    }
}
