/*
 * Adds Script as an ordinary property, not a dictionary key like the inherited fields.
 */
namespace Lanrotec.Core.Ajax
{
    public class ScriptResult : ActionResult
    {
        public string Script
        {
            get;
            set;
        }
    }
}
