/*
 * Appends a line of text to a file. The path is either mapped from a virtual path through the
 * current HTTP request or taken as given as a physical path. Write opens or creates the file,
 * seeks to its end and adds the message followed by CRLF, and it swallows any error.
 */
#region Using directives
using System.IO;
using System.Web;
using Dynamsoft.ITA.Framework;
#endregion
namespace Dynamsoft.ITA.Framework
{
	public class FileHelper
	{
		private string m_strFilePath = "";
		
		public FileHelper(string strFilePath)
		{
			// MapPath goes through HttpContext.Current, so this overload works only while a web
			// request is being handled.
			m_strFilePath = HttpContext.Current.Server.MapPath(strFilePath);
		}

		public FileHelper(string strFilePath, bool isPhysicalPath)
		{
			if (isPhysicalPath)
			{
				m_strFilePath = strFilePath;
			}
			else
			{
				m_strFilePath = HttpContext.Current.Server.MapPath(strFilePath);
			}
		}



		public void Write(string strMessage)
		{
			FileStream fileStream = null;
			StreamWriter sw = null;

			try
			{
				fileStream = new FileStream(m_strFilePath, FileMode.OpenOrCreate,FileAccess.Write);
				
				sw = new StreamWriter(fileStream);
			
				sw.BaseStream.Seek(0, SeekOrigin.End);
				sw.Write(strMessage + "\r\n");      

				sw.Flush();
			}
			catch
			{
				//do nothing
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}

				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}
	}
}
