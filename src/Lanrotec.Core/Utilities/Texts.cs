/*
 * Supplies three kinds of display text, a caption, a prompt and a notice, through static
 * parameterless methods in the Utilities namespace.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.CompilerServices;

namespace Utilities
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly.
    /// </summary>
    class Texts
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCaption()
        {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPrompt()
        {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNotice()
        {
            return default(string);
        }
    }
}
