/*
 * Holds the name, framework version and pipeline mode that describe one IIS application pool.
 */
using Microsoft.Web.Administration;

namespace Lanrotec.Box.WebInstaller
{
    class AppPool
    {
        public string Name { get; set; }
        public string FrameworkVersion { get; set; }
        public ManagedPipelineMode Mode { get; set; }
    }
}
