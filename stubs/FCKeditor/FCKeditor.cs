// Stand-in for the FCKeditor.Net rich-text editor server control (FredCK.FCKeditorV2.FCKeditor),
// which can't be had here. It is the plainest control that posts its text: a textarea whose id is
// its ClientID and whose name is its UniqueID. Like the editor, its Value is HTML: the textarea shows
// it as plain text, and the posted text becomes its Value HTML-encoded with line breaks as <br>.
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FredCK.FCKeditorV2
{
	/// <summary>
	/// A text editor that posts its text back as Value.
	/// </summary>
	public class FCKeditor : Control, IPostBackDataHandler
	{
		/// <summary>
		/// The HTML of the editor, as rendered and as posted back.
		/// </summary>
		public string Value
		{
			get
			{
				object o = ViewState["Value"];
				return o == null ? string.Empty : (string)o;
			}
			set { ViewState["Value"] = value; }
		}

		/// <summary>
		/// Where the rich editor's files live. The plain textarea loads none.
		/// </summary>
		public string BasePath
		{
			get
			{
				object o = ViewState["BasePath"];
				return o == null ? string.Empty : (string)o;
			}
			set { ViewState["BasePath"] = value; }
		}

		/// <summary>
		/// Name of the rich editor's toolbar. The plain textarea has no toolbar.
		/// </summary>
		public string ToolbarSet
		{
			get
			{
				object o = ViewState["ToolbarSet"];
				return o == null ? string.Empty : (string)o;
			}
			set { ViewState["ToolbarSet"] = value; }
		}

		/// <summary>
		/// Height of the editor.
		/// </summary>
		public Unit Height
		{
			get
			{
				object o = ViewState["Height"];
				return o == null ? Unit.Empty : (Unit)o;
			}
			set { ViewState["Height"] = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
			if (!Height.IsEmpty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
			writer.Write(HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(Value, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""))));
			writer.RenderEndTag();
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string strPosted = postCollection[postDataKey];
			if (strPosted != null)
			{
				strPosted = HttpUtility.HtmlEncode(strPosted.Replace("\r\n", "\n")).Replace("\n", "<br>");
			}
			if (strPosted == null || strPosted == Value)
			{
				return false;
			}
			Value = strPosted;
			return true;
		}

		public void RaisePostDataChangedEvent()
		{
		}
	}
}
