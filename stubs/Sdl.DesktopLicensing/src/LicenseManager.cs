// Stands in for SDL's desktop licensing client (Sdl.DesktopLicensing): the licence manager, its licences and its
// licence manager dialog (a plain Windows Forms dialog). It ALWAYS refuses: no licence it gives is valid.
using System;
using System.Drawing;
using System.Windows.Forms;
using Sdl.DesktopLicensing.Core;

namespace Sdl.DesktopLicensing
{
    public enum LicenseStatus
    {
        Valid,
        NotActivated
    }

    public enum LicensingHelpIDs
    {
    }

    public interface ILicensingHelpProvider
    {
        void ShowHelp(LicensingHelpIDs LicensingHelpID);
    }

    public class LicenseModeDetails
    {
        // No activation is ever stored here, so a licence's details always read as not activated.
        public LicenseStatus Status
        {
            get { return LicenseStatus.NotActivated; }
        }

        public string ApplicationName { get; set; }
        public string RegistryPath { get; set; }
        public Boolean ServerLicensing { get; set; }
        public Sdl.Core.FileCheck.ProductInfo Product { get; set; }
    }

    public class License
    {
        internal License(LicenseModeDetails details)
        {
            ModeDetails = details;
        }

        public LicenseModeDetails ModeDetails { get; private set; }

        public LicenseStatus Status
        {
            get { return ModeDetails.Status; }
        }

        // The end of the licence's term; a licence that is not activated has none.
        public DateTime? ExpirationDate
        {
            get { return null; }
        }

        // A licence that is not valid has no module active, and this stand-in gives no valid one.
        public Boolean IsModuleActive(Int32 module)
        {
            return false;
        }
    }

    public static class Helpers
    {
        public static string GetStatus(LicenseModeDetails details)
        {
            if (details.Product == null)
            {
                return string.Format("{0} is not licensed: no product is given.", details.ApplicationName);
            }
            string text = string.Format("{0} {1}.{2}.{3} (product {4}) is not activated on this computer: no activation code is stored under {5}.",
                details.ApplicationName, details.Product.X, details.Product.Y, details.Product.Z, details.Product.ProductId, details.RegistryPath);
            if (details.ServerLicensing)
            {
                text += " No license server is set.";
            }
            return text;
        }
    }

    public class LicenseManager
    {
        private CoreLicenseManager _core;
        private string _applicationName;

        public LicenseManager(CoreLicenseManager core, string applicationName)
        {
            _core = core;
            _applicationName = applicationName;
        }

        public Boolean EnableServerLicensing { get; set; }
        public Func<License, string> LicenseInfoProvider { get; set; }
        public string StatusPageTitle { get; set; }
        public string StatusPageSubtitle { get; set; }
        public Icon Icon { get; set; }
        public Image TitleBarImage { get; set; }
        public string PurchaseLinkUrl { get; set; }
        public ILicensingHelpProvider LicensingHelpProvider { get; set; }
        public License CurrentLicense { get; private set; }

        public License GetLicense()
        {
            CurrentLicense = _core.GetLicense(_applicationName, EnableServerLicensing);
            return CurrentLicense;
        }

        public void ReturnLicense()
        {
            CurrentLicense = null;
        }

        // Shows the licence status page; true when a valid licence is held afterwards.
        public Boolean ShowLicenseManagerDialog()
        {
            License license = CurrentLicense ?? GetLicense();
            using (Form form = new Form())
            {
                form.Text = StatusPageTitle;
                form.Icon = Icon;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.ClientSize = new Size(480, 200);
                form.Controls.Add(new PictureBox { Image = TitleBarImage, Bounds = new Rectangle(8, 8, 64, 64) });
                form.Controls.Add(new Label { Text = StatusPageTitle, Font = new Font(form.Font, FontStyle.Bold), Bounds = new Rectangle(80, 8, 390, 20) });
                form.Controls.Add(new Label { Text = StatusPageSubtitle, Bounds = new Rectangle(80, 32, 390, 20) });
                form.Controls.Add(new Label { Text = LicenseInfoProvider == null ? "" : LicenseInfoProvider(license), Bounds = new Rectangle(80, 60, 390, 90) });
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(390, 160, 80, 28) };
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.ShowDialog();
            }
            return license.Status == LicenseStatus.Valid;
        }
    }
}
