using System;
using System.Collections.Generic;
using DnTradosStudio.Contracts;
using DnTradosStudio.Tagging;
using DnTradosStudio.Tools;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// Reaches one Trados Studio translation memory through the Trados Studio TM API.
	/// </summary>
	public class SDLTradosTMAccess
	{
		private ISDLTradosBaseTM _SDLTradosTM;
		private ITranslationMemoryLanguageDirection _LanguageDirection;

		public SDLTradosTMAccess(ISDLTradosBaseTM sdlTradosTM)
		{
			_SDLTradosTM = sdlTradosTM;
		}

		/// <summary>Opens the TM; throws when it cannot be opened.</summary>
		public bool OpenTM()
		{
			string tmPath = _SDLTradosTM.SetupTM.Path;
			// Anything that is not a server TM is opened as a file.
			SDLTradosServerTM serverTM = _SDLTradosTM as SDLTradosServerTM;
			if(serverTM == null)
			{
				_LanguageDirection = new FileBasedTranslationMemory(tmPath).LanguageDirection;
			}
			else
			{
				// The URI comes from the servers file, and Path is the TM's path on that server.
				TranslationProviderServer server = new TranslationProviderServer(new Uri(serverTM.ServerInfo.ServerUri));
				_LanguageDirection = server.GetTranslationMemory(tmPath).LanguageDirection;
			}
			// Returns true or throws; it never returns false.
			return true;
		}

		public void CloseTM()
		{
			// After closing, the searches and StoreTranslation throw until OpenTM runs again.
			_LanguageDirection = null;
		}

		public List<ITMCandidate> GetAutoTranslationCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler)
		{
			return GetMatchingCandidates(searchSettings, searchTagHandler);
		}

		public List<ITMCandidate> GetMatchingCandidates(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler)
		{
			// The tag handler must already have built the search segment from the request's
			// string.
			return GetCandidates(_LanguageDirection.SearchSegment(searchSettings.Settings, searchTagHandler.SearchSegment));
		}

		public List<ITMCandidate> GetConcordanceCandidates(TMSearchSettings searchSettings, string sourceString)
		{
			// A concordance search takes the plain text, so no segment is built for it.
			return GetCandidates(_LanguageDirection.SearchText(searchSettings.Settings, sourceString));
		}

		private static List<ITMCandidate> GetCandidates(SearchResults searchResults)
		{
			// The candidates keep the order of the search results.
			List<ITMCandidate> candidates = new List<ITMCandidate>(searchResults.Results.Count);
			foreach(SearchResult result in searchResults.Results)
			{
				TranslationUnit tu = result.MemoryTranslationUnit;
				// Tags are dropped, and both sides come back as plain text.
				candidates.Add(new TMCandidate(tu.SourceSegment.ToPlain(), tu.TargetSegment.ToPlain(), result.ScoringResult.Match));
			}
			return candidates;
		}

		public TMImportResult StoreTranslation(TMImportSettings importSettings, ITranslationStoreData storeData)
		{
			// Each side is built in its own language, with the region added, in the same way as
			// the language-pair keys.
			TranslationUnit tu = new TranslationUnit(CreateSegment(storeData.SourceString, storeData.SourceLanguage), CreateSegment(storeData.TargetString, storeData.TargetLanguage));
			// Both the creation user and the change user are the store data's user name.
			tu.SystemFields.CreationUser = storeData.UserName;
			tu.SystemFields.ChangeUser = storeData.UserName;
			return new TMImportResult(_LanguageDirection.AddTranslationUnit(tu, importSettings.Settings));
		}

		/// <summary>
		/// A new handler for each segment keeps the source and the target from sharing one.
		/// </summary>
		private static Segment CreateSegment(string ptxText, int language)
		{
			SearchTagHandler tagHandler = new SearchTagHandler();
			tagHandler.CreateSegmentFromPTX(ptxText, PTools.GetLanguageWithRegionCode(language));
			return tagHandler.SearchSegment;
		}

		private class TMCandidate : ITMCandidate
		{
			public TMCandidate(string sourceString, string targetString, int matchRate)
			{
				SourceString = sourceString;
				TargetString = targetString;
				MatchRate = matchRate;
			}

			public string SourceString { get; private set; }

			public string TargetString { get; private set; }

			public int MatchRate { get; private set; }
		}
	}
}
