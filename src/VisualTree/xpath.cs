/*
 * Turns a small XPath-like query into an elementMatcher and runs it over the visual tree. It
 * accepts four shapes: Name, Name[n], Name[@attr=value] and Name[@attr=value][n]. The value may be
 * quoted and may carry XML entities. selectSingleNode throws on any other shape and returns null
 * when the walk reports no match.
 */
using System;
using System.Windows;
using System.Text.RegularExpressions;

namespace TelriTra.VisualTree
{
	static class xpath
	{
		const RegexOptions regexOptions = RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.Singleline;

		static Regex s_reJustElement = new Regex(@"^([\w:]+)$", regexOptions);
		static Regex s_reElementWithAttribute = new Regex(@"^([\w:]+)\[@([\w:]+)=(.+)\]$", regexOptions);
		static Regex s_reElementWithCounter = new Regex(@"^([\w:]+)\[([0-9]+)\]$", regexOptions);
		static Regex s_reElementWithAttributeAndCounter = new Regex(@"^([\w:]+)\[@([\w:]+)=(.+)\]\[([0-9]+)\]$", regexOptions);

		static matcherBase constructMatcher(string query, Func<DependencyObject, bool> extraCheck)
		{
			Match m = s_reJustElement.Match(query);

			if (m.Success)
				return new elementMatcher(extraCheck, m.Groups[1].Value);
			// The combined form is tried before the attribute-only form because the greedy value
			// group would otherwise swallow the counter: for Button[@Name=ok][1], the
			// attribute-only pattern also matches, with the value "ok][1".
			m = s_reElementWithAttributeAndCounter.Match(query);
			if (m.Success)
				return new elementMatcher(extraCheck, m.Groups[1].Value, m.Groups[2].Value, unescapeAttributeValue(m.Groups[3].Value), int.Parse(m.Groups[4].Value));
			m = s_reElementWithAttribute.Match(query);
			if (m.Success)
				return new elementMatcher(extraCheck, m.Groups[1].Value, m.Groups[2].Value, unescapeAttributeValue(m.Groups[3].Value));
			m = s_reElementWithCounter.Match(query);
			if (m.Success)
				return new elementMatcher(extraCheck, m.Groups[1].Value, int.Parse(m.Groups[2].Value));
			return null;
		}

		public static DependencyObject selectSingleNode(string query, Func<DependencyObject, bool> extraCheck)
		{
			matcherBase m = constructMatcher(query, extraCheck);

			if (null == m)
				throw new Exception("Invalid query string {0}".FormatWith(query));

			// The walk's result says whether the matcher signalled a hit; currentObject is then
			// the element the matcher was on.
			bool matched = VisualTreeTraversal.Walk(m);

			if (matched)
				return m.currentObject;
			return null;
		}

		/// <summary>
		/// Convenience methods to de-quote values.
		/// </summary>
		static bool isQuotedWith(this string str, char c)
		{
			// At least two characters are needed, so a lone quote is not taken as both the opening
			// and the closing quote.
			if (string.IsNullOrEmpty(str) || str.Length<2)
				return false;
			return c == str[0] && c == str[str.Length-1];
		}

		class xmlSpecialChar
		{
			public string character;
			public string entity;
		}
		static readonly xmlSpecialChar[] s_xmlSpecialChars = new xmlSpecialChar[]
			{
				new xmlSpecialChar() { character="\"", entity="&quot;"},
				new xmlSpecialChar() { character="'", entity="&apos;"},
				new xmlSpecialChar() { character="<", entity="&lt;"},
				new xmlSpecialChar() { character=">", entity="&gt;"},
				// Last, so that an entity which decoding "&amp;" uncovers is not decoded again.
				new xmlSpecialChar() { character="&", entity="&amp;"},}
					;
		static string decodeXmlCharacters(this string str)
		{
			// A string with no '&' is returned as it is, without the replacement passes.
			if (-1 == str.IndexOf('&'))
				return str;
			foreach (var x in s_xmlSpecialChars)
				str = str.Replace(x.entity, x.character);
			return str;
		}

		static string unescapeAttributeValue(string s)
		{
			if (string.IsNullOrEmpty(s))
				return string.Empty;
			// Only matching outer quotes are stripped, so 'abc" keeps both of its quote
			// characters.
			if (s.isQuotedWith('"') || s.isQuotedWith('\''))
				s = s.Substring(1, s.Length-2);
			return s.decodeXmlCharacters();
		}
	}
}
