/*
 * Connects a native host's add-in entry points to managed add-in components. The PAIFN_* functions
 * look up a component of the add-in chosen by PAIFN_SwitchAddIn through AddInManager. They wrap
 * the native pointers they receive in CPAI* objects via Attach, call the component, and turn its
 * answer into an int status; exceptions go through HandleException. When a component returns an
 * object the host will call back into, an 8-byte native wrapper is allocated and a GCHandle to the
 * object sits at byte offset 4. The matching *_Method callbacks recover the object from that slot
 * through the *Root_Create/Set/Get/Release helpers. The rest provides string, variant, GUID and
 * struct marshalling, module load and unload bookkeeping, a reference-counted lock and growable
 * tables of exit callbacks.
 */
using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using Pass.Internal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

internal partial class Module1
{
    /// <summary>
    /// OnDomainUnload sets this to 1 with Interlocked.Exchange, so the unload work runs at most
    /// once per domain even if the event fires more than once. FixedAddressValueType keeps each of
    /// these statics at one address for the life of the domain, so native pointers to them stay
    /// valid.
    /// </summary>
    [FixedAddressValueType]
    internal static int _unloadStarted;

    [FixedAddressValueType]
    internal static Progress.State _firstInitState;

    [FixedAddressValueType]
    internal static bool _initFlag;

    [FixedAddressValueType]
    internal static Progress.State _secondInitState;

    /// <summary>
    /// OnDomainUnload does nothing while this is 0, so a module that never finished initializing
    /// skips teardown.
    /// </summary>
    [FixedAddressValueType]
    internal static int _initialized;

    [FixedAddressValueType]
    internal static Progress.State _thirdInitState;

    [FixedAddressValueType]
    internal static Progress.State _fourthInitState;

    /// <summary>
    /// Capacity, counted in 4-byte entries, of the per-domain exit-callback table.
    /// _initatexit_app_domain sets it to 32, and _atexit_helper raises it whenever the table fills.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the per-domain exit table, stored in encoded form. It must pass through
    /// DecodePointer before it is read or written, and it must be re-encoded after any change.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// One past the last used entry of the same table, also encoded. Begin equal to end means no
    /// callback has been registered.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value for the object that EnterLock, TryEnterLock and the exit-table helpers
    /// lock on. Null means no lock object exists yet.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* _lockHandle;

    /// <summary>
    /// Counts EnsureLock and AddLockReference calls not yet matched by ReleaseLock or
    /// RemoveLockReference. When it falls to 0, the lock handle is freed.
    /// </summary>
    [FixedAddressValueType]
    internal static int _lockCount;

    /// <summary>
    /// Turns an encoded table bound back into a real address. The exit-table code decodes both
    /// bounds before using them.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* Ptr);

