using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using DnTradosStudio.Contracts;
using DnTradosStudio.Tools;

namespace DnTradosStudio.Setup
{
	/// <summary>
	/// The add-in's setup: the language pairs of the settings file in the add-in's data folder.
	/// </summary>
	public class AddinSetup : IAddinSetup
	{
		public const string FileName = "TradosStudioSettings.xml";

		private readonly List<ISetupLanguagePair> _LanguagePairs = new List<ISetupLanguagePair>();

		/// <summary>Reads the settings file of the folder; no file gives no language pairs.</summary>
		public static AddinSetup Load(string folder)
		{
			AddinSetup addinSetup = new AddinSetup();
			string path = Path.Combine(folder, FileName);
			// No file gives an empty setup; a malformed file throws from XDocument.Load into
			// Initialize.
			if(File.Exists(path))
			{
				// Each LanguagePair under the root becomes one pair, in file order; pairs with the
				// same direction are all kept.
				foreach(XElement languagePair in XDocument.Load(path).Root.Elements("LanguagePair"))
					addinSetup._LanguagePairs.Add(new SetupLanguagePair(languagePair));
			}
			return addinSetup;
		}

		public int GetLanguagePairCount()
		{
			return _LanguagePairs.Count;
		}

		public ISetupLanguagePair GetLanguagePair(int index)
		{
			return _LanguagePairs[index];
		}

		internal static bool GetFlag(XElement element, string name, bool defaultValue)
		{
			// Casting to bool? gives null for a missing attribute, so the default applies; a value
			// other than true, false, 1 or 0 throws FormatException.
			return (bool?)element.Attribute(name) ?? defaultValue;
		}

		internal static T GetEnum<T>(XElement element, string name, T defaultValue)
		{
			XAttribute attribute = element.Attribute(name);
			// Enum.Parse ignores case and also accepts a numeric string; an unknown name throws
			// ArgumentException.
			return attribute == null ? defaultValue : (T)Enum.Parse(typeof(T), attribute.Value, true);
		}
	}

	/// <summary>
	/// &lt;LanguagePair source="en-US" target="de-DE" active="true"&gt; with &lt;Search&gt;, &lt;Update&gt; and &lt;TM&gt; elements.
	/// </summary>
	public class SetupLanguagePair : ISetupLanguagePair, ISetupTranslationMemories
	{
		private readonly string _LanguageDirection;
		private readonly bool _MatchesOnlyFromFirstTM;
		private readonly List<ISetupTranslationMemory> _TranslationMemories = new List<ISetupTranslationMemory>();

		public SetupLanguagePair(XElement languagePair)
		{
			// Both attributes are required, because new CultureInfo(null) throws. Going through
			// the LCIDs gives neutral cultures their region: "en" and "de" give "en-US>de-DE".
			_LanguageDirection = PTools.GetLanguageDirection(new CultureInfo((string)languagePair.Attribute("source")).LCID, new CultureInfo((string)languagePair.Attribute("target")).LCID);
			// A pair without an active attribute counts as active.
			Active = AddinSetup.GetFlag(languagePair, "active", true);

			// A missing Search or Update element acts as an empty one, so all of its defaults
			// apply.
			XElement search = languagePair.Element("Search") ?? new XElement("Search");
			Search = new SetupOptions(AddinSetup.GetFlag(search, "fuzzy", true));
			_MatchesOnlyFromFirstTM = AddinSetup.GetFlag(search, "firstTMOnly", false);

			Update = new SetupUpdate(languagePair.Element("Update") ?? new XElement("Update"));
			// The TMs keep the file's order.
			foreach(XElement tm in languagePair.Elements("TM"))
				_TranslationMemories.Add(new SetupTranslationMemory(tm));
		}

		public bool Active { get; private set; }

		public ISetupOptions Search { get; private set; }

		public ISetupUpdate Update { get; private set; }

		public ISetupTranslationMemories TranslationMemories
		{
			// The pair serves as its own TM list.
			get { return this; }
		}

