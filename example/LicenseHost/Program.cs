// Does Passolo's part for the licence module PslLicense: fills the connect data, calls PLDInitialize, then
// PLDMain with each code named on the command line, and prints what came back.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Builds one connect record from paths beside the assembly, calls PLDInitialize once, then for
/// each command word passes PLDMain a code with the record's address, an integer or a FILETIME
/// address. Every call shares the same record and the same 512-char error buffer. A dialog command
/// can first arm a timer whose tick lists and closes the open form.
/// </summary>
static unsafe class Program
{
    /// <summary>
    /// Writes at most size - 1 characters and then a terminator, so size must be the target's
    /// capacity; a 150-char text with size 100 copies 99 and sets target[99] to zero.
    /// </summary>
    static void Copy(string text, char* target, Int32 size)
    {
        Int32 n = Math.Min(text.Length, size - 1);
        for (Int32 i = 0; i < n; i++)
        {
            target[i] = text[i];
        }
        target[n] = '\0';
    }

    // usage: LicenseHost connect | disconnect | edition | feature N | runtime N | dialog [seconds] | expiration ...
    static int Main(string[] args)
    {
        string folder = Path.GetDirectoryName(typeof(Module1).Assembly.Location);
        PSLLICENSE_CONNECT_DATA data = new PSLLICENSE_CONNECT_DATA();
        data.X = 18;
        data.Y = 1;
        data.Z = 0;
        data.ProductId = 2018;
        Copy("SDL Passolo", data.ApplicationName, 100);
        Copy(Path.Combine(folder, "Sdl.DesktopLicensing.dll"), data.FileCheckDllPath, 300);
        Copy(@"Software\Passolo\License", data.RegistryPath, 300);
        Copy(Path.Combine(folder, "Passolo.chm"), data.HelpFile, 300);

        int lcid = CultureInfo.CurrentCulture.LCID;
        Console.WriteLine("PLDInitialize({0}) = {1}, GUI language: {2}", lcid, Module1.PLDInitialize(lcid), CultureInfo.CurrentUICulture.Name);
        char* error = stackalloc char[512];
        for (int a = 0; a < args.Length; a++)
        {
            // Cleared before each call so that a message left by an earlier command is not printed
            // again.
            error[0] = '\0';
            _FILETIME time = new _FILETIME();
            void* p = null;
            int code;
            string name = args[a];
            switch (name)
            {
                case "connect": code = 10; p = &data; break;
                case "disconnect": code = 11; break;
                case "edition": code = 12; break;
                // The number after feature or runtime is consumed and passed as the pointer value
                // itself, not as an address; a missing or non-numeric argument throws.
                case "feature": code = 13; p = (void*)int.Parse(args[++a]); break;
                case "dialog": code = 14; p = &data; break;
                case "expiration": code = 16; p = &time; break;
                case "runtime": code = 17; p = (void*)int.Parse(args[++a]); break;
                // An unknown word ends the run with exit code 2; the commands before it have
                // already been sent.
                default: Console.WriteLine("unknown command: " + args[a]); return 2;
            }
            // The seconds are optional: a following word that is not an integer is read as the
            // next command.
            if (code == 14 && a + 1 < args.Length && int.TryParse(args[a + 1], out int seconds))
            {
                a++;
                CloseDialogAfter(seconds);
            }
            int result = Module1.PLDMain(code, 0, p, null, error, 512);
            Console.WriteLine("PLDMain({0} {1}) = {2}", code, name, result);
            if (error[0] != '\0')
            {
                Console.WriteLine("error: " + new string(error));
            }
            if (code == 16)
            {
                Console.WriteLine("expiration: {0:X8} {1:X8}", time.dwHighDateTime, time.dwLowDateTime);
            }
        }
        return 0;
    }

    // Without a user: prints the dialog's texts and closes it after the given time.
    static void CloseDialogAfter(int seconds)
    {
        // Zero or negative seconds still give a 1 ms interval; 3 seconds gives 3000 ms.
        Timer timer = new Timer { Interval = Math.Max(1, seconds * 1000) };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            foreach (Form form in Application.OpenForms)
            {
                Console.WriteLine("dialog: " + form.Text);
                foreach (Control control in form.Controls)
                {
                    Console.WriteLine("  " + control.GetType().Name + ": " + control.Text);
                }
            }
            Application.OpenForms[0].Close();
        };
        timer.Start();
    }
}
