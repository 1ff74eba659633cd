/*
 * Defines the JSON request and response objects for UI automation commands. A request's Execute
 * produces an ActionResponse. UI requests first find their target with a visual-tree query,
 * limiting candidates to FrameworkElements the concrete request can handle, and then act on that
 * element. AppendValueRequest reads the element's value through a value provider, appends text,
 * applies backspace characters and writes the result back.
 */
using System;

using Newtonsoft.Json;
using System.Windows;

namespace TelriTra.Web.JSON
{
	public abstract class RequestBase
	{
		public abstract ActionResponse Execute();

		[JsonIgnore]
		public virtual bool requiresGuiThread { get { return true; } }
	}
	[JsonObject]
	public class ActionResponse
	{
		[JsonProperty]
		public int statusCode;
		[JsonProperty]
		public string statusDescription;

		public static ActionResponse exception(Exception ex)
		{
			var ret = new ActionResponse();
			// Failures always carry a negative code: an HResult of 0 becomes -1, 5 becomes -5, and
			// negative values are kept, which leaves 0 for success.
			ret.statusCode = ex.HResult;
			if (0 == ret.statusCode)
				ret.statusCode = -1;
			else if (ret.statusCode > 0)
				ret.statusCode = -ret.statusCode;
			ret.statusDescription = ex.Message;
			return ret;
		}

		protected void setOK()
		{
			statusCode = 0;
			statusDescription = "OK";
		}
		public static ActionResponse OK { get { var t = new ActionResponse(); t.setOK(); return t; } }
	}
	public class GetValueResponse : ActionResponse
	{
		[JsonProperty]
		public string value;
		public GetValueResponse()
			: base()
		{ value = ""; }
		public static GetValueResponse withValue(string val)
		{
			var ret = new GetValueResponse();
			ret.setOK();
			ret.value = val;
			return ret;
		}
	}

	public abstract class UiAutomationRequestBase : RequestBase
	{
		[JsonProperty]
		public string query;

		protected abstract ActionResponse Execute(FrameworkElement target);

		[JsonIgnore]
		public override bool requiresGuiThread { get { return true; } }

		protected virtual bool canExecuteOnElement(FrameworkElement e)
		{
			return true;
		}

		public override ActionResponse Execute()
		{
			// The filter runs inside the matcher, so elements that fail it are skipped and do not
			// count toward an index in the query.
			var t = VisualTree.xpath.selectSingleNode(query, (uie) =>
			{
				var fe = uie as FrameworkElement;
				if (null == fe)
					return false;
				if (!canExecuteOnElement(fe))
					return false;
				return true;
			})
				as FrameworkElement;
			if (null == t)
				throw new Exception("The query \"{0}\" returned no suitable elements".FormatWith(query));

			return Execute(t);
		}
	}
}

namespace TelriTra.Web.JSON
{
	[JsonObject]
	public class AppendValueRequest : UiAutomationRequestBase
	{
		[JsonProperty]
		public string value;
		protected override bool canExecuteOnElement(FrameworkElement e)
		{
			return ValueProviders.isSupported(e);
		}
		protected override ActionResponse Execute(FrameworkElement elt)
		{
			var prov = ValueProviders.create(elt);
			string cur = prov.Value;

			// A null current value is treated as empty.
			if (null == cur)
				cur = string.Empty;
			var sb = new System.Text.StringBuilder(cur.Length + value.Length);
			sb.Append(cur);
			sb.Append(value);

			// deal with codes 8==backspace
			int i = 0;
			while (i < sb.Length)
			{
				// Each backspace removes itself and the character before it, or only itself at the
				// start. Example: "ab" followed by a backspace gives "a". At index 2, both "b" and
				// the backspace are removed, i drops to 0 and then moves on to 1.
				if (8 == sb[i])
				{
					var r = i - 1;
					var len = 2;
					if (r < 0)
					{
						r = 0;
						len = 1;
					}
					sb.Remove(r, len);
					i -= len;
				}
				i++;
			}

			cur = sb.ToString();
			prov.SetValue(cur);
			return ActionResponse.OK;
		}
	}
}
