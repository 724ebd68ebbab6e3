using DnTradosStudio.Contracts;
using Sdl.LanguagePlatform.TranslationMemory;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// The Trados Studio search settings of a language pair, set for each search and each TM.
	/// </summary>
	public class TMSearchSettings
	{
		private ISetupOptions _SearchOptions;

		public TMSearchSettings(ISetupLanguagePair setupLangPair)
		{
			_SearchOptions = setupLangPair.Search;
			// One SearchSettings object is reused, so each search must call ApplySearchOptions
			// again.
			Settings = new SearchSettings();
		}

		public SearchSettings Settings { get; private set; }

		public void ApplySearchOptions(PESearchType searchType, ITranslationReqData reqData)
		{
			switch(searchType)
			{
				case PESearchType.Concordance:
					Settings.Mode = SearchMode.ConcordanceSearch;
					break;
				case PESearchType.FuzzyMatch:
					// With fuzzy search turned off in the setup, fuzzy requests get only exact
					// matches.
					Settings.Mode = _SearchOptions.SearchFuzzyMatches ? SearchMode.NormalSearch : SearchMode.ExactSearch;
					break;
				// Pre-translation and update use a normal search.
				default:
					Settings.Mode = SearchMode.NormalSearch;
					break;
			}
			Settings.MinScore = reqData.MinimumMatch;
			Settings.MaxResults = reqData.MaximumCount;
		}

		public void ApplyProviderPenalty(int penalty)
		{
			// The penalty goes into the shared settings as a provider penalty.
			Settings.AddPenalty(PenaltyType.ProviderPenalty, penalty);
		}
	}
}
