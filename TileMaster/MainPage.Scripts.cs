namespace TileMaster
{
	public partial class MainPage
	{
		/// <summary>
		/// Called once, when the page first loads. Nothing in the project says what an incomplete script is or
		/// where one would be kept, so there is nothing for it to check.
		/// </summary>
		private void CheckForIncompleteScripts()
		{
		}
	}
}
