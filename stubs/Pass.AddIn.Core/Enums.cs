// Stands in for Passolo's add-in interface (Pass.AddIn.Core): the enums that the framework and the add-ins use.
// Members the files spell two ways are one value under both names. Enums that the files only cast
// (PassoloEvent, TranslationType, ...) carry the host's numbers and name no member.
using System;

namespace Pass.AddIn.Core
{
    public enum ATProperties
    {
        INIT_ADDINSPATH,
        INIT_ADDINSUSERPATH,
        INIT_USERNAME,
        INIT_ADDINDATAPATH
    }

    public enum ATLogType
    {
        atInfo = 0,
        atWarning = 1,
        atError = 2,
        LOG_ERROR = atError
    }

    public enum enmParsingTypes
    {
        ptCOUNT = 0,
        ptTOKENIZE = 1,
        Generate = 2,
        ParsingActionGenerate = Generate,
        RunFileCheck = 3,
        ParsingActionCheckStruct = RunFileCheck
    }

    public enum PassoloEvent
    {
    }

    public enum TranslationType
    {
    }

    public enum enmTagReasons
    {
    }

    public enum enmTagMode
    {
    }

    public enum SyncBundleMode
    {
    }

    public enum enmCtrlRectQueryType
    {
    }

    public enum enmCtrlEditFlags
    {
        ctrl_edit_default = 0
    }

    public enum UpdateCtrlFlags
    {
    }

    public enum enmExpSettingsReasons
    {
    }

    public enum LanguageCodeTypes
    {
        ltLocaleISO
    }

    public enum AddinType
    {
        atComponent
    }

    public enum enmPAIStyle
    {
        ipsDefault
    }

    [Flags]
    public enum ParserFlags
    {
        plfTEXTEXT = 1
    }

    public enum enmTokenProperties
    {
        Name,
        TokenKey = Name,
        Text,
        TokenCurrRef = Text,
        Description,
        TokenComment = Description,
        TemplateNumber,
        DP_CanContainCurlyPairs
    }

    public enum PropSelectionType
    {
        gpTokens,
        Source,
        Target,
        Translation = Target
    }

    public enum enmResourceProperties
    {
        IconIdx,
        IconStr,
        TypeIcon
    }

    public enum RESTypes
    {
        TokenL2
    }

    public enum CustFileProperty
    {
        SrcFile,
        SourceLanguage,
        TargetLanguage
    }

    public enum enmPathRule
    {
        TargetDefault
    }

    public enum enmPathBuilderReset
    {
        OnlyFileExtension
    }

    [Flags]
    public enum PropertyFlags
    {
        pfVOLATILE = 1
    }

    public enum PropertyTypeDefinitions
    {
        ptNUMBER
    }

    public enum ResourceDisplayType
    {
        rdtStandard
    }

    [Flags]
    public enum ResourceDisplayFlags
    {
        rdf2DView = 1,
        rdfHyperLink = 2
    }
}
