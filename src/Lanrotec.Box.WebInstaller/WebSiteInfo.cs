/*
 * Carries one web site's address, port, host name, default document, framework, name and path.
 */
namespace Lanrotec.Box.WebInstaller
{
    class WebSiteInfo
    {
        public string HostIP { get; set; }
        public string BindDomain { get; set; }
        public string DefaultDoc { get; set; }
        public string FrameworkVersion { get; set; }
        public string BindString { get { return string.Format("{0}:{1}:{2}", HostIP, PortNum, BindDomain); } }
        public string PortNum { get; set; }
        public string SiteName { get; set; }
        public string WebPath { get; set; }

    }
}
