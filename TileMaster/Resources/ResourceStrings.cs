using System.Globalization;

namespace Resources
{
	/// <summary>
	/// The app's hidden strings. The table behind them is not part of this project, so each number stands
	/// for itself.
	/// </summary>
	public static class ResourceStrings
	{
		public static string GetStringResource(int id) => id.ToString(CultureInfo.InvariantCulture);
	}
}
