namespace TileMaster.Localization
{
	/// <summary>The app's localized strings.</summary>
	public static class Resources
	{
		public static string ChooseImage => "choose image";
	}
}
