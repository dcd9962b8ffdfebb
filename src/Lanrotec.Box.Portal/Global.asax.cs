using Lanrotec.Box.Core;
using Lanrotec.Core;
using System.Web;

namespace Lanrotec.Box.Portal {
    public class Global {
        public static void Application_Start() {
            // Registers OnApplication_Start so the shared MyContext is initialised under the
            // fixed "{lanrotec-box}" site key at startup.
            ApplicationModule.OnApplicationStart(OnApplication_Start);
        }

        private static void OnApplication_Start() {
            MyContext.Init("{lanrotec-box}");
        }
    }
}
