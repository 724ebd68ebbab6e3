/*
 * Keeps one language pair object per language direction and routes each request to it. Setup is
 * read once into memory wrappers. File memories are created fresh for each entry. Server memories
 * are built from a lazily loaded server list and cached by setup id, so pairs naming the same
 * server memory share one underlying object. A request builds a direction key from its source and
 * target languages. It is dropped when no pair is registered for that key or the pair is inactive.
 */
using System;
using System.Collections.Generic;
using DnTradosStudio.Tools;
using DnTradosStudio.Contracts;
using DnTradosStudio.Data;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// Summary description for TradosStudioLanguagePairs.
	/// </summary>
	public class TradosStudioLanguagePairs
	{
		private ITranslationsCallback _TransCallback;
		/// <summary>
		/// Cache of server memories keyed by setup id; file memories are never stored here.
		/// </summary>
		private SyncDictionary<string, ISDLTradosBaseTM> _TranslationMemories;
		/// <summary>
		/// Keyed by the direction string from setup; lookups rebuild the key from language codes,
		/// so both must produce identical strings.
		/// </summary>
		private SyncDictionary<string, TradosStudioLanguagePair> _LanguagePairs;
		private SDLServerInfoList _SDLServerInfoList;

		public TradosStudioLanguagePairs(ITranslationsCallback transCallback)
		{
			_TransCallback = transCallback;
			_TranslationMemories = new SyncDictionary<string,ISDLTradosBaseTM>();
			_LanguagePairs = new SyncDictionary<string,TradosStudioLanguagePair>();
		}

		private void InitializeSetupOptions(ISetupOptions options)
		{
		}

		/// <summary>
		/// Returns null when a server memory has no matching server info, and the caller then skips
		/// that entry.
		/// </summary>
		private ISDLTradosBaseTM GetSDLTradosStudioTM(ISetupTranslationMemory setupTransMemory)
		{
			if(setupTransMemory.Type == PETranslationMemoryType.File)
				return new SDLTradosFileTM(setupTransMemory);

			// The server list is loaded from the add-in data folder on the first server memory
			// only.
			if(_SDLServerInfoList == null)
			{
				_SDLServerInfoList = new SDLServerInfoList();
				_SDLServerInfoList.Load(AddInComponent.AddinDataPath);
			}

			ISDLTradosBaseTM sdlTradosTM = null; 
			if(_TranslationMemories.TryGetValue(setupTransMemory.Id, out sdlTradosTM ) == false)
			{
				ISDLServerInfo sdlServerInfo = _SDLServerInfoList.GetServerInfo(setupTransMemory);
				if(sdlServerInfo!=null)
				{
					sdlTradosTM = new SDLTradosServerTM(setupTransMemory, sdlServerInfo);
					_TranslationMemories.Add(setupTransMemory.Id, sdlTradosTM);
				}
			}
			return sdlTradosTM;
		}

		public void InitializeLanguagePairs(IAddinSetup addinSetup)
		{
			int numLangPairs = addinSetup.GetLanguagePairCount();
			for(int i=0; i<numLangPairs; i++)
			{
				ISetupLanguagePair setupLangPair = addinSetup.GetLanguagePair(i);

				int numTransMemories = setupLangPair.TranslationMemories.GetTranslationMemoryCount();
				
				// Directions with no configured memories get no pair, so their requests are
				// ignored. A direction whose memories all failed to resolve still gets a pair with
				// an empty list.
				if(numTransMemories > 0)
				{
					List<TradosStudioTM> tmList = new List<TradosStudioTM>(numTransMemories);
					for(int j=0; j<numTransMemories; j++)
					{
						ISetupTranslationMemory setupTransMemory = setupLangPair.TranslationMemories.GetTranslationMemory(j);
						
						ISDLTradosBaseTM sdlTradosTM = GetSDLTradosStudioTM(setupTransMemory); 

						if(sdlTradosTM != null)
						{
							// Each pair gets its own wrapper even when the underlying server
							// memory object is shared.
							tmList.Add(new TradosStudioTM(sdlTradosTM, _TransCallback));
						}
					}

					TradosStudioLanguagePair tmLangPair = new TradosStudioLanguagePair(setupLangPair, tmList, _TransCallback);
					_LanguagePairs.Add(setupLangPair.GetLanguageDirection(), tmLangPair);
				}
			}
		}

		public int GetLanguagePairCount()
		{
			return _LanguagePairs.Count;
		}

		private TradosStudioLanguagePair GetTradosStudioLangPair(string key)
		{
			// Stays null when the key is missing, which callers treat as no pair.
			TradosStudioLanguagePair tradosStudioLanguagePair = null;
			if(_LanguagePairs.ContainsKey(key))
			{
				_LanguagePairs.TryGetValue(key, out tradosStudioLanguagePair);       
			}
			return tradosStudioLanguagePair;
		}

		private string GetLanguageDirection(int srcLCID, int trgLCID)
		{
			return PTools.GetLanguageDirection(srcLCID, trgLCID);
		}

		public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
		{
			string languageDirection = GetLanguageDirection(reqData.SourceLanguage, reqData.TargetLanguage);
			TradosStudioLanguagePair tmLangPair = GetTradosStudioLangPair(languageDirection);
			if((tmLangPair!=null) && tmLangPair.IsLanguagePairActive())
			{
				tmLangPair.AutoTranslate(reqData, transCallback);
			}
		}

		public void Translate(ITranslationReqData reqData)
		{
			string languageDirection = GetLanguageDirection(reqData.SourceLanguage, reqData.TargetLanguage);
			TradosStudioLanguagePair tmLangPair = GetTradosStudioLangPair(languageDirection);
			if((tmLangPair!=null) && tmLangPair.IsLanguagePairActive())
			{
				tmLangPair.Translate(reqData);
			}
		}

		public void GetConcordances(ITranslationReqData reqData)
		{
			string languageDirection = GetLanguageDirection(reqData.SourceLanguage, reqData.TargetLanguage);
			TradosStudioLanguagePair tmLangPair = GetTradosStudioLangPair(languageDirection);
			if((tmLangPair!=null) && tmLangPair.IsLanguagePairActive())
			{
				tmLangPair.GetConcordances(reqData);
			}
		}

		public void StoreTranslation(ITranslationStoreData storeData)
		{
			string languageDirection = GetLanguageDirection(storeData.SourceLanguage, storeData.TargetLanguage);
			TradosStudioLanguagePair tmLangPair = GetTradosStudioLangPair(languageDirection);
			if((tmLangPair!=null) && tmLangPair.IsLanguagePairActive())
			{
				tmLangPair.StoreTranslation(storeData);
			}
		}

		/// <summary>
		/// Closes the memories of every pair and then empties the map.
		/// </summary>
		public void FreeLanguagePairList()
		{
			foreach(TradosStudioLanguagePair tmLangPair in _LanguagePairs.Values)
			{
				tmLangPair.FreeLanguagePair();
			}
			_LanguagePairs.Clear();
		}


	}
}
