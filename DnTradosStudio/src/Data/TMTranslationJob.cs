/*
 * Wraps a search request as a fuzzy-match job and hands the request back as the job's required
 * data.
 */
using System;
using DnTradosStudio.Contracts;
using Pass.AddIn.Framework;
using PExceptionLogger;
using DnTradosStudio.Resources;

namespace DnTradosStudio.Data
{

	/// <summary>
	/// Summary description for TMTranslationJob.
	/// </summary>
	public class TMTranslationJob : ITMSearchJob
	{
		private ITranslationReqData _requiredData;

		public TMTranslationJob(ITranslationReqData requiredData)
		{
			_requiredData = requiredData;
		}

		public ITMSearchReqData RequiredData
		{
			get  { return _requiredData;  }
		}

		public PESearchType Type
		{
			get { return PESearchType.FuzzyMatch; }
		}

		public void Failed(string message)
		{
			// The logger takes an exception, so the failure message is wrapped in one and logged
			// under the fuzzy search label.
			Exception ex = new Exception(message);
			AddinLogger.Singleton().LogMessage("Fuzzy search", ex);
		}

	}
}
