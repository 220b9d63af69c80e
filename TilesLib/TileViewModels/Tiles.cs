/*
 * Defines the tile kinds the app can pin. A kind with a PageUri (flashlight, web album) opens its
 * own page; the others hand their saved settings to a phone action in Execute through
 * MainViewModel.Decoupler. Kinds with a choice of setting list it in MediaItems and map the chosen
 * item onto a saved property, and MainViewModel treats that change as an edit. Members marked
 * XmlIgnore stay out of the saved file.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Devices;

namespace TilesLib.TileViewModels
{
	public class FlashlightTile : BaseTile
	{
		public FlashlightTile()
		{
			SwitchCommand = new RelayCommand(() =>
			{
				IsOn = !IsOn;
				new PhotoCamera().FlashMode = IsOn ? FlashMode.On : FlashMode.Off;
			});
		}

		/// <summary>
		/// IsOn is XmlIgnore, so switching the light neither saves the tiles nor reports an edit,
		/// and every loaded tile starts switched off.
		/// </summary>
		[XmlIgnore]
		public bool IsOn { get; set => Set(ref field, value); }

		public RelayCommand SwitchCommand { get; }

		public override Uri PageUri => new Uri("/FlashlightTile.xaml", UriKind.Relative);
	}

	public class ConnectionSettingsTile : BaseTile
	{
		public ConnectionSettingsType Setting { get; set => Set(ref field, value); }

		/// <summary>
		/// The picker lists the ConnectionSettingsType values; MediaItem maps the chosen one onto
		/// Setting, whose change is saved.
		/// </summary>
		[XmlIgnore]
		public override IList MediaItems => Enum.GetValues(typeof(ConnectionSettingsType));

		[XmlIgnore]
		public override object MediaItem { get => Setting; set => Setting = (ConnectionSettingsType)value; }

		public override void Execute() => MainViewModel.Decoupler.OpenConnectionSettings(Setting);
	}

	/// <summary>A tile for one of the phone's contacts: its name and its address or number.</summary>
	public abstract class ContactTile : BaseTile
	{
		public string Contact { get; set => Set(ref field, value); }

		public string Address { get; set => Set(ref field, value); }

		/// <summary>
		/// A cancelled choice leaves Contact and Address as they were. Otherwise each set raises
		/// its own change, so the tiles can be saved twice.
		/// </summary>
		protected void Chosen(bool ok, string name, string address)
		{
			if (!ok)
				return;
			Contact = name;
			Address = address;
		}
	}

	public class EmailTile : ContactTile
	{
		public override void ChooseContact() => MainViewModel.Decoupler.ChooseEmail(Chosen);

		public override void Execute() => MainViewModel.Decoupler.SendMail(Address, null, null, null, null);
	}

	public class CallTile : ContactTile
	{
		public override void ChooseContact() => MainViewModel.Decoupler.ChoosePhoneNo(Chosen);

		public override void Execute() => MainViewModel.Decoupler.Dial(Contact, Address);
	}

	public class SmsTile : ContactTile
	{
		public string Text { get; set => Set(ref field, value); }

		public override void ChooseContact() => MainViewModel.Decoupler.ChoosePhoneNo(Chosen);

		public override void Execute() => MainViewModel.Decoupler.SendSMS(Address, Text);
	}

	public class SearchTile : BaseTile
	{
		public SearchEngine Engine { get; set => Set(ref field, value); }

		public string Text { get; set => Set(ref field, value); }

		[XmlIgnore]
		public override IList MediaItems => Enum.GetValues(typeof(SearchEngine));

		[XmlIgnore]
		public override object MediaItem { get => Engine; set => Engine = (SearchEngine)value; }

		public override void Execute() => MainViewModel.Decoupler.Search(Engine, Text);
	}

	public class WebsiteTile : BaseTile
	{
		public string Address { get; set => Set(ref field, value); }

		/// <summary>
		/// new Uri throws when Address is null or not absolute, and the exception surfaces from
		/// Execute.
		/// </summary>
		public override void Execute() => MainViewModel.Decoupler.OpenWebsite(new Uri(Address, UriKind.Absolute));
	}

	public class MarketplaceSearchTile : BaseTile
	{
		/// <summary>
		/// New tiles start at Applications (1), since 0, the default of the enum, is not one of
		/// MarketplaceContentType's members.
		/// </summary>
		public MarketplaceContentType ContentType { get; set => Set(ref field, value); } = MarketplaceContentType.Applications;

		public string Text { get; set => Set(ref field, value); }

		[XmlIgnore]
		public override IList MediaItems => Enum.GetValues(typeof(MarketplaceContentType));

		[XmlIgnore]
		public override object MediaItem { get => ContentType; set => ContentType = (MarketplaceContentType)value; }

		public override void Execute() => MainViewModel.Decoupler.OpenMarketplaceSearch(ContentType, Text);
	}

	/// <summary>A picture of a web album.</summary>
	public class Photo
	{
		public string Title { get; set; }
		public string Address { get; set; }
		public override string ToString() => Title;
	}

	/// <summary>A photo of a web album, chosen from the album's feed; its page shows it and saves it to the phone.</summary>
	public class PicasaTile : BaseTile
	{
		static readonly XNamespace atom = "http://www.w3.org/2005/Atom";

		public PicasaTile()
		{
			SaveCommand = new RelayCommand(() => MainViewModel.Decoupler.SaveToMediaLibrary(new BitmapImage(new Uri(Photo.Address)), Photo.Title));
		}

		/// <summary>The album's feed.</summary>
		public string Address { get; set => Set(ref field, value); }

		public Photo Photo { get; set => Set(ref field, value); }

		[XmlIgnore]
		public ObservableCollection<Photo> Photos { get; } = new ObservableCollection<Photo>();

		public RelayCommand SaveCommand { get; }

		public override Uri PageUri => new Uri("/PicasaEditor.xaml", UriKind.Relative);

		[XmlIgnore]
		public override IList MediaItems
		{
			get
			{
				// The feed is fetched whenever Photos is empty. LoadPhotos is not awaited, so the
				// first read returns the still-empty collection, and the photos appear later as
				// the dispatcher adds them.
				if (Photos.Count == 0)
					LoadPhotos();
				return Photos;
			}
		}

		[XmlIgnore]
		public override object MediaItem { get => Photo; set => Photo = (Photo)value; }

		async void LoadPhotos()
		{
			try
			{
				using (var client = new HttpClient())
				{
					// GetStringAsync throws on a failing HTTP status, and the catch below logs it.
					var feed = XDocument.Parse(await client.GetStringAsync(Address));
					// Each Atom entry becomes a Photo built from its title and its content
					// element's src. An entry with no content element throws while the list is
					// built, so none of the album's photos are added.
					var photos = feed.Descendants(atom + "entry")
						.Select(e => new Photo { Title = (string)e.Element(atom + "title"), Address = (string)e.Element(atom + "content").Attribute("src") }).ToList();
					// The adds go through the UI dispatcher, so the bound collection changes on
					// the UI thread whichever thread the await resumed on.
					DispatcherHelper.UIDispatcher.BeginInvoke(() => photos.ForEach(Photos.Add));
				}
			}
			catch (Exception e)
			{
				MainViewModel.LogError("Loading web album", e);
			}
		}
	}
}
