/*
 * Wraps a store request as an update-type search job and hands the store data back as the job's
 * required data.
 */
using System;
using DnTradosStudio.Contracts;
using Pass.AddIn.Framework;
using PExceptionLogger;
using DnTradosStudio.Resources;

namespace DnTradosStudio.Data
{

	/// <summary>
	/// Summary description for TMStoreTranslationJob.
	/// </summary>
	public class TMStoreTranslationJob : ITMSearchJob
	{
		private ITranslationStoreData _storeData;

		public TMStoreTranslationJob(ITranslationStoreData storeData)
		{
			_storeData = storeData;
		}

		public ITMSearchReqData RequiredData
		{
			get  { return _storeData;  }
		}

		public PESearchType Type
		{
			get { return PESearchType.Update; }
		}

		public void Failed(string message)
		{
			// The logger takes an exception, so the failure message is wrapped in one and logged
			// under the store label.
			Exception ex = new Exception(message);
			AddinLogger.Singleton().LogMessage("Store Translation", ex);
		}

	}
}
