using System;
using System.IO;
using System.Runtime.InteropServices;
using Sdl.DesktopLicensing;

// The connect data Passolo hands to PLDMain (layout as ConnectDataToLicenseInfo and PslLicenseService.Start read it).
[StructLayout(LayoutKind.Explicit, Size = 2016)]
unsafe struct PSLLICENSE_CONNECT_DATA
{
    /// <summary>
    /// Offsets follow from 2-byte chars: 16 + 100×2 = 216, 216 + 300×2 = 816, 816 + 600 = 1416,
    /// 1416 + 600 = 2016, which is the Size.
    /// </summary>
    [FieldOffset(0)] public Int32 X;
    [FieldOffset(4)] public Int32 Y;
    [FieldOffset(8)] public Int32 Z;
    [FieldOffset(12)] public Int32 ProductId;
    [FieldOffset(16)] public fixed char ApplicationName[100];
    [FieldOffset(216)] public fixed char FileCheckDllPath[300];
    [FieldOffset(816)] public fixed char RegistryPath[300];
    [FieldOffset(1416)] public fixed char HelpFile[300];
}

[StructLayout(LayoutKind.Sequential)]
struct _FILETIME
{
    public UInt32 dwLowDateTime;
    public UInt32 dwHighDateTime;
}

unsafe partial class Module1 {
    internal static Int32 _gnInitialized = 0;

    // Finds the module's own assemblies in the folder the module was loaded from.
    internal static void InstallResolveEventHandler() {
        AssemblyResolver resolver = new AssemblyResolver(Path.GetDirectoryName(typeof(Module1).Assembly.Location));
        AppDomain.CurrentDomain.AssemblyResolve += resolver.ResolveHandler;
    }

    /// <summary>
    /// Returns 1 only for a valid license, which is then kept in ConnectedLicense. Otherwise it
    /// returns 0 with a message. The buffer holds nerror chars including the terminator: 10 gives 9
    /// chars plus '\0'.
    /// </summary>
    internal unsafe static Int32 PslLicenseConnect(Int32 test, PSLLICENSE_CONNECT_DATA* pData, PSLLICENSE_CONNECT_DATA* pDataNet, char* error, Int32 nerror) {
        string text;
        try
        {
            PslLicenseService service = new PslLicenseService();
            service.Start(pData, pDataNet);
            License license = service.CurrentLicense;
            if (license != null && license.Status == LicenseStatus.Valid)
            {
                PslLicenseService.ConnectedLicense = service;
                return 1;
            }
            text = license == null ? "No license data." : Helpers.GetStatus(license.ModeDetails);
        }
        catch (Exception e)
        {
            text = e.Message;
        }
        if (error != null && nerror > 0)
        {
            Int32 n = Math.Min(text.Length, nerror - 1);
            for (Int32 i = 0; i < n; i++)
            {
                error[i] = text[i];
            }
            error[n] = '\0';
        }
        return 0;
    }

    internal static Int32 PslLicenseGetEdition(Int32 test) {
        PslLicenseService service = PslLicenseService.ConnectedLicense;
        if (service == null)
        {
            return 0;
        }
        // The first active edition in enum order wins. It returns 0 when nothing is connected or
        // no edition is active.
        for (LicenseModule edition = LicenseModule.University; edition <= LicenseModule.Essential; edition++)
        {
            if (service.CurrentLicense.IsModuleActive((Int32)edition))
            {
                return (Int32)edition;
            }
        }
        return 0;
    }

    internal unsafe static Int32 PslLicenseGetExpirationDate(_FILETIME* pTime) {
        PslLicenseService service = PslLicenseService.ConnectedLicense;
        DateTime? date = service == null ? null : service.CurrentLicense.ExpirationDate;
        // Returns 0 without a connection or an expiration date, and then *pTime is left unchanged.
        if (date == null || pTime == null)
        {
            return 0;
        }
        // FILETIME ticks (UTC) are split into their low and high 32 bits.
        Int64 time = date.Value.ToFileTimeUtc();
        pTime->dwLowDateTime = (UInt32)time;
        pTime->dwHighDateTime = (UInt32)(time >> 32);
        return 1;
    }
}
