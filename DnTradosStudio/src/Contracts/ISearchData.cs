namespace DnTradosStudio.Contracts
{
	/// <summary>A request to the language pairs; its Type says which.</summary>
	public interface ITMSearchJob
	{
		ITMSearchReqData RequiredData { get; }

		PESearchType Type { get; }

		/// <summary>
		/// RunJob calls this with the message of any exception the job's run throws.
		/// </summary>
		void Failed(string message);
	}

	public interface ITMSearchReqData
	{
		string SourceString { get; }

		int SourceLanguage { get; }

		int TargetLanguage { get; }
	}

	public interface ITranslationReqData : ITMSearchReqData
	{
		/// <summary>
		/// Becomes MinScore in TMSearchSettings, and MaximumCount becomes MaxResults.
		/// </summary>
		int MinimumMatch { get; }

		int MaximumCount { get; }

		/// <summary>Names the host's request the matches go to.</summary>
		int Cookie { get; }
	}

	public interface ITranslationStoreData : ITMSearchReqData
	{
		string TargetString { get; }

		string UserName { get; set; }
	}

	public interface ITMCandidate
	{
		string SourceString { get; }

		string TargetString { get; }

		int MatchRate { get; }
	}
}
