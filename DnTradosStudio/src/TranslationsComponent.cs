using System;
using System.Collections.Concurrent;
using System.Threading;
using DnTradosStudio.Contracts;
using DnTradosStudio.Data;
using DnTradosStudio.TMInternals;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace DnTradosStudio
{
	/// <summary>
	/// The add-in's translations: each of Passolo's requests becomes a job for the language pairs; the
	/// matches go back to the host's request that the job's cookie names, the TM errors to the host's log.
	/// </summary>
	public class TranslationsComponent : Translations, ITranslationsCallback
	{
		/// <summary>
		/// Static, so a job's cookie reaches its request from any instance; an entry lives only
		/// while Search runs.
		/// </summary>
		private static readonly ConcurrentDictionary<int, CPAITranslations> _Requests = new ConcurrentDictionary<int, CPAITranslations>();
		/// <summary>
		/// Interlocked.Increment gives each concurrent request its own cookie; past int.MaxValue it
		/// wraps to int.MinValue.
		/// </summary>
		private static int _LastCookie;

		public override uint Translate(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			// The host's pre-translation flag chooses pre-translation over a fuzzy search.
			return Search(str, minmatch, maxcount, trans, trans.IsPretranslation ? PESearchType.PreTranslate : PESearchType.FuzzyMatch);
		}

		public override uint GetConcordances(string str, int minmatch, int maxcount, CPAITranslations trans)
		{
			return Search(str, minmatch, maxcount, trans, PESearchType.Concordance);
		}

		public override uint StoreTranslation(string srcstr, string trnstr, int lang1, int lang2, int cat)
		{
			// A store has no cookie and no matches to return; the user name is not set here.
			RunJob(new TMStoreTranslationJob(new TranslationStoreData { SourceString = srcstr, TargetString = trnstr, SourceLanguage = lang1, TargetLanguage = lang2 }));
			// Always 0: a failed store only reaches the job's Failed.
			return 0;
		}

		private static uint Search(string str, int minmatch, int maxcount, CPAITranslations trans, PESearchType type)
		{
			TranslationReqData reqData = new TranslationReqData { SourceString = str, MinimumMatch = minmatch, MaximumCount = maxcount,
				SourceLanguage = trans.SourceLanguage, TargetLanguage = trans.TargetLanguage, Cookie = Interlocked.Increment(ref _LastCookie) };
			// Registered before the job runs, because matches come back by cookie while it runs.
			_Requests[reqData.Cookie] = trans;
			try
			{
				switch(type)
				{
					case PESearchType.PreTranslate:
						// Pre-translation sends straight to trans, not through the cookie.
						RunJob(new TMAutoTranslationJob(reqData, trans));
						break;
					case PESearchType.Concordance:
						RunJob(new TMConcordanceJob(reqData));
						break;
					default:
						RunJob(new TMTranslationJob(reqData));
						break;
				}
			}
			finally
			{
				// Removed even when the job throws, so later SendTranslation calls with this
				// cookie are dropped.
				_Requests.TryRemove(reqData.Cookie, out trans);
			}
			return 0;
		}

		/// <summary>
		/// Runs the job on the add-in's language pairs by its type; a job that throws is told so.
		/// </summary>
		private static void RunJob(ITMSearchJob job)
		{
			try
			{
				// Read once per job; it is null before Initialize or after Exit, which ends in the
				// catch below.
				TradosStudioLanguagePairs languagePairs = AddInComponent.LanguagePairs;
				switch(job.Type)
				{
					case PESearchType.PreTranslate:
						// These casts hold because each job type carries the matching data and
						// callback.
						languagePairs.AutoTranslate((ITranslationReqData)job.RequiredData, (IAutoTranslationCallback)job);
						break;
					case PESearchType.FuzzyMatch:
						languagePairs.Translate((ITranslationReqData)job.RequiredData);
						break;
					case PESearchType.Concordance:
						languagePairs.GetConcordances((ITranslationReqData)job.RequiredData);
						break;
					case PESearchType.Update:
						languagePairs.StoreTranslation((ITranslationStoreData)job.RequiredData);
						break;
				}
			}
			catch(Exception ex)
			{
				// Only the message reaches the job; jobs that wrap it in a new Exception log the
				// type name as Exception.
				job.Failed(ex.Message);
			}
		}

		public void WriteLog(string message, PEMsgLogType type)
		{
			// Every message is logged as an error, whatever its type.
			AddInComponent.AppTools.WriteLog(message, ATLogType.LOG_ERROR);
		}

		public void SendTranslation(int cookie, string target, string source, int matchRate, string origin)
		{
			CPAITranslations trans;
			// A cookie that is no longer registered, because its search has ended, is ignored.
			if(_Requests.TryGetValue(cookie, out trans))
				trans.AddTranslation(target, source, matchRate, origin);
		}
	}
}
