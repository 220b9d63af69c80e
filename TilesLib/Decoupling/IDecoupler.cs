/*
 * Declares the phone-side actions the view models reach through the static
 * MainViewModel.Decoupler. The editor's Pin calls CreateTile, and the tiles' Execute and
 * ChooseContact call the task and chooser methods.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;

namespace TilesLib.Decoupling
{
	/// <summary>
	/// The app's one door to the phone's tasks, scheduler, Start tiles, media library and message boxes.
	/// </summary>
	public interface IDecoupler
	{
		void StartBackgroundAgent();
		void CreateTile(Uri uri, StandardTileData std);
		void OpenConnectionSettings(ConnectionSettingsType type);
		/// <summary>
		/// The callback gets whether a contact was chosen, then its name and its address, in the
		/// order that ContactTile.Chosen reads them.
		/// </summary>
		void ChooseEmail(Action<bool, string, string> callback);
		void SendMail(string to, string cc, string bcc, string subject, string body);
		void OpenMarketplace();
		void OpenMarketplaceSearch(MarketplaceContentType contentType, string query);
		void Dial(string displayName, string phoneNo);
		void ChoosePhoneNo(Action<bool, string, string> callback);
		void Search(SearchEngine engine, string query);
		void SendSMS(string recipient, string msg);
		void OpenWebsite(Uri uri);
		void SaveToMediaLibrary(BitmapImage image, string fileName);
		MessageBoxResult MessageBoxShow(string msg, string title, MessageBoxButton btns);
		MessageBoxResult MessageBoxShow(string msg);
		void Exit();
	}
}
