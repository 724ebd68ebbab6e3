/*
 * Runs searches and updates for one language direction across an ordered list of memories. Each
 * operation returns early on an empty list. Each search first creates shared search settings once
 * and applies the request's options. It then walks the memories in order and skips any that are
 * inactive, invalid or not enabled for that operation. The provider penalty is applied to the
 * shared settings before each memory is searched. Fuzzy and concordance searches can stop after
 * the first memory that yields a match.
 */
using System;
using System.Collections.Generic;
using DnTradosStudio.Contracts;
using DnTradosStudio.Data;
using DnTradosStudio.Tagging;
using DnTradosStudio.Tools;
using System.Security.Principal;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// Summary description for TradosStudioLanguagePair.
	/// </summary>
	public class TradosStudioLanguagePair
	{
		/// <summary>
		/// Filled on the first store and reused for every later one, so the user type setting is
		/// read only once.
		/// </summary>
		private string _updateUser = string.Empty; //cached user...

		private ISetupLanguagePair _SetupLanguagePair;
		private ITranslationsCallback _TransCallback;
		private List<TradosStudioTM> _TMList;
		private TMSearchSettings _SearchSettings;

		public TradosStudioLanguagePair(ISetupLanguagePair setupLangPair,List<TradosStudioTM> tmList, ITranslationsCallback callback)
		{
			_SetupLanguagePair = setupLangPair;
			_TMList = tmList;
			_TransCallback = callback;
		}

		/// <summary>
		/// Closes each memory and empties the list; afterwards every operation returns early
		/// because the count is zero.
		/// </summary>
		public void FreeLanguagePair()
		{
			foreach(TradosStudioTM tradosStudioTM in _TMList)
			{
				tradosStudioTM.CloseTM();
			}
			_TMList.Clear();
		}

		public bool IsLanguagePairActive()
		{
			return _SetupLanguagePair.Active;
		}

		private int GetTradosTMCount()
		{
			return _TMList == null ? 0 : _TMList.Count;
		}


		/// <summary>
		/// The handler is built only while still null, so one handler parsed from the source string
		/// serves every memory in the same call, and nothing is parsed if no memory qualifies.
		/// </summary>
		private void HandleTag(ITranslationReqData reqData, ref ISearchTagHandler searchTagHandler)
		{
			if(searchTagHandler != null)
				return;

			searchTagHandler = new SearchTagHandler();		// create always a new tag handler!

			searchTagHandler.CreateSegmentFromPTX(reqData.SourceString, PTools.GetLanguageWithRegionCode(reqData.SourceLanguage));
		}

		/// <summary>
		/// Creates the settings once; if construction throws, the error is logged, the field stays
		/// null and the next call tries again.
		/// </summary>
		private bool InitSearchSettings()
		{
			bool retVal = true;
			try
			{
				if(_SearchSettings != null)
					return retVal;

				_SearchSettings = new TMSearchSettings(_SetupLanguagePair);
			}
			catch (Exception ex)
			{
				_TransCallback.WriteLog("TradosStudio : " + ex.Message, PEMsgLogType.LogError);
				retVal = false;
			}
			return retVal;
		}

		public void AutoTranslate(ITranslationReqData reqData, IAutoTranslationCallback transCallback)
		{
			if(GetTradosTMCount() == 0)
				return;

			if(InitSearchSettings() == false)
				return;

			_SearchSettings.ApplySearchOptions(PESearchType.PreTranslate, reqData);
			ISearchTagHandler searchTagHandler = null;

			foreach(TradosStudioTM tmEntry in _TMList)
			{
				if( (tmEntry.IsActiveTM()) && (tmEntry.IsValidTM()) && (tmEntry.IsForPreTranslation()) )
				{
					HandleTag(reqData, ref searchTagHandler);

					// The penalty goes into the shared settings per memory, so it must come after
					// the options and before each search.
					_SearchSettings.ApplyProviderPenalty(tmEntry.GetPenalty());

					tmEntry.AutoTranslate(_SearchSettings, searchTagHandler, reqData, transCallback);
				}
			}
		}
		public void Translate(ITranslationReqData reqData)
		{
			if(GetTradosTMCount() == 0)
				return;

			if(InitSearchSettings() == false)
				return;

			bool searchFuzzyMatches = _SetupLanguagePair.Search.SearchFuzzyMatches;

			_SearchSettings.ApplySearchOptions(PESearchType.FuzzyMatch, reqData);
			ISearchTagHandler searchTagHandler = null;

			foreach(TradosStudioTM tmEntry in _TMList)
			{
				if( (tmEntry.IsActiveTM()) && (tmEntry.IsValidTM()) && (tmEntry.IsForFuzzyTranslation()) )
				{

					HandleTag(reqData, ref searchTagHandler);

					_SearchSettings.ApplyProviderPenalty(tmEntry.GetPenalty());

					bool foundMatch = tmEntry.Translate(_SearchSettings, searchTagHandler, reqData);
					// With the first-memory-only option, a memory that sent at least one candidate
					// ends the loop; otherwise every qualifying memory is searched.
					if(foundMatch && _SetupLanguagePair.IsMatchesOnlyFromFirstTM())  // we have only the best tm matches?
						break;												   // yes - No translation needed from next tm
				}
			}

		}

		public void GetConcordances(ITranslationReqData reqData)
		{
			if(GetTradosTMCount() == 0)
				return;

			if(InitSearchSettings() == false)
				return;

			// Concordance needs no tag handler; each memory searches the plain source string.
			_SearchSettings.ApplySearchOptions(PESearchType.Concordance, reqData);

			foreach(TradosStudioTM tmEntry in _TMList)
			{
				if( (tmEntry.IsActiveTM()) && (tmEntry.IsValidTM()) && (tmEntry.IsForConcordance()) )
				{
					_SearchSettings.ApplyProviderPenalty(tmEntry.GetPenalty());

					bool foundMatch = tmEntry.GetConcordances(_SearchSettings, reqData);
					if(foundMatch && _SetupLanguagePair.IsMatchesOnlyFromFirstTM())	// we have only the best tm matches?
						break;													// yes - No translation needed from next tm
				}
			}
		}

		private void SetUpdateUser(ITranslationStoreData storeData)
		{
			// Example: with the Windows user type, the first store records the current account
			// name and every later store reuses it.
			if (string.IsNullOrEmpty(_updateUser))
			{
				switch(_SetupLanguagePair.Update.UpdateUserType) 
				{
					case PEUserType.PassoloUser:
						_updateUser = AddInComponent.AppUserName;
						break;
					case PEUserType.WindowsUser:
						_updateUser = WindowsIdentity.GetCurrent().Name.ToString();
						break;
					default:
						// Any other user type falls back to a fixed default name.
						_updateUser = "SDL Passolo";
						break;
				}
			}

			storeData.UserName = _updateUser;
		}

		public void StoreTranslation(ITranslationStoreData storeData)
		{
			if(GetTradosTMCount() == 0)
				return;

			foreach(TradosStudioTM tmEntry in _TMList)
			{
				if( (tmEntry.IsActiveTM()) && (tmEntry.IsValidTM()) && (tmEntry.IsForUpdate()) )
				{
					// New settings per memory keep user-defined fields to the one memory whose
					// connection string equals the configured update address, and only when fields
					// are configured.
					TMImportSettings importSettings = new TMImportSettings();
					if(_SetupLanguagePair.Update.GetFieldCount() > 0
						&& _SetupLanguagePair.Update.UpdateTMUri == tmEntry.GetConnectionString())
					{
						importSettings.SetUserDefinedField(_SetupLanguagePair.Update);
					}

					// Provide a unique user name to the TM results.
					this.SetUpdateUser(storeData);

					tmEntry.StoreTranslation(importSettings, storeData);
				}
			}
		}
	}
}
