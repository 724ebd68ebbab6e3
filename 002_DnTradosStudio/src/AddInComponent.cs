namespace DnTradosStudio
{
	/// <summary>
	/// The add-in: the user name and data folder it got from the host's application tools.
	/// </summary>
	public class AddInComponent
	{
		public static string AppUserName { get; set; }

		public static string AddinDataPath { get; set; }
	}
}
