using System.Resources;

namespace DnTradosStudio.Resources
{
	/// <summary>
	/// The add-in's messages (TSStringTable.resx); EMSG_* take the TM name and the error.
	/// </summary>
	public static class TSStringTable
	{
		/// <summary>
		/// The base name must match the embedded resource's namespace and file name. A key that is
		/// not in the table gives null from GetString.
		/// </summary>
		private static readonly ResourceManager _ResourceManager = new ResourceManager("DnTradosStudio.Resources.TSStringTable", typeof(TSStringTable).Assembly);

		public static string EMSG_TM_OPEN
		{
			get { return _ResourceManager.GetString("EMSG_TM_OPEN"); }
		}

		public static string EMSG_TM_PRETRANSLATE
		{
			get { return _ResourceManager.GetString("EMSG_TM_PRETRANSLATE"); }
		}

		public static string EMSG_TM_TRANSLATE
		{
			get { return _ResourceManager.GetString("EMSG_TM_TRANSLATE"); }
		}

		public static string EMSG_TM_CONCORDANCE
		{
			get { return _ResourceManager.GetString("EMSG_TM_CONCORDANCE"); }
		}

		public static string EMSG_TM_STORE_TRANSLATION
		{
			get { return _ResourceManager.GetString("EMSG_TM_STORE_TRANSLATION"); }
		}
	}
}
