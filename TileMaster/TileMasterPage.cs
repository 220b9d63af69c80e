namespace TileMaster
{
	public static class TileMasterPage
	{
		/// <summary>The error log in the isolated store, written by MainViewModel.LogError and read by InfoPage.</summary>
		public const string LogFile = "ErrorLog.txt";
	}

	/// <summary>One record of the error log.</summary>
	public class LogItem
	{
		public string Date { get; set; }
		public string Type { get; set; }
		public string Msg { get; set; }
		public string Trace { get; set; }
	}
}
