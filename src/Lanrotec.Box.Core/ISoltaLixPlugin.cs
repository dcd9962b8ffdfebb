/*
 * Extends IPlugin with read-only name, author, site and description strings describing the plugin.
 */
using Lanrotec.Core.Plugin;
using System.Security.Cryptography;

namespace Lanrotec.Box.Core
{
    public interface ISoltaLixPlugin : IPlugin
    {
        string Name { get; }
        string Author { get; }
        string Site { get; }
        string Description { get; }
    }

}
