namespace DnTradosStudio.Contracts
{
	/// <summary>The host side of fuzzy and concordance searches, and the log.</summary>
	public interface ITranslationsCallback
	{
		void WriteLog(string message, PEMsgLogType type);

		/// <summary>
		/// Target comes before source, in the same order as the host's AddTranslation; the cookie
		/// picks the request.
		/// </summary>
		void SendTranslation(int cookie, string target, string source, int matchRate, string origin);
	}

	/// <summary>The host side of a pre-translation.</summary>
	public interface IAutoTranslationCallback
	{
		/// <returns>Non-zero to stop sending.</returns>
		uint SendTranslation(string source, string target, int matchRate, string origin);

		/// <summary>
		/// TMAutoTranslationJob returns false once the host's request is full.
		/// </summary>
		bool Continue();
	}

	public interface ISearchTagHandler
	{
		Sdl.LanguagePlatform.TranslationMemory.Segment SearchSegment { get; }

		void CreateSegmentFromPTX(string ptxText, System.Globalization.CultureInfo culture);
	}
}
