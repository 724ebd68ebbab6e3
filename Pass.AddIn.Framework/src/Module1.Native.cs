using Pass.AddIn.Framework.Native;
using System;
using System.Runtime.InteropServices;

// The native functions and data of the C++/CLI module: the switched add-in, the module's runtime state and helpers.
internal partial class Module1
{
    /// <summary>
    /// The add-in that PAIFN_SwitchAddIn selected; -1 in the collector, which lists the add-ins.
    /// </summary>
    internal static int AddInIndex = -1;

    /// <summary>
    /// The application tools the collector was initialized with (PAIFN_EnumAddIns reads the add-in folders from them).
    /// </summary>
    internal static unsafe IPAIApplicationTools* _collectorAppTools;

    /// <summary>
    /// uint.MaxValue means no DllMain reason was recorded. 1 and 0 stand for process attach and
    /// detach, as the IsProcess* checks read them.
    /// </summary>
    internal static uint __native_dllmain_reason = uint.MaxValue;

    /// <summary>
    /// uint.MaxValue means no reason was recorded. Any other value lets IsSafeToRunManagedCode
    /// answer true.
    /// </summary>
    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static __enative_startup_state __native_startup_state;

    internal static bool _defaultDomainInitialized;

    internal static bool _needsUninitialization;

    internal static bool _nativeInitialized;

    internal static bool _crtStarted;

    /// <summary>
    /// Counts loads of this module. The unload or cleanup that brings it to zero also uninitializes
    /// the default domain.
    /// </summary>
    internal static int _domainReferences;

    // the atexit list of the default domain
    internal static uint __exit_list_size_m;

    /// <summary>
    /// Stored encoded by EncodePointer and decoded before every use. Together with __onexitend_m it
    /// spans the used part of the list, 4 bytes per entry.
    /// </summary>
    internal static unsafe delegate*<void>* __onexitbegin_m;

    internal static unsafe delegate*<void>* __onexitend_m;

    /// <summary>
    /// Each CInternal* object is an 8-byte block with its handle root at offset 4. These Create
    /// functions set up only that root, and the caller then stores the managed object into it.
    /// </summary>
    internal unsafe static CInternalExportWriter* ExportWriter_Create(CInternalExportWriter* t)
    {
        Module1.ExportWriterRoot_Create((ExportWriterRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalCustomEditor* CustomEditor_Create(CInternalCustomEditor* t)
    {
        Module1.CustomEditorRoot_Create((CustomEditorRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalExtProject* ExtProject_Create(CInternalExtProject* t)
    {
        Module1.ExtProjectRoot_Create((ExtProjectRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalGlossaryTranslator* GlossaryTranslator_Create(CInternalGlossaryTranslator* t)
    {
        Module1.GlossaryTranslatorRoot_Create((GlossaryTranslatorRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalSpellCheck* SpellCheck_Create(CInternalSpellCheck* t)
    {
        Module1.SpellCheckRoot_Create((SpellCheckRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalSegmenter* Segmenter_Create(CInternalSegmenter* t)
    {
        Module1.SegmenterRoot_Create((SegmenterRoot*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalStandardResourceInfo* StandardResourceInfo_Create(CInternalStandardResourceInfo* t)
    {
        Module1.StandardResourceInfoRoot_Create((StandardResourceInfoRoot*)((byte*)t + 4));
        return t;
    }

    /// <summary>
    /// Copies the string into the wide buffer of the given length, cut to fit, NUL-terminated.
    /// </summary>
    internal unsafe static void WriteString(char* dest, string source, int length)
    {
        // length counts the NUL, so at most length - 1 characters are copied. For example,
        // "abcdef" with length 4 becomes "abc" plus NUL. A null source gives an empty string. dest
        // must hold at least one character even when length is 0 or less, because the NUL is
        // always written at index i.
        int i = 0;
        if (source != null)
        {
            for (; i < source.Length && i < length - 1; i++)
            {
                dest[i] = source[i];
            }
        }
        dest[i] = '\0';
    }

    internal static bool IsDefaultDomain()
    {
        return AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    internal unsafe static void InitializeDefaultDomain()
    {
        Module1._initatexit_m();
        Module1._defaultDomainInitialized = true;
    }

    internal unsafe static void UninitializeDefaultDomain()
    {
        Module1.UninitializeDefaultDomain(null);
    }

    /// <summary>
    /// The default domain is set up only when it still needs it. The app-domain exit list and the
    /// unload handler are set up on every call. _initialized is set last, so OnDomainUnload skips a
    /// module whose setup threw part way.
    /// </summary>
    internal unsafe static void InitializeModule(LanguageSupport* pLS)
    {
        if (Module1.NeedsInitialization())
        {
            Module1.InitializeDefaultAppDomain(pLS);
        }
        Module1._initatexit_app_domain();
        Module1.RegisterUnloadEvents(pLS);
        Module1._initialized = 1;
    }

    internal unsafe static void AllocLockHandle(object value)
    {
        // The normal handle keeps value reachable. Only its address is kept, and FreeLockHandle is
        // the one place that frees it.
        Module1._lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal unsafe static object GetLockObject()
    {
        return Module1._lockHandle == null ? null : GCHandle.FromIntPtr((IntPtr)Module1._lockHandle).Target;
    }

    internal unsafe static void FreeLockHandle()
    {
        if (Module1._lockHandle != null)
        {
            GCHandle.FromIntPtr((IntPtr)Module1._lockHandle).Free();
            Module1._lockHandle = null;
        }
    }

    // The C++ runtime's exit lists: nothing registers into them here.
    internal static void _exit_callback()
    {
    }

    internal static void _app_exit_callback()
    {
    }
}
