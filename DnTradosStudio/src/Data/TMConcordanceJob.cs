using System;
using DnTradosStudio.Contracts;
using PExceptionLogger;

namespace DnTradosStudio.Data
{

	/// <summary>
	/// A concordance search: the units whose source holds the words of the request.
	/// </summary>
	public class TMConcordanceJob : TMTranslationJob, ITMSearchJob
	{
		public TMConcordanceJob(ITranslationReqData requiredData) : base(requiredData)
		{
		}

		/// <summary>
		/// Listing ITMSearchJob again maps the interface to these new members, so RunJob, which
		/// calls through it, sees Concordance.
		/// </summary>
		public new PESearchType Type
		{
			get { return PESearchType.Concordance; }
		}

		public new void Failed(string message)
		{
			Exception ex = new Exception(message);
			AddinLogger.Singleton().LogMessage("Concordance search", ex);
		}

	}
}
