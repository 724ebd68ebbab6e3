// The native side of the C++/CLI module: the structs that Module1's signatures
// name (the host's IPAI* interfaces are opaque pointer targets; the PAISTRUCT_* that Module1 reads or writes
// itself have the sizes and offsets it uses), the CInternal* objects (8 bytes, the root handle at +4), the
// root holders and the C++ runtime's types.
using System;
using System.Runtime.InteropServices;

namespace Pass.AddIn.Framework.Native
{
    /// <summary>
    /// Opaque targets of window, device-context and icon handles. Only pointers to them are passed,
    /// so no fields are declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct HWND__
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct HDC__
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct HICON__
    {
    }

    /// <summary>
    /// Declaration order is the native layout: left, top, right, bottom, 4 bytes each, 16 in all.
    /// Reordering the fields moves every offset.
    /// </summary>
    internal struct tagRECT
    {
        internal int left;
        internal int top;
        internal int right;
        internal int bottom;
    }

    /// <summary>
    /// x then y, 8 bytes, in the same order as the Win32 POINT.
    /// </summary>
    internal struct tagPOINT
    {
        internal int x;
        internal int y;
    }

    /// <summary>
    /// cx then cy, 8 bytes, in the same order as the Win32 SIZE.
    /// </summary>
    internal struct tagSIZE
    {
        internal int cx;
        internal int cy;
    }

    /// <summary>
    /// Only the size of the native VARIANT is declared. With no fields, its contents are reachable
    /// only through pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct tagVARIANT
    {
    }

    /// <summary>
    /// A GUID is 16 bytes. Only that size is declared here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct _GUID
    {
    }

    /// <summary>
    /// Low half first. The 64-bit value is (dwHighDateTime &lt;&lt; 32) | dwLowDateTime.
    /// </summary>
    internal struct _FILETIME
    {
        internal uint dwLowDateTime;
        internal uint dwHighDateTime;
    }

    /// <summary>
    /// Both members are raw pointers, so this struct's size follows the process pointer width.
    /// </summary>
    internal unsafe struct _EXCEPTION_POINTERS
    {
        internal void* ExceptionRecord;
        internal void* ContextRecord;
    }

    // The host's interfaces: Module1 only hands their pointers to a CPAI* wrapper's Attach.
    internal struct IPAIAddIn
    {
    }

    internal struct IPAIApplicationTools
    {
    }

    internal struct IPAIProject
    {
    }

    internal struct IPAIResource
    {
    }

    internal struct IPAIResourceEditor
    {
    }

    internal struct IPAIToken
    {
    }

    internal struct IPAITokenSelection
    {
    }

    internal struct IPAITokenCheck
    {
    }

    internal struct IPAITokenSegments
    {
    }

    internal struct IPAITranslations
    {
    }

    internal struct IPAIStringList
    {
    }

    internal struct IPAIExportOptions
    {
    }

    internal struct IPAIFileOptions
    {
    }

    internal struct IPAICustomFile
    {
    }

    internal struct IPAIImport
    {
    }

    internal struct IPAISpellCheckResult
    {
    }

    internal struct IPAIPropertyDefinitions
    {
    }

    // The interfaces Module1 hands out: a pointer to one of them is a pointer to the CInternal* object.
    internal struct IPAIExportWriter
    {
    }

    internal struct IPAICustomEditor
    {
    }

    internal struct IPAICustomControls
    {
    }

    internal struct IPAIExtProject
    {
    }

    internal struct IPAISpellCheck
    {
    }

    internal struct IPAISegmenter
    {
    }

    internal struct IPAIStandardResourceInfo
    {
    }

    internal struct IPAIGlossaryTranslator
    {
    }

    // Structs the host fills or reads through a CPAI* wrapper (opaque here).
    internal struct PAISTRUCT_INIT
    {
    }

    internal struct PAISTRUCT_CCINFO
    {
    }

    internal struct PAISTRUCT_CEINFO
    {
    }

    internal struct PAISTRUCT_GLOSSARY
    {
    }

    internal struct PAISTRUCT_EXPIMPDATA
    {
    }

    internal struct PAISTRUCT_CUSTOMPARSERDATA
    {
    }

    internal struct PAISTRUCT_TOOLINFO
    {
    }

    internal struct PAISTRUCT_TAGGING
    {
    }

    internal struct PAISTRUCT_EXPORTTARGET_DATA
    {
    }

    internal struct PAISTRUCT_OPTIMIZELAYOUT
    {
    }

    internal struct PAISTRUCT_EXTPROJECT
    {
    }

    internal struct PAISTRUCT_TRANSLATEDATA
    {
    }

    internal struct PAISTRUCT_TRANSCONNECTION
    {
    }

    internal struct PAISTRUCT_SPELLCHECKDATA
    {
    }

    internal struct PAISTRUCT_RESOURCEDISPLAY
    {
    }

    // Structs Module1 reads and writes itself: id at 0, path (300 wide chars) at 4.
    [StructLayout(LayoutKind.Sequential, Size = 604)]
    internal struct PAISTRUCT_ADDININFO
    {
    }

    // Thirteen version numbers.
    [StructLayout(LayoutKind.Sequential, Size = 52)]
    internal struct PAISTRUCT_INTERFACE_VERSION
    {
    }

    // Mode at 0, path (260) at 4, language at 524, export id at 528, split id (20) at 532, export info (1000) at 572.
    [StructLayout(LayoutKind.Sequential, Size = 2572)]
    internal struct PAISTRUCT_EXPORTTARGET_FILE
    {
    }

    // The objects Module1 hands to the host: 8 bytes, the root of the .NET object at +4.
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalExportWriter
    {
    }

    /// <summary>
    /// Same 8-byte shape as the other CInternal* objects, with the root at +4. The size must stay 8
    /// for that offset to hold.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalCustomEditor
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalCustomControls
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalExtProject
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalGlossaryTranslator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalSegmenter
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalSpellCheck
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CInternalStandardResourceInfo
    {
    }

    // The roots (gcroot): a GCHandle kept as int.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CustomControlsRoot
    {
    }

    /// <summary>
    /// Each root is 4 bytes because it holds one GCHandle stored as an int. The object stays
    /// reachable until that handle is freed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CustomEditorRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ExportWriterRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ExtProjectRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct GlossaryTranslatorRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct SegmenterRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct SpellCheckRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct StandardResourceInfoRoot
    {
    }

    /// <summary>
    /// Same 4-byte form as the other roots.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct StringRoot
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CUnmanagedString
    {
    }

    // The C++ runtime's load support: the root of its error message.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct LanguageSupport
    {
    }

    /// <summary>
    /// The values run 0, 1, 2 in declaration order, so a zeroed field reads as __uninitialized.
    /// </summary>
    internal enum __enative_startup_state
    {
        __uninitialized,
        __initializing,
        __initialized
    }

    internal static class Progress
    {
        /// <summary>
        /// NotStarted is 0, so a default State reads as NotStarted.
        /// </summary>
        internal enum State
        {
            NotStarted,
            Started,
            Completed
        }
    }

    internal sealed class ThisModule
    {
    }

    /// <summary>
    /// Both constructors only forward to Exception.
    /// </summary>
    internal class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
        }
    }

    // Calls the module's uninitializers when the domain unloads or the process ends.
    internal class ModuleUninitializer
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by every caller.
        /// </summary>
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// The same handler is attached to both events, so it can run on domain unload as well as
        /// on process exit and must not assume which. Nothing here detaches it.
        /// </summary>
        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }
}
