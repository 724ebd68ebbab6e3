using System;
using DnTradosStudio.Contracts;
using PExceptionLogger;

namespace DnTradosStudio.TMInternals
{
	/// <summary>
	/// State, enabled flag and the setup's use flags of one translation memory.
	/// </summary>
	public abstract class BaseTM
	{
		/// <summary>
		/// A derived class must set this before any of the setup-reading members are called.
		/// </summary>
		protected ISetupTranslationMemory _SetupTranslationMemory;

		/// <summary>
		/// A TM starts in Init and enabled: it is valid and active, but not opened.
		/// </summary>
		private PETMState _State = PETMState.Init;
		private bool _Enabled = true;

		protected void SetTMState(PETMState state)
		{
			_State = state;
		}

		protected void SetEnableStatus(bool enabled)
		{
			_Enabled = enabled;
		}

		protected bool IsOpenedTM()
		{
			return _State == PETMState.Opened;
		}

		/// <summary>
		/// This reports the enabled flag only, not whether the TM has opened.
		/// </summary>
		public bool IsActiveTM()
		{
			return _Enabled;
		}

		/// <summary>
		/// Init and Closed still count as valid; only Error marks the TM as unusable.
		/// </summary>
		public bool IsValidTM()
		{
			return _State != PETMState.Error;
		}

		public bool IsForPreTranslation()
		{
			return _SetupTranslationMemory.UseForPreTranslation;
		}

		public bool IsForFuzzyTranslation()
		{
			return _SetupTranslationMemory.UseForFuzzy;
		}

		public bool IsForConcordance()
		{
			return _SetupTranslationMemory.UseForConcordance;
		}

		public bool IsForUpdate()
		{
			return _SetupTranslationMemory.UseForUpdate;
		}

		public int GetPenalty()
		{
			return _SetupTranslationMemory.Penalty;
		}

		protected string GetTranslationMemoryName()
		{
			return _SetupTranslationMemory.Name;
		}

		/// <summary>The TM file, or server name and TM path: what the setup's update TM names.</summary>
		public string GetConnectionString()
		{
			if(_SetupTranslationMemory.Type == PETranslationMemoryType.File)
				return _SetupTranslationMemory.Path;

			// This is the same form as the default Id, e.g. server "main" and path "TMs/Legal"
			// give "main/TMs/Legal".
			return _SetupTranslationMemory.Server + "/" + _SetupTranslationMemory.Path;
		}

		protected void WriteErrorLog(string context, Exception ex)
		{
			AddinLogger.Singleton().LogMessage(context, ex);
		}

		public abstract void AutoTranslate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData, IAutoTranslationCallback transCallback);

		public abstract bool Translate(TMSearchSettings searchSettings, ISearchTagHandler searchTagHandler, ITranslationReqData requiredData);

		public abstract bool GetConcordances(TMSearchSettings searchSettings, ITranslationReqData requiredData);

		public abstract void StoreTranslation(TMImportSettings importSettings, ITranslationStoreData requiredData);

		public abstract void CloseTM();
	}
}