		public bool IsMatchesOnlyFromFirstTM()
		{
			return _MatchesOnlyFromFirstTM;
		}

		public string GetLanguageDirection()
		{
			return _LanguageDirection;
		}

		public int GetTranslationMemoryCount()
		{
			return _TranslationMemories.Count;
		}

		public ISetupTranslationMemory GetTranslationMemory(int index)
		{
			return _TranslationMemories[index];
		}
	}

	/// <summary>
	/// &lt;Search fuzzy="true" firstTMOnly="false"/&gt;
	/// </summary>
	public class SetupOptions : ISetupOptions
	{
		public SetupOptions(bool searchFuzzyMatches)
		{
			SearchFuzzyMatches = searchFuzzyMatches;
		}

		public bool SearchFuzzyMatches { get; private set; }
	}

	/// <summary>
	/// &lt;Update user="Default|PassoloUser|WindowsUser" tm="..."&gt; with &lt;Field name="..." value="..."/&gt; elements.
	/// </summary>
	public class SetupUpdate : ISetupUpdate
	{
		private readonly List<XElement> _Fields;

		public SetupUpdate(XElement update)
		{
			UpdateUserType = AddinSetup.GetEnum(update, "user", PEUserType.Default);
			// Null when the setup names no TM to update.
			UpdateTMUri = (string)update.Attribute("tm");
			// The Field elements are collected once; name and value are read on each call and give
			// null where the attribute is missing.
			_Fields = new List<XElement>(update.Elements("Field"));
		}

		public PEUserType UpdateUserType { get; private set; }

		public string UpdateTMUri { get; private set; }

		public int GetFieldCount()
		{
			return _Fields.Count;
		}

		public string GetFieldName(int index)
		{
			return (string)_Fields[index].Attribute("name");
		}

		public string GetFieldValue(int index)
		{
			return (string)_Fields[index].Attribute("value");
		}
	}

	/// <summary>
	/// &lt;TM id="..." type="File|Server" name="..." path="..." server="..." penalty="0"
	/// pretranslate="true" fuzzy="true" concordance="true" update="true"/&gt;
	/// </summary>
	public class SetupTranslationMemory : ISetupTranslationMemory
	{
		public SetupTranslationMemory(XElement tm)
		{
			Type = AddinSetup.GetEnum(tm, "type", PETranslationMemoryType.File);
			// Path is read first because Id and Name fall back on it.
			Path = (string)tm.Attribute("path");
			// The empty default keeps GetServerInfo's dictionary lookup from getting a null key,
			// which throws.
			Server = (string)tm.Attribute("server") ?? string.Empty;
			// Example: server "main" and path "TMs/Legal" give the Id "main/TMs/Legal", the same
			// string GetConnectionString returns.
			Id = (string)tm.Attribute("id") ?? (Type == PETranslationMemoryType.File ? Path : Server + "/" + Path);
			Name = (string)tm.Attribute("name") ?? Path;
			// A missing penalty gives 0; a value that is not an integer throws FormatException.
			Penalty = (int?)tm.Attribute("penalty") ?? 0;
			// Every use flag defaults to true, so a TM element with only a path serves all four
			// uses.
			UseForPreTranslation = AddinSetup.GetFlag(tm, "pretranslate", true);
			UseForFuzzy = AddinSetup.GetFlag(tm, "fuzzy", true);
			UseForConcordance = AddinSetup.GetFlag(tm, "concordance", true);
			UseForUpdate = AddinSetup.GetFlag(tm, "update", true);
		}

		public PETranslationMemoryType Type { get; private set; }

		public string Id { get; private set; }

		public string Name { get; private set; }

		public string Path { get; private set; }

		public string Server { get; private set; }

		public int Penalty { get; private set; }

		public bool UseForPreTranslation { get; private set; }

		public bool UseForFuzzy { get; private set; }

		public bool UseForConcordance { get; private set; }

		public bool UseForUpdate { get; private set; }
	}
}
