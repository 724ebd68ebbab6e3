/*
 * Plain property bag for one source/target pair to be written to a memory, with its languages and
 * recording user.
 */
using DnTradosStudio.Contracts;

namespace DnTradosStudio.Data
{
	/// <summary>
	/// Summary description for TranslationStoreData.
	/// </summary>
	public class TranslationStoreData : ITranslationStoreData
	{
		public string TargetString { get; set; }

		public string SourceString { get; set; }

		public int SourceLanguage { get; set; }

		public int TargetLanguage { get; set; }

		/// <summary>
		/// Overwritten with the cached update user before each store.
		/// </summary>
		public string UserName { get; set; }

	}
}
