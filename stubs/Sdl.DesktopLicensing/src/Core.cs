// Stands in for SDL's desktop licensing core (Sdl.DesktopLicensing.Core): the licence configuration and the
// core licence manager. It holds no activation and reaches no licence server: every licence it gives is refused.
using System;
using Sdl.Core.FileCheck;

namespace Sdl.DesktopLicensing.Core
{
    public class LicenseInfo
    {
        public string FileCheckDllPath { get; set; }
        public ProductInfo ProductInfo { get; set; }
    }

    public class DesktopLicensingConfiguration
    {
        public string LicensingRegistryPath { get; set; }
        public LicenseInfo NodeLockedLicenseInfo { get; set; }
        public LicenseInfo NetworkLicenseInfo { get; set; }
    }

    public class CoreLicenseManager
    {
        public CoreLicenseManager(DesktopLicensingConfiguration configuration)
        {
            Configuration = configuration;
        }

        public DesktopLicensingConfiguration Configuration { get; private set; }

        // Looks for the product's activation: a node-locked one under the registry path, else a server seat.
        // No activation is ever stored here and no server is set, so the licence is not activated.
        public License GetLicense(string applicationName, Boolean serverLicensing)
        {
            LicenseModeDetails details = new LicenseModeDetails();
            details.ApplicationName = applicationName;
            details.RegistryPath = Configuration.LicensingRegistryPath;
            details.ServerLicensing = serverLicensing && Configuration.NetworkLicenseInfo != null;
            LicenseInfo info = Configuration.NodeLockedLicenseInfo ?? Configuration.NetworkLicenseInfo;
            details.Product = info == null ? null : info.ProductInfo;
            return new License(details);
        }
    }
}
