using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using TilesLib.Decoupling;
using TilesLib.EditorViewModel;
using TilesLib.TileViewModels;

namespace TilesLib
{
	public class MainViewModel : ViewModelBase
	{
		public const string ContentVersion = "1";
		const string TilesFile = "Tiles.xml";
		static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<BaseTile>), new[] { typeof(FlashlightTile), typeof(ConnectionSettingsTile), typeof(EmailTile),
			typeof(CallTile), typeof(SmsTile), typeof(SearchTile), typeof(WebsiteTile), typeof(MarketplaceSearchTile), typeof(PicasaTile) });
		bool loading;

		public MainViewModel()
		{
			TileEditors = new List<BaseTileTypeEditor>
			{
				new TileTypeEditor<FlashlightTile>(this, "flashlight"),
				new TileTypeEditor<ConnectionSettingsTile>(this, "connection settings"),
				new TileTypeEditor<EmailTile>(this, "email"),
				new TileTypeEditor<CallTile>(this, "call"),
				new TileTypeEditor<SmsTile>(this, "sms"),
				new TileTypeEditor<SearchTile>(this, "search"),
				new TileTypeEditor<WebsiteTile>(this, "website"),
				new TileTypeEditor<MarketplaceSearchTile>(this, "marketplace search"),
				new TileTypeEditor<PicasaTile>(this, "web album"),
			};
			DeselectCommand = new RelayCommand(() => { foreach (var tile in Tiles) tile.IsSelected = false; });
			Tiles.CollectionChanged += (s, e) =>
			{
				foreach (BaseTile tile in e.NewItems ?? new BaseTile[0])
					tile.PropertyChanged += TileChanged;
				Save();
			};
		}

		public static IDecoupler Decoupler { get; set; }

		/// <summary>Guards the isolated store against the background agent.</summary>
		public static Mutex IsoGuard { get; set; } = new Mutex(false, "TileMaster.IsoGuard");

		public static StartSource StartSource { get; set; }

		public ObservableCollection<BaseTile> Tiles { get; } = new ObservableCollection<BaseTile>();

		/// <summary>One editor per tile kind, the flashlight and connection settings first.</summary>
		public List<BaseTileTypeEditor> TileEditors { get; }

		public BaseTileTypeEditor SelectedEditor { get; set => Set(ref field, value); }

		public BaseTile OpenedTile { get; set => Set(ref field, value); }

		public bool HasSelectedTile => Tiles.Any(t => t.IsSelected);

		public RelayCommand DeselectCommand { get; }

		/// <summary>Raised when a tile is created or edited.</summary>
		public event EventHandler<TileEventHandler> ValidTileUpdating;

		/// <summary>A change of what a tile saves is an edit: the tiles are saved and the tile is reported.</summary>
		void TileChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(BaseTile.IsSelected))
				RaisePropertyChanged(nameof(HasSelectedTile));
			if (sender.GetType().GetProperty(e.PropertyName).IsDefined(typeof(XmlIgnoreAttribute), true))
				return;
			Save();
			ValidTileUpdating?.Invoke(this, new TileEventHandler { Tile = (BaseTile)sender });
		}

		internal void AddTile(BaseTile tile)
		{
			Tiles.Add(tile);
			ValidTileUpdating?.Invoke(this, new TileEventHandler { Tile = tile });
		}

		/// <summary>Works in the isolated store while holding its guard.</summary>
		internal static void InStore(Action<IsolatedStorageFile> work)
		{
			IsoGuard.WaitOne();
			try
			{
				using (var store = IsolatedStorageFile.GetUserStoreForApplication())
					work(store);
			}
			finally
			{
				IsoGuard.ReleaseMutex();
			}
		}

		public void Load() => InStore(store =>
		{
			if (!store.FileExists(TilesFile))
				return;
			using (var stream = store.OpenFile(TilesFile, FileMode.Open, FileAccess.Read))
				Load(stream);
		});

		public void Load(byte[] tiles)
		{
			using (var stream = new MemoryStream(tiles))
				Load(stream);
		}

		void Load(Stream stream)
		{
			loading = true;
			try
			{
				foreach (var tile in (List<BaseTile>)serializer.Deserialize(stream))
					Tiles.Add(tile);
			}
			finally
			{
				loading = false;
			}
		}

		public void SaveTiles(Stream stream) => serializer.Serialize(stream, Tiles.ToList());

		void Save()
		{
			if (loading)
				return;
			InStore(store =>
			{
				using (var stream = store.CreateFile(TilesFile))
					SaveTiles(stream);
			});
		}

		public BaseTile GetTile(Guid id) => Tiles.FirstOrDefault(t => t.Guid == id);

		/// <summary>Opens the tile and does its action: its page, or its task.</summary>
		public void OpenTile(Guid id)
		{
			OpenedTile = GetTile(id);
			if (StartSource != StartSource.UIPage)
				StartSource = StartSource.Secondary;
			if (OpenedTile.PageUri != null)
				((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(OpenedTile.PageUri);
			else
				OpenedTile.Execute();
		}

		/// <summary>Closes the opened tile; with exit, a tile started from Start leaves the app, so Back returns to Start.</summary>
		public void CloseTile(bool exit)
		{
			OpenedTile = null;
			if (exit && StartSource == StartSource.Secondary)
				Decoupler.Exit();
		}

		public void SelectEditor(BaseTile tile)
		{
			SelectedEditor = TileEditors.First(e => e.Kind == tile.GetType());
			SelectedEditor.Tile = tile;
			OpenedTile = tile;
		}

		/// <summary>In trial, the kinds after the first two are unavailable.</summary>
		public void CheckLicence()
		{
			bool trial = new LicenseInformation().IsTrial();
			for (int i = 0; i < TileEditors.Count; i++)
				TileEditors[i].AvailableFeature = !trial || i < 2;
		}

		/// <summary>Marks the tiles pinned on Start, and starts the background agent when any is.</summary>
		public void CheckStartTiles()
		{
			var pinned = ShellTile.ActiveTiles.Select(t => t.NavigationUri.OriginalString).ToList();
			foreach (var tile in Tiles)
				tile.IsPinned = pinned.Contains(tile.NavigationUri.OriginalString);
			if (Tiles.Any(t => t.IsPinned))
				Decoupler.StartBackgroundAgent();
		}

		/// <summary>Runs the checks once the first screen is drawn, since Activated does not run on launch.</summary>
		public void UIFinished()
		{
			CheckLicence();
			CheckStartTiles();
		}

		/// <summary>Appends date, type, message and trace (split by char 5, ended by char 6) to the log.</summary>
		public static void LogError(string type, Exception e) => InStore(store =>
		{
			using (var writer = new StreamWriter(store.OpenFile(TileMaster.TileMasterPage.LogFile, FileMode.Append, FileAccess.Write)))
				writer.Write(string.Join(((char)5).ToString(), DateTime.Now, type, e.Message, e.StackTrace) + (char)6);
		});
	}
}
