// Stands in for the phone's Silverlight runtime (System.Windows.Media): the visual tree, brushes and
// geometries as plain objects; nothing is drawn.
namespace System.Windows.Media
{
	public static class VisualTreeHelper
	{
		public static DependencyObject GetParent(DependencyObject reference)
		{
			UIElement element = reference as UIElement;
			return element == null ? null : element.m_parent;
		}

		public static int GetChildrenCount(DependencyObject reference)
		{
			UIElement element = reference as UIElement;
			return element == null ? 0 : element.visualChildren().Count;
		}

		public static DependencyObject GetChild(DependencyObject reference, int childIndex)
		{
			return ((UIElement)reference).visualChildren()[childIndex];
		}
	}

	// The identity: the stand-in has no layout.
	public class GeneralTransform
	{
		public Rect TransformBounds(Rect rect) { return rect; }
	}

	public struct Color
	{
		public byte A, R, G, B;

		public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }

		public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
	}

	public abstract class Brush : DependencyObject { }

	public class SolidColorBrush : Brush
	{
		public SolidColorBrush(Color color) { Color = color; }

		public Color Color { get; set; }
	}

	public abstract class Geometry : DependencyObject { }

	public class RectangleGeometry : Geometry
	{
		public Rect Rect { get; set; }
		public double RadiusX { get; set; }
		public double RadiusY { get; set; }
	}
}
