/*
 * Dumps the live visual tree as XML. VisualTreeXmlWriter.Write sets up an XmlWriter and passes
 * itself as the sink to VisualTreeTraversal.Walk. The walk starts at the root visual and goes
 * depth-first through Global.getChildren. For each element it emits a start element, an on-screen
 * rectangle, the x:Name, the dependency property values, the children and an end element. The root
 * also gets namespace declarations, written once. One DependencyPropertyResolver caches property
 * lists per type for the whole walk, and a true from any sink callback stops the walk at once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO;
using System.Xml;
using System.Text;
using TelriTra.Web;

namespace TelriTra.VisualTree
{
	class DependencyPropertyResolver
	{
		/// <summary>
		/// Cache keyed by exact type that holds only the fields declared on that type; base-type
		/// properties are added by the recursion each time the list is read.
		/// </summary>
		private Dictionary<Type, DependencyPropertyInfoList> m_TypeDependencyProperties = new Dictionary<Type, DependencyPropertyInfoList>();

		public class DependencyPropertyInfo
		{
			public string Name { get; set; }
			public DependencyProperty Property { get; set; }
		}
		private class DependencyPropertyInfoList : List<DependencyPropertyInfo>
		{
		}

		public virtual IList<DependencyPropertyInfo> GetDependencyProperties(System.Type type)
		{
			// The lock spans ToList because GetDependencyPropertiesRecursive is a lazy iterator,
			// so the cache is read and filled while the list is materialized, not when the
			// iterator is created.
			lock (this.m_TypeDependencyProperties){
				return this.GetDependencyPropertiesRecursive(type).ToList();
			}
		}

		protected virtual IEnumerable<DependencyPropertyInfo> GetDependencyPropertiesRecursive(System.Type type)
		{
			DependencyPropertyInfoList list;

			if (!this.m_TypeDependencyProperties.ContainsKey(type))
			{
				list = new DependencyPropertyInfoList();

				// Only public static fields typed DependencyProperty are collected. A field whose
				// value read throws is logged and skipped, and the type is still cached with the
				// remaining properties.
				System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
				foreach (System.Reflection.FieldInfo field in fields)
				{
					if (field.FieldType == typeof(DependencyProperty))
					{
						try
						{
							list.Add(new DependencyPropertyInfo
							{
								Name = field.Name,
								Property = (DependencyProperty)field.GetValue(null)
							});
						}
						catch (Exception exception)
						{
							Logger.logWarning(exception, "Error adding the dependency property {0} of the type {1}", field.Name, type.FullName);
						}
					}
				}

				this.m_TypeDependencyProperties.Add(type, list);
			}

			foreach (DependencyPropertyInfo info in this.m_TypeDependencyProperties[type])
			{
				yield return info;
			}

			// Results come most-derived first: for a Button, its own fields come first, then each
			// base type's, ending with DependencyObject's, where the recursion stops.
			if (type != typeof(DependencyObject))
			{
				foreach (DependencyPropertyInfo info in this.GetDependencyPropertiesRecursive(type.BaseType))
				{
					yield return info;
				}
			}
		}
	}

	internal static class VisualTreeTraversal
	{
		/// <summary>
		/// Returns true if the sink aborted the walk, and throws if no root visual is found.
		/// </summary>
		public static bool Walk(iVisualTreeSink dest)
		{
			UIElement root = Global.findRootVisual();
			if (null == root) throw new Exception("Unable to get the root visual");

			DependencyPropertyResolver dependencyPropertyResolver = new DependencyPropertyResolver();

			return WalkRecursive(root, dependencyPropertyResolver, dest, null);
		}

		private static bool WalkRecursive(DependencyObject obj, DependencyPropertyResolver dependencyPropertyResolver, iVisualTreeSink dest, UIElement objRoot)
		{
			if (null == obj) return false;

			// A true from the sink aborts immediately at any step, so elements already started are
			// left without their end element.
			if (dest.onStartElement(obj, obj.GetType().Name)) return true;

			// objRoot is null only on the first call, so the root alone gets the namespace
			// declarations and becomes the reference for all screen rectangles.
			if (null == objRoot)
			{
				if (dest.onRootAttributes()) return true;
				objRoot = (UIElement)obj;
			}
            FrameworkElement elementObj = obj as FrameworkElement;
            if (null != elementObj)
            {
                if (elementObj.Visibility == Visibility.Visible)
                {
                    // Maps the element's own bounds into root coordinates, so a 100x20 element
                    // placed at 10,5 in the root gives a rect at 10,5 of size 100x20.
                    GeneralTransform transform = elementObj.TransformToVisual(objRoot);
                    Rect rect = new Rect(0.0, 0.0, elementObj.ActualWidth, elementObj.ActualHeight);
                    Rect globalRect = transform.TransformBounds(rect);
                    if (!globalRect.IsEmpty)
                        if (dest.onAttributeString("et", "screenRect", globalRect.ToString()))
                            return true;
                }
            }
			string elName = GetElementName(obj);
			if (!String.IsNullOrEmpty(elName))
				if (dest.onAttributeString("x", "Name", elName)) return true;

			if (WriteProperties(obj, dependencyPropertyResolver, dest)) return true;

			foreach (DependencyObject child in Global.getChildren(obj))
                if (WalkRecursive(child, dependencyPropertyResolver, dest, objRoot)) return true;

			if (dest.onEndElement()) return true;

			return false;
		}


		static bool WriteProperties(DependencyObject obj, DependencyPropertyResolver dependencyPropertyResolver, iVisualTreeSink writer)
		{
			bool visiblePropertyWasSet = false;
            foreach (DependencyPropertyResolver.DependencyPropertyInfo info in dependencyPropertyResolver.GetDependencyProperties(obj.GetType()).OrderBy(x => x.Name))
            {
                // ReadLocalValue returns only a locally set value; an Expression such as a binding
                // is replaced by the effective value from GetValue.
                object val = obj.ReadLocalValue(info.Property);
                if (val is Expression) 
                    val = obj.GetValue(info.Property);

                if (null == val) continue;

				String valString = attribString(val);
                // Values whose text is the bare "System.Object" are not written.
                if (valString != "System.Object")
                {
                    // Get the property name
                    String name = info.Name;
                    // For example, "WidthProperty" becomes "Width".
                    if (name.EndsWith("Property")) name = name.Substring(0, name.Length - "Property".Length);

                    if (writer.onAttributeString(null, name, valString)) return true;
					// Records that Visibility was already written so the fallback below does not
					// write it again.
					if (name == "Visibility") visiblePropertyWasSet = true;
                }
            }

			// Grid
			DependencyObject parentObject = VisualTreeHelper.GetParent(obj);
			// This matches a parent whose type is Grid or a subclass of Grid.
			if (null != parentObject && obj is FrameworkElement && typeof(Grid).IsAssignableFrom(parentObject.GetType()))
			{
				FrameworkElement element = obj as FrameworkElement;

				int row = Grid.GetRow(element);
				int column = Grid.GetColumn(element);

				// Row and column 0 are the defaults and are omitted, so Row 2 and Column 0 write
				// only Grid.Row="2".
				if (row > 0) if (writer.onAttributeString(null, "Grid.Row", row.ToString())) return true;
				if (column > 0) if (writer.onAttributeString(null, "Grid.Column", column.ToString())) return true;
			}

			if (!visiblePropertyWasSet && obj is UIElement)
			{
				UIElement uiElement = obj as UIElement;

				// Fallback for elements whose Visibility was not among the written values:
				// Collapsed is still reported, while Visible adds nothing.
				if (uiElement.Visibility == Visibility.Collapsed)
					if (writer.onAttributeString(null, "Visibility", "Collapsed")) return true;
			}

			return false;
		}


		static string GetElementName(DependencyObject obj)
		{
			if (obj is FrameworkElement)
			{
				string text = (obj as FrameworkElement).Name;
				if (!String.IsNullOrEmpty(text)) return text;
			}

			return null;
		}


		/// <summary>
		/// A SolidColorBrush gives its color text, such as "#FFFF0000". A RectangleGeometry gives
		/// its rect text, with "; corner radius 4 x 4" appended when either radius is nonzero.
		/// Anything else uses ToString.
		/// </summary>
		static string attribString(object val)
		{
            if (val is SolidColorBrush)
            {
                SolidColorBrush brush = val as SolidColorBrush;
                return brush.Color.ToString();
            }
            else if (val is RectangleGeometry)
            {
                RectangleGeometry geom = val as RectangleGeometry;
                StringBuilder sb = new StringBuilder(64);
                sb.AppendFormat("{0}", geom.Rect.ToString());
                if (geom.RadiusX != 0.0 || geom.RadiusY != 0.0)
                    sb.AppendFormat("; corner radius {0} x {1}", geom.RadiusX, geom.RadiusY);
                return sb.ToString();
            }
            else
            {
                return val.ToString();
            }
		}
	}


	class VisualTreeXmlWriter : iVisualTreeSink
	{
		private readonly XmlWriter writer;


		public static void Write(Stream dest)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// CloseOutput false leaves the caller's stream open. WriteEndDocumentOnClose makes
			// disposal of the writer close any elements left open, so the document ends
			// well-formed even if the walk stops early.
			settings.CloseOutput = false;
			settings.Indent = true;
			settings.IndentChars = "  ";
			settings.WriteEndDocumentOnClose = true;
			settings.Encoding = HttpResponse.encoding;


			using (XmlWriter writer = XmlWriter.Create(dest, settings))
			{
				VisualTreeXmlWriter newWriter = new VisualTreeXmlWriter(writer);
				// Walk's result is ignored; this sink never aborts, since every callback returns
				// false.
				VisualTreeTraversal.Walk(newWriter);
			}
		}


		private VisualTreeXmlWriter(XmlWriter w)
		{
			writer = w;
		}

		bool iVisualTreeSink.onStartElement(DependencyObject obj, string name)
		{
			// obj is not used here; the element is named after the CLR type name, for example
			// "Grid".
			writer.WriteStartElement(null, name, null);
			return false;
		}


		bool iVisualTreeSink.onRootAttributes()
		{
			writer.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/winfx/2006/xaml");
			writer.WriteAttributeString("xmlns", "et", null, "http://welsarex.com/xmldump");
			return false;
		}


		bool iVisualTreeSink.onAttributeString(string prefix, string localName, string value)
		{
			// A null prefix writes an unprefixed attribute, while the "x" and "et" prefixes
			// resolve against the declarations written on the root element.
			writer.WriteAttributeString(prefix, localName, null, value);
			return false;
		}


		bool iVisualTreeSink.onEndElement()
		{
			writer.WriteEndElement();
			return false;
		}
	}
}
