/*
 * Wraps one memory behind an access object and turns its search results into callback calls. Each
 * operation first opens the memory, then queries candidates, trims and filters them, and sends
 * them to a callback. Any exception switches the wrapper to an error state, disables it and closes
 * the access. The error is then written to both the host log and the exception log. The origin
 * label built at open time tags each sent candidate.
 */
using System;
using System.Collections.Generic;

using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;
using DnTradosStudio.Contracts;
using DnTradosStudio.Data;
using DnTradosStudio.Resources;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// Summary description for TradosStudioTM.
	/// </summary>
	public class TradosStudioTM : BaseTM
	{
		/// <summary>
		/// Static, so opening is serialised across every instance, not just this one.
		/// </summary>
		private static readonly object _Lock = new object();

		private ITranslationsCallback _TransCallback;
		private SDLTradosTMAccess _TMAccess;
		private string _Origin;

		public TradosStudioTM(ISDLTradosBaseTM sdlTradosBaseTM , ITranslationsCallback transCallback)
		{
			_SetupTranslationMemory = sdlTradosBaseTM.SetupTM;
			_TransCallback = transCallback;
			_TMAccess = new SDLTradosTMAccess(sdlTradosBaseTM);
			SetTMState(PETMState.Init);
		}

		private void WriteErrorToPassolo(string msg, string exMsg)
		{
			// The message is a format string filled with the memory name and the error text.
			string errorMsg = String.Format(msg, _SetupTranslationMemory.Name, exMsg);
			_TransCallback.WriteLog(errorMsg, PEMsgLogType.LogError);
		}

		private void WriteErrorToPassolo(string msg, Exception ex)
		{
			WriteErrorToPassolo(msg, ex.Message);
		}

		private bool OpenTradosStudioTM()
		{
			bool retVal = true;

			if (IsOpenedTM())
				return retVal;

			lock(_Lock)
			{
				try
				{
					// State and origin label are set after the open call; if it throws, the catch
					// shuts the wrapper down instead.
					retVal = _TMAccess.OpenTM();
					SetTMState(PETMState.Opened);
					_Origin = "Trados Studio: " + GetTranslationMemoryName();
				}
				catch (Exception ex)
				{
					ShutDownTM();
					retVal = false;
					WriteErrorToPassolo(TSStringTable.EMSG_TM_OPEN, ex);
					WriteErrorLog("TradosStudioTM.OpenTradosStudioTM", ex);
				}
			}
			return retVal;
		}

		public override void AutoTranslate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, IAutoTranslationCallback transCallback)
		{
			if(OpenTradosStudioTM() == false)
				return;

			try
			{
				List<ITMCandidate> candidates = _TMAccess.GetAutoTranslationCandidates(searchSettings, searchTagHandler);
				foreach(ITMCandidate candidate in candidates)
				{
					uint retVal = transCallback.SendTranslation(candidate.SourceString, candidate.TargetString, candidate.MatchRate, _Origin);
					// Sending stops when the callback returns a nonzero code or asks not to
					// continue.
					if(retVal != 0 || transCallback.Continue() == false)	
						break;
				}
			}
			catch (Exception ex)
			{
				ShutDownTM();
				WriteErrorToPassolo(TSStringTable.EMSG_TM_PRETRANSLATE, ex);
				WriteErrorLog("TradosStudioTM.AutoTranslate", ex);
			}
		}

		/// <summary>
		/// Sorts by match rate, highest first, then keeps the first maximumCount. Example: rates
		/// 70, 95, 80, 100, 60 with a maximum of 3 leave 100, 95, 80.
		/// </summary>
		private void LeverageCandidates(List<ITMCandidate> candidates, int maximumCount)
		{
			candidates.Sort(delegate(ITMCandidate a, ITMCandidate b) { return b.MatchRate.CompareTo(a.MatchRate); });

			if(candidates.Count  > maximumCount)
				candidates.RemoveRange(maximumCount, candidates.Count - maximumCount);
		
		}

		public override bool Translate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData)
		{
			bool retVal = false;
			if(OpenTradosStudioTM() == false)
				return retVal;

			try
			{
				List<ITMCandidate> candidates = _TMAccess.GetMatchingCandidates(searchSettings, searchTagHandler);

				// Single or empty results skip sorting and trimming, so the maximum count is not
				// applied to them.
				if(candidates.Count > 1)
					LeverageCandidates(candidates, requiredData.MaximumCount);
		
				foreach(ITMCandidate candidate in candidates)
				{
					// Filtering happens after trimming. Example: minimum 80 on 100, 95, 80 sends
					// all three. The result is true when at least one is sent, which the language
					// pair uses to stop early.
					if(requiredData.MinimumMatch <= candidate.MatchRate)
					{
						_TransCallback.SendTranslation(requiredData.Cookie, candidate.TargetString, candidate.SourceString, candidate.MatchRate, _Origin);
						retVal = true;
					}
				}

			}
			catch (Exception ex)
			{
				ShutDownTM();			
				WriteErrorToPassolo(TSStringTable.EMSG_TM_TRANSLATE, ex);
				WriteErrorLog("TradosStudioTM.Translate", ex);
			}

			return retVal;
		}

		public override bool GetConcordances(TMSearchSettings searchSettings, ITranslationReqData requiredData)
		{
			bool retVal = false;

			if(OpenTradosStudioTM() == false)
				return retVal;

			try
			{
				// Searched by the plain source string rather than a tagged segment.
				List<ITMCandidate> candidates = _TMAccess.GetConcordanceCandidates(searchSettings, requiredData.SourceString);
				if(candidates.Count > 1)
					LeverageCandidates(candidates, requiredData.MaximumCount);

				foreach(ITMCandidate candidate in candidates)
				{
					if(requiredData.MinimumMatch <= candidate.MatchRate)
					{
						_TransCallback.SendTranslation(requiredData.Cookie, candidate.TargetString, candidate.SourceString, candidate.MatchRate, _Origin);
						retVal = true;
					}
				}


			}
			catch (Exception ex)
			{
				ShutDownTM();
				WriteErrorToPassolo(TSStringTable.EMSG_TM_CONCORDANCE, ex);
				WriteErrorLog("TradosStudioTM.GetConcordances", ex);
			}
			return retVal;
		}

		public override void StoreTranslation(TMImportSettings importSettings, ITranslationStoreData requiredData)
		{
			if(OpenTradosStudioTM() == false)
				return;

			try
			{
				TMImportResult updateResult = _TMAccess.StoreTranslation(importSettings, requiredData);

				// An error reported in the result is logged without shutting the memory down; only
				// thrown exceptions do that.
				if (updateResult.Result.Action == Sdl.LanguagePlatform.TranslationMemory.Action.Error)
				{
					string errorMsg = updateResult.Result.ErrorCode.ToString();
					WriteErrorToPassolo(TSStringTable.EMSG_TM_STORE_TRANSLATION, errorMsg);
					WriteErrorLog("TradosStudioTM.StoreTranslation", new Exception(errorMsg));
				}
			}
			catch (Exception ex)
			{
				ShutDownTM();
				WriteErrorToPassolo(TSStringTable.EMSG_TM_STORE_TRANSLATION, ex);
				WriteErrorLog("TradosStudioTM.StoreTranslation", ex);
			}

		}

		/// <summary>
		/// Used on every failure path. Marks the error state and disables the wrapper before
		/// closing, unlike CloseTM, which marks it closed.
		/// </summary>
		private void ShutDownTM()
		{
			SetTMState(PETMState.Error);
			SetEnableStatus(false);
			_TMAccess.CloseTM();
		}

		public override void CloseTM()
		{
			SetTMState(PETMState.Closed);
			_TMAccess.CloseTM();
		}
	}
}
