// Stands in for Passolo's add-in interface (Pass.AddIn.Core): the IPAINet* interfaces that an add-in's
// objects implement and the framework (Module1) calls, with the methods Module1 calls.
using System;
using System.Drawing;

namespace Pass.AddIn.Core
{
    public interface IPAINetCustomControls
    {
        int GetEditFlags(int inx, ref enmCtrlEditFlags flags);
        int UpdateCtrl(int inx, UpdateCtrlFlags flags);
        int GetInfoData(ref CPAICCInfo info);
        int OnSelChange(CPAITokenSelection selection, ref bool redrawRequired);
        int UpdateVisibility();
        void OnWindowMessage(int msg, IntPtr lParam, IntPtr wParam, ref bool cancel);
        int IsRightToLeft(int inx, ref bool rightToLeft);
        int OnTextInput(CPAITokenSelection selection, string text);
        int OnFilterToken(int inx, ref bool display);
        void FlushData();
        void OnClose();
        int MapDialogRect(ref Rectangle rect, bool dluToPixels);
        int GetCtrlRect(int inx, ref Rectangle rect, enmCtrlRectQueryType type);
    }

    public interface IPAINetCustomEditor
    {
        int GetInfoData(ref CPAICEInfo info);
        Size GetSize();
        unsafe int Paint(void* dc);
        void OnWindowMessage(int msg, IntPtr lParam, IntPtr wParam, ref bool cancel);
        int OnSelChange(CPAITokenSelection selection, ref bool redrawRequired);
        int OnSize(Size size);
        int UpdateCtrl(int inx, UpdateCtrlFlags flags);
        int OnTextInput(CPAITokenSelection selection, string text);
        int OnFilterToken(int inx, ref bool display);
        void FlushData();
        void OnClose();
    }

    public interface IPAINetExportWriter
    {
        void Open(string filename);
        void Write(string filename, CPAIStringList stringList, CPAIExportOptions options);
        void Close(string filename);
    }

    public interface IPAINetExtProject
    {
        int Connect(CPAIProject project);
        int GetInfo(CPAIExtProject info);
        int OpenFiles(string fileId, bool checkOut, string targetFolder, int cookie);
        int Close();
        int StoreFiles(string fileId, bool checkIn, string folder, int cookie);
        int CheckInFile(string fileId);
    }

    public interface IPAINetGlossaryTranslator
    {
        int Initialize();
        int Destroy();
        int GetIndexState(DateTime timeStamp, CPAIGlossary glossary, CPAIProject project);
        int CreateGlossaryIndex(CPAIGlossary glossary, CPAIProject project);
        int CreateProjectIndex(string csvPath, CPAIProject project);
        int CloseGlossary(CPAIGlossary glossary, CPAIProject project);
        int TranslateFromGlossary(CPAIGlossary glossary, CPAIProject project, string text, int minMatch, CPAITranslations translations);
        int TranslateFromProject(CPAIProject project, string text, int minMatch, CPAITranslations translations);
        int OnAddGlossary(CPAIGlossary glossary, CPAIProject project);
        int OnRemoveGlossary(CPAIGlossary glossary, CPAIProject project);
        int OnManageGlossaries();
        int StoreTranslation(CPAIGlossary glossary, CPAIProject project, string source, string translation, int sourceLanguage, int targetLanguage, int category);
    }

    public interface IPAINetSegmenter
    {
        int MakeSegments(CPAIToken token, enmParsingTypes action, CPAITokenSegments segments);
    }

    public interface IPAINetSpellCheck
    {
        int SetLanguage(int langId, uint codePage);
        int SetCustomDictionaries(string[] paths);
        int CheckSpelling(string word, uint flags, CPAISpellCheckResult result);
        int CheckWithDialog(string text, CPAISpellCheckResult result);
    }

    public interface IPAINetStandardResourceInfo
    {
        int GetType();
        int GetData(ref string filePath, ref bool temporary);
        int GetTokenTextPosition(CPAIToken token, ref int line, ref int col, ref int len);
        int Destroy();
    }
}
