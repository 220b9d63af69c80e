using System;
using System.Collections.Generic;
using System.Windows;
using TilesLib.TileViewModels;

namespace TilesLib
{
	public static class Helper
	{
		/// <summary>Marks an element inside which a touch must not slide the main page's menu.</summary>
		public static readonly DependencyProperty BlockManipulationProperty =
			DependencyProperty.RegisterAttached("BlockManipulation", typeof(bool), typeof(Helper), new PropertyMetadata(false));

		public static bool GetBlockManipulation(DependencyObject element) => (bool)element.GetValue(BlockManipulationProperty);

		public static void SetBlockManipulation(DependencyObject element, bool value) => element.SetValue(BlockManipulationProperty, value);
	}

	public static class LinqHelper
	{
		/// <summary>The element's parents, nearest first.</summary>
		public static IEnumerable<DependencyObject> Ancestors(DependencyObject element)
		{
			for (var parent = (element as FrameworkElement)?.Parent; parent != null; parent = (parent as FrameworkElement)?.Parent)
				yield return parent;
		}
	}

	/// <summary>Says which tile was created or edited.</summary>
	public class TileEventHandler : EventArgs
	{
		public BaseTile Tile { get; set; }
	}
}
