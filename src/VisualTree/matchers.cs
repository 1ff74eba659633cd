/*
 * Matches visual-tree elements against a parsed query as the tree walk passes in each element name
 * and then its attributes. matcherBase receives the walk's callbacks, remembers the current
 * element and applies the optional filter. elementMatcher compares names and values and counts
 * hits so that a query can pick the Nth match. A hit is reported by returning true, and
 * currentObject then holds the matching element.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelriTra.VisualTree
{
	abstract class matcherBase : iVisualTreeSink
	{
		/// <summary>
		/// Optional filter. An element it rejects is never matched and does not count toward the
		/// required index.
		/// </summary>
		readonly Func<DependencyObject, bool> extraCheck;
		public DependencyObject currentObject { get; private set; }

		protected matcherBase(Func<DependencyObject, bool> ec)
		{
			extraCheck = ec;
		}

		bool iVisualTreeSink.onStartElement(DependencyObject obj, string name)
		{
			currentObject = obj;

			if (null != extraCheck)
				if (!extraCheck(obj))
				{
					// A rejected element still resets the matcher: no element name is null, so its
					// attributes can't match.
					matchStartElement(null);
					return false;
				}
			return matchStartElement(name);
		}
		bool iVisualTreeSink.onRootAttributes()
		{
			return false;
		}
		bool iVisualTreeSink.onAttributeString(string prefix, string localName, string value)
		{
			if (string.IsNullOrEmpty(prefix))
				return matchAttribute(localName, value);
			// Prefixed attributes are compared as "prefix:localName", so a query attribute written
			// as x:Name can match.
			return matchAttribute(string.Format("{0}:{1}", prefix, localName), value);
		}
		bool iVisualTreeSink.onEndElement()
		{
			return false;
		}

		protected virtual bool matchAttribute(string name, string value)
		{
			return false;
		}
		protected virtual bool matchStartElement(string name)
		{
			return false;
		}
	}

	/// <summary>
	/// Class for processing element/attribute queries.
	/// </summary>
	class elementMatcher : matcherBase
	{
		readonly string element;
		readonly string attribName;
		readonly string attribValue;
		/// <summary>
		/// Zero-based position among the matches; a value of 0 or less takes the first match.
		/// </summary>
		readonly int requiredIndex = 0;
		int matchCounter = 0;

		/// <summary>
		/// Set for each element whose name equals the query's element; attributes are only compared
		/// while it holds.
		/// </summary>
		bool nameMatched;

		public elementMatcher(Func<DependencyObject, bool> extraCheck, string e, string a, string v)
			: base(extraCheck)
		{
			element = e;
			attribName = a;
			attribValue = v;
		}
		public elementMatcher(Func<DependencyObject, bool> extraCheck, string e)
			: base(extraCheck)
		{
			element = e;
			attribName = null;
		}
		public elementMatcher(Func<DependencyObject, bool> extraCheck, string e, int c)
			: base(extraCheck)
		{
			element = e;
			attribName = null;
			requiredIndex = c;
		}
		public elementMatcher(Func<DependencyObject, bool> extraCheck, string e, string a, string v, int c)
			: base(extraCheck)
		{
			element = e;
			attribName = a;
			attribValue = v;
			requiredIndex = c;
		}

		protected override bool matchStartElement(string name)
		{
			if (nameMatched = name == element)
				if (null == attribName)
					return checkMatchCounter();
			return false;
		}
		protected override bool matchAttribute(string name, string value)
		{
			if (!nameMatched)
				return false;
			if (attribName == name && attribValue == value)
				return checkMatchCounter();
			return false;
		}

		bool checkMatchCounter()
		{
			if (requiredIndex <= 0)
				return true;// nothing required - got to match
			// Example with requiredIndex 2: the first two hits raise matchCounter to 1 and then 2
			// and return false, and the third hit returns true, so [2] selects the third match.
			// Clearing nameMatched stops further attributes of the same element from counting
			// again.
			if (matchCounter < requiredIndex)
			{
				matchCounter++;
				nameMatched = false;
				return false;
			}
			return true;// match! right count - we matched
		}
	}
}
