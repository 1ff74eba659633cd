// Stands in for the phone's Silverlight runtime (System.Windows): a plain object model with dependency
// properties, bindings and a UI thread, and no layout, rendering or styles.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Data;
using System.Windows.Media;

namespace System.Windows
{
	public class DependencyProperty
	{
		// A plain object, so that its ToString is "System.Object" as on the phone.
		public static readonly object UnsetValue = new object();

		internal readonly object m_defaultValue;

		DependencyProperty(object defaultValue) { m_defaultValue = defaultValue; }

		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, object defaultValue)
		{
			// The default is passed bare and the name and both types are dropped; Silverlight's
			// Register takes a PropertyMetadata that holds the default.
			return new DependencyProperty(defaultValue);
		}

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, object defaultValue)
		{
			return new DependencyProperty(defaultValue);
		}
	}

	public class DependencyObject
	{
		readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();
		internal readonly Dictionary<DependencyProperty, BindingExpression> m_bindings = new Dictionary<DependencyProperty, BindingExpression>();

		public object GetValue(DependencyProperty dp)
		{
			object value;
			return m_values.TryGetValue(dp, out value) ? value : dp.m_defaultValue;
		}

		// A bound property keeps its binding when it is set; the source gets the value only on UpdateSource.
		public void SetValue(DependencyProperty dp, object value)
		{
			m_values[dp] = value;
		}

		public object ReadLocalValue(DependencyProperty dp)
		{
			BindingExpression binding;
			if (m_bindings.TryGetValue(dp, out binding)) return binding;
			object value;
			return m_values.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
		}
	}

	public enum Visibility { Visible, Collapsed }

	public abstract class Expression { }

	public class RoutedEventArgs : EventArgs { }

	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	public struct Rect
	{
		/// <summary>
		/// Negative sizes are accepted here; Silverlight's Rect constructor throws for a negative
		/// width or height.
		/// </summary>
		public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

		public double X { get; }
		public double Y { get; }
		public double Width { get; }
		public double Height { get; }
		public bool IsEmpty { get { return Width < 0; } }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
		}
	}

	public class UIElement : DependencyObject
	{
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), Visibility.Visible);
		public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);

		internal DependencyObject m_parent;

		public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
		public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }

		// There is no layout: every element sits at the origin of the root.
		public GeneralTransform TransformToVisual(UIElement visual) { return new GeneralTransform(); }

		internal virtual IList<UIElement> visualChildren() { return childrenOf(null); }

		internal void adopt(object child)
		{
			UIElement element = child as UIElement;
			if (element != null) element.m_parent = this;
		}

		internal static IList<UIElement> childrenOf(object content)
		{
			UIElement element = content as UIElement;
			return element == null ? new UIElement[0] : new[] { element };
		}
	}

	public class FrameworkElement : UIElement
	{
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), double.NaN);
		public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), double.NaN);

		public string Name { get; set; }
		public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
		public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
		/// <summary>
		/// Without layout this is Width, or 0 while Width is unset (NaN); in Silverlight
		/// ActualWidth comes from layout and stays 0 until the element has been arranged.
		/// </summary>
		public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
		public double ActualHeight { get { return double.IsNaN(Height) ? 0 : Height; } }

		// Searches this element and the elements below it.
		public object FindName(string name)
		{
			if (Name == name) return this;
			foreach (UIElement child in visualChildren())
			{
				FrameworkElement element = child as FrameworkElement;
				object found = element == null ? null : element.FindName(name);
				if (found != null) return found;
			}
			return null;
		}

		// The target takes the source's value now; it goes back to the source on UpdateSource.
		public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
		{
			BindingExpression expression = new BindingExpression(this, dp, binding);
			m_bindings[dp] = expression;
			// The source property is read once by reflection, so later changes of the source never
			// reach the target, where Silverlight follows INotifyPropertyChanged; a null Source
			// throws here instead of falling back to the DataContext.
			SetValue(dp, binding.Source.GetType().GetProperty(binding.Path).GetValue(binding.Source));
			return expression;
		}

		public BindingExpression GetBindingExpression(DependencyProperty dp)
		{
			BindingExpression expression;
			return m_bindings.TryGetValue(dp, out expression) ? expression : null;
		}
	}

	public class Application
	{
		public Application() { Current = this; }

		public static Application Current { get; private set; }
		public UIElement RootVisual { get; set; }
	}

	public class Deployment
	{
		public static Deployment Current { get; } = new Deployment();
		public System.Windows.Threading.Dispatcher Dispatcher { get; } = new System.Windows.Threading.Dispatcher();
	}
}

namespace System.Windows.Threading
{
	// One UI thread runs the queued actions in order.
	public class Dispatcher
	{
		readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();

		internal Dispatcher()
		{
			Thread thread = new Thread(() => { foreach (Action action in m_queue.GetConsumingEnumerable()) action(); });
			thread.IsBackground = true;
			thread.Name = "UI";
			thread.Start();
		}

		public void BeginInvoke(Action action) { m_queue.Add(action); }
	}
}
