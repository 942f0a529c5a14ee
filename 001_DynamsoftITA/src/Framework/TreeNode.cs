/*
 * Describes one node of a tree by id and parent id, with display text, icon, style, and what
 * happens when it is activated, given as an event type plus an argument such as a URL or script.
 * Every constructor chains into the ten-argument one, so the field initializers for parent id and
 * target are always replaced by the values passed in. Only IsOpen, CssClass and IsHasChild can
 * change after construction.
 */
namespace Dynamsoft.ITA.Framework
{
	public class TreeNode
	{

		public string Id
		{
			get
			{
				return m_strId;
			}
		}

		public string ParentId
		{
			get
			{
				return m_strParentId;
			}
		}

		public enumTreeNodeType NodeType
		{
			get
			{
				return m_enumTreeNodeType;
			}
		}

		public string Text
		{
			get
			{
				return m_strText;
			}
		}

		public string Icon
		{
			get
			{
				return m_strIcon;
			}
		}

		public enumTreeEventType EventType
		{
			get
			{
				return m_enumTreeEventType;
			}
		}

		public string EventArgv
		{
			get
			{
				return m_strEventArgv;
			}
		}

		public string Style
		{
			get
			{
				return m_strStyle;
			}
		}

		public bool IsExpand
		{
			get
			{
				return m_isExpand;
			}
		}

		public bool IsOpen
		{
			get
			{
				return m_isOpen;
			}
			set
			{
				m_isOpen = value;
			}
		}

		public string CssClass
		{
			get
			{
				return m_cssClass;
			}
			set
			{
				m_cssClass = value;
			}
		}

		public bool IsHasChild
		{
			get
			{
				return m_isHasChild;
			}
			set
			{
				m_isHasChild = value;
			}
		}

		public string Target
		{
			get
			{
				return m_strTarget;
			}
		}

		public bool IsAlwaysFolder
		{
			get
			{
				return m_isAlwaysFolder;
			}
		}

		private string m_strId;
		private string m_strParentId = "-1";
		private enumTreeNodeType m_enumTreeNodeType;
		private string m_strText;
		private string m_strIcon;
		private enumTreeEventType m_enumTreeEventType;
		private string m_strEventArgv;
		/// <summary>
		/// No constructor sets CssClass, so it stays an empty string until assigned.
		/// </summary>
		private string m_cssClass = "";
		private string m_strTarget = "_self";
		private string m_strStyle;
		private bool m_isExpand;
		private bool m_isOpen;
		private bool m_isHasChild;
		private bool m_isAlwaysFolder;

		/// <summary>
		/// A node with no action: event type none, with a null argument and a null target.
		/// </summary>
		public TreeNode(string id, string parentId, string text, bool isAlwaysFolder)
			: this(id, parentId, enumTreeNodeType.common, text, null, enumTreeEventType.none, null, null, null, isAlwaysFolder)
		{
		}

		/// <summary>
		/// A URL node that opens in the same frame (target _self).
		/// </summary>
		public TreeNode(string id, string parentId, string text, string url, bool isAlwaysFolder)
			: this(id, parentId, enumTreeNodeType.common, text, null, enumTreeEventType.url, url, "_self", null, isAlwaysFolder)
		{
		}

		public TreeNode(string id, string parentId, string text, string url, string target, bool isAlwaysFolder)
			: this(id, parentId, enumTreeNodeType.common, text, null, enumTreeEventType.url, url, target, null, isAlwaysFolder)
		{
		}

		/// <summary>
		/// Builds a JsEvent node whose event argument is the script text, with no target.
		/// </summary>
		public TreeNode(string id, string parentId, string text, enumTreeEventType eventType, string javaScript, bool isAlwaysFolder)
			: this(id, parentId, enumTreeNodeType.common, text, null, enumTreeEventType.JsEvent, javaScript, null, null, isAlwaysFolder)
		{
		}

		/// <summary>
		/// Lets the caller pick any event type, for example url together with a chosen target.
		/// </summary>
		public TreeNode(string id, string parentId, string text, enumTreeEventType eventType, string url, string target, bool isAlwaysFolder)
			: this(id, parentId, enumTreeNodeType.common, text, null, eventType, url, target, null, isAlwaysFolder)
		{
		}

		/// <summary>
		/// Icon and style can only be set through this constructor; the shorter constructors pass
		/// null for both.
		/// </summary>
		public TreeNode(string id,
						string parentId,
						enumTreeNodeType nodeType, 
						string text,
						string icon,
						enumTreeEventType eventType,
						string eventArgv,
						string target,
						string style,
						bool isAlwaysFolder)
		{
			m_strId = id;
			m_strParentId = parentId;
			m_enumTreeNodeType = nodeType;
			m_strText = text;
			m_strIcon = icon;
			m_enumTreeEventType = eventType;
			m_strEventArgv = eventArgv;
			m_strTarget = target;
			m_strStyle = style;
			m_isAlwaysFolder = isAlwaysFolder;
		}
	}
}
