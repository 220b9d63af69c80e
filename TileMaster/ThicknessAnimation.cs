/*
 * Animates a FrameworkElement's Margin through a DoubleAnimation. The From, To and Element values
 * are attached to the animation itself, and SetElement points the animation at its own Progress
 * property. Each change of Progress then recomputes the margin by straight-line interpolation
 * between From and To.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace TileMaster
{
	/// <summary>
	/// Lets a DoubleAnimation move an element's Margin: the animation runs its own Progress from 0 to 1, and
	/// each step puts the margin that far along from From to To.
	/// </summary>
	public static class ThicknessAnimation
	{
		static readonly DependencyProperty FromProperty = DependencyProperty.RegisterAttached("From", typeof(Thickness), typeof(ThicknessAnimation), null);
		static readonly DependencyProperty ToProperty = DependencyProperty.RegisterAttached("To", typeof(Thickness), typeof(ThicknessAnimation), null);
		static readonly DependencyProperty ElementProperty = DependencyProperty.RegisterAttached("Element", typeof(FrameworkElement), typeof(ThicknessAnimation), null);
		/// <summary>
		/// Progress starts at 0.0, and OnProgress runs only when the value changes, so the starting
		/// 0 of a fresh animation sets no margin.
		/// </summary>
		static readonly DependencyProperty ProgressProperty = DependencyProperty.RegisterAttached("Progress", typeof(double), typeof(ThicknessAnimation), new PropertyMetadata(0.0, OnProgress));

		public static void SetFrom(DoubleAnimation animation, Thickness value) => animation.SetValue(FromProperty, value);

		public static void SetTo(DoubleAnimation animation, Thickness value) => animation.SetValue(ToProperty, value);

		public static Thickness GetTo(DoubleAnimation animation) => (Thickness)animation.GetValue(ToProperty);

		public static void SetElement(DoubleAnimation animation, FrameworkElement element)
		{
			animation.SetValue(ElementProperty, element);
			// The fixed 0 to 1 range makes Progress a fraction. Any From or To set on the
			// DoubleAnimation directly is overwritten here, so the margins go through SetFrom and
			// SetTo.
			animation.From = 0;
			animation.To = 1;
			// The animation targets itself, because a DoubleAnimation can drive only a double and
			// not a Thickness.
			Storyboard.SetTarget(animation, animation);
			Storyboard.SetTargetProperty(animation, new PropertyPath(ProgressProperty));
		}

		static void OnProgress(DependencyObject animation, DependencyPropertyChangedEventArgs e)
		{
			var from = (Thickness)animation.GetValue(FromProperty);
			var to = (Thickness)animation.GetValue(ToProperty);
			// With From.Left 0, To.Left 100 and p 0.25, the new left is 0 + (100 - 0) * 0.25 = 25.
			// The other three sides are worked out the same way.
			double p = (double)e.NewValue;
			((FrameworkElement)animation.GetValue(ElementProperty)).Margin = new Thickness(from.Left + (to.Left - from.Left) * p,
				from.Top + (to.Top - from.Top) * p, from.Right + (to.Right - from.Right) * p, from.Bottom + (to.Bottom - from.Bottom) * p);
		}
	}
}
