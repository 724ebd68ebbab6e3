using System;
using DnTradosStudio.Contracts;
using PExceptionLogger;

namespace DnTradosStudio.Data
{

	/// <summary>
	/// A concordance search: the units whose source holds the words of the request.
	/// </summary>
	public class TMConcordanceJob : ITMSearchJob
	{
		private ITranslationReqData _requiredData;

		public TMConcordanceJob(ITranslationReqData requiredData)
		{
			_requiredData = requiredData;
		}

		public ITMSearchReqData RequiredData
		{
			get  { return _requiredData;  }
		}

		public PESearchType Type
		{
			get { return PESearchType.Concordance; }
		}

		public void Failed(string message)
		{
			Exception ex = new Exception(message);
			AddinLogger.Singleton().LogMessage("Concordance search", ex);
		}

	}
}
