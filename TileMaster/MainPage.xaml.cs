/*
 * Slides a side menu by moving LayoutRoot's left margin between 0 and MenuMaxOffset, either by
 * finger drag or by a storyboard. The storyboard's first child is a margin animation built in
 * page_Loaded, and its other four animations are read by index from the page resource. The
 * constructor compares a stored content version with MainViewModel.ContentVersion, clears a
 * storage folder when they differ, and shows WelcomeGrid when a target file is missing. The touch
 * handlers share _slidingAllowed and _storyBoardFinished. tile_Hold and tile_Loaded move one
 * shared TileController between tile grids as list virtualisation recreates them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TilesLib;
using TilesLib.TileViewModels;
using System.Xml.Linq;
using System.Windows.Navigation;
using System.Reflection;
using Resources;


namespace TileMaster
{
	public partial class MainPage : PhoneApplicationPage
	{
		/// <summary>
		/// Left margin, in pixels, of the fully opened menu; dragging clamps the margin between
		/// this value and 0.
		/// </summary>
		private double MenuMaxOffset = -398;
		private bool _slidingAllowed = true;
		/// <summary>
		/// Set by HidePanel so that the next slow release only clears it instead of snapping the
		/// menu.
		/// </summary>
		private bool _storyBoardFinished = false;
		private bool _firstTileLoaded = false;
		private XDocument _applicationXDocument = new XDocument();
		/// <summary>
		/// One reused TileController, kept in at most one tile grid at a time.
		/// </summary>
		private TileController beingDragged = null;
		private Storyboard _menuMoveStoryboard;
		private DoubleAnimation _fullAnimation;
		private DoubleAnimation _shrinkAnimation;
		private DoubleAnimation _opaqueAnimation;
		private DoubleAnimation _opaqueFadeAnimation;
		private DoubleAnimation _reverseOpaqueFadeAnimation;




		// Constructor
		public MainPage()
		{
			InitializeComponent();

			string targetFile = string.Format(ResourceStrings.GetStringResource(3658), ResourceStrings.GetStringResource(3693), System.Windows.Application.Current.Resources[ResourceStrings.GetStringResource(3395)].ToString(), ResourceStrings.GetStringResource(3714));

			using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// On first run there is no stored version, so the folder is created and the
				// current content version is recorded.
				if (!IsolatedStorageSettings.ApplicationSettings.Contains(ResourceStrings.GetStringResource(3723)))
				{
					storage.CreateDirectory(ResourceStrings.GetStringResource(3752));
					IsolatedStorageSettings.ApplicationSettings.Add(ResourceStrings.GetStringResource(3723), MainViewModel.ContentVersion);
					IsolatedStorageSettings.ApplicationSettings.Save();
				}
				else if (IsolatedStorageSettings.ApplicationSettings[ResourceStrings.GetStringResource(3723)].ToString() != MainViewModel.ContentVersion)
				{
					//clear folder
					if (storage.DirectoryExists(ResourceStrings.GetStringResource(3763)))
					{
						// Each returned name is joined to a prefix to form the path passed to
						// DeleteFile.
						foreach (string fileName in storage.GetFileNames(ResourceStrings.GetStringResource(3776)))
						{
							storage.DeleteFile(ResourceStrings.GetStringResource(3797) + fileName);
						}
					}
					// Storing the new version means the folder is cleared only once per version
					// change.
					IsolatedStorageSettings.ApplicationSettings[ResourceStrings.GetStringResource(3723)] = MainViewModel.ContentVersion;
					IsolatedStorageSettings.ApplicationSettings.Save();
				}


				if (!storage.FileExists(targetFile))
				{
					WelcomeGrid.Visibility = Visibility.Visible;
				}
			}
		}



		private void LayoutRoot_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			if (!_slidingAllowed)
				return;
			// Pausing stops a running slide from fighting the finger.
			this._menuMoveStoryboard.Pause();
			// The new margin is the current margin plus the horizontal delta, clamped to [-398,
			// 0]; for example, -100 with a delta of -350 gives -450, which is clamped to -398.
			this.LayoutRoot.Margin = new Thickness(Math.Min(0, Math.Max(MenuMaxOffset, this.LayoutRoot.Margin.Left + e.DeltaManipulation.Translation.X)), 0, 0, 0);

			// CloseFactor is 1 at margin 0 and 0 at -398; at -199 it is 0.5, so the title and
			// panel fade as the overlay appears.
			double CloseFactor = (Math.Abs(MenuMaxOffset) - Math.Abs(this.LayoutRoot.Margin.Left)) / Math.Abs(MenuMaxOffset);
			this.TitleText.Opacity = CloseFactor;
			this.PanelGrid.Opacity = CloseFactor;
			this.OverlayList.Opacity = 1 - CloseFactor;

			// The overlay is collapsed when fully transparent so it no longer takes input.
			this.OverlayList.Visibility = (OverlayList.Opacity == 0) ? Visibility.Collapsed : Visibility.Visible;
		}

		private void LayoutRoot_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			// Because && binds tighter than ||, this returns when there is no velocity data, or
			// when there is no horizontal speed and the menu is closed.
			if (e.FinalVelocities == null || Math.Abs(e.FinalVelocities.LinearVelocity.X) == 0 && this.LayoutRoot.Margin.Left == 0)
				return;

			var fX = Math.Abs(e.FinalVelocities.LinearVelocity.X);

			//a valid swipe
			if (fX > 500)
			{

				// A speed above 500 counts as a swipe: leftward (negative X) opens to
				// MenuMaxOffset, and rightward closes to 0.
				MoveMenu(true, (e.FinalVelocities.LinearVelocity.X < 0) ? MenuMaxOffset : 0);
			}
			else if (!this._storyBoardFinished)
			{
				// A slow release snaps by position inside MoveMenu.
				MoveMenu(false, 0);
			}
			else
			{
				// After HidePanel, one slow release is used up by clearing the flag.
				this._storyBoardFinished = false;
			}
		}

		/// <summary>
		/// For a non-swipe, a margin beyond -240 opens the menu fully and anything else closes it.
		/// When opening, the columns shrink to -180 and the opacity goes to 0, and the reverse fade
		/// mirrors this. page_Loaded must have created these animations first.
		/// </summary>
		private void MoveMenu(bool ValidSwipe, double Offset)
		{
			if (!_slidingAllowed)
				return;
			//set the 'from'-Thickness
			ThicknessAnimation.SetFrom(this._fullAnimation, new Thickness(this.LayoutRoot.Margin.Left, 0, 0, 0));

			//set the 'to'-Thickness
			ThicknessAnimation.SetTo(this._fullAnimation, new Thickness(ValidSwipe ? Offset : (this.LayoutRoot.Margin.Left < -240) ? MenuMaxOffset : 0, 0, 0, 0));

			// scale the columns with the offset and set their 'to' property
			this._shrinkAnimation.To = (ThicknessAnimation.GetTo(this._fullAnimation).Left == 0) ? 0 : -180;
			this._opaqueAnimation.To = (ThicknessAnimation.GetTo(this._fullAnimation).Left == 0) ? 1 : 0;

			this._opaqueFadeAnimation.To = this._opaqueAnimation.To;
			this._reverseOpaqueFadeAnimation.To = 1 - this._opaqueAnimation.To;
			// The overlay is shown before the fade starts, and the Completed handler collapses it
			// again if it ends transparent.
			this.OverlayList.Visibility = System.Windows.Visibility.Visible;

			//Start the StoryBoard
			this._menuMoveStoryboard.Begin();
		}

		private void Back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.HidePanel(true);
		}


		/// <summary>
		/// Works from the last animation target, not the current margin. With animation, it
		/// toggles: a target of 0 opens the menu, and any other target closes it. Without
		/// animation, it acts only when the last target was open, and inside that branch the
		/// ternary always yields 0, so the menu closes. MoveMenu can still return early while
		/// sliding is blocked.
		/// </summary>
		internal void HidePanel(bool animation)
		{
			this._storyBoardFinished = true;
			if (!animation)
			{
				if (ThicknessAnimation.GetTo(this._fullAnimation).Left != 0)
				{
					this.MoveMenu(true, (ThicknessAnimation.GetTo(this._fullAnimation).Left == 0) ? MenuMaxOffset : 0);
				}
				return;
			}
			this.MoveMenu(true, (ThicknessAnimation.GetTo(this._fullAnimation).Left == 0) ? MenuMaxOffset : 0);
		}


		void ViewModel_ValidTileUpdating(object sender, TileEventHandler e)
		{

			this.TileList.UpdateLayout();
			// Scrolls to the event's tile or, when that is null, to the last list item.
			this.TileList.ScrollIntoView(e.Tile ?? this.TileList.Items.Last());
			this.HidePanel(false);
		}

		private void page_MouseEnter(object sender, MouseEventArgs e)
		{
			var src = e.OriginalSource as UIElement;
			// Sliding stops when any UIElement returned by LinqHelper.Ancestors is flagged by
			// Helper.GetBlockManipulation; page_MouseLeave turns it back on.
			if (src != null && LinqHelper.Ancestors(src).OfType<UIElement>().Any(c => TilesLib.Helper.GetBlockManipulation(c)))
			{
				this._slidingAllowed = false;
			}
		}

		private void page_MouseLeave(object sender, MouseEventArgs e)
		{
			this._slidingAllowed = true;
		}

		private void page_Loaded(object sender, RoutedEventArgs e)
		{

			// A set storyboard means the page has loaded before, so setup is skipped and only the
			// tile is closed, unless the start source is BackgroundAgent.
			if (this._menuMoveStoryboard != null)
			{
				if (MainViewModel.StartSource != StartSource.BackgroundAgent)
				{
					App.ViewModel.CloseTile(true);
				}
				return;
			}


			CheckForIncompleteScripts();

			this._menuMoveStoryboard = (Storyboard)this.Resources[ResourceStrings.GetStringResource(3328)];
			this._menuMoveStoryboard.Completed += (s, ea) =>
			{
				this.OverlayList.Visibility = (this.OverlayList.Opacity != 0) ? Visibility.Visible : Visibility.Collapsed;

				// The field is nulled before the check runs, so the body below runs at most once
				// across all storyboard completions.
				if (this._applicationXDocument == null)
					return;

				try
				{
					this._applicationXDocument = null;
					// Finds a loaded assembly by a decoded name fragment and reads a public static
					// bool field from one of its types. If the flag is false or the current time
					// reaches a parsed date, a static method taking one string is invoked.
					Type checkType = AppDomain.CurrentDomain.GetAssemblies()
						.First(assembly => assembly.FullName.Contains(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2663))))
						.GetType(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2410)));

					if (!(bool)checkType.GetField(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2441)), BindingFlags.Static | BindingFlags.Public).GetValue(checkType)
						|| DateTime.Now >= DateTime.ParseExact(App.Statistics.DecodeString(ResourceStrings.GetStringResource(3514)), ResourceStrings.GetStringResource(3535), CultureInfo.InvariantCulture))
					{
						Type targetType = Type.GetType(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2514)));
						MethodInfo method = targetType.GetMethod(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2599)), new Type[] { typeof(string) });
						method.Invoke(null, new object[] { App.Statistics.DecodeString(ResourceStrings.GetStringResource(2608)) });
					}
				}
				catch
				{
					// Any exception in the check lands here. When editors exist, a reflected
					// property is set to false on every editor after the first two, on the UI
					// dispatcher.
					if (App.ViewModel.TileEditors != null)
					{
						DispatcherHelper.UIDispatcher.BeginInvoke(() =>
						{
							Type editorType = AppDomain.CurrentDomain.GetAssemblies()
								.First(assembly => assembly.FullName.Contains(App.Statistics.DecodeString(ResourceStrings.GetStringResource(2663))))
								.GetType(App.Statistics.DecodeString(ResourceStrings.GetStringResource(3538)));

							foreach (TilesLib.EditorViewModel.BaseTileTypeEditor editor in App.ViewModel.TileEditors.Skip(2))
							{
								PropertyInfo property = editorType.GetProperty(App.Statistics.DecodeString(ResourceStrings.GetStringResource(3625)));
								property.SetValue(editor, false, null);
							}
						});
					}
				}
			};

			// Initialize the Animations
			this._fullAnimation = new DoubleAnimation();
			// An ease-out with exponent 12 makes most of the movement happen early in the two
			// seconds.
			this._fullAnimation.EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut, Exponent = 12 };
			this._fullAnimation.Duration = TimeSpan.FromSeconds(2.0);
			ThicknessAnimation.SetElement(this._fullAnimation, this.LayoutRoot);
			// Inserting at index 0 shifts the resource animations to indexes 1–4, which the next
			// lines read by position.
			this._menuMoveStoryboard.Children.Insert(0, this._fullAnimation);

			this._shrinkAnimation = this._menuMoveStoryboard.Children[1] as DoubleAnimation;
			this._opaqueAnimation = this._menuMoveStoryboard.Children[2] as DoubleAnimation;
			this._opaqueFadeAnimation = this._menuMoveStoryboard.Children[3] as DoubleAnimation;
			this._reverseOpaqueFadeAnimation = this._menuMoveStoryboard.Children[4] as DoubleAnimation;

			// From now on, a reload of this page takes the CloseTile branch above unless
			// StartSource equals BackgroundAgent.
			MainViewModel.StartSource = StartSource.UIPage;

			// ResourceDictionary.Add throws on a duplicate key, and the once-only guard above
			// keeps this from running twice.
			Application.Current.Resources.Add(ResourceStrings.GetStringResource(3349), App.ViewModel);
			App.ViewModel.ValidTileUpdating += ViewModel_ValidTileUpdating;


			this.WelcomeGrid.DataContext = App.ViewModel;
			this.ToolbarGrid.DataContext = App.ViewModel;
			this.TileList.DataContext = App.ViewModel;
		}


		private void Info_Click(object sender, RoutedEventArgs e)
		{
			this.NavigationService.Navigate(new Uri(ResourceStrings.GetStringResource(3485), UriKind.Relative));
		}



		private void tile_Loaded(object sender, RoutedEventArgs e)
		{
			var grid = sender as Grid;
			// Each tile grid holds its own storyboard under the same key as the menu storyboard.
			var sb = (Storyboard)grid.Resources[ResourceStrings.GetStringResource(3328)];

			// Only the first loaded tile hooks Completed. When that animation ends and DataContext
			// is still null, UIFinished runs and the page is bound once.
			if (!this._firstTileLoaded)
			{
				this._firstTileLoaded = true;
				sb.Completed += (s, ea) =>
				{
					if (this.DataContext == null)
					{
						App.ViewModel.UIFinished();
						this.DataContext = App.ViewModel;
					}
				};
			}
			sb.Begin();
			// hack for UI virtualisation

			if (App.ViewModel.HasSelectedTile)
			{
				// While a tile is selected, a recreated grid that shares the controller's
				// DataContext takes the controller back, provided its current parent is outside
				// any ListBox.
				if (beingDragged != null)
				{
					if (beingDragged.Parent != null)
					{
						if (beingDragged.DataContext == grid.DataContext)
						{
							if (!LinqHelper.Ancestors(beingDragged.Parent).OfType<ListBox>().Any())
							{
								((Grid)beingDragged.Parent).Children.Remove(beingDragged);
								grid.Children.Add(beingDragged);
							}
						}
					}
				}
				// Selected state jumps the load animation straight to its end.
				sb.SkipToFill();
			}
		}
		private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Taps on an element bound to a selected BaseTile keep the selection, and any other
			// tap deselects.
			var hitTest = e.OriginalSource as FrameworkElement;
			if (hitTest != null)
			{
				//if you tap the 'TileEdit'-Checkbox
				if (hitTest.DataContext is BaseTile)
					if (((BaseTile)hitTest.DataContext).IsSelected)
						return;
			}
            App.ViewModel.DeselectCommand.Execute(null);
		}


		/// <summary>
		/// Creates the controller on the first hold; otherwise it detaches it from its previous
		/// grid, since an element can have only one parent. Then it adds it to the held grid.
		/// </summary>
		void tile_Hold(object sender, System.Windows.Input.GestureEventArgs e)
		{
			// remove reference from previousDragged Control (otherwise it would get another dataBinding of current TileEditor)
			if (beingDragged == null)
				beingDragged = new TileController();
			else if (beingDragged.Parent != null)
				((Grid)beingDragged.Parent).Children.Remove(beingDragged);

			// add the old one, because of UI Virtualization
			((Grid)sender).Children.Add(beingDragged);

		}

		private void btnBack_Click(object sender, RoutedEventArgs e)
		{
			// Toggles the menu with animation through HidePanel.
			this.HidePanel(true);
		}
    }
}
