/*
 * Subclasses the core Language type without adding any members.
 */
using Lanrotec.Core;
using System.Web;

namespace Lanrotec.Box.Core
{
    public class Language : Lanrotec.Core.Language
    {

    }
}
