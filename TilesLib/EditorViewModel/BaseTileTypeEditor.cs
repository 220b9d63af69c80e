/*
 * Drives the editor for one tile kind. CreateCommand builds a tile through the subclass's NewTile
 * and hands it to MainViewModel.AddTile. The colour, media and image members forward to the tile
 * held in Tile, which must be set, as MainViewModel.SelectEditor does, before they or PinCommand
 * are used.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using TilesLib.TileViewModels;

namespace TilesLib.EditorViewModel
{
	/// <summary>Edits the tiles of one kind: creates them, picks their colour, item and image, and pins them.</summary>
	public abstract class BaseTileTypeEditor : ViewModelBase
	{
		const string ShellContent = "Shared/ShellContent";

		protected BaseTileTypeEditor(MainViewModel owner, string name)
		{
			Name = name;
			// Each press adds a separate tile, and NewTile gives it a fresh Guid that names its
			// picture file and its navigation address.
			CreateCommand = new RelayCommand(() => owner.AddTile(NewTile()));
			PinCommand = new RelayCommand(Pin);
			ChooseContactCommand = new RelayCommand(() => Tile.ChooseContact());
		}

		public string Name { get; }

		public bool AvailableFeature { get; set => Set(ref field, value); }

		public BaseTile Tile { get; set => Set(ref field, value); }

		public abstract Type Kind { get; }

		public RelayCommand CreateCommand { get; }

		public RelayCommand PinCommand { get; }

		public RelayCommand ChooseContactCommand { get; }

		public Color Color { get => Tile.Color; set => Tile.Color = value; }

		public IList MediaItems => Tile?.MediaItems;

		public object SelectedMediaItem { get => Tile?.MediaItem; set => Tile.MediaItem = value; }

		/// <summary>Where a tile's picture can come from.</summary>
		public IList ImageSources { get; } = new[] { "photo chooser" };

		public object SelectedImageSource
		{
			// Always reads null, so the list keeps no selection; every set opens the photo
			// chooser, whatever value it is given.
			get => null;
			set
			{
				var chooser = new PhotoChooserTask();
				chooser.Completed += (s, e) =>
				{
					if (e.TaskResult == TaskResult.OK)
						KeepImage(e.ChosenPhoto);
				};
				chooser.Show();
			}
		}

		protected abstract BaseTile NewTile();

		/// <summary>Keeps the photo where Start tiles read their pictures from.</summary>
		void KeepImage(Stream photo)
		{
			// For a tile with Guid g the photo goes to Shared/ShellContent/g.jpg, and CreateFile
			// replaces any earlier picture of that tile.
			string path = ShellContent + "/" + Tile.Guid + ".jpg";
			MainViewModel.InStore(store =>
			{
				store.CreateDirectory(ShellContent);
				using (var file = store.CreateFile(path))
					photo.CopyTo(file);
			});
			// Image is set only after the copy, so the save and edit report that its change
			// triggers happen once the file exists.
			Tile.Image = "isostore:/" + path;
		}

		void Pin()
		{
			MainViewModel.StartSource = StartSource.Pin;
			MainViewModel.Decoupler.CreateTile(Tile.NavigationUri, new StandardTileData
			{
				Title = Tile.Title,
				BackgroundImage = Tile.Image == null ? null : new Uri(Tile.Image, UriKind.Absolute),
			});
		}
	}

	public class TileTypeEditor<T> : BaseTileTypeEditor where T : BaseTile, new()
	{
		public TileTypeEditor(MainViewModel owner, string name) : base(owner, name) { }

		public override Type Kind => typeof(T);

		protected override BaseTile NewTile() => new T { Guid = Guid.NewGuid(), Title = Name, Color = Color.FromArgb(255, 27, 161, 226) };
	}
}
