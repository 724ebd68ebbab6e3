using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Base of every component of an add-in; an add-in overrides the functions it serves, each default answers "not handled".
    /// </summary>
    public abstract class AddInComponent
    {
        /// <summary>
        /// Gets the host's application tools.
        /// </summary>
        public CPAIApplicationTools ApplicationTools { get; internal set; }

        /// <summary>
        /// Gets the host's handle of this add-in.
        /// </summary>
        public CPAIAddIn PAIAddIn { get; internal set; }

        /// <summary>
        /// Gets the add-in's AddIn component.
        /// </summary>
        public AddIn AddInInstance { get; internal set; }
    }

    /// <summary>
    /// The host-level functions of an add-in. Every default returns 1, which the exports hand back
    /// to the host unchanged as "not handled". The exports treat 0 as success.
    /// </summary>
    public class AddIn : AddInComponent
    {
        public virtual int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            return 1;
        }

        public virtual int Exit()
        {
            return 1;
        }

        /// <summary>
        /// err is the host's int widened to long. The export copies text into the host's buffer cut
        /// to that buffer's length, so a long message arrives truncated.
        /// </summary>
        public virtual int GetErrorText(long err, ref string text)
        {
            return 1;
        }

        public virtual int Setup()
        {
            return 1;
        }

        public virtual int ExportSettings(string path, enmExpSettingsReasons reason)
        {
            return 1;
        }

        public virtual int ImportSettings(string path, enmExpSettingsReasons reason)
        {
            return 1;
        }

        /// <summary>
        /// IntPtr.Zero makes the export answer 1 and write a zero handle.
        /// </summary>
        public virtual IntPtr GetIconHandle(string id, bool bLarge)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The return value reaches the host through the export's result parameter. The export
        /// itself returns 0 whenever this returns without throwing.
        /// </summary>
        public virtual int OnMacroMessage(string command, int lPar, string strPar)
        {
            return 1;
        }

        public virtual int AbortFunction(int cookie)
        {
            return 1;
        }
    }

    public class Parser : AddInComponent
    {
        /// <summary>
        /// The export casts the result to int, so only the low 32 bits reach the host.
        /// </summary>
        public virtual long ParseFile(string filename, enmParsingTypes action, CPAICustomFile customFile)
        {
            return 1;
        }

        public virtual int GetCustomParserData(ref CPAICustomParserData parserData)
        {
            return 1;
        }

        public virtual int EditCustomRscOptions(CPAIResource[] resources)
        {
            return 1;
        }

        public virtual int EditCustomFileOptions(CPAIFileOptions[] fileOptions, int select)
        {
            return 1;
        }

        /// <summary>
        /// name, desc and path come in holding the host's current strings. They go back as new
        /// BSTRs only when this returns 0.
        /// </summary>
        public virtual int GetTargetPathRule(int index, ref string name, ref string desc, ref string path)
        {
            return 1;
        }

        /// <summary>
        /// result goes back only when it is left non-empty. Otherwise the host's value stays as it
        /// was.
        /// </summary>
        public virtual int QueryTargetPath(string par, string projectpath, string srcpath, int langid, ref string result)
        {
            return 1;
        }
    }

    public class CustomProperties : AddInComponent
    {
        public virtual int GetPropertyDefinitions(object[] names, CPAIPropertyDefinitions propdefs)
        {
            return 1;
        }
    }

    public class ResourceDisplays : AddInComponent
    {
        /// <summary>
        /// Fill displays with every display of the resource. The export calls this again for each
        /// index and copies only the entry at that index, so the list must come out in the same
        /// order on every call.
        /// </summary>
        public virtual uint GetResourceDisplays(CPAIResource resource, ref List<CPAIResourceDisplay> displays)
        {
            return 1;
        }

        /// <summary>
        /// Null makes the export answer 1 and hand out no object.
        /// </summary>
        public virtual IPAINetStandardResourceInfo GetStandardResourceInfo(CPAIResource resource, int displayId)
        {
            return null;
        }
    }

    public class ExportImport : AddInComponent
    {
        /// <summary>
        /// Null makes the export answer 1. Any other writer is wrapped in a native object that
        /// keeps it alive.
        /// </summary>
        public virtual IPAINetExportWriter GetExportWriter()
        {
            return null;
        }

        public virtual int GetExpImpData(CExpImpData data)
        {
            return 1;
        }

        public virtual int Import(string filename, CPAIImport import)
        {
            return 1;
        }
    }

    public class CustomGUI : AddInComponent
    {
        public virtual IPAINetCustomEditor CreateCustomEditor(CPAIResourceEditor resEdit, CPAIResource resource)
        {
            return null;
        }

        /// <summary>
        /// Creates the custom controls of the resource editor; they go on the editor's form.
        /// </summary>
        public virtual IPAINetCustomControls CreateCustomControls(CPAIResourceEditor resEdit, CPAIResource resource, Form form)
        {
            return null;
        }
    }

    public class Tagging : AddInComponent
    {
        /// <summary>
        /// Null means "not handled": the export answers 1 and leaves the output pointer unset.
        /// </summary>
        public virtual string TagString(string str, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            return null;
        }

        public virtual string UntagString(string taggedStr, enmTagReasons reason, enmTagMode tagmode, int flags)
        {
            return null;
        }
    }

    public class CustomResource : AddInComponent
    {
        /// <summary>
        /// name and tagRight reach the host only when non-empty. tagLeft is always sent.
        /// </summary>
        public virtual uint GetCommonTag(int index, ref string name, ref string tagLeft, ref string tagRight, int reason, int flags)
        {
            return 1;
        }
    }

    public class Tools : AddInComponent
    {
        public virtual uint GetToolInfo(int index, ref CPAIToolInfo toolInfo)
        {
            return 1;
        }

        public virtual uint GetTaggingData(int tagFormat, ref CPAITagging tagging)
        {
            return 1;
        }

        /// <summary>
        /// The export maps true to 0 and false to 1.
        /// </summary>
        public virtual bool ToolGetExportTargetData(string format, CPAIExportTargetData data)
        {
            return false;
        }

        /// <summary>
        /// files holds one entry per host structure, in host order. After the call each entry is
        /// written back by position, so the list must still hold at least as many entries as it
        /// came with.
        /// </summary>
        public virtual uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            return 1;
        }

        public virtual int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool silent)
        {
            return 1;
        }

        public virtual uint ToolOptimizeLayout(int index, CPAIResource resource, CPAIOptimizeLayout options)
        {
            return 1;
        }

        public virtual uint ExecuteTool(int index, CPAIApplicationTools apptools)
        {
            return 1;
        }
    }

    public class ExternalTools : AddInComponent
    {
        public virtual IPAINetExtProject ToolOpenExtProject(string openId)
        {
            return null;
        }
    }

    public class TokenCheck : AddInComponent
    {
        public virtual uint BeginCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return 1;
        }

        public virtual uint CheckToken(CPAIToken token, CPAIResource resource, CPAITokenCheck checker)
        {
            return 1;
        }

        public virtual uint EndCheckTokens(CPAIResource resource, CPAITokenCheck checker)
        {
            return 1;
        }

        public virtual uint GetCustomCheckOption(int check, ref string text)
        {
            return 1;
        }
    }

    public class Translations : AddInComponent
    {
        public virtual uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
        {
            return 1;
        }

        public virtual uint GetTranslateData(CPAITranslateData transdata)
        {
            return 1;
        }

        public virtual uint LookupTerminology(string str, int lang1, int lang2)
        {
            return 1;
        }

        public virtual uint StoreTerminology(string src, string trn, int lang1, int lang2)
        {
            return 1;
        }

        /// <summary>
        /// The export maps true to 0 and false to 1.
        /// </summary>
        public virtual bool GetTransConnection(int inx, CPAITransConnection connection)
        {
            return false;
        }

        /// <summary>
        /// There is no result: the export answers 0 whenever this returns without throwing.
        /// </summary>
        public virtual void ActivateTransConnection(string id, TranslationType type, bool activate)
        {
        }

        public virtual uint GetTerminology(string str, CPAITranslations trans, long cookie)
        {
            return 1;
        }

        public virtual uint GetSyncTerminology(string str, CPAITranslations trans)
        {
            return 1;
        }

        public virtual uint SearchTerminology(string term, CPAITranslations trans)
        {
            return 1;
        }

        public virtual uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
        {
            return 1;
        }

        public virtual uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat)
        {
            return 1;
        }
    }

    public class Spelling : AddInComponent
    {
        public virtual uint GetSpellCheckData(int langid, CPAISpellCheckData spellcheckdata)
        {
            return 1;
        }

        public virtual IPAINetSpellCheck GetSpellChecker()
        {
            return null;
        }
    }

    public class Segmentation : AddInComponent
    {
        /// <summary>
        /// langid comes from the host as a 16-bit value. Null makes the export answer 1.
        /// </summary>
        public virtual IPAINetSegmenter GetSegmenter(int langid)
        {
            return null;
        }
    }

    public class Events : AddInComponent
    {
        public virtual uint OnProjectEvent(PassoloEvent nEvent, CPAIProject project)
        {
            return 1;
        }

        public virtual uint OnTokenEvent(PassoloEvent nEvent, CPAIProject project, CPAIToken token)
        {
            return 1;
        }
    }

    public class GlossaryTranslation : AddInComponent
    {
        public virtual IPAINetGlossaryTranslator GetGlossaryTranslator()
        {
            return null;
        }
    }
}

namespace Pass.Internal
{
    /// <summary>
    /// The form of the resource editor that the custom controls are measured against, the offset of its client
    /// area in the window and the offset of the editor.
    /// </summary>
    public static class GlobalGUIInfo
    {
        /// <summary>
        /// Replaced on every PAIFN_CreateCustomControls, which disposes the previous form first.
        /// CustomControls_GetCtrlRect reads it, so it must be set before any control rectangle is
        /// asked for.
        /// </summary>
        public static System.Windows.Forms.Form customEditor_Form;

        /// <summary>
        /// Offset of the client origin inside the window: the screen position of client (0,0) minus
        /// the window's desktop position. For example, a window at (100,200) whose client origin
        /// lies on screen at (108,231) gives (8,31).
        /// </summary>
        public static System.Drawing.Point pt_client_pos;

        /// <summary>
        /// Added together with pt_client_pos to a rectangle when CustomControls_GetCtrlRect gets
        /// flag 2.
        /// </summary>
        public static System.Drawing.Point pt_resedit_offset;
    }
}
