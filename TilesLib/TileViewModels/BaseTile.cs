using System;
using System.Collections;
using System.Windows.Media;
using System.Xml.Serialization;
using GalaSoft.MvvmLight;

namespace TilesLib.TileViewModels
{
	/// <summary>
	/// A secondary tile. What it saves is an edit; what is marked XmlIgnore is state.
	/// </summary>
	public abstract class BaseTile : ViewModelBase
	{
		public Guid Guid { get; set => Set(ref field, value); }

		public string Title { get; set => Set(ref field, value); }

		public Color Color { get; set => Set(ref field, value); }

		/// <summary>The address of the tile's background picture.</summary>
		public string Image { get; set => Set(ref field, value); }

		[XmlIgnore]
		public bool IsSelected { get; set => Set(ref field, value); }

		/// <summary>Whether the tile is pinned on Start.</summary>
		[XmlIgnore]
		public bool IsPinned { get; set => Set(ref field, value); }

		public Uri NavigationUri => new Uri("/Empty.xaml?from=" + Guid, UriKind.Relative);

		public Uri EditUri => new Uri("/TileEditor.xaml?from=" + Guid, UriKind.Relative);

		/// <summary>The page that does this tile's action, for the kinds that have one.</summary>
		public virtual Uri PageUri => null;

		/// <summary>Hands the tile's task to the phone.</summary>
		public virtual void Execute() { }

		/// <summary>What the picker lists for this kind, and the one chosen.</summary>
		[XmlIgnore]
		public virtual IList MediaItems => null;

		[XmlIgnore]
		public virtual object MediaItem { get => null; set { } }

		public virtual void ChooseContact() { }
	}
}
