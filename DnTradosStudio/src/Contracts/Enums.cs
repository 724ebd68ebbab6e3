namespace DnTradosStudio.Contracts
{
	/// <summary>
	/// The search type picks both the job class and the language-pair call in RunJob.
	/// </summary>
	public enum PESearchType
	{
		PreTranslate,
		FuzzyMatch,
		Concordance,
		Update
	}

	public enum PEMsgLogType
	{
		LogError
	}

	/// <summary>Which user name a stored translation carries.</summary>
	public enum PEUserType
	{
		Default,
		PassoloUser,
		WindowsUser
	}

	/// <summary>
	/// BaseTM starts in Init; IsValidTM fails only on Error, and IsOpenedTM holds only on Opened.
	/// </summary>
	public enum PETMState
	{
		Init,
		Opened,
		Closed,
		Error
	}

	public enum PETranslationMemoryType
	{
		File,
		Server
	}
}
