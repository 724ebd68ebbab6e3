using b;
using System;
using System.Runtime.InteropServices;

// The native functions and data of the C++/CLI module that the decompiler left out.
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

    internal static uint __native_dllmain_reason = uint.MaxValue;

    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static __enative_startup_state __native_startup_state;

    // default domain initialized, uninitialization needed, native startup done by the module, CRT started
    internal static bool gd;

    internal static bool ge;

    internal static bool gf;

    internal static bool go;

    // references of the module's domains
    internal static int gg;

    // the atexit list of the default domain: size, begin, end
    internal static uint gs;

    internal static unsafe delegate*<void>* gt;

    internal static unsafe delegate*<void>* gu;

    internal unsafe static CInternalExportWriter* iq(CInternalExportWriter* t)
    {
        Module1.ExportWriterRoot_Create((n*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalCustomEditor* hu(CInternalCustomEditor* t)
    {
        Module1.CustomEditorRoot_Create((j*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalExtProject* jc(CInternalExtProject* t)
    {
        Module1.ExtProjectRoot_Create((q*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalGlossaryTranslator* jn(CInternalGlossaryTranslator* t)
    {
        Module1.GlossaryTranslatorRoot_Create((v*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalSpellCheck* ko(CInternalSpellCheck* t)
    {
        Module1.SpellCheckRoot_Create((ab*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalSegmenter* kf(CInternalSegmenter* t)
    {
        Module1.SegmenterRoot_Create((y*)((byte*)t + 4));
        return t;
    }

    internal unsafe static CInternalStandardResourceInfo* la(CInternalStandardResourceInfo* t)
    {
        Module1.StandardResourceInfoRoot_Create((ae*)((byte*)t + 4));
        return t;
    }

    /// <summary>
    /// Copies the string into the wide buffer of the given length, cut to fit, NUL-terminated.
    /// </summary>
    internal unsafe static void lv(char* dest, string source, int length)
    {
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

    internal static bool mw()
    {
        return AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    internal static bool mx()
    {
        return Module1.__native_dllmain_reason != uint.MaxValue;
    }

    internal unsafe static void na()
    {
        Module1._initatexit_m();
        Module1.gd = true;
    }

    internal unsafe static void nr()
    {
        Module1.UninitializeDefaultDomain(null);
    }

    internal unsafe static void no(LanguageSupport* pLS)
    {
        if (Module1.NeedsInitialization())
        {
            Module1.InitializeDefaultAppDomain(pLS);
        }
        Module1._initatexit_app_domain();
        Module1.RegisterUnloadEvents(pLS);
        Module1._initialized = 1;
    }

    internal unsafe static void od(object value)
    {
        Module1._lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal unsafe static object oe()
    {
        return Module1._lockHandle == null ? null : GCHandle.FromIntPtr((IntPtr)Module1._lockHandle).Target;
    }

    internal unsafe static void of()
    {
        if (Module1._lockHandle != null)
        {
            GCHandle.FromIntPtr((IntPtr)Module1._lockHandle).Free();
            Module1._lockHandle = null;
        }
    }

    // The C++ runtime's exit lists: nothing registers into them here (serves no job).
    internal static void _exit_callback()
    {
    }

    internal static void _app_exit_callback()
    {
    }
}
