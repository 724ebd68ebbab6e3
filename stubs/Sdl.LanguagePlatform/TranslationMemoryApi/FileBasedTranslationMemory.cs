// Stand-in for Trados Studio's Sdl.LanguagePlatform.TranslationMemoryApi file-based TM
// (FileBasedTranslationMemory, ITranslationMemoryLanguageDirection): the translation units of
// one language direction kept in an XML file, fuzzy matches scored 0-100 from the edit
// distance, concordances found by words, units added or overwritten.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Sdl.LanguagePlatform.TranslationMemory;
using Action = Sdl.LanguagePlatform.TranslationMemory.Action;

namespace Sdl.LanguagePlatform.TranslationMemoryApi
{
	public interface ITranslationMemoryLanguageDirection
	{
		SearchResults SearchSegment(SearchSettings settings, Segment segment);

		SearchResults SearchText(SearchSettings settings, string segment);

		ImportResult AddTranslationUnit(TranslationUnit translationUnit, ImportSettings settings);
	}

	/// <summary>
	/// The file: &lt;tm source="en-US" target="de-DE"&gt; with &lt;tu created="" changed=""&gt;
	/// elements holding &lt;source&gt;, &lt;target&gt; and &lt;field name=""&gt; elements.
	/// </summary>
	public class FileBasedTranslationMemory : ITranslationMemoryLanguageDirection
	{
		private readonly object _Lock = new object();
		private readonly string _FilePath;
		private readonly CultureInfo _SourceLanguage;
		private readonly CultureInfo _TargetLanguage;
		private readonly List<TranslationUnit> _Units = new List<TranslationUnit>();

		public FileBasedTranslationMemory(string tmPath)
		{
			_FilePath = tmPath;
			// The stub reads its units from a plain XML file, while the library class opens a
			// file-based .sdltm translation memory database.
			XElement root = XDocument.Load(tmPath).Root;
			_SourceLanguage = new CultureInfo((string)root.Attribute("source"));
			_TargetLanguage = new CultureInfo((string)root.Attribute("target"));
			foreach(XElement tuElement in root.Elements("tu"))
			{
				TranslationUnit tu = new TranslationUnit(NewSegment(_SourceLanguage, (string)tuElement.Element("source")), NewSegment(_TargetLanguage, (string)tuElement.Element("target")));
				tu.SystemFields.CreationUser = (string)tuElement.Attribute("created");
				tu.SystemFields.ChangeUser = (string)tuElement.Attribute("changed");
				foreach(XElement field in tuElement.Elements("field"))
					tu.FieldValues[(string)field.Attribute("name")] = field.Value;
				_Units.Add(tu);
			}
		}

		public ITranslationMemoryLanguageDirection LanguageDirection
		{
			get { return this; }
		}

		private static Segment NewSegment(CultureInfo culture, string text)
		{
			Segment segment = new Segment(culture);
			segment.Add(text);
			return segment;
		}

		public SearchResults SearchSegment(SearchSettings settings, Segment segment)
		{
			string text = segment.ToPlain();
			return Search(settings, delegate(string source) { return ScoreEditDistance(text, source); });
		}

		/// <summary>Concordance search: the share of the text's words found in a unit's source.</summary>
		public SearchResults SearchText(SearchSettings settings, string segment)
		{
			List<string> words = GetWords(segment);
			return Search(settings, delegate(string source) { return ScoreWords(words, source); });
		}

		private SearchResults Search(SearchSettings settings, Func<string, int> score)
		{
			SearchResults results = new SearchResults();
			int penalty = settings.GetTotalPenalty();
			lock(_Lock)
			{
				foreach(TranslationUnit tu in _Units)
				{
					int match = score(tu.SourceSegment.ToPlain());
					if(match == 0 || (settings.Mode == SearchMode.ExactSearch && match < 100))
						continue;

					match = Math.Max(0, match - penalty);
					if(match >= settings.MinScore)
						results.Results.Add(new SearchResult { MemoryTranslationUnit = tu, ScoringResult = new ScoringResult { Match = match } });
				}
			}
			results.Results.Sort(delegate(SearchResult a, SearchResult b) { return b.ScoringResult.Match.CompareTo(a.ScoringResult.Match); });
			if(results.Results.Count > settings.MaxResults)
				results.Results.RemoveRange(settings.MaxResults, results.Results.Count - settings.MaxResults);
			return results;
		}

