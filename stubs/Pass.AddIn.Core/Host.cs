// Stands in for Passolo's add-in interface (Pass.AddIn.Core): the application tools (properties, languages,
// log) and the translations list that a translation add-in fills, held in memory by the host.
using System.Collections.Generic;
using System.Globalization;

namespace Pass.AddIn.Core
{
    public class LogEntry
    {
        public ATLogType Type { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return (Type == ATLogType.atError ? "error" : Type == ATLogType.atWarning ? "warning" : "info") + ": " + Text;
        }
    }

    /// <summary>
    /// Passolo's application tools: its properties (add-in folders, user name...), the languages it knows
    /// (Passolo language ids, which are Windows LCIDs) and its log.
    /// </summary>
    public class CPAIApplicationTools : CPAIWrapperBase
    {
        public Dictionary<ATProperties, object> Properties => Obj<Dictionary<ATProperties, object>>();
        public List<int> Languages => Obj<List<int>>();
        public List<LogEntry> Log => Obj<List<LogEntry>>();
        public CPAIProject ActiveProject { get => Get<CPAIProject>(); set => Set(value); }

        public object GetProperty(ATProperties prop)
        {
            object value;
            return Properties.TryGetValue(prop, out value) ? value : null;
        }

        public void SetProperty(ATProperties prop, object value)
        {
            Properties[prop] = value;
        }

        public bool EnumLanguages(int inx, ref int lng)
        {
            if (inx < 0 || inx >= Languages.Count)
            {
                return false;
            }
            lng = Languages[inx];
            return true;
        }

        /// <summary>
        /// The language's code, e.g. "en-US" for 1033; empty where the language is unknown.
        /// </summary>
        public string GetLangCode(int lng, LanguageCodeTypes type)
        {
            try
            {
                return CultureInfo.GetCultureInfo(lng).Name;
            }
            catch (CultureNotFoundException)
            {
                return string.Empty;
            }
        }

        public void WriteLog(string text, ATLogType type)
        {
            Log.Add(new LogEntry { Type = type, Text = text });
        }

        /// <summary>
        /// The host's current project; null when none is open.
        /// </summary>
        public CPAIProject GetActiveProject()
        {
            return ActiveProject;
        }
    }

    public class TranslationMatch
    {
        public string Translation { get; set; }
        public string Source { get; set; }
        public int MatchRate { get; set; }
        public string Origin { get; set; }

        public override string ToString()
        {
            return MatchRate + "% " + Source + " -> " + Translation + " (" + Origin + ")";
        }
    }

    /// <summary>
    /// A request for translations: the languages, whether it is a pre-translation, and the matches the add-in adds
    /// (at most Capacity where that is set).
    /// </summary>
    public class CPAITranslations : CPAIWrapperBase
    {
        public int SourceLanguage { get => Get<int>(); set => Set(value); }
        public int TargetLanguage { get => Get<int>(); set => Set(value); }
        public bool IsPretranslation { get => Get<bool>(); set => Set(value); }
        public int Capacity { get => Get<int>(); set => Set(value); }
        public List<TranslationMatch> Matches => Obj<List<TranslationMatch>>();

        public bool IsFull
        {
            get { return Capacity > 0 && Matches.Count >= Capacity; }
        }

        /// <summary>
        /// Adds a match; 1 where the list is full and the match was not taken, else 0.
        /// </summary>
        public int AddTranslation(string translation, string source, int matchRate, string origin)
        {
            if (IsFull)
            {
                return 1;
            }
            Matches.Add(new TranslationMatch { Translation = translation, Source = source, MatchRate = matchRate, Origin = origin });
            return 0;
        }
    }
}
