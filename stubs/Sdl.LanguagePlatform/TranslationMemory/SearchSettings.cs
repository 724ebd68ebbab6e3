// Stand-in for Trados Studio's Sdl.LanguagePlatform.TranslationMemory search classes
// (SearchMode, SearchSettings, SearchResults, SearchResult, ScoringResult).
using System.Collections.Generic;

namespace Sdl.LanguagePlatform.TranslationMemory
{
	public enum SearchMode
	{
		ExactSearch,
		NormalSearch,
		ConcordanceSearch
	}

	public enum PenaltyType
	{
		ProviderPenalty
	}

	public class SearchSettings
	{
		private readonly Dictionary<PenaltyType, int> _Penalties = new Dictionary<PenaltyType, int>();

		public SearchMode Mode { get; set; }

		public int MinScore { get; set; }

		public int MaxResults { get; set; }

		public void AddPenalty(PenaltyType type, int malus)
		{
			_Penalties[type] = malus;
		}

		public int GetTotalPenalty()
		{
			int total = 0;
			foreach(int malus in _Penalties.Values)
				total += malus;
			return total;
		}
	}

	public class ScoringResult
	{
		public int Match { get; set; }
	}

	public class SearchResult
	{
		public TranslationUnit MemoryTranslationUnit { get; set; }

		public ScoringResult ScoringResult { get; set; }
	}

	public class SearchResults
	{
		public SearchResults()
		{
			Results = new List<SearchResult>();
		}

		public List<SearchResult> Results { get; private set; }
	}
}
