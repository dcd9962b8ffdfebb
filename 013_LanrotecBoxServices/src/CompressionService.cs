namespace Lanrotec.Box.Services
{
    using Core;
    using Lanrotec.Core.Ajax;

    [UseDynamicMethodInvocation]
    public class CompressionService : CompressionServiceBase
    {
        [MethodInvocation]
        public static string Download(string compId)
        {
            return null;
        }

        [MethodInvocation]
        public static ActionResult GetInfo()
        {
            return null;
        }
    }
}
