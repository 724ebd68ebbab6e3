/*
 * Bridges native callers to a .NET desktop licensing library. PLDInitialize must run first: it
 * sets the initialized flag, applies the UI language and installs assembly resolution. After that,
 * each request goes through PLDMain, which dispatches on a function code to connect, disconnect,
 * query edition, features, modules or expiry, or show the license dialog. Connect data arrives as
 * raw structures whose fields are read at fixed byte offsets and turned into configuration objects
 * inside PslLicenseService. The static PslLicenseService.ConnectedLicense holds the one active
 * connection that all queries share; while it is null, feature and module checks return 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using Sdl.DesktopLicensing.Core;
using Sdl.Core.FileCheck;
using System.Resources;

// using .NET licensing client lib
using Sdl.DesktopLicensing;

unsafe partial class Module1 {
    /// <summary>
    /// Function codes that PLDMain switches on; code 15 has no constant and is handled separately
    /// there.
    /// </summary>
    private const Int32 PSLLICENSE_FN_CONNECT = 10;
    private const Int32 PSLLICENSE_FN_DISCONNECT = 11;
    private const Int32 PSLLICENSE_FN_EDITION = 12;
    private const Int32 PSLLICENSE_FN_FEATURE = 13;
    private const Int32 PSLLICENSE_FN_DIALOG = 14;
    private const Int32 PSLLICENSE_FN_EXPIRATION = 16;
    private const Int32 PSLLICENSE_FN_RUNTIME = 17;

    [DllImport("KERNEL32.dll", EntryPoint = "GetModuleFileNameW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal extern static UInt32 GetModuleFileNameW(IntPtr p0, Char* p1, UInt32 p2);

    [DllImport("MSVCR100.dll", EntryPoint = "wcsncpy_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal extern static int wcsncpy_s(char* p0, UInt32 p1, char* p2, UInt32 p3);

    /// <summary>
    /// Used by PslLicenseService.ShowHelp to open the help file, either at its default page or at a
    /// context topic.
    /// </summary>
    [DllImport("hhctrl.ocx", EntryPoint = "HtmlHelpW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    [SuppressUnmanagedCodeSecurity]
    internal extern static IntPtr HtmlHelpW(IntPtr p0, char* p1, UInt32 p2, UInt32 p3);

    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal extern static void Sleep(UInt32 p0);

    // function definitions
    internal static void SetGUILanguage(Int32 lcid) {
    
        // An LCID that CultureInfo rejects throws, and the exception is swallowed, so the thread's
        // UI culture is simply left as it was.
        try
        {
            // set CurrentUICulture
            CultureInfo ci = new CultureInfo(lcid); //LCID.
            CultureInfo oldci = Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Setting _gnInitialized here is what lets PLDMain do anything; before this call, every
    /// PLDMain code returns 0. It always returns 1.
    /// </summary>
    internal static Int32 PLDInitialize(Int32 lang) {
        _gnInitialized = 1;
        SetGUILanguage(lang);
        InstallResolveEventHandler();
        return 1;
    }
    /// <summary>
    /// Returns the license to the licensing library and clears the shared connection, so later
    /// feature and module queries return 0 until a new connect. With no connection it does nothing
    /// and still returns 0.
    /// </summary>
    internal static Int32 PslLicenseDisconnect() {
        if (PslLicenseService.ConnectedLicense != null)
        {
            PslLicenseService.ConnectedLicense.ReturnLicense();
            PslLicenseService.ConnectedLicense = null;
        }
        return 0;
    }
    /// <summary>
    /// Returns 0 only when there is no connected service and pData is null; every other path,
    /// including a swallowed exception, returns 1.
    /// </summary>
    internal unsafe static Int32 PslLicenseShowDialog(PSLLICENSE_CONNECT_DATA* pData, PSLLICENSE_CONNECT_DATA* pDataNet) {
        PslLicenseService service = null;

        try
        {
            Boolean didConnect = false;
            service = PslLicenseService.ConnectedLicense;
            if (service == null)
            {
                if (pData != null)
                {
                    // No connection exists, so a temporary service is built from the caller's
                    // connect data just for showing the dialog.
                    service = new PslLicenseService();
                    service.Start(pData, pDataNet);
                    didConnect = true;
                }

                if (service == null)
                {
                    return 0;
                }
            }
            service.ShowLicenseDialog();
            // A license taken only for this dialog is handed back afterwards, so the call does not
            // leave a license checked out; an existing connection is left untouched.
            if (didConnect)
            {
                service.ReturnLicense();
            }

            return 1;
        }
        catch (Exception)
        {
        }
        return 1;
    }
    /// <summary>
    /// Translates the caller's feature codes into module numbers, e.g. 103 becomes
    /// LicenseModule.DotNet (21); any code outside 102–105 gives 0 without querying the license.
    /// </summary>
    internal static Int32 PslLicenseHasFeature(Int32 feature, Int32 test) {
        PslLicenseService service = PslLicenseService.ConnectedLicense;
        if (service == null)
        {
            return 0;
        }

        int sdlFeature;

        switch (feature)
        {
            case 102 :
                sdlFeature = (int)LicenseModule.Delphi;
                break;
            case 103 :
                sdlFeature = (int)LicenseModule.DotNet;
                break;
            case 104 :
                sdlFeature = (int)LicenseModule.Java;
                break;
            case 105 :
                sdlFeature = (int)LicenseModule.Database;
                break;
            default :
                return 0;
        }
        return service.CurrentLicense.IsModuleActive(sdlFeature) ? 1 : 0;
    }
    /// <summary>
    /// Unlike PslLicenseHasFeature, the module number is passed through unchanged, so callers must
    /// use the LicenseModule values directly.
    /// </summary>
    internal static Int32 PslLicenseCheckModule(Int32 module, Int32 test) {
        PslLicenseService service = PslLicenseService.ConnectedLicense;
        if (service == null)
        {
            return 0;
        }
        return service.CurrentLicense.IsModuleActive(module) ? 1 : 0;
    }
    /// <summary>
    /// For the feature and runtime codes, pData carries a plain integer rather than a pointer and
    /// is cast back to Int32.
    /// </summary>
    internal unsafe static Int32 PLDMain(Int32 code, Int32 test, void* pData, void* pData2, char* error, Int32 nerror) {
        if (_gnInitialized == 0)
        {
            return 0;
        }
        switch (code)
        {
            case PSLLICENSE_FN_CONNECT :
                return PslLicenseConnect(test, (PSLLICENSE_CONNECT_DATA*)pData, (PSLLICENSE_CONNECT_DATA*)pData2, error, nerror);
            case PSLLICENSE_FN_DISCONNECT :
                return PslLicenseDisconnect();
            case PSLLICENSE_FN_EDITION :
                return PslLicenseGetEdition(test);
            case PSLLICENSE_FN_FEATURE :
                return PslLicenseHasFeature((Int32)pData, test);
            case PSLLICENSE_FN_DIALOG :
                return PslLicenseShowDialog((PSLLICENSE_CONNECT_DATA*)pData, (PSLLICENSE_CONNECT_DATA*)pData2);
            // Code 15 breaks out of the switch and so falls through to the final return 0, as do
            // unknown codes.
            case 15 :
                break;
            case PSLLICENSE_FN_EXPIRATION :
                return PslLicenseGetExpirationDate((_FILETIME*)pData);
            case PSLLICENSE_FN_RUNTIME :
                return PslLicenseCheckModule((Int32)pData, test);
        }
        return 0;
    }

    /// <summary>
    /// Returns null when the pointer is null or when the path stored in the structure does not name
    /// an existing file; Start treats a null here as fatal for node-locked data but accepts it for
    /// network data.
    /// </summary>
    internal unsafe static LicenseInfo ConnectDataToLicenseInfo(PSLLICENSE_CONNECT_DATA* pData) {
        if (pData == null)
        {
            return null;
        }
        // Reads a null-terminated UTF-16 string that begins 216 bytes into the structure.
        string path = new string((char*)((byte*)pData + 216));
        if (!File.Exists(path))
        {
            return null;
        }

        ProductInfo info = new ProductInfo();
        info.CustomerNumber = 1510;
        // Four consecutive Int32 fields at byte offsets 0, 4, 8 and 12; offset 0 is the same field
        // Start tests for zero.
        info.ProductId = *(Int32*)((byte*)pData + 12);
        info.X = *(Int32*)(pData);
        info.Y = *(Int32*)((byte*)pData + 4);
        info.Z = *(Int32*)((byte*)pData + 8);

        LicenseInfo licenseinfo = new LicenseInfo();
        licenseinfo.FileCheckDllPath = path;
        licenseinfo.ProductInfo = info;

        return licenseinfo;
    }
}

/// <summary>
/// Resolves assemblies by simple name from one fixed directory.
/// </summary>
class AssemblyResolver
{
    private string path_;

    public String Path
    {
        get { return path_; }
    }

    public AssemblyResolver(String path)
    {
        path_ = path;
    }

    public Assembly ResolveHandler(Object sender, ResolveEventArgs args)
    {
        // find assembly name in search path
        int comma = args.Name.IndexOf(",");
        string name = comma < 0 ? args.Name : args.Name.Substring(0, comma);
        string file = System.IO.Path.Combine(path_, name+".dll");
        if (File.Exists(file))
        {
            return Assembly.LoadFile(file);
        }
        else
        {
            // Returning null tells the runtime this handler could not supply the assembly.
            return null;
        }
    }
}

/// <summary>
/// Wraps one licensing session; it also answers help requests from the license manager dialog
/// through ShowHelp.
/// </summary>
class PslLicenseService : ILicensingHelpProvider, IDisposable
{
    // Static variables
    public static PslLicenseService ConnectedLicense = null;
    /// <summary>
    /// Stays null when Start returns early, which makes ShowLicenseDialog and ReturnLicense return
    /// false and CurrentLicense return null.
    /// </summary>
    protected LicenseManager _licenseManager;
    public string HelpFilePath;

    // Instance constructors
    public PslLicenseService() {
    }

    private void ReleaseResources() { }

    public unsafe void Start(PSLLICENSE_CONNECT_DATA* pData, PSLLICENSE_CONNECT_DATA* pDataNet)
    {
        // A zero first field means no license data, so the service is left unconfigured rather
        // than throwing.
        if (*(Int32*)pData == 0)
        {
            return;
        }

        LicenseInfo licenseinfo = Module1.ConnectDataToLicenseInfo(pData);
        // Network data is optional; a null pointer or missing file just leaves NetworkLicenseInfo
        // null.
        LicenseInfo licenseinfoNet = Module1.ConnectDataToLicenseInfo(pDataNet);

        if (licenseinfo == null)
        {
            throw new Exception("Invalid license data.");
        }

        // Registry path and application name are further UTF-16 strings at fixed byte offsets in
        // the same structure.
        string regpath = new string((char*)((byte*)pData + 816));

        string appName = new string((char*)((byte*)pData + 16));

        DesktopLicensingConfiguration config = new DesktopLicensingConfiguration();
        config.LicensingRegistryPath = regpath;
        config.NodeLockedLicenseInfo = licenseinfo;
        config.NetworkLicenseInfo = licenseinfoNet;

        CoreLicenseManager clicensmanager = new CoreLicenseManager(config);
        _licenseManager = new LicenseManager(clicensmanager, appName);
        _licenseManager.EnableServerLicensing = true;

        // The license manager calls GetLicenseInfo to get the summary text it shows for a license.
        _licenseManager.LicenseInfoProvider = GetLicenseInfo;

        _licenseManager.StatusPageTitle = string.Format("{0} Product Activation", appName);
        _licenseManager.StatusPageSubtitle = string.Format("View and manage your {0} license.", appName);

        Icon icon = (Icon)Tools.ResourceManager.GetObject("icnPassolo", null);
        _licenseManager.Icon = icon;

        Image image = (Image)Tools.ResourceManager.GetObject("imgPassolo64", null);
        _licenseManager.TitleBarImage = image;
        _licenseManager.PurchaseLinkUrl = "http://www.vendor.example/en/language-technology/shop/desktop-products/default.asp";

        // Read before registering this object as the help provider, because ShowHelp depends on
        // it.
        HelpFilePath = new string((char*)((byte*)pData + 1416));
        _licenseManager.LicensingHelpProvider = this;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean StartupLicenseCheck() { return true; }

    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean ShouldShowLicenseManager() { return false; }

    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean ShowLicenseDialog() {
        return _licenseManager != null ? _licenseManager.ShowLicenseManagerDialog() : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean ReturnLicense() {
        if (_licenseManager != null)
        {
            _licenseManager.ReturnLicense();
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public Boolean IsEssential() { return false; }

    /// <summary>
    /// Fetches a license on first access when none is loaded yet, so feature checks work without an
    /// explicit fetch beforehand.
    /// </summary>
    public License CurrentLicense
    {
        get
        {
            if (_licenseManager != null)
            {
                if (_licenseManager.CurrentLicense == null)
                {
                    _licenseManager.GetLicense();
                }
                return _licenseManager.CurrentLicense;
            }
            return null;
        }
    }

    /// <summary>
    /// For an invalid license it returns status text instead of an edition. Otherwise the first
    /// active edition in the order University through Essential is named, followed by the active
    /// platform modules, e.g. Professional with Delphi and Java gives "Professional Edition
    /// (Delphi, Java)".
    /// </summary>
    protected string GetLicenseInfo(License license)
    {
        if (license == null)
        {
            return "";
        }

        if (license.Status != LicenseStatus.Valid)
        {
            return Helpers.GetStatus(license.ModeDetails);
        }

        string text = "";
        if (license.IsModuleActive((Int32)LicenseModule.University))
        {
            text = "University Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.Professional))
        {
            text = "Professional Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.Team5))
        {
            text = "Team 5 Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.Team10))
        {
            text = "Team 10 Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.TeamUnlimited))
        {
            text = "Team Unlimited Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.Collaboration))
        {
            text = "Collaboration Edition";
        }
        else if (license.IsModuleActive((Int32)LicenseModule.Essential))
        {
            text = "Passolo Essential";
        }

        List<string> list = new List<string>();
        if (license.IsModuleActive((Int32)LicenseModule.Delphi))
        {
            list.Add("Delphi");
        }
        if (license.IsModuleActive((Int32)LicenseModule.DotNet))
        {
            list.Add(".Net");
        }
        if (license.IsModuleActive((Int32)LicenseModule.Java))
        {
            list.Add("Java");
        }
        if (license.IsModuleActive((Int32)LicenseModule.Database))
        {
            list.Add("Database");
        }

        // Opens the bracket before the first module and closes it after the last; with no active
        // modules nothing is appended.
        Int32 index = 0;
        while (index < list.Count)
        {
            if (index == 0)
            {
                text = text + " (";
            }
            else
            {
                text = text + ", ";
            }

            text = text + list[index];

            if (index == list.Count - 1)
            {
                text = text + ")";
            }
            index++;
        }

        return text;
    }

    /// <summary>
    /// An empty path or a missing file means no help is shown at all.
    /// </summary>
    public virtual unsafe void ShowHelp(LicensingHelpIDs LicensingHelpID) {
        if (HelpFilePath == "" || !File.Exists(HelpFilePath))
        {
            return;
        }

        Char* str = Tools.GetLPCWSTRbyString(HelpFilePath);

        // Maps the library's help IDs to topic numbers in the help file; IDs 4 and 6 share topic
        // 3.
        int topic = 0;
        switch ((Int32)LicensingHelpID)
        {
            case 1:
                topic = 1;
                break;
            case 2:
                topic = 7;
                break;
            case 3:
                topic = 6;
                break;
            case 4:
                topic = 3;
                break;
            case 5:
                topic = 4;
                break;
            case 6:
                topic = 3;
                break;
            case 7:
                topic = 5;
                break;
            case 8:
                topic = 8;
                break;
            default:
                // For the sake of simplicity, we'll call the Licensing Help with a topic ID of 0
                // This will open up the help at its default index page.
                Module1.HtmlHelpW(IntPtr.Zero, str, 0, 0);
                return;
        }

        // 0x000F is the HtmlHelp context command, which opens the topic with the given numeric
        // context ID.
        Module1.HtmlHelpW(IntPtr.Zero, str, 0x0000F, (UInt32)topic);
    }

    protected virtual void Dispose(Boolean t) {
        if (t)
        {
            ReleaseResources();
        }
    }

    /// <summary>
    /// Standard dispose pattern: releases resources and stops any finalizer from running later.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

class Tools
{
    private static global::System.Resources.ResourceManager resourceMan = null;
    
    /// <summary>
    /// Copies the string into unmanaged global memory as null-terminated UTF-16; a null string
    /// gives a null pointer.
    /// </summary>
    public static unsafe Char* GetLPCWSTRbyString(string data)
    {
        if (data == null)
        {
            return (Char*)0;
        }

        IntPtr ptr = Marshal.StringToHGlobalUni(data);

        return (Char*)ptr.ToPointer();
    }

    /// <summary>
    /// Created on first use from the "PslLicense.resource" resources embedded in this assembly,
    /// then reused.
    /// </summary>
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PslLicense.resource", typeof(Tools).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }

}

/// <summary>
/// Values 1–7 are editions and 20–23 are platform modules; these integers are what IsModuleActive
/// receives.
/// </summary>
enum LicenseModule
{
    University = 1,
    Professional = 2,
    Team5 = 3,
    Team10 = 4,
    TeamUnlimited = 5,
    Collaboration = 6,
    Essential = 7,
    Delphi = 20,
    DotNet = 21,
    Java = 22,
    Database = 23
}