		private static int ScoreEditDistance(string text, string source)
		{
			int length = Math.Max(text.Length, source.Length);
			if(length == 0)
				return 100;

			int[] previous = new int[source.Length + 1];
			int[] current = new int[source.Length + 1];
			for(int j = 0; j <= source.Length; j++)
				previous[j] = j;

			for(int i = 1; i <= text.Length; i++)
			{
				current[0] = i;
				for(int j = 1; j <= source.Length; j++)
				{
					int cost = text[i - 1] == source[j - 1] ? 0 : 1;
					current[j] = Math.Min(Math.Min(previous[j] + 1, current[j - 1] + 1), previous[j - 1] + cost);
				}
				int[] swap = previous;
				previous = current;
				current = swap;
			}
			return (int)Math.Floor(100.0 * (length - previous[source.Length]) / length);
		}

		private static int ScoreWords(List<string> words, string source)
		{
			if(words.Count == 0)
				return 0;

			HashSet<string> sourceWords = new HashSet<string>(GetWords(source), StringComparer.OrdinalIgnoreCase);
			int found = 0;
			foreach(string word in words)
			{
				if(sourceWords.Contains(word))
					found++;
			}
			return 100 * found / words.Count;
		}

		private static List<string> GetWords(string text)
		{
			List<string> words = new List<string>();
			foreach(Match match in Regex.Matches(text, @"\w+"))
				words.Add(match.Value);
			return words;
		}

		/// <summary>Adds the unit, or overwrites the unit with the same source text.</summary>
		public ImportResult AddTranslationUnit(TranslationUnit translationUnit, ImportSettings settings)
		{
			if(translationUnit.SourceSegment.Culture.Name != _SourceLanguage.Name)
				return new ImportResult(Action.Error, ErrorCode.SourceLanguageIncompatibleWithTM);
			if(translationUnit.TargetSegment.Culture.Name != _TargetLanguage.Name)
				return new ImportResult(Action.Error, ErrorCode.TargetLanguageIncompatibleWithTM);

			foreach(KeyValuePair<string, string> field in settings.ProjectSettings)
				translationUnit.FieldValues[field.Key] = field.Value;

			lock(_Lock)
			{
				Action action = Action.Add;
				// A unit with the same plain source text is always overwritten here, whatever the
				// import settings ask; the library's AddTranslationUnit follows
				// ImportSettings.ExistingTUsUpdateMode to choose between adding, overwriting,
				// merging or leaving existing units unchanged.
				int index = _Units.FindIndex(delegate(TranslationUnit tu) { return tu.SourceSegment.ToPlain() == translationUnit.SourceSegment.ToPlain(); });
				if(index >= 0)
				{
					translationUnit.SystemFields.CreationUser = _Units[index].SystemFields.CreationUser;
					_Units[index] = translationUnit;
					action = Action.Overwrite;
				}
				else
				{
					_Units.Add(translationUnit);
				}
				Save();
				return new ImportResult(action, ErrorCode.OK);
			}
		}

		private void Save()
		{
			XElement root = new XElement("tm", new XAttribute("source", _SourceLanguage.Name), new XAttribute("target", _TargetLanguage.Name));
			foreach(TranslationUnit tu in _Units)
			{
				XElement tuElement = new XElement("tu",
					new XAttribute("created", tu.SystemFields.CreationUser ?? string.Empty),
					new XAttribute("changed", tu.SystemFields.ChangeUser ?? string.Empty),
					new XElement("source", tu.SourceSegment.ToPlain()),
					new XElement("target", tu.TargetSegment.ToPlain()));
				foreach(KeyValuePair<string, string> field in tu.FieldValues)
					tuElement.Add(new XElement("field", new XAttribute("name", field.Key), field.Value));
				root.Add(tuElement);
			}
			root.Save(_FilePath);
		}
	}
}
