namespace TilesLib
{
	/// <summary>The same numbers as the phone's own, since the decoupler casts between them.</summary>
	public enum ConnectionSettingsType { WiFi = 0, Bluetooth = 1, Cellular = 2, AirplaneMode = 3 }

	/// <summary>The same numbers as the phone's own, since the decoupler casts between them.</summary>
	public enum MarketplaceContentType { Applications = 1, Music = 2 }

	public enum SearchEngine { Bing, Google }

	/// <summary>How the app was reached: from its own pages, a secondary tile, the background agent or a pin.</summary>
	public enum StartSource { Navigate, Secondary, UIPage, BackgroundAgent, Pin }
}
