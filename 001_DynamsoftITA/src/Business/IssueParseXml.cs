/*
 * Reads an issue-update XML message into per-field objects and a set of add/delete requests for
 * attachments, comments and links, all inside the constructor. It first reads the global date
 * format, date-time format, time zone and issue revision. From these it builds one DateTimeHelper,
 * which is shared by every IssueField created from the children of /ITARoot/Fields. It then walks
 * /ITARoot/SysControls and sets a flag and a raw value for each request it finds. Callers read the
 * results through the getters, and the Get...Ids methods turn comma-separated id strings into long
 * arrays.
 */
using System;
using System.Xml;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class IssueParseXml
	{
		// XML feilds
		private string m_strDateFormat;
		private string m_strTimeFormat;
		/// <summary>
		/// Left at 0 when the TimeZone node is empty or its text cannot be converted.
		/// </summary>
		private decimal m_decLocalTimeZone;

		/// <summary>
		/// Stays 0 when the IssueRev node is empty, and is set to -1 when its text is not a valid
		/// integer.
		/// </summary>
		private long m_lIssueRev;
		private bool m_isAddAttachment;
		private string m_strAddAttachmentIds;
		private bool m_isDeleteAttachment;
		private string m_strDeleteAttachmentIds;
		private bool m_isAddComment;
		private string m_strComment;
		private bool m_isDeleteComment;
		private string m_strDeleteCommentIds;
		private bool m_isAddLink;
		private string m_strLinkingIssueId;
		private string m_strLinkDescription;
		private bool m_isDeleteLink;
		private string m_strDeleteLinkIds;
		
		private IssueFieldArray m_aryIssueField;
		
		public IssueParseXml(string strXml, string strCurrentUserName)
		{
			m_isAddAttachment = false;
			m_strAddAttachmentIds = null;
			m_isDeleteAttachment = false;
			m_strDeleteAttachmentIds = null;
			m_isAddComment = false;
			m_strComment = null;
			m_isDeleteComment = false;
			m_strDeleteCommentIds = null;
			m_isAddLink = false;
			// Starts as "" rather than null, so GetLinkingIssueId returns "" when no link is
			// added.
			m_strLinkingIssueId = "";
			m_strLinkDescription = null;
			m_isDeleteLink = false;
			m_strDeleteLinkIds = null;
			
			m_strDateFormat = "";
			m_strTimeFormat = "";
			
			m_aryIssueField = new IssueFieldArray();
			
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml( strXml );

				// get global information
				string glDateFormatXPath = "/ITARoot/GlobalInfo/DateFormat";
				XmlNode glDateFormatNode = doc.SelectSingleNode( glDateFormatXPath );		
				// Each GlobalInfo node must be present. A missing node makes SelectSingleNode
				// return null, reading InnerText then throws, and the outer catch logs the
				// exception and rethrows it.
				if ( glDateFormatNode.InnerText != null && glDateFormatNode.InnerText != "" )
				{
					m_strDateFormat = Common.DecodeValueInXml(glDateFormatNode.InnerText);
				}
				
				string glDateTimeFormatXPath = "/ITARoot/GlobalInfo/DateTimeFormat";
				XmlNode glDateTimeFormatNode = doc.SelectSingleNode( glDateTimeFormatXPath );
				if ( glDateTimeFormatNode.InnerText != null && glDateTimeFormatNode.InnerText != "" )
				{
					string strDateTimeFormat = Common.DecodeValueInXml(glDateTimeFormatNode.InnerText);
					// The time format is whatever follows the date format at the start of the
					// date-time format. For example, date "yyyy-MM-dd" (10 chars) with date-time
					// "yyyy-MM-dd HH:mm" gives Remove(0,10) = " HH:mm", which trims to "HH:mm". A
					// date-time format shorter than the date format makes Remove throw.
					m_strTimeFormat = strDateTimeFormat.Remove(0, m_strDateFormat.Length).Trim();
				}
				
				string glTimeZoneXPath = "/ITARoot/GlobalInfo/TimeZone";
				XmlNode glTimeZoneNode = doc.SelectSingleNode( glTimeZoneXPath );
				if ( glTimeZoneNode.InnerText != null && glTimeZoneNode.InnerText != "" )
				{
					string strTimeZone = Common.DecodeValueInXml(glTimeZoneNode.InnerText);
					try
					{
						m_decLocalTimeZone = Convert.ToDecimal(strTimeZone);
					}
					catch 
					{
						m_decLocalTimeZone = 0;
					}

				}
				
				string glIssueRevXPath = "/ITARoot/GlobalInfo/IssueRev";
				XmlNode glIssueRevNode = doc.SelectSingleNode( glIssueRevXPath );
				if ( glIssueRevNode.InnerText != null && glIssueRevNode.InnerText != "" )
				{
					string strIssueRev = Common.DecodeValueInXml(glIssueRevNode.InnerText);
					try
					{
						m_lIssueRev = Convert.ToInt64(strIssueRev);
					}
					catch
					{
						m_lIssueRev = -1;
					}
				}
				
				// parse field
				DateTimeHelper dateTimeHelper = new DateTimeHelper(m_strDateFormat, m_strTimeFormat, m_decLocalTimeZone);

				string fieldsXPath = "/ITARoot/Fields";
				XmlNode fieldsNode = doc.SelectSingleNode( fieldsXPath );
				XmlNodeList fieldList = fieldsNode.ChildNodes;
				
				for ( int i = 0, len = fieldList.Count; i < len; ++i )
				{
					XmlNode fieldNode = fieldList[i];

					// Each child of Fields becomes an IssueField, in document order. All of them
					// share the same helper and current user name.
					IssueField issueField = new IssueField(fieldNode, dateTimeHelper, strCurrentUserName);
					
					m_aryIssueField.Add(issueField);
				}


				// sys controls
				string sysControlsXPath = "/ITARoot/SysControls";
				XmlNode sysControlsNode = doc.SelectSingleNode( sysControlsXPath );
				XmlNodeList sysControlList = sysControlsNode.ChildNodes;

				for ( int i = 0, len = sysControlList.Count; i < len; ++i )
				{
					XmlNode sysControlNode = sysControlList[i];
					// A control node without a name attribute throws here, which aborts the whole
					// parse through the outer catch.
					string controlName = sysControlNode.Attributes["name"].Value;
					
					switch ( controlName )
					{
						case "Attachment":	// attachment
						{
							XmlNodeList attachmentNodeList = sysControlNode.ChildNodes;
							foreach ( XmlNode attachmentNode in attachmentNodeList )
							{
								// Empty Add or Delete nodes are skipped, so their flags stay
								// false. If the same node name appears more than once, the later
								// one overwrites the earlier value.
								if ( attachmentNode.InnerText != null && attachmentNode.InnerText != "" )
								{
									if ( attachmentNode.Name == "Add" )
									{
										m_strAddAttachmentIds	= Common.DecodeValueInXml(attachmentNode.InnerText);
										m_isAddAttachment		= true;
									}
									else if ( attachmentNode.Name == "Delete" )
									{
										m_strDeleteAttachmentIds = Common.DecodeValueInXml(attachmentNode.InnerText);
										m_isDeleteAttachment	 = true;
									}
								}
							}
						}
						break;
						case "Comment":		// comment
						{
							XmlNodeList commentNodeList = sysControlNode.ChildNodes;
							foreach ( XmlNode commentNode in commentNodeList )
							{
								if ( commentNode.InnerText != null && commentNode.InnerText != "" )
								{
									if ( commentNode.Name == "Add" )
									{
										m_strComment = Common.DecodeValueInXml(commentNode.InnerText);
										m_isAddComment = true;
									}
									else if ( commentNode.Name == "Delete" )
									{
										m_strDeleteCommentIds = Common.DecodeValueInXml(commentNode.InnerText);
										m_isDeleteComment = true;
									}
								}
							}
						}
						break;
						case "Link":		// linking child
						{
							XmlNodeList linkNodeList = sysControlNode.ChildNodes;
							foreach ( XmlNode linkNode in linkNodeList )
							{
								if ( linkNode.InnerText != null && linkNode.InnerText != "" )
								{
									if ( linkNode.Name == "Add" )
									{
										try
										{
											// A link Add holds ID and Description children. The
											// link counts as added only once a non-empty ID has
											// been decoded.
											foreach ( XmlNode childNode in linkNode.ChildNodes )
											{
												if ( childNode.Name == "ID" )
												{
													if ( childNode.InnerText == null || childNode.InnerText == "" )
													{
														// An empty ID stops the scan, so a Description that
														// follows it is not read and m_isAddLink stays
														// false.
														break;
													}
													m_strLinkingIssueId = Common.DecodeValueInXml(childNode.InnerText);
													m_isAddLink = true;
												}
												else if ( childNode.Name == "Description" )
												{
													m_strLinkDescription = Common.DecodeValueInXml(childNode.InnerText);
													// may be "" or null
												}
											}
										}
										catch ( Exception e )
										{
											// Any failure while reading the link children clears
											// the add-link flag, even if an ID had already been
											// read.
											AssertHelper.Assert(false, "Error getting issue link control node in xml." + e.Message);
											m_isAddLink = false;
										}
									}
									else if ( linkNode.Name == "Delete" )
									{
										m_strDeleteLinkIds = Common.DecodeValueInXml(linkNode.InnerText);
										m_isDeleteLink = true;
									}
								}
							}
						}
						break;
						default:
						{
							// An unknown control name only raises an assertion. Parsing then
							// continues with the next control.
							AssertHelper.Assert(false, "Error getting issue control node in xml.");
						}
						break;
					}
				}

			}
			catch ( Exception ex )
			{
				LogHelper.Write(
					System.Reflection.MethodInfo.GetCurrentMethod(),
					ex.Message										
					);
				throw ex;
			}

		}

		public long GetIssueRev()
		{
			return m_lIssueRev;
		}
		
		public IssueFieldArray GetIssueFieldArray()
		{
			return m_aryIssueField;
		}

		public bool IsAddAttachment()
		{
			return m_isAddAttachment;
		}
		public long[] GetAddAttachmentIds()
		{
			if ( m_isAddAttachment )
			{
				// For example, "12,34" gives [12,34]. "12,abc" gives [12,-1] and raises an
				// assertion, and a trailing comma as in "12," yields an empty last entry that also
				// becomes -1.
				string [] sID = m_strAddAttachmentIds.Split(',');
				long [] lID = new long[sID.Length];
				for ( int i = 0; i < sID.Length; ++i )
				{
					try
					{
						lID[i] = Convert.ToInt64(sID[i]);
					}
					catch ( Exception )
					{
						lID[i] = -1;
						AssertHelper.Assert(false, "Error getting attachment id.");
					}
				}
				return lID;
			}
			else
			{
				// Returns an empty array rather than null when no add request was parsed.
				return new long[0];
			}
		}

		public bool IsDeleteAttachment()
		{
			return m_isDeleteAttachment;
		}
		public long[] GetDeleteAttachmentIds()
		{
			if ( m_isDeleteAttachment )
			{
				// Uses the same split-and-convert rule as GetAddAttachmentIds, with -1 for each
				// entry that cannot be converted.
				string [] sID = m_strDeleteAttachmentIds.Split(',');
				long [] lID = new long[sID.Length];
				for ( int i = 0; i < sID.Length; ++i )
				{
					try
					{
						lID[i] = Convert.ToInt64(sID[i]);
					}
					catch ( Exception )
					{
						lID[i] = -1;
						AssertHelper.Assert(false, "Error getting attachment id.");
					}
				}
				return lID;
			}
			else
			{
				return new long[0];
			}
		}

		public bool IsAddComment()
		{
			return m_isAddComment;
		}
		/// <summary>
		/// Returns null when the message held no non-empty comment Add node.
		/// </summary>
		public string GetComment()
		{
			return m_strComment;
		}
		public bool IsDeleteComment()
		{
			return m_isDeleteComment;
		}
		public long[] GetDeleteCommentIds()
		{
			if ( m_isDeleteComment )
			{
				// Uses the same conversion as the attachment ids; an entry that cannot be
				// converted becomes -1 and raises an assertion.
				string [] sID = m_strDeleteCommentIds.Split(',');
				long [] lID = new long[sID.Length];
				for ( int i = 0; i < sID.Length; ++i )
				{
					try
					{
						lID[i] = Convert.ToInt64(sID[i]);
					}
					catch ( Exception )
					{
						lID[i] = -1;
						AssertHelper.Assert(false, "Error getting comment id.");
					}
				}
				return lID;
			}
			else
			{
				return new long[0];
			}
		}

		public bool IsAddLink()
		{
			return m_isAddLink;
		}
		public string GetLinkingIssueId()
		{
			return m_strLinkingIssueId;
		}
		/// <summary>
		/// May be null or "" even when IsAddLink is true, since the Description child is optional.
		/// </summary>
		public string GetLinkDescription()
		{
			return m_strLinkDescription;
		}
		public bool IsDeleteLink()
		{
			return m_isDeleteLink;
		}
		public long[] GetDeleteLinkIds()
		{
			if ( m_isDeleteLink )
			{
				// Uses the same comma split as the other id getters; for example, "5,7" gives
				// [5,7].
				string [] sID = m_strDeleteLinkIds.Split(',');
				long [] lID = new long[sID.Length];
				for ( int i = 0; i < sID.Length; ++i )
				{
					try
					{
						lID[i] = Convert.ToInt64(sID[i]);
					}
					catch ( Exception )
					{
						lID[i] = -1;
						AssertHelper.Assert(false, "Error getting link id.");
					}
				}
				return lID;
			}
			else
			{
				return new long[0];
			}
		}
	}
}
