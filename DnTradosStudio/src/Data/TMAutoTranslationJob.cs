using System;
using DnTradosStudio.Contracts;
using Pass.AddIn.Core;
using PExceptionLogger;

namespace DnTradosStudio.Data
{

	/// <summary>
	/// A pre-translation: the candidates go to the host's request until it is full.
	/// </summary>
	public class TMAutoTranslationJob : ITMSearchJob, IAutoTranslationCallback
	{
		private ITranslationReqData _requiredData;
		private CPAITranslations _translations;

		public TMAutoTranslationJob(ITranslationReqData requiredData, CPAITranslations translations)
		{
			_requiredData = requiredData;
			_translations = translations;
		}

		public ITMSearchReqData RequiredData
		{
			get  { return _requiredData;  }
		}

		public PESearchType Type
		{
			get { return PESearchType.PreTranslate; }
		}

		public void Failed(string message)
		{
			// Failures go to the add-in's log file, not to the host's log.
			Exception ex = new Exception(message);
			AddinLogger.Singleton().LogMessage("Pre-translation", ex);
		}

		public uint SendTranslation(string source, string target, int matchRate, string origin)
		{
			// A negative result casts to a large non-zero value, so it also tells the sender to
			// stop.
			return (uint)_translations.AddTranslation(target, source, matchRate, origin);
		}

		public bool Continue()
		{
			// Once the host's request is full, no more candidates are wanted.
			return !_translations.IsFull;
		}
	}
}
