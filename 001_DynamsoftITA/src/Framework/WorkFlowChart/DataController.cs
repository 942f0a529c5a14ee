/*
 * Holds workflow definitions as XML text in a static field that every caller shares. The customize
 * configuration is loaded into ConfigController once, when it has not been set yet. Transition
 * carries a transition id with its origin and destination state ids. WorkFlowException builds its
 * message from a lazily created table of enum-keyed texts, or from a caller's string.
 */
using System;
using System.IO;


using System.Text;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	public class Transition
	{
		public Transition(int iTransitionID, int iOrigStateID, int iDestStateID )
		{
			  m_iOrigStateID = iOrigStateID;
			  m_iDestStateID = iDestStateID;
			  m_iTransitionID = iTransitionID;
		}
		
		//Accessors...
		public int GetTransitionID()
		{
			return m_iTransitionID;
		}
		
		public int GetOrigStateID()
		{
			return m_iOrigStateID;
		}
		
		public int GetDestStateID()
		{
			return m_iDestStateID;
		}

		
		//members
		private int m_iTransitionID;
		private int m_iOrigStateID;
		private int  m_iDestStateID;
		
	}


	public class DataController
	{
        public DataController()
        {}

		public static void LoadFromXMLFile(string strFilePath)
		{         
 			// An empty path falls back to "workflow.xml", which is resolved relative to the
 			// process's current directory.
 			if(strFilePath == "")
			{
				strFilePath = "workflow.xml";
			}

			string strXML    = null;
			// The file is read whole as UTF-16 (Encoding.Unicode).
			StreamReader reader = new StreamReader(strFilePath, System.Text.Encoding.Unicode);
			strXML = reader.ReadToEnd();
			reader.Close();

			xmlContent = strXML;
			
			// customize.xml is loaded only on the first load, while ConfigController.xmlCustomize
			// is still null. Later calls reuse it.
			if(ConfigController.xmlCustomize == null)
			{			
			
				LoadCustomizeFromXMLFile("customize.xml");			
			
			}

		}


		public static void LoadFromXMLString(string strWorkFlow)
		{
			// Unlike LoadFromString, this sets the content only and never loads the customize
			// file.
			xmlContent = strWorkFlow;
		}

		public static void LoadFromString(string strWorkFlow)
		{
			xmlContent = strWorkFlow;
			if(ConfigController.xmlCustomize == null)
			{
				LoadCustomizeFromXMLFile("customize.xml");
			}
		}
		
		public static void LoadCustomizeFromXMLFile(string strFilePath)
		{			
			if(strFilePath == "")
			{
				strFilePath = "customize.xml";
			}

			string strXML    = null;
			
			try
			{
				StreamReader reader = new StreamReader(strFilePath, System.Text.Encoding.Unicode);
				strXML = reader.ReadToEnd();
				reader.Close();

				ConfigController.xmlCustomize = strXML;
				ConfigController.GetCustomizeConfigs();
			}
			catch (System.SystemException se)
			{
				// Any system error during reading or parsing is reported as a missing customize
				// file, with the original exception passed along.
				throw new WorkFlowException("Error: Customize file can't be found", se);
			}
        }


		/// <summary>
		/// Shared by all threads. It is volatile so each read sees the latest assigned string.
		/// </summary>
		public static volatile string xmlContent;

	}

	/// <summary>
	/// Summary description for WorkFlowException.
	/// </summary>
	public class WorkFlowException : System.ApplicationException
	{
		private EnumWorkFlowException enumWorkFlowException;
		private string strMessage = "";
		public WorkFlowException(EnumWorkFlowException workflowExceptionEnum)
		{	
			this.strMessage = GetViExceptionHashTable()[workflowExceptionEnum].ToString();
			enumWorkFlowException = workflowExceptionEnum;
		}

		public WorkFlowException(string strMsg, EnumWorkFlowException workflowExceptionEnum)
		{
			this.strMessage = GetViExceptionHashTable()[workflowExceptionEnum].ToString() + strMsg;
			enumWorkFlowException = workflowExceptionEnum;
		}

		/// <summary>
		/// Starts from the plain message. If the inner exception is a WorkFlowException, its
		/// message is put in front and its enum value is copied.
		/// </summary>
		public WorkFlowException(string strMsg, System.Exception exp):this(strMsg)
		
		{
			if( exp is WorkFlowException)
			{
				this.strMessage = ( (WorkFlowException) exp).strMessage + strMsg;
				this.enumWorkFlowException = ((WorkFlowException) exp).enumWorkFlowException;
			}
		}

		public WorkFlowException(string strMsg)
		{
			this.strMessage = strMsg;
		}
		private static volatile System.Collections.Hashtable WorkFlowExcepitionHashtable;

		private static System.Collections.Hashtable GetViExceptionHashTable()
		{
			// Double-checked lock, so concurrent first calls build the table only once.
			if (WorkFlowExcepitionHashtable == null)
				lock(typeof(WorkFlowException))
					if (WorkFlowExcepitionHashtable == null)
					     WorkFlowExcepitionHashtable = LoadWorkFlowExceptionMessages();

			return WorkFlowExcepitionHashtable;
		}


		public virtual String GetExceptionMessage()
		{
			return this.strMessage;
		}

		public EnumWorkFlowException GetExceptionEnum()
		{
			return enumWorkFlowException;
		}

		public static System.Collections.Hashtable LoadWorkFlowExceptionMessages()
		{
			System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
			hashtable.Add(EnumWorkFlowException.enumCustomizeFileNotFound, "Error: Customize file can't be found.");
			hashtable.Add(EnumWorkFlowException.enumLoadAppearanceError, "Error; Load appearance error.");
			return hashtable;
		}
		
		/// <summary>
		/// Clearing and nulling the table makes the next GetViExceptionHashTable call rebuild it.
		/// </summary>
		public static void UnLoadWorkFlowExceptionMessages()
		{
			WorkFlowExcepitionHashtable.Clear();			
			WorkFlowExcepitionHashtable = null;
		}

		public override string Message
		{
			get { return GetExceptionMessage(); }
		}

	}
}
