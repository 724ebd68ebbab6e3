/*
 * Base class for the format-specific parsers that ParserComponent gets from ParserFactory.
 * InitializeParser must run before ParseFile. It stores the inputs and builds ProjectSettings from
 * the static AddInComponent.Addin, so AddInComponent.Initialize must already have run.
 */
using PeldeZo.Components;
using PeldeZo.Setup;
using Pass.AddIn.Core;

namespace PeldeZo.Parsers
{
    abstract class FileParser
    {
        protected string SourceFile;
        protected enmParsingTypes Action;
        protected CPAICustomFile CustomFile;
        protected ProjectSettings ProjectSettings;

        internal abstract bool IsFileStructureOk { get; }
        public virtual void InitializeParser(string sourcefile, enmParsingTypes action, CPAICustomFile customFile)
        {
            SourceFile = sourcefile;
            Action = action;
            CustomFile = customFile;
            ProjectSettings = new ProjectSettings(AddInComponent.Addin, customFile.GetProject());
        }

        internal abstract void ParseFile();
    }
}
