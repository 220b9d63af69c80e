// Stand-in for Silverlight's animations (System.Windows.Media.Animation): a storyboard sets each animation's
// end value on its target at once and reports Completed through the dispatcher once its duration has passed;
// nothing moves in between.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
	public abstract class Timeline : DependencyObject
	{
		public Duration Duration { get; set; }
		public event EventHandler Completed;
		internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);
	}

	public enum EasingMode { EaseOut, EaseIn, EaseInOut }

	public interface IEasingFunction { }

	public class ExponentialEase : IEasingFunction
	{
		public EasingMode EasingMode { get; set; }
		public double Exponent { get; set; }
	}

	public class DoubleAnimation : Timeline
	{
		public double? From { get; set; }
		public double? To { get; set; }
		/// <summary>
		/// The easing function is kept but never applied, so the end value is set at once.
		/// </summary>
		public IEasingFunction EasingFunction { get; set; }
	}

	public class Storyboard : Timeline
	{
		static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);
		static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
		static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
		internal FrameworkElement Scope;
		bool pending;

		public List<Timeline> Children { get; } = new List<Timeline>();

		public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.SetValue(TargetProperty, target);
		public static void SetTargetName(Timeline timeline, string name) => timeline.SetValue(TargetNameProperty, name);
		public static void SetTargetProperty(Timeline timeline, PropertyPath path) => timeline.SetValue(TargetPropertyProperty, path);

		public void Begin()
		{
			SkipToFill();
			pending = true;
			Dispatcher.UI.BeginInvoke(() =>
			{
				if (!pending) return;
				pending = false;
				RaiseCompleted();
			}, Children.Select(c => c.Duration.TimeSpan).Append(Duration.TimeSpan).Max());
		}

		/// <summary>
		/// This only keeps Completed from firing. In Silverlight, Pause freezes the animated values
		/// where they are, and the storyboard also has Resume and Stop.
		/// </summary>
		public void Pause() => pending = false;

		/// <summary>Puts each animation's target at its end value (after its start value, where it has one).</summary>
		public void SkipToFill()
		{
			foreach (var animation in Children.OfType<DoubleAnimation>())
			{
				var target = animation.GetValue(TargetProperty) ?? Scope?.FindName((string)animation.GetValue(TargetNameProperty));
				var path = (PropertyPath)animation.GetValue(TargetPropertyProperty);
				foreach (var value in new[] { animation.From, animation.To })
				{
					if (value == null) continue;
					if (path.Property != null) ((DependencyObject)target).SetValue(path.Property, value.Value);
					else target.GetType().GetProperty(path.Path).SetValue(target, value.Value);
				}
			}
		}
	}
}
