namespace DnTradosStudio.Contracts
{
	public interface IAddinSetup
	{
		int GetLanguagePairCount();

		ISetupLanguagePair GetLanguagePair(int index);
	}

	public interface ISetupLanguagePair
	{
		bool Active { get; }

		ISetupOptions Search { get; }

		ISetupUpdate Update { get; }

		ISetupTranslationMemories TranslationMemories { get; }

		bool IsMatchesOnlyFromFirstTM();

		/// <summary>
		/// A key such as "en-US&gt;de-DE", built by PTools.GetLanguageDirection from the source and
		/// target cultures.
		/// </summary>
		string GetLanguageDirection();
	}

	/// <summary>The search options of a language pair.</summary>
	public interface ISetupOptions
	{
		bool SearchFuzzyMatches { get; }
	}

	public interface ISetupUpdate
	{
		PEUserType UpdateUserType { get; }

		/// <summary>Connection string of the TM that gets the fields.</summary>
		string UpdateTMUri { get; }

		int GetFieldCount();

		string GetFieldName(int index);

		string GetFieldValue(int index);
	}

	public interface ISetupTranslationMemories
	{
		int GetTranslationMemoryCount();

		ISetupTranslationMemory GetTranslationMemory(int index);
	}

	public interface ISetupTranslationMemory
	{
		PETranslationMemoryType Type { get; }

		/// <summary>
		/// Defaults to the path for a file TM and to server + "/" + path for a server TM.
		/// </summary>
		string Id { get; }

		string Name { get; }

		/// <summary>The TM file, or the TM's path on its server.</summary>
		string Path { get; }

		/// <summary>
		/// Empty when the setup gives none; SDLServerInfoList looks it up by name, ignoring case.
		/// </summary>
		string Server { get; }

		/// <summary>
		/// Zero when the setup gives none; TMSearchSettings applies a penalty as a provider
		/// penalty.
		/// </summary>
		int Penalty { get; }

		bool UseForPreTranslation { get; }

		bool UseForFuzzy { get; }

		bool UseForConcordance { get; }

		bool UseForUpdate { get; }
	}

	public interface ISDLTradosBaseTM
	{
		ISetupTranslationMemory SetupTM { get; }
	}

	public interface ISDLServerInfo
	{
		/// <summary>The server's URI; the TM replacement takes a local folder.</summary>
		string ServerUri { get; }
	}
}
