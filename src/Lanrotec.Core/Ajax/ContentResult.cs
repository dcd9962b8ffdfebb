/*
 * Adds Content as an ordinary property, not a dictionary key like the inherited fields.
 */
namespace Lanrotec.Core.Ajax
{
    public class ContentResult : ActionResult
    {
        public string Content
        {
            get;
            set;
        }
    }
}