    [DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    /// <summary>
    /// Counterpart of DecodePointer. _atexit_helper and the _initatexit_* functions re-encode the
    /// table bounds with it after every change.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern unsafe void* EncodePointer(void* Ptr);

    [MethodImpl(MethodImplOptions.NoInlining)]
    // MSVCR100.dll "??3@YAXPAX@Z" (operator delete): no CRT under Mono, the memory comes from AllocHGlobal
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void delete(void* p0) => Marshal.FreeHGlobal((IntPtr)p0);

    /// <summary>
    /// These USER32 imports use stdcall and set SetLastError, so Marshal.GetLastWin32Error reports
    /// the Win32 error after a failing call. Window handles and point or rect structs are passed
    /// straight through as raw pointers.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("USER32.dll", EntryPoint = "EnableWindow", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal static extern unsafe int EnableWindow(HWND__* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", EntryPoint = "SetWindowPos", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetWindowPos(HWND__* p0, HWND__* p1, int p2, int p3, int p4, int p5, uint p6);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("USER32.dll", EntryPoint = "ScreenToClient", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ScreenToClient(HWND__* p0, tagPOINT* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("USER32.dll", EntryPoint = "ClientToScreen", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ClientToScreen(HWND__* p0, tagPOINT* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", EntryPoint = "SetWindowLongW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetWindowLongW(HWND__* p0, int p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", EntryPoint = "GetWindowLongW", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetWindowLongW(HWND__* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", EntryPoint = "SetParent", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HWND__* SetParent(HWND__* p0, HWND__* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("USER32.dll", EntryPoint = "GetWindowRect", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

    /// <summary>
    /// Each native wrapper handed to the host by the PAIFN_* factories comes from here with a size
    /// of 8 bytes. Release it through delete so allocator and release stay matched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    // MSVCR100.dll "??2@YAPAXI@Z" (operator new): no CRT under Mono, allocates with AllocHGlobal
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe void* @new(uint p0) => (void*)Marshal.AllocHGlobal((int)p0);

    /// <summary>
    /// Secure CRT wide-string copy; the second argument is the destination capacity in characters,
    /// not bytes.
    /// </summary>
    [DllImport("MSVCR100.dll", EntryPoint = "wcscpy_s", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Releases a BSTR such as those AllocBSTR creates with Marshal.StringToBSTR.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("OLEAUT32.dll", EntryPoint = "SysFreeString", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SysFreeString(char* p0);

    [DllImport("MSVCR100.dll", EntryPoint = "wcsncpy_s", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int wcsncpy_s(char* p0, uint p1, char* p2, uint p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MSVCR100.dll", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// Runs CRT exit processing without ending the process. UninitializeDefaultDomain calls it only
    /// while _crtStarted is set.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("MSVCR100.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void _cexit();

    [DllImport("MSVCR100.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Forwards a dialog-rectangle conversion to the managed custom-controls object. tagRECT holds
    /// left, top, right and bottom as ints at byte offsets 0, 4, 8 and 12, while Rectangle wants a
    /// position and a size. Edges therefore become width and height on the way in and edges again
    /// on the way out. For {10, 20, 110, 70} the managed side sees X 10, Y 20, width 100 and height
    /// 50.
    /// </summary>
    internal unsafe static int CustomControls_MapDialogRect(CInternalCustomControls* t, tagRECT* rect, int bDLUToPixels)
    {
        int left = *(int*)((byte*)rect);
        int top = (int)(*(int*)((byte*)rect + 4));
        left = *(int*)((byte*)rect);
        Rectangle pRect = new Rectangle(left, top, (int)(*(int*)((byte*)rect + 8)) - left, (int)(*(int*)((byte*)rect + 12)) - top);
        // Each callback here finds its managed implementation the same way: byte offset 4 of the
        // CInternal* wrapper holds a GCHandle value whose Target was set by the matching
        // *Root_Set.
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        byte bDLUToPixels2;
        // The int flag counts as true only when it is exactly 1, so any other nonzero value is
        // treated as false by this callback.
        if (bDLUToPixels == 1)
        {
            bDLUToPixels2 = 1;
        }
        else
        {
            bDLUToPixels2 = 0;
        }
        int result = ((IPAINetCustomControls)gchandle.Target).MapDialogRect(ref pRect, bDLUToPixels2 != 0);
        *(int*)((byte*)rect + 12) = pRect.Bottom;
        *(int*)((byte*)rect) = pRect.Left;
        *(int*)((byte*)rect + 8) = pRect.Right;
        *(int*)((byte*)rect + 4) = pRect.Top;
        return result;
    }

    /// <summary>
    /// Asks the managed controls object for a control rectangle, then adjusts it against the editor
    /// form held in GlobalGUIInfo. Flag bit 1 suppresses resizing the form. Flag bit 2 shifts the
    /// result by the stored client position and the resource-editor offset. Both steps only change
    /// the rectangle written back; the managed status is returned unchanged.
    /// </summary>
    internal unsafe static int CustomControls_GetCtrlRect(CInternalCustomControls* t, int inx, tagRECT* rc, int type, uint flags)
    {
        int top = (int)(*(int*)((byte*)rc + 4));
        int num = *(int*)((byte*)rc);
        Rectangle pRect = new Rectangle(num, top, (int)(*(int*)((byte*)rc + 8)) - num, (int)(*(int*)((byte*)rc + 12)) - top);
        // The handle is read from the wrapper after the input rectangle has been unpacked into
        // pRect, which the managed call receives by ref.
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        int result = ((IPAINetCustomControls)gchandle.Target).GetCtrlRect(inx, ref pRect, (enmCtrlRectQueryType)type);
        // Frame insets are measured from the form as it is now, before ClientSize may change
        // below. The client origin on screen is taken as the stored client position plus the
        // window's desktop origin.
        Rectangle clientRectangle = Pass.Internal.GlobalGUIInfo.customEditor_Form.ClientRectangle;
        Rectangle bounds = Pass.Internal.GlobalGUIInfo.customEditor_Form.DesktopBounds;
        clientRectangle.X = Pass.Internal.GlobalGUIInfo.pt_client_pos.X + bounds.X;
        clientRectangle.Y = Pass.Internal.GlobalGUIInfo.pt_client_pos.Y + bounds.Y;
        // With that origin, the top and left insets reduce to pt_client_pos.Y and pt_client_pos.X.
        // Example: bounds 0,0 of 300x200, client position (8, 30) and a 284x162 client area give
        // top 30, left 8, right 300 - 292 = 8 and bottom 200 - 192 = 8.
        int num2 = clientRectangle.Top - bounds.Top;
        int num3 = clientRectangle.Left - bounds.Left;
        int num4 = bounds.Right - clientRectangle.Right;
        int num5 = bounds.Bottom - clientRectangle.Bottom;
        // For index 0 or below, unless flag bit 1 is set, the form's client area is resized to the
        // returned size. The rectangle is then grown by the insets so it describes the whole
        // window. With the insets above, a 100x50 rectangle at (0,0) becomes 116x88 at (-8,-30).
        if (inx <= 0 && (flags & 1u) == 0u)
        {
            Size clientSize = new Size(pRect.Width, pRect.Height);
            Pass.Internal.GlobalGUIInfo.customEditor_Form.ClientSize = clientSize;
            pRect.X -= num3;
            pRect.Y -= num2;
            pRect.Width += num4 + num3;
            pRect.Height += num5 + num2;
        }
        // Bit 2 adds two stored offsets, first the client position and then the resource-editor
        // offset. It applies whether or not the resize above ran, so both can stack.
        if ((flags & 2u) != 0u)
        {
            pRect.Y = Pass.Internal.GlobalGUIInfo.pt_client_pos.Y + pRect.Y;
            pRect.X = Pass.Internal.GlobalGUIInfo.pt_client_pos.X + pRect.X;
            pRect.Y = Pass.Internal.GlobalGUIInfo.pt_resedit_offset.Y + pRect.Y;
            pRect.X = Pass.Internal.GlobalGUIInfo.pt_resedit_offset.X + pRect.X;
        }
        *(int*)((byte*)rc + 12) = pRect.Bottom;
        *(int*)((byte*)rc) = pRect.Left;
        *(int*)((byte*)rc + 8) = pRect.Right;
        *(int*)((byte*)rc + 4) = pRect.Top;
        return result;
    }

    /// <summary>
    /// The flags start at ctrl_edit_default, so the host receives that value if the implementation
    /// leaves the ref argument untouched. The enum is stored as a 32-bit value into caps.
    /// </summary>
    internal unsafe static int CustomControls_GetEditFlags(CInternalCustomControls* t, int inx, uint* caps)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        enmCtrlEditFlags enmCtrlEditFlags = enmCtrlEditFlags.ctrl_edit_default;
        int editFlags = ((IPAINetCustomControls)gchandle.Target).GetEditFlags(inx, ref enmCtrlEditFlags);
        *(int*)caps = (int)enmCtrlEditFlags;
        return editFlags;
    }

    /// <summary>
    /// flags is cast to UpdateCtrlFlags as is; no bits are checked or masked here.
    /// </summary>
    internal unsafe static int CustomControls_UpdateCtrl(CInternalCustomControls* t, int inx, uint flags)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetCustomControls)gchandle.Target).UpdateCtrl(inx, (UpdateCtrlFlags)flags);
    }

    /// <summary>
    /// The CPAICCInfo wrapper is attached to the host's struct, so fields the implementation sets
    /// through it land in host memory during the call.
    /// </summary>
    internal unsafe static int CustomControls_GetInfoData(CInternalCustomControls* t, PAISTRUCT_CCINFO* info)
    {
        CPAICCInfo cpaiccinfo = null;
        cpaiccinfo = new CPAICCInfo();
        IntPtr intPtr = (IntPtr)(void*)info;
        cpaiccinfo.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return ((IPAINetCustomControls)gchandle.Target).GetInfoData(ref cpaiccinfo);
    }

    /// <summary>
    /// bRedraw is both input and output. Its incoming value seeds the managed ref bool, and the
    /// bool's final value is written back as 0 or 1. The implementation can therefore read and
    /// change the host's redraw request.
    /// </summary>
    internal unsafe static int CustomControls_OnSelChange(CInternalCustomControls* t, IPAITokenSelection* toksel, int* bRedraw)
    {
        byte redraw;
        if (*bRedraw == 0)
        {
            redraw = 0;
        }
        else
        {
            redraw = 1;
        }
        // The selection is reached through a wrapper attached to the host's pointer, not through a
        // managed snapshot taken here.
        CPAITokenSelection cpaitokenSelection = new CPAITokenSelection();
        IntPtr intPtr = (IntPtr)((void*)toksel);
        cpaitokenSelection.Attach(intPtr);
        bool redrawRequired = redraw != 0;
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        int result = ((IPAINetCustomControls)gchandle.Target).OnSelChange(cpaitokenSelection, ref redrawRequired);
        *bRedraw = ((!redrawRequired) ? 0 : 1);
        return result;
    }

    internal unsafe static int CustomControls_UpdateVisibility(CInternalCustomControls* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetCustomControls)gchandle.Target).UpdateVisibility();
    }

    /// <summary>
    /// Returns 0 in every case that completes. The only outcome passed back is bCancel, which is 1
    /// exactly when the implementation set its ref flag; the flag starts false.
    /// </summary>
    internal unsafe static int CustomControls_OnWindowMessage(CInternalCustomControls* t, uint ui, uint wp, int lp, int* bCancel)
    {
        bool flag = false;
        IntPtr wParam = new IntPtr(wp);
        IntPtr lParam = new IntPtr(lp);
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomControls)gchandle.Target).OnWindowMessage((int)ui, lParam, wParam, ref flag);
        int num;
        if (!flag)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        int num2 = num;
        *bCancel = num2;
        return 0;
    }

    /// <summary>
    /// Defaults to left-to-right: bRTL is 0 unless the implementation sets the flag, and it is
    /// written regardless of the returned status.
    /// </summary>
    internal unsafe static int CustomControls_IsRightToLeft(CInternalCustomControls* t, int inx, int* bRTL)
    {
        bool flag = false;
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        int result = ((IPAINetCustomControls)gchandle.Target).IsRightToLeft(inx, ref flag);
        int num;
        if (!flag)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        int num2 = num;
        *bRTL = num2;
        return result;
    }

    /// <summary>
    /// text must be a null-terminated UTF-16 string. new string(char*) copies up to the terminator,
    /// and a null pointer yields an empty string.
    /// </summary>
    internal unsafe static int CustomControls_OnTextInput(CInternalCustomControls* t, IPAITokenSelection* toksel, char* text)
    {
        CPAITokenSelection cpaitokenSelection = new CPAITokenSelection();
        IntPtr intPtr = (IntPtr)((void*)toksel);
        cpaitokenSelection.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return ((IPAINetCustomControls)gchandle.Target).OnTextInput(cpaitokenSelection, new string(text));
    }

    /// <summary>
    /// The display flag starts false here, so bDisplay is 0 unless the implementation sets it. The
    /// editor version of this callback starts it at true instead.
    /// </summary>
    internal unsafe static int CustomControls_OnFilterToken(CInternalCustomControls* t, int inx, int* bDisplay)
    {
        bool flag = false;
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        int result = ((IPAINetCustomControls)gchandle.Target).OnFilterToken(inx, ref flag);
        int num;
        if (!flag)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        int num2 = num;
        *bDisplay = num2;
        return result;
    }

    /// <summary>
    /// FlushData has no status of its own, so the host receives 0 whenever it returns normally.
    /// </summary>
    internal unsafe static int CustomControls_FlushData(CInternalCustomControls* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomControls)gchandle.Target).FlushData();
        return 0;
    }

    /// <summary>
    /// As with FlushData, a normal return is reported as 0.
    /// </summary>
    internal unsafe static int CustomControls_OnClose(CInternalCustomControls* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomControls)gchandle.Target).OnClose();
        return 0;
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its value in the first 32-bit slot of
    /// the root. *Root_Set later points it at the implementation. A normal handle keeps its target
    /// reachable until Release frees it, so each Create needs a matching Release.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static CustomControlsRoot* CustomControlsRoot_Create(CustomControlsRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot. After this the root must not reach Get or Set, since 0
    /// is not a valid handle value.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void CustomControlsRoot_Release(CustomControlsRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    /// <summary>
    /// Returns the handle's current target cast to the interface. Between Create and Set that
    /// target is null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static IPAINetCustomControls CustomControlsRoot_Get(CustomControlsRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetCustomControls)gchandle.Target;
    }

    /// <summary>
    /// Same attach-then-forward pattern as the controls version, over the editor's info struct. The
    /// wrapper passed by ref lets the implementation fill host memory through it.
    /// </summary>
    internal unsafe static int CustomEditor_GetInfoData(CInternalCustomEditor* t, PAISTRUCT_CEINFO* ceinfo)
    {
        CPAICEInfo cpaiceinfo = null;
        cpaiceinfo = new CPAICEInfo();
        IntPtr intPtr = (IntPtr)(void*)ceinfo;
        cpaiceinfo.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return ((IPAINetCustomEditor)gchandle.Target).GetInfoData(ref cpaiceinfo);
    }

    /// <summary>
    /// tagSIZE holds cx then cy as ints at offsets 0 and 4. The managed Size is unpacked into them,
    /// and 0 is returned once GetSize completes.
    /// </summary>
    internal unsafe static int CustomEditor_GetSize(CInternalCustomEditor* t, tagSIZE* size)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        Size size2 = ((IPAINetCustomEditor)gchandle.Target).GetSize();
        *(int*)((byte*)size) = size2.Width;
        *(int*)((byte*)size + 4) = size2.Height;
        return 0;
    }

    /// <summary>
    /// The device-context pointer is handed over unchanged; the implementation draws on the host's
    /// DC during this call and returns its own status.
    /// </summary>
    internal unsafe static int CustomEditor_Paint(CInternalCustomEditor* t, HDC__* dc)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetCustomEditor)gchandle.Target).Paint(dc);
    }

    /// <summary>
    /// Same handling as the controls version: the flag starts false, bCancel reports it as 0 or 1,
    /// and the return value is 0.
    /// </summary>
    internal unsafe static int CustomEditor_OnWindowMessage(CInternalCustomEditor* t, uint msg, uint wpar, int lpar, int* bCancel)
    {
        bool flag = false;
        IntPtr wParam = new IntPtr(wpar);
        IntPtr lParam = new IntPtr(lpar);
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomEditor)gchandle.Target).OnWindowMessage((int)msg, lParam, wParam, ref flag);
        int num;
        if (!flag)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        int num2 = num;
        *bCancel = num2;
        return 0;
    }

    /// <summary>
    /// bRedraw makes the same in/out round trip as in CustomControls_OnSelChange.
    /// </summary>
    internal unsafe static int CustomEditor_OnSelChange(CInternalCustomEditor* t, IPAITokenSelection* toksel, int* bRedraw)
    {
        byte redraw;
        if (*bRedraw == 0)
        {
            redraw = 0;
        }
        else
        {
            redraw = 1;
        }
        CPAITokenSelection cpaitokenSelection = new CPAITokenSelection();
        IntPtr intPtr = (IntPtr)((void*)toksel);
        cpaitokenSelection.Attach(intPtr);
        bool redrawRequired = redraw != 0;
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        int result = ((IPAINetCustomEditor)gchandle.Target).OnSelChange(cpaitokenSelection, ref redrawRequired);
        *bRedraw = ((!redrawRequired) ? 0 : 1);
        return result;
    }

    /// <summary>
    /// cx and cy are read from offsets 0 and 4 into a Size before forwarding, so the implementation
    /// gets a copy rather than the host's struct.
    /// </summary>
    internal unsafe static int CustomEditor_OnSize(CInternalCustomEditor* t, tagSIZE* size)
    {
        Size size2 = new Size((int)(*(int*)((byte*)size)), (int)(*(int*)((byte*)size + 4)));
        Size pSize = size2;
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetCustomEditor)gchandle.Target).OnSize(pSize);
    }

    internal unsafe static int CustomEditor_UpdateCtrl(CInternalCustomEditor* t, int inx, uint flags)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetCustomEditor)gchandle.Target).UpdateCtrl(inx, (UpdateCtrlFlags)flags);
    }

    internal unsafe static int CustomEditor_OnTextInput(CInternalCustomEditor* t, IPAITokenSelection* toksel, char* text)
    {
        CPAITokenSelection cpaitokenSelection = new CPAITokenSelection();
        IntPtr intPtr = (IntPtr)((void*)toksel);
        cpaitokenSelection.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return ((IPAINetCustomEditor)gchandle.Target).OnTextInput(cpaitokenSelection, new string(text));
    }

    /// <summary>
    /// Unlike the controls version, the flag starts true, so a token stays displayed unless the
    /// implementation clears it.
    /// </summary>
    internal unsafe static int CustomEditor_OnFilterToken(CInternalCustomEditor* t, int inx, int* bDisplay)
    {
        bool flag = true;
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        int result = ((IPAINetCustomEditor)gchandle.Target).OnFilterToken(inx, ref flag);
        int num;
        if (!flag)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        int num2 = num;
        *bDisplay = num2;
        return result;
    }

    /// <summary>
    /// Reports 0 whenever the editor's FlushData returns normally.
    /// </summary>
    internal unsafe static int CustomEditor_FlushData(CInternalCustomEditor* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomEditor)gchandle.Target).FlushData();
        return 0;
    }

    /// <summary>
    /// Reports 0 whenever the editor's OnClose returns normally.
    /// </summary>
    internal unsafe static int CustomEditor_OnClose(CInternalCustomEditor* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetCustomEditor)gchandle.Target).OnClose();
        return 0;
    }

    /// <summary>
    /// Same handle lifecycle as CustomControlsRoot_Create, for custom editors: Create, then Set,
    /// then any number of Get calls, then Release.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static CustomEditorRoot* CustomEditorRoot_Create(CustomEditorRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    /// <summary>
    /// Frees the editor's handle and zeroes its slot; the managed editor becomes collectable once
    /// nothing else refers to it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void CustomEditorRoot_Release(CustomEditorRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetCustomEditor CustomEditorRoot_Get(CustomEditorRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetCustomEditor)gchandle.Target;
    }

    /// <summary>
    /// Open, Write and Close each return 0 on normal completion; the managed writer has no status
    /// to pass back.
    /// </summary>
    internal unsafe static int ExportWriter_Open(CInternalExportWriter* t, char* filename)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetExportWriter)gchandle.Target).Open(new string(filename));
        return 0;
    }

    /// <summary>
    /// Both host interfaces are wrapped before the call, so the writer reads the string list and
    /// export options only through these wrappers. filename is copied into a managed string.
    /// </summary>
    internal unsafe static int ExportWriter_Write(CInternalExportWriter* t, char* filename, IPAIStringList* stringlist, IPAIExportOptions* exportoptions)
    {
        CPAIStringList cpaistringList = new CPAIStringList();
        IntPtr intPtr = (IntPtr)((void*)stringlist);
        cpaistringList.Attach(intPtr);
        CPAIExportOptions cpaiexportOptions = new CPAIExportOptions();
        IntPtr intPtr2 = (IntPtr)((void*)exportoptions);
        cpaiexportOptions.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        ((IPAINetExportWriter)gchandle.Target).Write(new string(filename), cpaistringList, cpaiexportOptions);
        return 0;
    }

    internal unsafe static int ExportWriter_Close(CInternalExportWriter* t, char* filename)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        ((IPAINetExportWriter)gchandle.Target).Close(new string(filename));
        return 0;
    }

    /// <summary>
    /// Handle lifecycle for export writers, matching the other *Root_Create helpers.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static ExportWriterRoot* ExportWriterRoot_Create(ExportWriterRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void ExportWriterRoot_Release(ExportWriterRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetExportWriter ExportWriterRoot_Get(ExportWriterRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetExportWriter)gchandle.Target;
    }

    /// <summary>
    /// The managed result is cast to int, and that value is the status the host receives.
    /// </summary>
    internal unsafe static int ExtProject_Connect(CInternalExtProject* t, IPAIProject* project)
    {
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return (int)((IPAINetExtProject)gchandle.Target).Connect(cpaiproject);
    }

    internal unsafe static int ExtProject_GetInfo(CInternalExtProject* t, PAISTRUCT_EXTPROJECT* data)
    {
        CPAIExtProject cpaiextProject = new CPAIExtProject();
        IntPtr intPtr = (IntPtr)(void*)data;
        cpaiextProject.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return (int)((IPAINetExtProject)gchandle.Target).GetInfo(cpaiextProject);
    }

    /// <summary>
    /// checkout becomes a bool and both paths are copied into managed strings. cookie is forwarded
    /// unchanged for the implementation to use.
    /// </summary>
    internal unsafe static int ExtProject_OpenFiles(CInternalExtProject* t, char* fileid, int checkout, char* targetfolder, int cookie)
    {
        byte checkOutFlag;
        if (checkout == 0)
        {
            checkOutFlag = 0;
        }
        else
        {
            checkOutFlag = 1;
        }
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetExtProject)gchandle.Target).OpenFiles(new string(fileid), checkOutFlag != 0, new string(targetfolder), cookie);
    }

    internal unsafe static int ExtProject_Close(CInternalExtProject* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetExtProject)gchandle.Target).Close();
    }

    /// <summary>
    /// Mirrors OpenFiles with a check-in flag; any nonzero checkin counts as true.
    /// </summary>
    internal unsafe static int ExtProject_StoreFiles(CInternalExtProject* t, char* fileid, int checkin, char* folder, int cookie)
    {
        byte checkInFlag;
        if (checkin == 0)
        {
            checkInFlag = 0;
        }
        else
        {
            checkInFlag = 1;
        }
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetExtProject)gchandle.Target).StoreFiles(new string(fileid), checkInFlag != 0, new string(folder), cookie);
    }

    internal unsafe static int ExtProject_CheckInFile(CInternalExtProject* t, char* fileid)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetExtProject)gchandle.Target).CheckInFile(new string(fileid));
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static ExtProjectRoot* ExtProjectRoot_Create(ExtProjectRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void ExtProjectRoot_Release(ExtProjectRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetExtProject ExtProjectRoot_Get(ExtProjectRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetExtProject)gchandle.Target;
    }

    /// <summary>
    /// Initialize and Destroy carry no arguments beyond the wrapper; the implementation's status is
    /// returned as is.
    /// </summary>
    internal unsafe static int GlossaryTranslator_Initialize(CInternalGlossaryTranslator* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetGlossaryTranslator)gchandle.Target).Initialize();
    }

    internal unsafe static int GlossaryTranslator_Destroy(CInternalGlossaryTranslator* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetGlossaryTranslator)gchandle.Target).Destroy();
    }

    /// <summary>
    /// The FILETIME's two 32-bit halves are read together as one 64-bit count and interpreted as
    /// UTC. A value outside DateTime's range makes FromFileTimeUtc throw.
    /// </summary>
    internal unsafe static int GlossaryTranslator_GetIndexState(CInternalGlossaryTranslator* t, _FILETIME* timestamp, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        DateTime pTimeStamp = DateTime.FromFileTimeUtc(*(long*)timestamp);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).GetIndexState(pTimeStamp, cpaiglossary, cpaiproject);
    }

    internal unsafe static int GlossaryTranslator_CreateGlossaryIndex(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).CreateGlossaryIndex(cpaiglossary, cpaiproject);
    }

    /// <summary>
    /// csvpath is copied into a managed string; only the project is wrapped.
    /// </summary>
    internal unsafe static int GlossaryTranslator_CreateProjectIndex(CInternalGlossaryTranslator* t, char* csvpath, IPAIProject* project)
    {
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr);
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return ((IPAINetGlossaryTranslator)gchandle.Target).CreateProjectIndex(new string(csvpath), cpaiproject);
    }

    internal unsafe static int GlossaryTranslator_CloseGlossary(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).CloseGlossary(cpaiglossary, cpaiproject);
    }

    /// <summary>
    /// Three host objects are wrapped. Matches go into the translations collection through its
    /// wrapper, while the return value carries the status. minmatch is passed through unchanged.
    /// </summary>
    internal unsafe static int GlossaryTranslator_TranslateFromGlossary(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project, char* str, int minmatch, IPAITranslations* trans)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        CPAITranslations cpaitranslations = new CPAITranslations();
        IntPtr intPtr3 = (IntPtr)((void*)trans);
        cpaitranslations.Attach(intPtr3);
        IntPtr intPtr4 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr4;
        return ((IPAINetGlossaryTranslator)gchandle.Target).TranslateFromGlossary(cpaiglossary, cpaiproject, new string(str), minmatch, cpaitranslations);
    }

    internal unsafe static int GlossaryTranslator_TranslateFromProject(CInternalGlossaryTranslator* t, IPAIProject* project, char* str, int minmatch, IPAITranslations* trans)
    {
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr);
        CPAITranslations cpaitranslations = new CPAITranslations();
        IntPtr intPtr2 = (IntPtr)((void*)trans);
        cpaitranslations.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).TranslateFromProject(cpaiproject, new string(str), minmatch, cpaitranslations);
    }

    internal unsafe static int GlossaryTranslator_OnAddGlossary(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).OnAddGlossary(cpaiglossary, cpaiproject);
    }

    internal unsafe static int GlossaryTranslator_OnRemoveGlossary(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).OnRemoveGlossary(cpaiglossary, cpaiproject);
    }

    internal unsafe static int GlossaryTranslator_OnManageGlossaries(CInternalGlossaryTranslator* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return ((IPAINetGlossaryTranslator)gchandle.Target).OnManageGlossaries();
    }

    /// <summary>
    /// The two 16-bit language ids are widened to int; cat is forwarded as is.
    /// </summary>
    internal unsafe static int GlossaryTranslator_StoreTranslation(CInternalGlossaryTranslator* t, PAISTRUCT_GLOSSARY* glossary, IPAIProject* project, char* srcstr, char* trnstr, ushort lang1, ushort lang2, int cat)
    {
        CPAIGlossary cpaiglossary = new CPAIGlossary();
        IntPtr intPtr = (IntPtr)((void*)glossary);
        cpaiglossary.Attach(intPtr);
        CPAIProject cpaiproject = new CPAIProject();
        IntPtr intPtr2 = (IntPtr)((void*)project);
        cpaiproject.Attach(intPtr2);
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return ((IPAINetGlossaryTranslator)gchandle.Target).StoreTranslation(cpaiglossary, cpaiproject, new string(srcstr), new string(trnstr), (int)lang1, (int)lang2, cat);
    }

    /// <summary>
    /// Handle lifecycle for glossary translators, matching the other *Root_Create helpers.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static GlossaryTranslatorRoot* GlossaryTranslatorRoot_Create(GlossaryTranslatorRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void GlossaryTranslatorRoot_Release(GlossaryTranslatorRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetGlossaryTranslator GlossaryTranslatorRoot_Get(GlossaryTranslatorRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetGlossaryTranslator)gchandle.Target;
    }

    /// <summary>
    /// Returns 1 before reaching the implementation when either the token or the segments wrapper
    /// reports it could not attach. The segmenter therefore only ever receives attached wrappers.
    /// </summary>
    internal unsafe static int Segmenter_MakeSegments(CInternalSegmenter* t, IPAIToken* token, int action, IPAITokenSegments* segments)
    {
        CPAIToken cpaitoken = new CPAIToken();
        IntPtr intPtr = (IntPtr)((void*)token);
        cpaitoken.Attach(intPtr);
        if (!cpaitoken.Attached)
        {
            return 1;
        }
        CPAITokenSegments cpaitokenSegments = new CPAITokenSegments();
        IntPtr intPtr2 = (IntPtr)((void*)segments);
        cpaitokenSegments.Attach(intPtr2);
        if (!cpaitokenSegments.Attached)
        {
            return 1;
        }
        IntPtr intPtr3 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr3;
        return (int)((IPAINetSegmenter)gchandle.Target).MakeSegments(cpaitoken, (enmParsingTypes)action, cpaitokenSegments);
    }

    /// <summary>
    /// Handle lifecycle for segmenters; PAIFN_GetSegmenter releases it early when no segmenter is
    /// produced.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static SegmenterRoot* SegmenterRoot_Create(SegmenterRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SegmenterRoot_Release(SegmenterRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetSegmenter SegmenterRoot_Get(SegmenterRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetSegmenter)gchandle.Target;
    }

    /// <summary>
    /// langid is widened from 16 bits, codepage passes through, and the managed result is cast to
    /// int.
    /// </summary>
    internal unsafe static int SpellCheck_SetLanguage(CInternalSpellCheck* t, ushort langid, uint codepage)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetSpellCheck)gchandle.Target).SetLanguage((int)langid, codepage);
    }

    /// <summary>
    /// paths points to count consecutive string pointers. Each is copied into a managed string, and
    /// the pointer advances by the platform pointer size. A count of 0 gives an empty array; a
    /// negative count throws when the array is created.
    /// </summary>
    internal unsafe static int SpellCheck_SetCustomDictionaries(CInternalSpellCheck* t, int count, char** paths)
    {
        string[] array = new string[count];
        int num = 0;
        if (0 < count)
        {
            do
            {
                array[num] = new string(*paths);
                paths = (char**)((byte*)paths + sizeof(char*));
                num++;
            }
            while (num < count);
        }
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        return (int)((IPAINetSpellCheck)gchandle.Target).SetCustomDictionaries(array);
    }

    /// <summary>
    /// The result wrapper must attach, or 1 is returned without calling the spell checker.
    /// </summary>
    internal unsafe static int SpellCheck_CheckSpelling(CInternalSpellCheck* t, char* word, uint flags, IPAISpellCheckResult* result)
    {
        CPAISpellCheckResult cpaispellCheckResult = new CPAISpellCheckResult();
        IntPtr intPtr = (IntPtr)((void*)result);
        cpaispellCheckResult.Attach(intPtr);
        if (!cpaispellCheckResult.Attached)
        {
            return 1;
        }
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return (int)((IPAINetSpellCheck)gchandle.Target).CheckSpelling(new string(word), flags, cpaispellCheckResult);
    }

    /// <summary>
    /// Same attach check as CheckSpelling before the dialog-based check runs.
    /// </summary>
    internal unsafe static int SpellCheck_CheckWithDialog(CInternalSpellCheck* t, char* text, IPAISpellCheckResult* result)
    {
        CPAISpellCheckResult cpaispellCheckResult = new CPAISpellCheckResult();
        IntPtr intPtr = (IntPtr)((void*)result);
        cpaispellCheckResult.Attach(intPtr);
        if (!cpaispellCheckResult.Attached)
        {
            return 1;
        }
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        return (int)((IPAINetSpellCheck)gchandle.Target).CheckWithDialog(new string(text), cpaispellCheckResult);
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static SpellCheckRoot* SpellCheckRoot_Create(SpellCheckRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SpellCheckRoot_Release(SpellCheckRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetSpellCheck SpellCheckRoot_Get(SpellCheckRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetSpellCheck)gchandle.Target;
    }

    /// <summary>
    /// This calls the interface's own GetType, whose int result is stored in type; it is not
    /// Object.GetType.
    /// </summary>
    internal unsafe static int StandardResourceInfo_GetType(CInternalStandardResourceInfo* t, int* type)
    {
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        IPAINetStandardResourceInfo ipainetStandardResourceInfo = (IPAINetStandardResourceInfo)gchandle.Target;
        *type = ipainetStandardResourceInfo.GetType();
        return 0;
    }

    /// <summary>
    /// content starts null and is filled by the implementation. CopyStringToBuffer writes it into
    /// filepath with a limit of 256 elements, and bTemporary reports whether the implementation
    /// marked the file temporary.
    /// </summary>
    internal unsafe static int StandardResourceInfo_GetData(CInternalStandardResourceInfo* t, char* filepath, int* bTemporary)
    {
        bool temporary = false;
        IntPtr intPtr = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr;
        string content = null;
        int data = ((IPAINetStandardResourceInfo)gchandle.Target).GetData(ref content, ref temporary);
        Module1.CopyStringToBuffer(content, filepath, 256);
        *bTemporary = ((!temporary) ? 0 : 1);
        return data;
    }

    /// <summary>
    /// line, col and len start at -1 and reach the host only when the implementation returns 0. For
    /// any other result, the host's variables keep whatever they held before.
    /// </summary>
    internal unsafe static int StandardResourceInfo_GetTokenTextPosition(CInternalStandardResourceInfo* t, IPAIToken* token, int* line, int* col, int* len)
    {
        CPAIToken cpaitoken = new CPAIToken();
        IntPtr intPtr = (IntPtr)((void*)token);
        cpaitoken.Attach(intPtr);
        int num = -1;
        int num2 = -1;
        int num3 = -1;
        IntPtr intPtr2 = (IntPtr)(*(int*)((byte*)t + 4));
        GCHandle gchandle = (GCHandle)intPtr2;
        int tokenTextPosition = ((IPAINetStandardResourceInfo)gchandle.Target).GetTokenTextPosition(cpaitoken, ref num, ref num2, ref num3);
        if (tokenTextPosition == 0)
        {
            *line = num;
            *col = num2;
            *len = num3;
        }
        return tokenTextPosition;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static StandardResourceInfoRoot* StandardResourceInfoRoot_Create(StandardResourceInfoRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void StandardResourceInfoRoot_Release(StandardResourceInfoRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static IPAINetStandardResourceInfo StandardResourceInfoRoot_Get(StandardResourceInfoRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (IPAINetStandardResourceInfo)gchandle.Target;
    }

    /// <summary>
    /// Common catch handler for the PAIFN_* entries. It logs the component, method name and message
    /// through the component's application tools, but only when the collector application-tools
    /// pointer is set. For every exception it returns the same fixed negative code, so the host
    /// sees a failure status instead of a managed exception.
    /// </summary>
    internal unsafe static int HandleException(Exception ex, string method, AddInComponent component)
    {
        if (Module1._collectorAppTools != null)
        {
            string text = string.Format("Unhandled Exception in Add-In. Component='{0}' Method='{1}' Message='{2}'", (object)component, (object)method, (object)ex.Message);
            component.ApplicationTools.WriteLog(text, ATLogType.LOG_ERROR);
        }
        return -2147221400;
    }

    /// <summary>
    /// Lets the host ask whether the selected add-in ignores a given entry point. With no add-in
    /// selected (AddInIndex of -1), it returns 0 and leaves pbDisregard untouched.
    /// </summary>
    internal unsafe static int PAIFN_DisregardFunction(char* name, int* pbDisregard)
    {
        if (Module1.AddInIndex == -1)
        {
            return 0;
        }
        string method = new string(name);
        // The first six characters are cut off as a prefix, so PAIFN_Setup becomes Setup before
        // the lookup. A name shorter than six characters makes Remove throw.
        method = method.Remove(0, 6);
        *pbDisregard = AddInManager.DisregardMethod(Module1.AddInIndex, method) ? 1 : 0;
        return 0;
    }

    /// <summary>
    /// Enumerates add-ins by index. Index 0 triggers discovery first, so enumeration must start at
    /// 0; later indexes read what that discovery found. It returns 1 when GetAddInToken has no
    /// add-in for the index, which ends the enumeration.
    /// </summary>
    internal unsafe static int PAIFN_EnumAddIns(int nIndex, PAISTRUCT_ADDININFO* addininfo)
    {
        if (nIndex == 0)
        {
            CPAIApplicationTools cpaiapplicationTools = new CPAIApplicationTools();
            IntPtr intPtr = (IntPtr)((void*)Module1._collectorAppTools);
            cpaiapplicationTools.Attach(intPtr);
            string text = (string)cpaiapplicationTools.GetProperty(ATProperties.INIT_ADDINSPATH);
            // When the configured add-in folder does not exist, the folder of this assembly is
            // scanned instead. The per-user folder is scanned in addition, but only when it
            // exists.
            if (!global::System.IO.Directory.Exists(text))
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                text = global::System.IO.Path.GetDirectoryName(executingAssembly.Location);
            }
            if (global::System.IO.Directory.Exists(text))
            {
                AddInManager.DetermineAddIns(text, cpaiapplicationTools);
            }
            string text2 = (string)cpaiapplicationTools.GetProperty(ATProperties.INIT_ADDINSUSERPATH);
            if (global::System.IO.Directory.Exists(text2))
            {
                AddInManager.DetermineAddIns(text2, cpaiapplicationTools);
            }
        }
        AddInToken token = AddInManager.GetAddInToken(nIndex);
        if (token == null)
        {
            return 1;
        }
        *(int*)addininfo = token.Index;
        Module1.CopyStringToBuffer(token.Path, (char*)((byte*)addininfo + 4), 300);
        return 0;
    }

    /// <summary>
    /// Selects which add-in every later PAIFN_* call addresses. The value is stored as given, with
    /// no lookup of its own.
    /// </summary>
    internal static int PAIFN_SwitchAddIn(uint nID)
    {
        Module1.AddInIndex = (int)nID;
        return 0;
    }

    /// <summary>
    /// Writes fixed values into all thirteen int fields, at offsets 0 through 48, and returns 0.
    /// Nothing here depends on which add-in is selected.
    /// </summary>
    internal unsafe static int PAIFN_LoadAddIn(PAISTRUCT_INTERFACE_VERSION* ver)
    {
        *(int*)ver = 112;
        *(int*)((long)ver + 4L) = 110;
        *(int*)((long)ver + 8L) = 110;
        *(int*)((long)ver + 12L) = 110;
        *(int*)((long)ver + 16L) = 110;
        *(int*)((long)ver + 20L) = 110;
        *(int*)((long)ver + 24L) = 110;
        *(int*)((long)ver + 28L) = 110;
        *(int*)((long)ver + 32L) = 110;
        *(int*)((long)ver + 36L) = 110;
        *(int*)((long)ver + 40L) = 0;
        *(int*)((long)ver + 44L) = 0;
        *(int*)((long)ver + 48L) = 0;
        return 0;
    }

    /// <summary>
    /// The add-in is unloaded only after Exit returns normally. If Exit throws, the add-in stays
    /// loaded and the handler's code is returned.
    /// </summary>
    internal static int PAIFN_Exit()
    {
        // Each PAIFN_* entry from here on first asks AddInManager for the selected add-in's
        // component of the kind it needs. 1 is returned when the add-in has none.
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        uint result = 0u;
        try
        {
            result = (uint)addInComponent.Exit();
            AddInManager.UnloadAddIn(Module1.AddInIndex);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "Exit", addInComponent);
        }
        return (int)result;
    }

    /// <summary>
    /// text holds ntext elements, and the component's message is written with that limit. The
    /// component's own status is returned.
    /// </summary>
    internal unsafe static int PAIFN_GetErrorText(int hr, char* text, int ntext)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        string str = null;
        Exception ex = null;
        int num;
        try
        {
            str = string.Empty;
            int errorText = addInComponent.GetErrorText((long)hr, ref str);
            Module1.CopyStringToBuffer(str, text, ntext);
            num = errorText;
        }
        catch (Exception ex2)
        {
            ex = ex2;
            num = Module1.HandleException(ex, "GetErrorText", addInComponent);
        }
        return num;
    }

    internal static int PAIFN_Setup()
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = addInComponent.Setup();
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "Setup", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// reason is cast to enmExpSettingsReasons as is, and the component's status is returned
    /// unchanged.
    /// </summary>
    internal unsafe static int PAIFN_ExportSettings(char* path, int reason)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = addInComponent.ExportSettings(new string(path), (enmExpSettingsReasons)reason);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ExportSettings", addInComponent);
        }
        return result;
    }

    internal unsafe static int PAIFN_ImportSettings(char* path, int reason)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = addInComponent.ImportSettings(new string(path), (enmExpSettingsReasons)reason);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ImportSettings", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// On success the icon handle goes into hIcon and 0 is returned. A zero handle from the add-in
    /// writes zero into hIcon and returns 1, so hIcon is set on both paths.
    /// </summary>
    internal unsafe static int PAIFN_GetIconHandle(char* id, int bLarge, HICON__** hIcon)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            byte large;
            if (bLarge == 0)
            {
                large = 0;
            }
            else
            {
                large = 1;
            }
            IntPtr iconHandle = addInComponent.GetIconHandle(new string(id), large != 0);
            if (iconHandle != IntPtr.Zero)
            {
                *(IntPtr*)hIcon = iconHandle;
                result = 0;
            }
            else
            {
                *(IntPtr*)hIcon = IntPtr.Zero;
                result = 1;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetIconHandle", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// The macro's own result travels through result, while the return value is 0 whenever
    /// OnMacroMessage completes.
    /// </summary>
    internal unsafe static int PAIFN_OnMacroMessage(char* command, int lPar, char* strPar, int* result)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result2;
        try
        {
            int num = addInComponent.OnMacroMessage(new string(command), lPar, new string(strPar));
            *result = num;
            result2 = 0;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "OnMacroMessage", addInComponent);
        }
        return result2;
    }

    internal static int PAIFN_AbortFunction(int cookie)
    {
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = addInComponent.AbortFunction(cookie);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "AbortFunction", addInComponent);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetExportWriter(IPAIExportWriter** expwriter)
    {
        ExportImport component = AddInManager.RequestAddInComponent<ExportImport>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            IPAINetExportWriter exportWriter = component.GetExportWriter();
            if (exportWriter == null)
            {
                result = 1;
            }
            else
            {
                CInternalExportWriter* ptr = (CInternalExportWriter*)Module1.@new(8u);
                bool flag = false;
                CInternalExportWriter* ptr2;
                try
                {
                    if (ptr != null)
                    {
                        ptr2 = Module1.ExportWriter_Create(ptr);
                    }
                    else
                    {
                        ptr2 = null;
                    }
                    // flag turns true only after construction has finished, so the finally block
                    // frees the block solely on the exception path.
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.delete(ptr);
                    }
                }
                // The root sits at byte offset 4 of the wrapper, the same slot the ExportWriter_*
                // callbacks read their writer from.
                Module1.ExportWriterRoot_Set((ExportWriterRoot*)((byte*)ptr2 + 4), exportWriter);
                *(IntPtr*)expwriter = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetExportWriter", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetExpImpData(PAISTRUCT_EXPIMPDATA* expimpdata)
    {
        ExportImport component = AddInManager.RequestAddInComponent<ExportImport>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CExpImpData cexpImpData = new CExpImpData();
            IntPtr intPtr = (IntPtr)((void*)expimpdata);
            cexpImpData.Attach(intPtr);
            result = component.GetExpImpData(cexpImpData);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetExpImpData", component);
        }
        return result;
    }

    /// <summary>
    /// The import interface is wrapped and passed with a managed copy of the file name; the
    /// component's status is returned.
    /// </summary>
    internal unsafe static int PAIFN_Import(char* filename, IPAIImport* import)
    {
        ExportImport component = AddInManager.RequestAddInComponent<ExportImport>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIImport import2 = new CPAIImport();
            IntPtr intPtr = (IntPtr)((void*)import);
            import2.Attach(intPtr);
            result = component.Import(new string(filename), import2);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "Import", component);
        }
        return result;
    }

    /// <summary>
    /// action is cast to enmParsingTypes as is, and the parser's result is cast to int for the
    /// host.
    /// </summary>
    internal unsafe static int PAIFN_ParseFile(char* filename, int action, IPAICustomFile* customfile)
    {
        Parser component = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int num;
        try
        {
            string fileName = new string(filename);
            CPAICustomFile customFile = new CPAICustomFile();
            IntPtr intPtr = (IntPtr)((void*)customfile);
            customFile.Attach(intPtr);
            num = (int)component.ParseFile(fileName, (enmParsingTypes)action, customFile);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ParseFile", component);
        }
        return num;
    }

    /// <summary>
    /// Here the null check on the component sits inside the try, but a missing Parser still yields
    /// 1.
    /// </summary>
    internal unsafe static int PAIFN_GetCustomParserData(PAISTRUCT_CUSTOMPARSERDATA* customparserdata)
    {
        Parser addInComponent = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        CPAICustomParserData cpaicustomParserData = null;
        int result;
        try
        {
            if (addInComponent == null)
            {
                result = 1;
            }
            else
            {
                cpaicustomParserData = new CPAICustomParserData();
                IntPtr intPtr = (IntPtr)((void*)customparserdata);
                cpaicustomParserData.Attach(intPtr);
                result = addInComponent.GetCustomParserData(ref cpaicustomParserData);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetCustomParserData", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// rscs points to numrsc consecutive interface pointers. Each is read at i times the pointer
    /// size and wrapped, giving the parser an array in the same order; numrsc 0 gives an empty
    /// array.
    /// </summary>
    internal unsafe static int PAIFN_EditCustomRscOptions(IPAIResource** rscs, int numrsc)
    {
        Parser component = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIResource[] array = new CPAIResource[numrsc];
            for (int i = 0; i < numrsc; i++)
            {
                CPAIResource cpaiResource = new CPAIResource();
                IntPtr intPtr = new IntPtr(*(void**)((byte*)rscs + i * sizeof(void*)));
                cpaiResource.Attach(intPtr);
                array[i] = cpaiResource;
            }
            result = component.EditCustomRscOptions(array);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "EditCustomRscOptions", component);
        }
        return result;
    }

    /// <summary>
    /// Same pointer-array walk as EditCustomRscOptions; select is forwarded unchanged with the
    /// wrapped options.
    /// </summary>
    internal unsafe static int PAIFN_EditCustomFileOptions(IPAIFileOptions** opts, int numopts, int select)
    {
        Parser component = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIFileOptions[] array = new CPAIFileOptions[numopts];
            for (int i = 0; i < numopts; i++)
            {
                CPAIFileOptions cpaifileOptions = new CPAIFileOptions();
                IntPtr intPtr = new IntPtr(*(void**)((byte*)opts + i * sizeof(void*)));
                cpaifileOptions.Attach(intPtr);
                array[i] = cpaifileOptions;
            }
            result = component.EditCustomFileOptions(array, select);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "EditCustomFileOptions", component);
        }
        return result;
    }

    /// <summary>
    /// name, desc and path are in/out. The strings they point to seed the ref arguments, which must
    /// be readable null-terminated text. On a 0 result each pointer is replaced by a new BSTR with
    /// the returned text. Any other result returns 1 and leaves all three pointers unchanged.
    /// </summary>
    internal unsafe static int PAIFN_GetTargetPathRule(int index, char** name, char** desc, char** path)
    {
        Parser addInComponent = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        string text = null;
        string text2 = null;
        string text3 = null;
        int result;
        try
        {
            text = new string(*name);
            text2 = new string(*desc);
            text3 = new string(*path);
            if (addInComponent.GetTargetPathRule(index, ref text, ref text2, ref text3) != 0)
            {
                result = 1;
            }
            else
            {
                *name = Module1.AllocBSTR(text);
                *desc = Module1.AllocBSTR(text2);
                *path = Module1.AllocBSTR(text3);
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetTargetPathRule", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// result is written only when the returned text differs from the empty string. Otherwise the
    /// host's pointer keeps its value, while the component's status is still returned.
    /// </summary>
    internal unsafe static int PAIFN_QueryTargetPath(char* par, char* projectpath, char* srcpath, ushort langid, char** result)
    {
        Parser addInComponent = AddInManager.RequestAddInComponent<Parser>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        string text = null;
        Exception ex = null;
        int result2;
        try
        {
            text = string.Empty;
            uint num = (uint)addInComponent.QueryTargetPath(new string(par), new string(projectpath), new string(srcpath), (int)langid, ref text);
            if (text != string.Empty)
            {
                *result = Module1.AllocBSTR(text);
            }
            result2 = (int)num;
        }
        catch (Exception ex2)
        {
            ex = ex2;
            result2 = Module1.HandleException(ex, "QueryTargetPath", addInComponent);
        }
        return result2;
    }

    /// <summary>
    /// Wraps the resource editor and the resource, then asks the add-in for a custom editor. If one
    /// is returned, it is published through an 8-byte CInternalCustomEditor whose root at offset 4
    /// holds the managed editor. The CustomEditor_* callbacks reach it through that root.
    /// </summary>
    internal unsafe static int PAIFN_CreateCustomEditor(IPAIResourceEditor* resedit, IPAIResource* resource, IPAICustomEditor** pfn)
    {
        CustomGUI component = AddInManager.RequestAddInComponent<CustomGUI>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIResourceEditor resEdit = new CPAIResourceEditor();
            IntPtr intPtr = (IntPtr)((void*)resedit);
            resEdit.Attach(intPtr);
            CPAIResource resource2 = new CPAIResource();
            IntPtr intPtr2 = (IntPtr)((void*)resource);
            resource2.Attach(intPtr2);
            IPAINetCustomEditor ipainetCustomEditor = component.CreateCustomEditor(resEdit, resource2);
            if (ipainetCustomEditor == null)
            {
                result = 1;
            }
            else
            {
                CInternalCustomEditor* ptr = (CInternalCustomEditor*)Module1.@new(8u);
                bool flag = false;
                CInternalCustomEditor* ptr2;
                try
                {
                    if (ptr != null)
                    {
                        ptr2 = Module1.CustomEditor_Create(ptr);
                    }
                    else
                    {
                        ptr2 = null;
                    }
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.delete(ptr);
                    }
                }
                Module1.CustomEditorRoot_Set((CustomEditorRoot*)((byte*)ptr2 + 4), ipainetCustomEditor);
                *(IntPtr*)pfn = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "CreateCustomEditor", component);
        }
        return result;
    }

    /// <summary>
    /// A null string from the component means failure (1) and leaves tagstr untouched. Any other
    /// string, an empty one included, is returned as a new BSTR.
    /// </summary>
    internal unsafe static int PAIFN_TagString(char* str, char** tagstr, int reason, int tagmode, uint flags)
    {
        Tagging component = AddInManager.RequestAddInComponent<Tagging>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            string text = component.TagString(new string(str), (enmTagReasons)reason, (enmTagMode)tagmode, (int)flags);
            if (text == null)
            {
                result = 1;
            }
            else
            {
                *tagstr = Module1.AllocBSTR(text);
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "TagString", component);
        }
        return result;
    }

    /// <summary>
    /// Same rule as TagString: null means 1, and any other string becomes a new BSTR in
    /// orig_string.
    /// </summary>
    internal unsafe static int PAIFN_UntagString(char* tagged_str, char** orig_string, int reason, int tagmode, uint flags)
    {
        Tagging component = AddInManager.RequestAddInComponent<Tagging>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            string text = component.UntagString(new string(tagged_str), (enmTagReasons)reason, (enmTagMode)tagmode, (int)flags);
            if (text == null)
            {
                result = 1;
            }
            else
            {
                *orig_string = Module1.AllocBSTR(text);
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "UntagString", component);
        }
        return result;
    }

    /// <summary>
    /// On a 0 result the left tag is always written as a BSTR. The name and right tag are written
    /// only when non-empty, so those host pointers keep their earlier values for empty text.
    /// </summary>
    internal unsafe static int PAIFN_GetCommonTag(int index, char** name, char** tagstrLeft, char** tagstrRight, int reason, uint flags)
    {
        string text = null;
        string text2 = null;
        string text3 = null;
        CustomResource addInComponent = AddInManager.RequestAddInComponent<CustomResource>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            text = string.Empty;
            text2 = string.Empty;
            text3 = string.Empty;
            if ((int)addInComponent.GetCommonTag(index, ref text, ref text2, ref text3, reason, (int)flags) != 0)
            {
                result = 1;
            }
            else
            {
                if (!string.IsNullOrEmpty(text))
                {
                    *name = Module1.AllocBSTR(text);
                }
                *tagstrLeft = Module1.AllocBSTR(text2);
                if (!string.IsNullOrEmpty(text3))
                {
                    *tagstrRight = Module1.AllocBSTR(text3);
                }
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetCommonTag", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// The tool info struct is filled through the attached wrapper, and the component's uint result
    /// becomes the status.
    /// </summary>
    internal unsafe static int PAIFN_GetToolInfo(int nIndex, PAISTRUCT_TOOLINFO* toolinfo)
    {
        CPAIToolInfo cpaitoolInfo = null;
        Tools addInComponent = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            cpaitoolInfo = new CPAIToolInfo();
            IntPtr intPtr = (IntPtr)((void*)toolinfo);
            cpaitoolInfo.Attach(intPtr);
            uint num = addInComponent.GetToolInfo(nIndex, ref cpaitoolInfo);
            IntPtr ptr = cpaitoolInfo.GetPtr();
            toolinfo = (PAISTRUCT_TOOLINFO*)ptr.ToPointer();
            result = (int)num;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetToolInfo", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// If the component sets the ref wrapper to null, this returns 1 instead of the component's own
    /// result.
    /// </summary>
    internal unsafe static int PAIFN_ToolGetTaggingData(int tagFormat, PAISTRUCT_TAGGING* data)
    {
        CPAITagging cpaitagging = null;
        Tools addInComponent = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            cpaitagging = new CPAITagging();
            cpaitagging.Attach((IntPtr)(void*)data);
            int num = (int)addInComponent.GetTaggingData(tagFormat, ref cpaitagging);
            if (cpaitagging == null)
            {
                result = 1;
            }
            else
            {
                IntPtr ptr = cpaitagging.GetPtr();
                data = (PAISTRUCT_TAGGING*)ptr.ToPointer();
                result = num;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolGetTaggingData", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// The component's bool becomes a status with inverted sense: true gives 0 and false gives 1.
    /// </summary>
    internal unsafe static int PAIFN_ToolGetExportTargetData(char* format, PAISTRUCT_EXPORTTARGET_DATA* data)
    {
        Tools addInComponent = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIExportTargetData cpaiexportTargetData = new CPAIExportTargetData();
            IntPtr intPtr = (IntPtr)((void*)data);
            cpaiexportTargetData.Attach(intPtr);
            bool flag = addInComponent.ToolGetExportTargetData(new string(format), cpaiexportTargetData);
            int num;
            if (!flag)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            result = num;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolGetExportTargetData", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// Copies each host file record into a managed CPAIExportTargetFile, lets the tool process the
    /// list, then writes every record back in the same order. The tool's changes therefore reach
    /// the host array. The list must still hold count entries in their original order when the tool
    /// returns, since the write-back indexes it by position.
    /// </summary>
    internal unsafe static int PAIFN_ToolHandleExport(char* format, IPAIProject* project, PAISTRUCT_EXPORTTARGET_FILE* files, int count)
    {
        Tools component = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            List<CPAIExportTargetFile> list = new List<CPAIExportTargetFile>();
            CPAIProject cpaiproject = new CPAIProject();
            IntPtr intPtr = (IntPtr)((void*)project);
            cpaiproject.Attach(intPtr);
            for (int i = 0; i < count; i++)
            {
                CPAIExportTargetFile cpaiexportTargetFile = new CPAIExportTargetFile();
                // Records are 2572 bytes apart. A 4-byte mode is followed by 260 path chars (520
                // bytes) ending at 524, then a 2-byte language id padded to 528 and a 4-byte
                // export id. Next come 20 split-id chars (40 bytes) from 532 and 1000 export-info
                // chars (2000 bytes) from 572, ending at 2572.
                Module1.ExportTargetFileFromStruct(cpaiexportTargetFile, (PAISTRUCT_EXPORTTARGET_FILE*)((byte*)files + i * 2572));
                list.Add(cpaiexportTargetFile);
            }
            int num = (int)component.ToolHandleExport(new string(format), cpaiproject, list);
            for (int j = 0; j < count; j++)
            {
                Module1.ExportTargetFileToStruct(list[j], (PAISTRUCT_EXPORTTARGET_FILE*)((byte*)files + j * 2572));
            }
            result = num;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolHandleExport", component);
        }
        return result;
    }

    /// <summary>
    /// Same copy-in, call, copy-back sequence as ToolHandleExport, with bSilent turned into a bool.
    /// </summary>
    internal unsafe static int PAIFN_ToolSynchronizeBundle(IPAIProject* project, PAISTRUCT_EXPORTTARGET_FILE* files, int count, int bSilent)
    {
        Tools component = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            List<CPAIExportTargetFile> list = new List<CPAIExportTargetFile>();
            CPAIProject cpaiproject = new CPAIProject();
            IntPtr intPtr = (IntPtr)((void*)project);
            cpaiproject.Attach(intPtr);
            for (int i = 0; i < count; i++)
            {
                CPAIExportTargetFile cpaiexportTargetFile = new CPAIExportTargetFile();
                Module1.ExportTargetFileFromStruct(cpaiexportTargetFile, (PAISTRUCT_EXPORTTARGET_FILE*)((byte*)files + i * 2572));
                list.Add(cpaiexportTargetFile);
            }
            byte silent;
            if (bSilent == 0)
            {
                silent = 0;
            }
            else
            {
                silent = 1;
            }
            int num = component.ToolSynchronizeBundle(cpaiproject, list, silent != 0);
            for (int j = 0; j < count; j++)
            {
                Module1.ExportTargetFileToStruct(list[j], (PAISTRUCT_EXPORTTARGET_FILE*)((byte*)files + j * 2572));
            }
            result = num;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolSynchronizeBundle", component);
        }
        return result;
    }

    /// <summary>
    /// The options struct and the resource are both wrapped; nIndex is forwarded and the tool's
    /// result is cast to int.
    /// </summary>
    internal unsafe static int PAIFN_ToolOptimizeLayout(int nIndex, IPAIResource* resource, PAISTRUCT_OPTIMIZELAYOUT* options)
    {
        Tools addInComponent = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIOptimizeLayout cpaioptimizeLayout = new CPAIOptimizeLayout();
            IntPtr intPtr = (IntPtr)((void*)options);
            cpaioptimizeLayout.Attach(intPtr);
            CPAIResource cpairesource = new CPAIResource();
            IntPtr intPtr2 = (IntPtr)((void*)resource);
            cpairesource.Attach(intPtr2);
            result = (int)addInComponent.ToolOptimizeLayout(nIndex, cpairesource, cpaioptimizeLayout);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolOptimizeLayout", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// The application tools handed over here are wrapped anew for this call, apart from the
    /// collector pointer used during enumeration.
    /// </summary>
    internal unsafe static int PAIFN_ExecuteTool(int nIndex, IPAIApplicationTools* apptools)
    {
        Tools component = AddInManager.RequestAddInComponent<Tools>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIApplicationTools cpaiapplicationTools = new CPAIApplicationTools();
            IntPtr intPtr = (IntPtr)((void*)apptools);
            cpaiapplicationTools.Attach(intPtr);
            result = (int)component.ExecuteTool(nIndex, cpaiapplicationTools);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ExecuteTool", component);
        }
        return result;
    }

    /// <summary>
    /// Same allocation pattern as GetExportWriter, for external projects: an 8-byte
    /// CInternalExtProject with the managed project in its root at offset 4.
    /// </summary>
    internal unsafe static int PAIFN_ToolOpenExtProject(char* openid, IPAIExtProject** extproject)
    {
        ExternalTools addInComponent = AddInManager.RequestAddInComponent<ExternalTools>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            IPAINetExtProject ipainetExtProject = addInComponent.ToolOpenExtProject(new string(openid));
            if (ipainetExtProject == null)
            {
                result = 1;
            }
            else
            {
                CInternalExtProject* ptr = (CInternalExtProject*)Module1.@new(8u);
                bool flag = false;
                CInternalExtProject* ptr2;
                try
                {
                    if (ptr != null)
                    {
                        ptr2 = Module1.ExtProject_Create(ptr);
                    }
                    else
                    {
                        ptr2 = null;
                    }
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.delete(ptr);
                    }
                }
                Module1.ExtProjectRoot_Set((ExtProjectRoot*)((byte*)ptr2 + 4), ipainetExtProject);
                *(IntPtr*)extproject = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "ToolOpenExtProject", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// The checker is called only when both the resource and the checker wrappers attached;
    /// otherwise 1 is returned.
    /// </summary>
    internal unsafe static int PAIFN_BeginCheckTokens(IPAIResource* resource, IPAITokenCheck* checker)
    {
        TokenCheck component = AddInManager.RequestAddInComponent<TokenCheck>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIResource cpairesource = new CPAIResource();
            IntPtr intPtr = (IntPtr)((void*)resource);
            cpairesource.Attach(intPtr);
            CPAITokenCheck cpaitokenCheck = new CPAITokenCheck();
            IntPtr intPtr2 = (IntPtr)((void*)checker);
            cpaitokenCheck.Attach(intPtr2);
            if (cpairesource.Attached && cpaitokenCheck.Attached)
            {
                result = (int)component.BeginCheckTokens(cpairesource, cpaitokenCheck);
            }
            else
            {
                result = 1;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "BeginCheckTokens", component);
        }
        return result;
    }

    /// <summary>
    /// All three wrappers must attach before the token is checked; otherwise 1 is returned.
    /// </summary>
    internal unsafe static int PAIFN_CheckToken(IPAIToken* tok, IPAIResource* resource, IPAITokenCheck* checker)
    {
        TokenCheck addInComponent = AddInManager.RequestAddInComponent<TokenCheck>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIToken cpaitoken = new CPAIToken();
            IntPtr intPtr = (IntPtr)((void*)tok);
            cpaitoken.Attach(intPtr);
            CPAIResource cpairesource = new CPAIResource();
            IntPtr intPtr2 = (IntPtr)((void*)resource);
            cpairesource.Attach(intPtr2);
            CPAITokenCheck cpaitokenCheck = new CPAITokenCheck();
            IntPtr intPtr3 = (IntPtr)((void*)checker);
            cpaitokenCheck.Attach(intPtr3);
            if (cpairesource.Attached && cpaitokenCheck.Attached && cpaitoken.Attached)
            {
                result = (int)addInComponent.CheckToken(cpaitoken, cpairesource, cpaitokenCheck);
            }
            else
            {
                result = 1;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "CheckToken", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// Same attach rule as BeginCheckTokens.
    /// </summary>
    internal unsafe static int PAIFN_EndCheckTokens(IPAIResource* resource, IPAITokenCheck* checker)
    {
        TokenCheck component = AddInManager.RequestAddInComponent<TokenCheck>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIResource cpairesource = new CPAIResource();
            IntPtr intPtr = (IntPtr)((void*)resource);
            cpairesource.Attach(intPtr);
            CPAITokenCheck cpaitokenCheck = new CPAITokenCheck();
            IntPtr intPtr2 = (IntPtr)((void*)checker);
            cpaitokenCheck.Attach(intPtr2);
            if (cpairesource.Attached && cpaitokenCheck.Attached)
            {
                result = (int)component.EndCheckTokens(cpairesource, cpaitokenCheck);
            }
            else
            {
                result = 1;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "EndCheckTokens", component);
        }
        return result;
    }

    /// <summary>
    /// As in QueryTargetPath, text is written only when the returned string is not empty, and the
    /// component's status is returned either way.
    /// </summary>
    internal unsafe static int PAIFN_GetCustomCheckOption(int check, char** text)
    {
        TokenCheck addInComponent = AddInManager.RequestAddInComponent<TokenCheck>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        string text2 = null;
        Exception ex = null;
        int result;
        try
        {
            text2 = string.Empty;
            uint customCheckOption = addInComponent.GetCustomCheckOption(check, ref text2);
            if (text2 != string.Empty)
            {
                *text = Module1.AllocBSTR(text2);
            }
            result = (int)customCheckOption;
        }
        catch (Exception ex2)
        {
            ex = ex2;
            result = Module1.HandleException(ex, "GetCustomCheckOptions", addInComponent);
        }
        return result;
    }

    /// <summary>
    /// Results reach the host through the attached translations collection. If it cannot attach, 1
    /// is returned without calling the component.
    /// </summary>
    internal unsafe static int PAIFN_Translate(char* str, int minmatch, int maxcount, IPAITranslations* trans)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslations cpaitranslations = new CPAITranslations();
            IntPtr intPtr = (IntPtr)((void*)trans);
            cpaitranslations.Attach(intPtr);
            if (!cpaitranslations.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.Translate(new string(str), minmatch, maxcount, cpaitranslations);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "Translate", component);
        }
        return result;
    }

    /// <summary>
    /// The translate-data struct is filled through its wrapper; the component's result is cast to
    /// int.
    /// </summary>
    internal unsafe static int PAIFN_GetTranslateData(PAISTRUCT_TRANSLATEDATA* transdata)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslateData cpaitranslateData = new CPAITranslateData();
            IntPtr intPtr = (IntPtr)((void*)transdata);
            cpaitranslateData.Attach(intPtr);
            result = (int)component.GetTranslateData(cpaitranslateData);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetTranslateData", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_LookupTerminology(char* str, ushort lang1, ushort lang2)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = (int)component.LookupTerminology(new string(str), (int)lang1, (int)lang2);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "LookupTerminology", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_StoreTerminology(char* src, char* trn, ushort lang1, ushort lang2)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = (int)component.StoreTerminology(new string(src), new string(trn), (int)lang1, (int)lang2);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "StoreTerminology", component);
        }
        return result;
    }

    /// <summary>
    /// true becomes 0 and false becomes 1, so a false answer reports that no connection exists at
    /// this index.
    /// </summary>
    internal unsafe static int PAIFN_GetTransConnection(int inx, PAISTRUCT_TRANSCONNECTION* connection)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITransConnection cpaitransConnection = new CPAITransConnection();
            IntPtr intPtr = (IntPtr)((void*)connection);
            cpaitransConnection.Attach(intPtr);
            bool flag = component.GetTransConnection(inx, cpaitransConnection);
            int num;
            if (!flag)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            result = num;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetTransConnection", component);
        }
        return result;
    }

    /// <summary>
    /// The component's method returns nothing, so a normal return is reported as 0. type is cast to
    /// TranslationType as is.
    /// </summary>
    internal unsafe static int PAIFN_ActivateTransConnection(char* id, uint type, int bActivate)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            byte activate;
            if (bActivate == 0)
            {
                activate = 0;
            }
            else
            {
                activate = 1;
            }
            byte activateFlag = activate;
            component.ActivateTransConnection(new string(id), (TranslationType)type, activateFlag != 0);
            result = 0;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetTransConnection", component);
        }
        return result;
    }

    /// <summary>
    /// cookie is widened from int to long for the component; the translations wrapper must attach
    /// first.
    /// </summary>
    internal unsafe static int PAIFN_GetTerminology(char* str, IPAITranslations* trans, int cookie)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslations cpaitranslations = new CPAITranslations();
            IntPtr intPtr = (IntPtr)((void*)trans);
            cpaitranslations.Attach(intPtr);
            if (!cpaitranslations.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.GetTerminology(new string(str), cpaitranslations, (long)cookie);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetTerminology", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetSyncTerminology(char* str, IPAITranslations* trans)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslations cpaitranslations = new CPAITranslations();
            IntPtr intPtr = (IntPtr)((void*)trans);
            cpaitranslations.Attach(intPtr);
            if (!cpaitranslations.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.GetSyncTerminology(new string(str), cpaitranslations);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetSyncTerminology", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_SearchTerminology(char* term, IPAITranslations* trans)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslations cpaitranslations = new CPAITranslations();
            IntPtr intPtr = (IntPtr)((void*)trans);
            cpaitranslations.Attach(intPtr);
            if (!cpaitranslations.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.SearchTerminology(new string(term), cpaitranslations);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "SearchTerminology", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetConcordances(char* str, int minmatch, int maxcount, IPAITranslations* trans)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAITranslations cpaitranslations = new CPAITranslations();
            IntPtr intPtr = (IntPtr)((void*)trans);
            cpaitranslations.Attach(intPtr);
            if (!cpaitranslations.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.GetConcordances(new string(str), minmatch, maxcount, cpaitranslations);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetConcordances", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_StoreTranslation(char* scstr, char* trnstr, ushort lang1, ushort lang2, int cat)
    {
        Translations component = AddInManager.RequestAddInComponent<Translations>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = (int)component.StoreTranslation(new string(scstr), new string(trnstr), (int)lang1, (int)lang2, cat);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "StoreTranslation", component);
        }
        return result;
    }

    /// <summary>
    /// The spell-check data wrapper must attach, or 1 is returned without calling the component.
    /// </summary>
    internal unsafe static int PAIFN_GetSpellCheckData(ushort langid, PAISTRUCT_SPELLCHECKDATA* spellcheckdata)
    {
        Spelling component = AddInManager.RequestAddInComponent<Spelling>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAISpellCheckData cpaispellCheckData = new CPAISpellCheckData();
            IntPtr intPtr = (IntPtr)((void*)spellcheckdata);
            cpaispellCheckData.Attach(intPtr);
            if (!cpaispellCheckData.Attached)
            {
                result = 1;
            }
            else
            {
                result = (int)component.GetSpellCheckData((int)langid, cpaispellCheckData);
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetSpellCheckData", component);
        }
        return result;
    }

    /// <summary>
    /// Same allocation pattern as the other factories: an 8-byte CInternalSpellCheck with the
    /// managed checker in its root at offset 4.
    /// </summary>
    internal unsafe static int PAIFN_GetSpellChecker(IPAISpellCheck** spellcheck)
    {
        Spelling component = AddInManager.RequestAddInComponent<Spelling>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            IPAINetSpellCheck spellChecker = component.GetSpellChecker();
            if (spellChecker == null)
            {
                result = 1;
            }
            else
            {
                CInternalSpellCheck* ptr = (CInternalSpellCheck*)Module1.@new(8u);
                bool flag = false;
                CInternalSpellCheck* ptr2;
                try
                {
                    if (ptr != null)
                    {
                        ptr2 = Module1.SpellCheck_Create(ptr);
                    }
                    else
                    {
                        ptr2 = null;
                    }
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.delete(ptr);
                    }
                }
                Module1.SpellCheckRoot_Set((SpellCheckRoot*)((byte*)ptr2 + 4), spellChecker);
                *(IntPtr*)spellcheck = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetSpellChecker", component);
        }
        return result;
    }

    /// <summary>
    /// Unlike the other factories, the wrapper is allocated and constructed before the add-in is
    /// asked for a segmenter. If the host passed no output slot, or the add-in returns none, the
    /// root handle is released, the wrapper memory freed and 1 returned. Otherwise the segmenter is
    /// stored at offset 4 and the wrapper published.
    /// </summary>
    internal unsafe static int PAIFN_GetSegmenter(ushort langid, IPAISegmenter** segmenter)
    {
        Segmentation component = AddInManager.RequestAddInComponent<Segmentation>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CInternalSegmenter* ptr = (CInternalSegmenter*)Module1.@new(8u);
            bool flag = false;
            CInternalSegmenter* ptr2;
            try
            {
                if (ptr != null)
                {
                    ptr2 = Module1.Segmenter_Create(ptr);
                }
                else
                {
                    ptr2 = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    Module1.delete(ptr);
                }
            }
            IPAINetSegmenter segmenter2 = component.GetSegmenter((int)langid);
            if (segmenter == null || segmenter2 == null)
            {
                // The GCHandle at offset 4 is freed before the block itself, so no handle outlives
                // the memory that holds it.
                Module1.SegmenterRoot_Release((SegmenterRoot*)((byte*)ptr2 + 4));
                Module1.delete(ptr2);
                result = 1;
            }
            else
            {
                Module1.SegmenterRoot_Set((SegmenterRoot*)((byte*)ptr2 + 4), segmenter2);
                *(IntPtr*)segmenter = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetSegmenter", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetStandardResourceInfo(IPAIResource* resource, uint idDisplay, IPAIStandardResourceInfo** data)
    {
        ResourceDisplays component = AddInManager.RequestAddInComponent<ResourceDisplays>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIResource resource2 = new CPAIResource();
            IntPtr intPtr = (IntPtr)((void*)resource);
            resource2.Attach(intPtr);
            IPAINetStandardResourceInfo standardResourceInfo = component.GetStandardResourceInfo(resource2, (int)idDisplay);
            // A null info object returns 1 from inside the try, before any native memory is
            // allocated.
            if (standardResourceInfo == null)
            {
                return 1;
            }
            CInternalStandardResourceInfo* ptr = (CInternalStandardResourceInfo*)Module1.@new(8u);
            bool flag = false;
            CInternalStandardResourceInfo* ptr2;
            try
            {
                if (ptr != null)
                {
                    ptr2 = Module1.StandardResourceInfo_Create(ptr);
                }
                else
                {
                    ptr2 = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    Module1.delete(ptr);
                }
            }
            Module1.StandardResourceInfoRoot_Set((StandardResourceInfoRoot*)((byte*)ptr2 + 4), standardResourceInfo);
            *(IntPtr*)data = (IntPtr)ptr2;
            result = 0;
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetStandardResourceInfo", component);
        }
        return result;
    }

    /// <summary>
    /// nEvent is cast to the event enum as is, and the component's result is cast to int.
    /// </summary>
    internal unsafe static int PAIFN_OnProjectEvent(int nEvent, IPAIProject* project)
    {
        Events component = AddInManager.RequestAddInComponent<Events>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIProject cpaiproject = new CPAIProject();
            IntPtr intPtr = (IntPtr)((void*)project);
            cpaiproject.Attach(intPtr);
            result = (int)component.OnProjectEvent((PassoloEvent)nEvent, cpaiproject);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "OnProjectEvent", component);
        }
        return result;
    }

    /// <summary>
    /// Both the project and the token are wrapped before the event is delivered.
    /// </summary>
    internal unsafe static int PAIFN_OnTokenEvent(int nEvent, IPAIProject* project, IPAIToken* token)
    {
        Events component = AddInManager.RequestAddInComponent<Events>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIProject cpaiproject = new CPAIProject();
            IntPtr intPtr = (IntPtr)((void*)project);
            cpaiproject.Attach(intPtr);
            CPAIToken cpaitoken = new CPAIToken();
            IntPtr intPtr2 = (IntPtr)((void*)token);
            cpaitoken.Attach(intPtr2);
            result = (int)component.OnTokenEvent((PassoloEvent)nEvent, cpaiproject, cpaitoken);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "OnTokenEvent", component);
        }
        return result;
    }

    /// <summary>
    /// Same allocation pattern as the other factories, with the glossary translator stored in the
    /// root at offset 4.
    /// </summary>
    internal unsafe static int PAIFN_GetGlossaryTranslator(IPAIGlossaryTranslator** glossarytranslator)
    {
        GlossaryTranslation component = AddInManager.RequestAddInComponent<GlossaryTranslation>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            IPAINetGlossaryTranslator glossaryTranslator = component.GetGlossaryTranslator();
            if (glossaryTranslator == null)
            {
                result = 1;
            }
            else
            {
                CInternalGlossaryTranslator* ptr = (CInternalGlossaryTranslator*)Module1.@new(8u);
                bool flag = false;
                CInternalGlossaryTranslator* ptr2;
                try
                {
                    if (ptr != null)
                    {
                        ptr2 = Module1.GlossaryTranslator_Create(ptr);
                    }
                    else
                    {
                        ptr2 = null;
                    }
                    flag = true;
                }
                finally
                {
                    if (!flag)
                    {
                        Module1.delete(ptr);
                    }
                }
                Module1.GlossaryTranslatorRoot_Set((GlossaryTranslatorRoot*)((byte*)ptr2 + 4), glossaryTranslator);
                *(IntPtr*)glossarytranslator = (IntPtr)ptr2;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetGlossaryTranslator", component);
        }
        return result;
    }

    /// <summary>
    /// Retargets the handle already stored in the root's first slot. The slot must hold a handle
    /// from CustomControlsRoot_Create, and any earlier target is simply replaced.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static CustomControlsRoot* CustomControlsRoot_Set(CustomControlsRoot* t, IPAINetCustomControls value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    /// <summary>
    /// Same retargeting as CustomControlsRoot_Set; the factories call it right after building the
    /// wrapper.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static CustomEditorRoot* CustomEditorRoot_Set(CustomEditorRoot* t, IPAINetCustomEditor value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ExtProjectRoot* ExtProjectRoot_Set(ExtProjectRoot* t, IPAINetExtProject value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static SpellCheckRoot* SpellCheckRoot_Set(SpellCheckRoot* t, IPAINetSpellCheck value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ExportWriterRoot* ExportWriterRoot_Set(ExportWriterRoot* t, IPAINetExportWriter value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static SegmenterRoot* SegmenterRoot_Set(SegmenterRoot* t, IPAINetSegmenter value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static StandardResourceInfoRoot* StandardResourceInfoRoot_Set(StandardResourceInfoRoot* t, IPAINetStandardResourceInfo value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static GlossaryTranslatorRoot* GlossaryTranslatorRoot_Set(GlossaryTranslatorRoot* t, IPAINetGlossaryTranslator value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    /// <summary>
    /// Returns the first 32-bit field of the CUnmanagedString as a character pointer. For a value
    /// stored by the int overload this is an id, not an address, so the caller must know which kind
    /// the slot holds.
    /// </summary>
    internal unsafe static char* UnmanagedString_GetBuffer(CUnmanagedString* str)
    {
        return (char*)(*(int*)str);
    }

    /// <summary>
    /// Writes the bits of data unchanged, so a negative int lands as the matching unsigned value;
    /// -1 becomes 0xFFFFFFFF.
    /// </summary>
    internal unsafe static void WriteUInt32(uint* val, int data)
    {
        IntPtr intPtr = new IntPtr((void*)val);
        Marshal.WriteInt32(intPtr, data);
    }

    internal unsafe static void WriteUInt16(ushort* val, short data)
    {
        short val2;
        IntPtr destination = new IntPtr((void*)val);
        val2 = Convert.ToInt16(data);
        Marshal.WriteInt16(destination, val2);
    }

    /// <summary>
    /// Null maps to a null pointer. Otherwise the string is copied into HGlobal memory with a null
    /// terminator, and FreeUnicodeString releases it.
    /// </summary>
    internal unsafe static char* AllocUnicodeString(string data)
    {
        if (data == null)
        {
            return null;
        }
        IntPtr intPtr = Marshal.StringToHGlobalUni(data);
        return (char*)intPtr.ToPointer();
    }

    internal unsafe static void FreeUnicodeString(char* data)
    {
        if (data != null)
        {
            Marshal.FreeHGlobal((IntPtr)((void*)data));
        }
    }

    /// <summary>
    /// ReadInt16 is signed, so values of 0x8000 and above come back negative; 0xFFFF reads as -1.
    /// </summary>
    internal unsafe static int ReadUInt16(ushort* data)
    {
        IntPtr ptr = new IntPtr((void*)data);
        return (int)Marshal.ReadInt16(ptr);
    }

    /// <summary>
    /// Unboxes val as an int. A boxed value of another primitive type, such as a short or a long,
    /// throws InvalidCastException.
    /// </summary>
    internal static int ValueTypeToInt(ValueType val)
    {
        return (int)val;
    }

    /// <summary>
    /// Writes a native VARIANT for obj into the memory variant points to, which must be large
    /// enough for one VARIANT.
    /// </summary>
    internal unsafe static void ObjectToVariant(object obj, tagVARIANT* variant)
    {
        IntPtr destDesc = new IntPtr((void*)variant);
        IntPtr intPtr = destDesc;
        Marshal.GetNativeVariantForObject(obj, destDesc);
        intPtr.ToPointer();
    }

    /// <summary>
    /// Copies exactly size bytes. Size 0 gives an empty array, and a negative size throws when the
    /// array is created.
    /// </summary>
    internal unsafe static byte[] CopyToByteArray(void* source, int size)
    {
        byte[] array = new byte[size];
        IntPtr source2 = new IntPtr(source);
        Marshal.Copy(source2, array, 0, size);
        return array;
    }

    internal unsafe static object VariantToObject(tagVARIANT* variant)
    {
        IntPtr srcDesc = new IntPtr(variant);
        return Marshal.GetObjectForNativeVariant(srcDesc);
    }

    /// <summary>
    /// Copies the whole array, so dest must have room for source.Length bytes.
    /// </summary>
    internal unsafe static void CopyFromByteArray(byte[] source, void* dest)
    {
        IntPtr destination = new IntPtr(dest);
        Marshal.Copy(source, 0, destination, source.Length);
    }

    /// <summary>
    /// The limit is passed on as maxelements, a count of characters rather than bytes.
    /// </summary>
    internal unsafe static void CopyStringToBuffer(string source, char* dest, int maxelements)
    {
        Module1.WriteString(dest, source, maxelements);
    }

    /// <summary>
    /// Produces a length-prefixed BSTR; Marshal.StringToBSTR returns a null pointer for a null
    /// string.
    /// </summary>
    internal unsafe static char* AllocBSTR(string data)
    {
        IntPtr intPtr = Marshal.StringToBSTR(data);
        return (char*)intPtr.ToPointer();
    }

    /// <summary>
    /// Stores an integer id instead of a pointer. Only the low 16 bits are kept and the upper 16
    /// are zero, which UnmanagedString_Release uses to tell an id from an allocated string. For
    /// example, 70000 is stored as 70000 - 65536 = 4464.
    /// </summary>
    internal unsafe static CUnmanagedString* UnmanagedString_Create(CUnmanagedString* str, int value)
    {
        *(int*)str = (ushort)value;
        return str;
    }

    /// <summary>
    /// A null string stores 0. Otherwise the slot holds a pointer to a new HGlobal UTF-16 copy,
    /// which UnmanagedString_Release frees.
    /// </summary>
    internal unsafe static CUnmanagedString* UnmanagedString_Create(CUnmanagedString* str, string managedstring)
    {
        if (managedstring == null)
        {
            *(int*)str = 0;
        }
        else
        {
            char* value;
            if (managedstring == null)
            {
                value = null;
            }
            else
            {
                IntPtr intPtr = Marshal.StringToHGlobalUni(managedstring);
                value = (char*)intPtr.ToPointer();
            }
            *(int*)str = (int)value;
        }
        return str;
    }

    /// <summary>
    /// Dispatches on the boxed type. Null stores 0, and an int is stored as a 16-bit id like the
    /// int overload. Anything else is cast to string, so a value of another type throws
    /// InvalidCastException.
    /// </summary>
    internal unsafe static CUnmanagedString* UnmanagedString_Create(CUnmanagedString* str, object value)
    {
        if (value == null)
        {
            *(int*)str = 0;
        }
        else if (value.GetType().Equals(typeof(int)))
        {
            *(int*)str = (ushort)((int)value);
        }
        else
        {
            char* value2;
            string text = (string)value;
            if (text == null)
            {
                value2 = null;
            }
            else
            {
                IntPtr intPtr = Marshal.StringToHGlobalUni(text);
                value2 = (char*)intPtr.ToPointer();
            }
            *(int*)str = (int)value2;
        }
        return str;
    }

    /// <summary>
    /// Frees the buffer only when the slot is nonzero and its upper 16 bits, read at byte offset 2
    /// in this little-endian layout, are nonzero. Ids from the int overload never reach 0x10000, so
    /// they are skipped.
    /// </summary>
    internal unsafe static void UnmanagedString_Release(CUnmanagedString* str)
    {
        if (*(ushort*)((byte*)str + 2) != 0 && *(int*)str != 0)
        {
            Marshal.FreeHGlobal((IntPtr)((void*)(*(int*)str)));
        }
    }

    /// <summary>
    /// Reads one record: mode at 0, path at 4, language id at 524, export id at 528, split id at
    /// 532 and export info at 572. Each string field is read up to its null terminator.
    /// </summary>
    internal unsafe static void ExportTargetFileFromStruct(CPAIExportTargetFile fileManaged, PAISTRUCT_EXPORTTARGET_FILE* file)
    {
        fileManaged.Mode = (SyncBundleMode)(*(int*)file);
        fileManaged.Path = new string((char*)((long)file + 4L));
        fileManaged.LangID = (int)(*(ushort*)((long)file + 524L));
        fileManaged.ExportID = *(int*)((long)file + 528L);
        fileManaged.SplitID = new string((char*)((long)file + 532L));
        fileManaged.ExportInfo = new string((char*)((long)file + 572L));
    }

    /// <summary>
    /// Writes the record back with the same offsets. WriteString is limited to 260, 20 and 1000
    /// elements for the path, split-id and export-info buffers, matching their sizes in the record.
    /// </summary>
    internal unsafe static void ExportTargetFileToStruct(CPAIExportTargetFile fileManaged, PAISTRUCT_EXPORTTARGET_FILE* file)
    {
        *(int*)file = (int)fileManaged.Mode;
        string path = fileManaged.Path;
        Module1.WriteString((char*)((long)file + 4L), path, 260);
        *(int*)((long)file + 528L) = fileManaged.ExportID;
        *(short*)((long)file + 524L) = (short)fileManaged.LangID;
        string splitID = fileManaged.SplitID;
        Module1.WriteString((char*)((long)file + 532L), splitID, 20);
        string exportInfo = fileManaged.ExportInfo;
        Module1.WriteString((char*)((long)file + 572L), exportInfo, 1000);
    }

    /// <summary>
    /// uint.MaxValue marks that no DllMain reason has been recorded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasDllMainReason()
    {
        return Module1.__native_dllmain_reason != uint.MaxValue;
    }

    /// <summary>
    /// 1 is the DLL_PROCESS_ATTACH reason code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessAttach()
    {
        return Module1.__native_dllmain_reason == 1u;
    }

    /// <summary>
    /// 0 is the DLL_PROCESS_DETACH reason code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessDetach()
    {
        return Module1.__native_dllmain_reason == 0u;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasVcclritReason()
    {
        return Module1.__native_vcclrit_reason != uint.MaxValue;
    }

    /// <summary>
    /// Managed code may run when no DllMain reason is recorded, when a vcclrit reason is recorded,
    /// or when the reason is neither process attach nor detach, such as thread attach. Only a
    /// process attach or detach with no vcclrit reason returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeToRunManagedCode()
    {
        if (Module1.__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }
        return Module1.__native_vcclrit_reason != uint.MaxValue || (Module1.__native_dllmain_reason != 1u && Module1.__native_dllmain_reason != 0u);
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// A native GUID is a 32-bit Data1, two 16-bit fields at offsets 4 and 6, and eight bytes at 8
    /// to 15. Each is read in that order and passed to the Guid constructor.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static Guid FromNativeGuid(_GUID* guid)
    {
        Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((long)guid + 4L), *(ushort*)((long)guid + 6L), *(byte*)((long)guid + 8L), *(byte*)((long)guid + 9L), *(byte*)((long)guid + 10L), *(byte*)((long)guid + 11L), *(byte*)((long)guid + 12L), *(byte*)((long)guid + 13L), *(byte*)((long)guid + 14L), *(byte*)((long)guid + 15L));
        return result;
    }

    [SecuritySafeCritical]
    internal unsafe static int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when this is the default domain and it has not been initialized, or when a DllMain
    /// reason exists but neither native initialization nor CRT startup has begun.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        return (Module1.IsDefaultDomain() && !Module1._defaultDomainInitialized) || (Module1.HasDllMainReason() && !Module1._nativeInitialized && Module1.__native_startup_state == __enative_startup_state.__uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return Module1._needsUninitialization;
    }

    /// <summary>
    /// Stores the failure message in the LanguageSupport string root before starting. If the step
    /// throws, LanguageSupport_Initialize reports this message in its ModuleLoadException.
    /// </summary>
    [SecurityCritical]
    internal unsafe static void InitializeDefaultAppDomain(LanguageSupport* pLS)
    {
        Module1.StringRoot_Set((StringRoot*)pLS, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        Module1.InitializeDefaultDomain();
    }

    /// <summary>
    /// Sets its own failure message first, then adds OnDomainUnload to the module uninitializer so
    /// unload teardown can run.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadEvents(LanguageSupport* pLS)
    {
        Module1.StringRoot_Set((StringRoot*)pLS, "The C++ module failed to load during registration for the unload events.\n");
        EventHandler value = new EventHandler(Module1.OnDomainUnload);
        ModuleUninitializer._ModuleUninitializer.AddHandler(value);
    }

    [SecurityCritical]
    internal static void UninitializeAppDomain()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callbacks and clears the initialization flags. CRT exit processing runs only
    /// if the CRT was started, after which the startup state returns to uninitialized so a later
    /// load can start it again. Returns 0.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int UninitializeDefaultDomain(void* cookie)
    {
        _exit_callback();
        Module1._defaultDomainInitialized = false;
        if (Module1._crtStarted)
        {
            Module1._cexit();
            Module1.__native_startup_state = __enative_startup_state.__uninitialized;
            Module1._crtStarted = false;
        }
        Module1._nativeInitialized = false;
        return 0;
    }

    /// <summary>
    /// Unload handler registered by RegisterUnloadEvents. The Exchange lets only the first call
    /// through. That call drops this domain's reference and runs the domain's exit callbacks. It
    /// tears down the default domain only when the count reaches 0, so the last domain to unload
    /// does the shared cleanup.
    /// </summary>
    [SecurityCritical]
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        if (Module1._initialized != 0 && Interlocked.Exchange(ref Module1._unloadStarted, 1) == 0)
        {
            // The decrement is taken before the callbacks run, and its outcome is captured so the
            // later decision rests on this domain's own decrement.
            bool lastReference = Interlocked.Decrement(ref Module1._domainReferences) == 0;
            _app_exit_callback();
            if (lastReference)
            {
                Module1.UninitializeDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the reference taken in LanguageSupport_Initialize and runs the same teardown as an
    /// unload. A failure during this cleanup is rethrown as a nested load exception carrying both
    /// the original and the new exception.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void CleanupAfterLoadFailure(LanguageSupport* pLS, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref Module1._domainReferences) == 0;
            Module1.UninitializeAppDomain();
            if (flag)
            {
                Module1.UninitializeDefaultDomain();
            }
        }
        catch (Exception ex)
        {
            Module1.ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    /// <summary>
    /// Creates the string root that holds the current failure message; LanguageSupport_Release
    /// frees it.
    /// </summary>
    [SecurityCritical]
    internal unsafe static LanguageSupport* LanguageSupport_Create(LanguageSupport* ls)
    {
        Module1.StringRoot_Create((StringRoot*)ls);
        return ls;
    }

    [SecurityCritical]
    internal unsafe static void LanguageSupport_Release(LanguageSupport* pLS)
    {
        Module1.StringRoot_Release((StringRoot*)pLS);
    }

    /// <summary>
    /// Drives module startup. The string root holds the message for the step in progress, and the
    /// catch turns any failure into a ModuleLoadException built from that message.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal unsafe static void LanguageSupport_Initialize(LanguageSupport* pLS)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            Module1.StringRoot_Set((StringRoot*)pLS, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region, so a
            // thread abort cannot fall between the increment and setting flag. flag then tells the
            // catch whether there is a reference to undo.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref Module1._domainReferences);
                flag = true;
            }
            Module1.InitializeModule(pLS);
        }
        catch (Exception exception)
        {
            if (flag)
            {
                Module1.CleanupAfterLoadFailure(pLS, exception);
            }
            throw new ModuleLoadException(Module1.StringRoot_Get((StringRoot*)pLS), exception);
        }
    }

    /// <summary>
    /// Same handle lifecycle as the other roots, holding a string instead of an add-in object.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static StringRoot* StringRoot_Create(StringRoot* t)
    {
        IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
        *(int*)t = (int)intPtr.ToPointer();
        return t;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void StringRoot_Release(StringRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Free();
        *(int*)t = 0;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static StringRoot* StringRoot_Set(StringRoot* t, string value)
    {
        IntPtr intPtr = new IntPtr(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        gchandle.Target = value;
        return t;
    }

    [SecuritySafeCritical]
    internal unsafe static string StringRoot_Get(StringRoot* t)
    {
        IntPtr intPtr = (IntPtr)(*(int*)t);
        GCHandle gchandle = (GCHandle)intPtr;
        return (string)gchandle.Target;
    }

    /// <summary>
    /// Returns the lock's GCHandle boxed as a ValueType, or null when no handle has been allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static ValueType GetLockHandle()
    {
        if (Module1._lockHandle != null)
        {
            IntPtr intPtr = new IntPtr(Module1._lockHandle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    /// <summary>
    /// Replaces the stored lock with a handle for value through AllocLockHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void SetLockObject(object value)
    {
        Module1._lockHandle = null;
        Module1.AllocLockHandle(value);
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        return Module1.GetLockObject() != null;
    }

    /// <summary>
    /// Creates the lock object lazily on the first reference and resets the count, then counts this
    /// reference. EnsureLock wraps it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void AddLockReference()
    {
        if (!Module1.IsLockInitialized())
        {
            Module1._lockHandle = null;
            Module1.AllocLockHandle(new object());
            Module1._lockCount = 0;
        }
        Module1._lockCount++;
    }

    /// <summary>
    /// Drops one reference and frees the lock handle when the count reaches 0. ReleaseLock does the
    /// same.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void RemoveLockReference()
    {
        Module1._lockCount--;
        if (Module1._lockCount == 0)
        {
            Module1.FreeLockHandle();
        }
    }

    /// <summary>
    /// Needs an initialized lock; TryEnterLock covers the case where it may not exist yet.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        Monitor.Enter(Module1.GetLockObject());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(Module1.GetLockObject());
    }

    /// <summary>
    /// Enters only when the lock exists. The result tells the caller whether a matching TryExitLock
    /// is needed.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool flag = false;
        if (Module1.IsLockInitialized())
        {
            Monitor.Enter(Module1.GetLockObject());
            flag = true;
        }
        return flag;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool flag = false;
        if (Module1.IsLockInitialized())
        {
            Monitor.Exit(Module1.GetLockObject());
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// Adds a reference, creating the lock if needed, and reports whether the lock now exists. Each
    /// call should be balanced by ReleaseLock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureLock()
    {
        Module1.AddLockReference();
        return Module1.IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        Module1._lockCount--;
        if (Module1._lockCount == 0)
        {
            Module1.FreeLockHandle();
        }
    }

    /// <summary>
    /// Appends func to an exit-callback table whose start and end pointers are stored encoded.
    /// Under the lock it decodes both bounds, grows the HGlobal block when full, stores func at the
    /// end and moves the end forward by one 4-byte entry. Both bounds are then re-encoded. Returns
    /// 0 when func was added, and -1 for a null func, a missing lock or an out-of-memory failure.
    /// </summary>
    [SecurityCritical]
    internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        bool flag = true;
        delegate*<void> registered = null;
        if (func == null)
        {
            return -1;
        }
        if (Module1.TryEnterLock() == flag)
        {
            try
            {
                delegate*<void>* ptr = (delegate*<void>*)Module1.DecodePointer(*__ponexitbegin_e);
                delegate*<void>* ptr2 = (delegate*<void>*)Module1.DecodePointer(*__ponexitend_e);
                // num is the used size in bytes; shifted right by 2, it is the number of 4-byte
                // entries already stored.
                int num = (int)((byte*)ptr2 - (byte*)ptr);
                // With a nonzero capacity, size - 1 < used means every slot is taken. For example,
                // capacity 32 with 32 entries (128 bytes used) gives 31 < 32.
                if (*__pexit_list_size - 1u < (uint)num >> 2)
                {
                    try
                    {
                        // The block grows by its current byte size, capped at 2048 bytes, and the
                        // capacity by the same amount in entries, capped at 512. So 32 entries
                        // (128 bytes) become 64 entries in 256 bytes, and 1000 entries (4000
                        // bytes) become 1512 entries in 6048 bytes.
                        uint num2 = *__pexit_list_size * 4u;
                        uint num3;
                        if (num2 < 2048U)
                        {
                            num3 = num2;
                        }
                        else
                        {
                            num3 = 2048U;
                        }
                        IntPtr intPtr = new IntPtr((int)(num2 + num3));
                        IntPtr intPtr2 = new IntPtr((void*)ptr);
                        IntPtr intPtr3 = Marshal.ReAllocHGlobal(intPtr2, intPtr);
                        // The end pointer is rebuilt from the saved byte offset because
                        // ReAllocHGlobal may move the block.
                        ptr2 = (delegate*<void>*)((byte*)intPtr3.ToPointer() + num);
                        ptr = (delegate*<void>*)intPtr3.ToPointer();
                        uint num4 = *__pexit_list_size;
                        uint num5;
                        if (512U < num4)
                        {
                            num5 = 512U;
                        }
                        else
                        {
                            num5 = num4;
                        }
                        *__pexit_list_size = num4 + num5;
                    }
                    catch (OutOfMemoryException)
                    {
                        // If the larger growth fails, a second attempt adds room for just 4
                        // entries (16 bytes). If that also fails, the outer catch leaves func
                        // unregistered and -1 is returned.
                        IntPtr intPtr6 = new IntPtr((int)(*__pexit_list_size * 4u + 16u));
                        IntPtr intPtr7 = new IntPtr((void*)ptr);
                        IntPtr intPtr8 = Marshal.ReAllocHGlobal(intPtr7, intPtr6);
                        ptr2 = (delegate*<void>*)((byte*)intPtr8.ToPointer() - (byte*)ptr + (long)(byte*)ptr2);
                        ptr = (delegate*<void>*)intPtr8.ToPointer();
                        *__pexit_list_size = *__pexit_list_size + 4u;
                    }
                }
                *ptr2 = func;
                ptr2 = (delegate*<void>*)((byte*)ptr2 + 4);
                registered = func;
                *__ponexitbegin_e = (delegate*<void>*)Module1.EncodePointer((void*)ptr);
                *__ponexitend_e = (delegate*<void>*)Module1.EncodePointer((void*)ptr2);
            }
            catch (OutOfMemoryException)
            {
            }
            finally
            {
                // The lock is left on every path, out-of-memory included, since this finally
                // covers the whole registration.
                Module1.TryExitLock();
            }
        }
        if (registered != null)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Sets up the module exit table in 128 bytes, room for 32 four-byte entries, with begin and
    /// end both at the empty start. Returns 1 only when the lock was obtained; otherwise the table
    /// is left alone and 0 is returned.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (Module1.EnsureLock() == flag)
        {
            IntPtr ptr = Marshal.AllocHGlobal(128);
            Module1.__onexitbegin_m = (delegate*<void>*)Module1.EncodePointer(ptr.ToPointer());
            Module1.__onexitend_m = Module1.__onexitbegin_m;
            Module1.__exit_list_size_m = 32U;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup for the per-domain table, except it returns 1 even when the lock was not
    /// available and no table was created.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        bool flag = true;
        if (Module1.EnsureLock() == flag)
        {
            IntPtr ptr = Marshal.AllocHGlobal(128);
            Module1.__onexitbegin_app_domain = (delegate*<void>*)Module1.EncodePointer(ptr.ToPointer());
            Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
            Module1.__exit_list_size_app_domain = 32U;
        }
        return 1;
    }

    /// <summary>
    /// ThisModule is a type in this module, so its Module identifies the module whose metadata
    /// tokens ResolveFunctionPointer resolves.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the incoming value as a metadata method token of this module, not as an address. It
    /// resolves the token to a method handle and returns that method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
        RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
