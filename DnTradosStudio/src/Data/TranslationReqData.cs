/*
 * Plain property bag for one search request: match threshold, result limit, source text, language
 * codes and a caller token.
 */
using DnTradosStudio.Contracts;

namespace DnTradosStudio.Data
{
	/// <summary>
	/// Summary description for TranslationReqData.
	/// </summary>
	public class TranslationReqData : ITranslationReqData
	{
		public int MinimumMatch { get; set; }

		public int MaximumCount { get; set; }

		/// <summary>
		/// Sent back unchanged with each candidate passed to the callback, so results can be tied
		/// to this request.
		/// </summary>
		public int Cookie { get; set; }

		public string SourceString { get; set; }

		public int SourceLanguage { get; set; }

		public int TargetLanguage { get; set; }

	}
}
