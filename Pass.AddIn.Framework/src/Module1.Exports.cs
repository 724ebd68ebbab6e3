using Pass.AddIn.Framework.Native;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

// Module1's exports that initialize an add-in, give its property definitions and resource displays and create its custom controls.
internal partial class Module1
{
    internal unsafe static int PAIFN_Initialize(PAISTRUCT_INIT* init, IPAIApplicationTools* apptools, IPAIAddIn* addin)
    {
        // AddInIndex -1 means this call is for the collector. It only keeps the tool pointer that
        // PAIFN_EnumAddIns reads later, and reports success without creating any component.
        if (Module1.AddInIndex == -1)
        {
            Module1._collectorAppTools = apptools;
            return 0;
        }
        AddInToken token = AddInManager.GetAddInToken(Module1.AddInIndex);
        if (token == null)
        {
            return 1;
        }
        CPAIInit cpaiinit = new CPAIInit();
        IntPtr intPtr = (IntPtr)((void*)init);
        cpaiinit.Attach(intPtr);
        CPAIApplicationTools cpaiapplicationTools = new CPAIApplicationTools();
        IntPtr intPtr2 = (IntPtr)((void*)apptools);
        cpaiapplicationTools.Attach(intPtr2);
        CPAIAddIn cpaiaddIn = new CPAIAddIn();
        IntPtr intPtr3 = (IntPtr)((void*)addin);
        cpaiaddIn.Attach(intPtr3);
        // The token holds the host objects before the AddIn component is requested for this index.
        token.ApplicationTools = cpaiapplicationTools;
        token.PAIAddIn = cpaiaddIn;
        AddIn addInComponent = AddInManager.RequestAddInComponent<AddIn>(Module1.AddInIndex);
        if (addInComponent == null)
        {
            return 1;
        }
        int result;
        try
        {
            result = addInComponent.Initialize(cpaiinit, cpaiapplicationTools, cpaiaddIn);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "Initialize", addInComponent);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetPropertyDefinitions(tagVARIANT* names, IPAIPropertyDefinitions* propdefs)
    {
        CustomProperties component = AddInManager.RequestAddInComponent<CustomProperties>(Module1.AddInIndex);
        if (component == null)
        {
            return 1;
        }
        int result;
        try
        {
            CPAIPropertyDefinitions cpaipropertyDefinitions = new CPAIPropertyDefinitions();
            IntPtr intPtr = (IntPtr)((void*)propdefs);
            cpaipropertyDefinitions.Attach(intPtr);
            // The variant must convert to an array that object[] can hold. Otherwise the cast
            // throws, and the error goes through HandleException.
            object[] array = (object[])Module1.VariantToObject(names);
            result = component.GetPropertyDefinitions(array, cpaipropertyDefinitions);
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetPropertyDefinitions", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_GetResourceDisplays(IPAIResource* resource, int index, PAISTRUCT_RESOURCEDISPLAY* display)
    {
        ResourceDisplays component = AddInManager.RequestAddInComponent<ResourceDisplays>(Module1.AddInIndex);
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
            List<CPAIResourceDisplay> list = new List<CPAIResourceDisplay>();
            // A nonzero answer, or an index outside 0..Count-1, gives 1. The list is rebuilt on
            // every call, so the component is asked once per index.
            if (component.GetResourceDisplays(cpairesource, ref list) != 0 || index < 0 || index >= list.Count)
            {
                result = 1;
            }
            else
            {
                // Only these five fields are copied into the host's structure. The rest stays as
                // the host passed it.
                CPAIResourceDisplay cpairesourceDisplay = new CPAIResourceDisplay();
                IntPtr intPtr2 = (IntPtr)((void*)display);
                cpairesourceDisplay.Attach(intPtr2);
                cpairesourceDisplay.Name = list[index].Name;
                cpairesourceDisplay.Ident = list[index].Ident;
                cpairesourceDisplay.ID = list[index].ID;
                cpairesourceDisplay.Type = list[index].Type;
                cpairesourceDisplay.Flags = list[index].Flags;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "GetResourceDisplays", component);
        }
        return result;
    }

    internal unsafe static int PAIFN_CreateCustomControls(IPAIResourceEditor* resedit, IPAIResource* resource, IPAICustomControls** pfn)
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
            // Only one editor form is kept at a time. The previous one is disposed before its
            // replacement is stored.
            Pass.Internal.GlobalGUIInfo.customEditor_Form?.Dispose();
            Form form = new Form();
            // Measured before the component adds any controls. pt_client_pos is the client
            // origin's offset inside the window, which GetCtrlRect uses to turn client sizes into
            // window sizes.
            Point client = form.PointToScreen(Point.Empty);
            Pass.Internal.GlobalGUIInfo.customEditor_Form = form;
            Pass.Internal.GlobalGUIInfo.pt_client_pos = new Point(client.X - form.DesktopBounds.X, client.Y - form.DesktopBounds.Y);
            IPAINetCustomControls ipainetCustomControls = component.CreateCustomControls(resEdit, resource2, form);
            if (ipainetCustomControls == null)
            {
                result = 1;
            }
            else
            {
                // An 8-byte block whose handle root sits at offset 4. The root's handle keeps the
                // managed controls alive until it is released.
                CInternalCustomControls* ptr = (CInternalCustomControls*)Module1.@new(8u);
                Module1.CustomControlsRoot_Create((CustomControlsRoot*)((byte*)ptr + 4));
                Module1.CustomControlsRoot_Set((CustomControlsRoot*)((byte*)ptr + 4), ipainetCustomControls);
                *(IntPtr*)pfn = (IntPtr)ptr;
                result = 0;
            }
        }
        catch (Exception ex)
        {
            return Module1.HandleException(ex, "CreateCustomControls", component);
        }
        return result;
    }
}
