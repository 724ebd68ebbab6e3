// PslLicense and Pass.AddIn.Framework each hold a global Module1: the tests reach PslLicense through its alias.
extern alias PslLicense;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.License
{
    using AssemblyResolver = PslLicense::AssemblyResolver;
    using Module1 = PslLicense::Module1;
    using PslLicenseService = PslLicense::PslLicenseService;
    using PSLLICENSE_CONNECT_DATA = PslLicense::PSLLICENSE_CONNECT_DATA;
    using _FILETIME = PslLicense::_FILETIME;

    // The licence module, through PLDInitialize and PLDMain as Passolo calls them.
    public unsafe class LicenseTests
    {
        /// <summary>
        /// PLDInitialize must register a resolver pointing at this folder.
        /// </summary>
        static string Folder = Path.GetDirectoryName(typeof(Module1).Assembly.Location);

        static PSLLICENSE_CONNECT_DATA Data(string fileCheck)
        {
            PSLLICENSE_CONNECT_DATA data = new PSLLICENSE_CONNECT_DATA();
            data.X = 18;
            data.Y = 1;
            data.ProductId = 2018;
            Put("Passolo", data.ApplicationName);
            Put(fileCheck, data.FileCheckDllPath);
            Put(@"Software\Passolo\License", data.RegistryPath);
            return data;
        }

        /// <summary>
        /// Nothing checks bounds here: target must hold text.Length + 1 chars.
        /// </summary>
        static void Put(string text, char* target)
        {
            for (int i = 0; i < text.Length; i++)
            {
                target[i] = text[i];
            }
            target[text.Length] = '\0';
        }

        static string Connect(string fileCheck, int nerror, out int result)
        {
            PSLLICENSE_CONNECT_DATA data = Data(fileCheck);
            // The buffer has 512 chars. nerror may be smaller so that cutting can be tested.
            char* error = stackalloc char[512];
            error[0] = '\0';
            // Initialize before every call, because MainBeforeInitializeDoesNothing clears the
            // shared flag.
            Module1.PLDInitialize(1033);
            result = Module1.PLDMain(10, 0, &data, null, error, nerror);
            return new string(error);
        }

        [Fact]
        public void InitializeSetsLanguageAndResolver()
        {
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            Assert.Equal(1, Module1.PLDInitialize(1031));
            Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            // Restore the culture so later tests on this thread keep their language.
            Thread.CurrentThread.CurrentUICulture = old;
            // The event's handler list sits in a non-public field, so it is read by reflection.
            FieldInfo field = typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
            Delegate handlers = (Delegate)field.GetValue(AppDomain.CurrentDomain);
            Assert.Contains(handlers.GetInvocationList(), h => h.Target is AssemblyResolver r && r.Path == Folder);
        }

        // The stand-in refuses: its status text comes back, cut to the caller's buffer.
        [Fact]
        public void ConnectRefusedWithStatusText()
        {
            string text = Connect(typeof(Module1).Assembly.Location, 512, out int result);
            Assert.Equal(0, result);
            Assert.Null(PslLicenseService.ConnectedLicense);
            Assert.Contains("(product 2018) is not activated", text);
            // A buffer of 8 holds 7 chars of text plus the terminator.
            Assert.Equal(text.Substring(0, 7), Connect(typeof(Module1).Assembly.Location, 8, out result));
        }

        [Fact]
        public void ConnectWithMissingFileCheckFails()
        {
            string text = Connect(Path.Combine(Folder, "missing.dll"), 512, out int result);
            Assert.Equal(0, result);
            Assert.Equal("Invalid license data.", text);
        }

        // Edition, feature .Net, runtime module .Net: none without a licence.
        [Theory]
        [InlineData(12, 0)]
        [InlineData(13, 103)]
        [InlineData(17, 21)]
        public void QueriesWithoutLicense(int code, int arg)
        {
            Connect(typeof(Module1).Assembly.Location, 512, out int result);
            Assert.Equal(0, Module1.PLDMain(code, 0, (void*)arg, null, null, 0));
        }

        [Fact]
        public void DialogShowsStatusText()
        {
            PSLLICENSE_CONNECT_DATA data = Data(typeof(Module1).Assembly.Location);
            StringBuilder shown = new StringBuilder();
            // A forms timer fires during the modal dialog's message loop. It collects the control
            // texts and closes the form so that PLDMain can return.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Form form = Application.OpenForms.Cast<Form>().First(f => f.Text == "Passolo Product Activation");
                foreach (Control control in form.Controls)
                {
                    shown.AppendLine(control.Text);
                }
                form.Close();
            };
            timer.Start();
            Module1.PLDInitialize(1033);
            Assert.Equal(1, Module1.PLDMain(14, 0, &data, null, null, 0));
            Assert.Contains("Passolo Product Activation", shown.ToString());
            Assert.Contains("(product 2018) is not activated", shown.ToString());
        }

        [Fact]
        public void NoExpirationWithoutLicense()
        {
            Connect(typeof(Module1).Assembly.Location, 512, out int result);
            // With no licence the time is left untouched, which the marker 7 shows.
            _FILETIME time = new _FILETIME { dwLowDateTime = 7 };
            Assert.Equal(0, Module1.PLDMain(16, 0, &time, null, null, 0));
            Assert.Equal(7u, time.dwLowDateTime);
        }

        [Fact]
        public void MainBeforeInitializeDoesNothing()
        {
            PSLLICENSE_CONNECT_DATA data = Data(typeof(Module1).Assembly.Location);
            char* error = stackalloc char[16];
            error[0] = '\0';
            // Clears the flag directly. The other tests call PLDInitialize again before using it.
            Module1._gnInitialized = 0;
            Assert.Equal(0, Module1.PLDMain(10, 0, &data, null, error, 16));
            Assert.Equal('\0', error[0]);
        }

        [Theory]
        [InlineData(99)]
        public void UnknownCodeReturnsZero(int code)
        {
            Module1.PLDInitialize(1033);
            Assert.Equal(0, Module1.PLDMain(code, 0, null, null, null, 0));
        }
    }
}
