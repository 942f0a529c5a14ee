/*
 * Builds the client-side form data for one issue of one issue type. The constructor reads the
 * layout order of the displayed fields from the database, then fills three buffers in a fixed
 * order: per-field rule scripts, the workflow state script, and an XML block of field values. The
 * display id list has to be filled first, because the XML builder orders fields by it and
 * GetFormScript uses it to choose which fields get date pickers. GetFormScript wraps the XML in a
 * hidden div and joins both script buffers into an init function and an OnChange handler,
 * rereading the date, time and zone settings on each call.
 */
using System;
using System.Text;
using System.Web;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// 用于UI层的一些帮助函数，请尽量不要非UI程序调用该类。如需要请移到Framework中。
	/// public API can't be changed.
	/// 用来分析组织Issue的数据。
	/// </summary>
	public class Analyze
	{
		/// <summary>
		/// Database access shared by every step; it is passed to the layout, field-type, project
		/// and configuration readers.
		/// </summary>
		DbProvider m_objDbProvider;

		/// <summary>
		/// Allocated in the constructor but never appended to by the code here.
		/// </summary>
		StringBuilder m_strbHTML;

		/// <summary>
		/// Receives the XML data island from CreateIssueFieldDataXml; GetFormScript copies it into
		/// a hidden div.
		/// </summary>
		StringBuilder m_strbIssueFieldDataXml;

		/// <summary>
		/// Receives the InitRules and OnWhen functions and the listener registrations for ordinary
		/// fields; AnalyzeFieldsInIssueType fills it.
		/// </summary>
		StringBuilder m_strbFieldInitScript;
		/// <summary>
		/// Receives the InitRules and OnTransition functions of the workflow state field;
		/// AnalyzeWorkflow fills it.
		/// </summary>
		StringBuilder m_strbWorkflowScript;
		string m_strCurrentUser;

		IssueTypeNode m_objIssueTypeNode;

		/// <summary>
		/// Field ids of the laid-out controls, in layout position order; both the XML ordering and
		/// the Display flag are derived from it.
		/// </summary>
		IntArray m_aryDisplayFieldIds;

		/// <summary>
		/// objIssueTypeNode is dereferenced without a check, so a null one throws
		/// NullReferenceException; only objDbProvider is asserted. objIssue is read only when
		/// isCreateIssue is false.
		/// </summary>
		public Analyze(bool isCreateIssue, Issue objIssue, IssueTypeNode objIssueTypeNode, string strCurrentUser, DbProvider objDbProvider)
		{	
			AssertHelper.AssertNotNull(objDbProvider, "DbProvider");			

			m_objIssueTypeNode = objIssueTypeNode;
			m_strCurrentUser = strCurrentUser;
			m_objDbProvider = objDbProvider;
			int iIssueTypeId = objIssueTypeNode.GetIssueTypeId();

			m_strbFieldInitScript = new System.Text.StringBuilder();
			m_strbWorkflowScript = new System.Text.StringBuilder();
			m_strbIssueFieldDataXml = new StringBuilder();

			m_strbHTML = new StringBuilder();

			//项目中决定的布局属性.
			LayoutControls objLayoutControls = new LayoutControls(iIssueTypeId, m_objDbProvider);
			
			//所有要布局的控件
			LayoutControlArray arLayoutControlList = objLayoutControls.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl);
			// Only controls of type enumControl are taken, so a field with no such layout entry
			// counts as not displayed.
			int iFieldCount = arLayoutControlList.Count;
			m_aryDisplayFieldIds = new IntArray();

			
			// Ids are added without a duplicate check, so the list keeps whatever order and
			// repeats the layout returns.
			for(int i=0;i<iFieldCount;i++)
			{
				LayoutControl objControlLayout = (LayoutControl)arLayoutControlList.Get(i);
				int iDisplayFieldId = objControlLayout.GetFieldId();

				//控件应显示的Id值的顺序要记录下来，以供生成Issue Field Data Xml时方便排序。
				m_aryDisplayFieldIds.Add(iDisplayFieldId);
			}
			

			//处理字段属性及规则一
			AnalyzeFieldsInIssueType();
			//处理字段属性及规则二
			AnalyzeWorkflow();
			//处理所有字段实例数据，并从Issue填入Xml中。
			CreateIssueFieldDataXml(isCreateIssue, objIssue);
		}


		
		/// <summary>
		/// For each field that has rules or allowed values, emits an InitRules function holding the
		/// non-When rules and an OnWhen function holding the When and WhenNot rules. It then
		/// registers the field on every field those conditions read. For example, if field 7 has a
		/// When rule on field 5 plus one other rule, InitRules gets the other rule, OnWhen gets the
		/// When rule, and field 5's variable gets AddEventListener("OnChange", &lt;field 7
		/// variable&gt;).
		/// </summary>
		private void AnalyzeFieldsInIssueType()
		{
			int iIssueTypeId = m_objIssueTypeNode.GetIssueTypeId();
			FieldsInIssueType objFieldType = new FieldsInIssueType(iIssueTypeId, m_objDbProvider);
			IntArray aryAllowedValuesFieldId = objFieldType.GetAllowedValuesFieldId();
			FieldNodeArray arFields = m_objIssueTypeNode.GetFieldNodeArray();

			foreach(FieldNode node in arFields)
			{
				//闭包，供rule中的条件应用变化后用来刷新val的。（目前没有必要cache，url不能太长。）
				IntArray aryFieldIds = new IntArray(); //实际上应该Cache住，因为之前就算过。
				
				//当值有变化，则刷新选项。
				string strFieldClientName = WebClientDefine.GetFieldClientVariableName(node.GetFieldId());
				
				// The rule nodes are taken before the gate below, because the gate needs their
				// count.
				FieldRuleNodeArray arRuleNodes = node.GetFieldRuleNodeArray();

				//有rule才生成对应的init函数调用。
				int iFieldId = node.GetFieldId();

				// A field with neither rules nor allowed values gets no InitRules or OnWhen at
				// all, so the client sees those members as undefined on that field object.
				if(arRuleNodes.Count > 0 || aryAllowedValuesFieldId.Exists(iFieldId))
				{
					m_strbFieldInitScript.AppendFormat("{0}.InitRules=function()", strFieldClientName);					
					m_strbFieldInitScript.Append("{");
					m_strbFieldInitScript.Append(DebugScript.strEnter);
					if (aryAllowedValuesFieldId.Exists(iFieldId))
					{
						// The allowed-value setup is written before any rule script, so it runs
						// first when InitRules is called.
						m_strbFieldInitScript.AppendFormat("{0}.SetAllowedValueRuleId(-1,false);", strFieldClientName);
					}
					// The OnWhen body is built in its own buffer so that it can be appended after
					// InitRules closes; otherwise it would nest inside InitRules.
					StringBuilder strbOnChange = new StringBuilder("");
					strbOnChange.AppendFormat("{0}.OnWhen=function()", strFieldClientName);					
					strbOnChange.Append("{");
					strbOnChange.Append(DebugScript.strEnter);					
					
					foreach( FieldRuleNode node1 in arRuleNodes )
					{
						// The same generator interface serves both kinds of rule; only the buffer
						// it writes to depends on the rule type.
						IRuleGenerator generator = RuleFactory.GetRuleGenerator(node1, false);
						if(node1.GetRuleType() == EnumFieldRuleType.enumWhen
							|| node1.GetRuleType() == EnumFieldRuleType.enumWhenNot)
						{
							strbOnChange.Append(generator.GetRuleScript());
							// Several rules on the same condition field would otherwise register
							// the same listener more than once.
							if (!aryFieldIds.Exists(node1.GetConditionFieldId()))
							{
								aryFieldIds.Add(node1.GetConditionFieldId());
							}
						}
						else
						{							
							m_strbFieldInitScript.Append(generator.GetRuleScript());
						}	
						DebugScript.AppendEnter(m_strbFieldInitScript);						
					}
					
					strbOnChange.Append("}");
					strbOnChange.Append(DebugScript.strEnter);
					
					
					m_strbFieldInitScript.Append("}");
					m_strbFieldInitScript.Append(DebugScript.strEnter);

					// OnWhen is emitted as a sibling assignment after the closing brace of
					// InitRules.
					m_strbFieldInitScript.Append(strbOnChange.ToString());

					// One OnChange registration per distinct condition field, in the order those
					// fields first appear among the rules.
					foreach( int iId in aryFieldIds )
					{
						string strFieldClient = WebClientDefine.GetFieldClientVariableName(iId);
						m_strbFieldInitScript.AppendFormat("{0}.AddEventListener(\"OnChange\",{1});",strFieldClient, strFieldClientName);
						DebugScript.AppendEnter(m_strbFieldInitScript);
					}
				}
	
			}

		}
		
		
		/// <summary>
		/// Emits two functions on the workflow state field. InitRules pushes every state name as an
		/// allowed value, sets the current state and marks the field as the state field.
		/// OnTransition restores the flags of the fields used in transitions, then runs an if /
		/// else-if chain keyed by destination state that applies that transition's field rules. It
		/// then saves the flags and reruns OnWhen and CompleteRules on each client field that has
		/// an OnWhen function.
		/// </summary>
		private void AnalyzeWorkflow()
		{
			WorkflowNode objWorkflowNode = m_objIssueTypeNode.GetWorkflowNode();
            
			WorkflowStateNodeArray arStates = objWorkflowNode.GetWorkflowStateNodeArray();
			
			WorkflowTransitionNodeArray arTransitions = objWorkflowNode.GetWorkflowTransitionNodeArray();
			
			// The state field uses a reserved id from WebClientDefine rather than a field node id.
			int iFieldId = WebClientDefine.INT_FIELD_ID_FOR_WORKFLOW_STATE;
			string fieldName = WebClientDefine.GetFieldClientVariableName( iFieldId );

			m_strbWorkflowScript.AppendFormat("{0}.InitRules=function()", fieldName);					
			m_strbWorkflowScript.Append("{");
			m_strbWorkflowScript.Append(DebugScript.strEnter);

			bool bInitValueFound = false;
			//所有有效状态加到ArrayList中。
			foreach(WorkflowStateNode node in arStates)
			{
				// Names are escaped with EncodeValueInXml here and unescaped by
				// _ITA_Function_DecodeXmlString on the client, so quotes inside a state name do
				// not break the generated string literal.
				string strStateValue = Common.EncodeValueInXml(node.GetStateName());
				m_strbWorkflowScript.AppendFormat("{0}.m_aryAllowedValues.push(_ITA_Function_DecodeXmlString(\"{1}\"));",fieldName, strStateValue);
                DebugScript.AppendEnter(m_strbWorkflowScript);

				// The comparison is exact and case-sensitive string equality.
				if(node.GetStateName() == objWorkflowNode.GetCurrentStateName())
				{
					bInitValueFound = true;
				}
			}
			
			string strCurrentValue = Common.EncodeValueInXml(objWorkflowNode.GetCurrentStateName());
			// Keeps the current value selectable even when it is no longer a configured state. For
			// example, with states Open and Closed and a current state of Reopened, the pushes are
			// Open, Closed, Reopened.
			if(!bInitValueFound)
			{
				m_strbWorkflowScript.AppendFormat("{0}.m_aryAllowedValues.push(_ITA_Function_DecodeXmlString(\"{1}\"));",fieldName, strCurrentValue);
			}
			m_strbWorkflowScript.AppendFormat("{0}.UpdateValueNow(_ITA_Function_DecodeXmlString(\"{1}\"));",fieldName, strCurrentValue);
            DebugScript.AppendEnter(m_strbWorkflowScript);
			
			m_strbWorkflowScript.AppendFormat("{0}.SetStateField();",fieldName);
			m_strbWorkflowScript.Append("}");
			DebugScript.AppendEnter(m_strbWorkflowScript);


			m_strbWorkflowScript.AppendFormat("{0}.OnTransition=function()", fieldName);					
			m_strbWorkflowScript.Append("{");
			m_strbWorkflowScript.Append(DebugScript.strEnter);           

			// Flags are restored on these fields before any transition rule runs, so the rules
			// start from the state they had before the last transition.
			IntArray arTransitionFieldIds = objWorkflowNode.GetFieldIdArrayUseInTransitions();
			foreach( int id in arTransitionFieldIds )
			{
				string strRecoveryFieldId = WebClientDefine.GetFieldClientVariableName( id );
				m_strbWorkflowScript.AppendFormat("{0}.RestoreFlagsToBeforeTransition();", strRecoveryFieldId);
				DebugScript.AppendEnter(m_strbWorkflowScript);
			}
			
			// Makes the first transition open an "if" and every later one open an "else if"; with
			// no transitions no chain is written and OnTransition only restores and saves flags.
			bool ifStart = true;

			foreach(WorkflowTransitionNode node in arTransitions )
			{
				string strDestState = Common.EncodeValueInXml(node.GetDestWorkflowStateName());
				if(ifStart)
				{
					// The chain tests the destination state against the field's current value on
					// the client, so only the first transition whose destination matches applies
					// its rules.
					m_strbWorkflowScript.AppendFormat("if({0}.m_objCurrentValue==_ITA_Function_DecodeXmlString(\"{1}\"))",fieldName, strDestState);
					m_strbWorkflowScript.Append("{");
					ifStart = false;
				}
				else
				{
					m_strbWorkflowScript.AppendFormat("else if({0}.m_objCurrentValue==_ITA_Function_DecodeXmlString(\"{1}\"))",fieldName, strDestState);
					m_strbWorkflowScript.Append("{");
				}
				FieldNodeArray arFields = node.GetFieldNodeArray();
				foreach(FieldNode arnode in arFields)
				{
					FieldRuleNodeArray arRules = arnode.GetFieldRuleNodeArray();
					foreach(FieldRuleNode rule in arRules)
					{
						IRuleGenerator generator = RuleFactory.GetRuleGenerator(rule, false);
						m_strbWorkflowScript.Append(generator.GetRuleScript());
					}
					DebugScript.AppendEnter(m_strbWorkflowScript);
				}
				m_strbWorkflowScript.Append("}");
				m_strbWorkflowScript.Append(DebugScript.strEnter);
			}

			// Saving happens after the chain, so what gets stored is the result of the rules just
			// applied.
			foreach( int id in arTransitionFieldIds )
			{
				string strSaveFieldId = WebClientDefine.GetFieldClientVariableName( id );
				m_strbWorkflowScript.AppendFormat("{0}.SaveFlagsAfterTransition();", strSaveFieldId);
				m_strbWorkflowScript.Append(DebugScript.strEnter);
			}
			
			// aryFieldArray is a client-side variable that this code does not define; the loop
			// reruns the When rules of every field after a transition.
			m_strbWorkflowScript.Append("var iFieldCount = aryFieldArray.length;");
			m_strbWorkflowScript.Append("for(var i=0; i<iFieldCount; i++)");
			m_strbWorkflowScript.Append("{");
			m_strbWorkflowScript.Append("var objFieldObject=aryFieldArray[i];");
			m_strbWorkflowScript.Append("if(objFieldObject.OnWhen!=null && typeof(objFieldObject.OnWhen)==\"function\")");
			m_strbWorkflowScript.Append("{");
			m_strbWorkflowScript.Append("objFieldObject.OnWhen();");
			m_strbWorkflowScript.Append("objFieldObject.CompleteRules();");
			m_strbWorkflowScript.Append("}");
			m_strbWorkflowScript.Append("}");
			m_strbWorkflowScript.Append(DebugScript.strEnter);
			
			m_strbWorkflowScript.Append("}");
			m_strbWorkflowScript.Append(DebugScript.strEnter);
			
		}

		/// <summary>
		/// Orders the fields as the displayed ones in layout order, followed by the remaining
		/// fields in the node array's order, and writes one Field element for each. When creating,
		/// field 2 is filled with the project name, field 3 with the issue type name and the rest
		/// with "". When editing, values come from the issue, and date and date-time values are
		/// turned into local-time strings.
		/// </summary>
		private void CreateIssueFieldDataXml(bool isCreateIssue, Issue objIssue)
		{
			//除了系统确定的几个字段外，其他控件值直接读，控件不显示时直接读Issue.IssueTypeNode上的字段值。
			
			//内建Id值需要从IssueTypeNode中读取。
			string strIssueTypeName = m_objIssueTypeNode.GetIssueTypeName();

			m_strbIssueFieldDataXml.Append("<xml id=\"ITA_RootNode\"><xmp>"); //Attention: to use &lt; instead of < and &quot; instead of ".
			
			m_strbIssueFieldDataXml.Append("<ITARoot><Fields>");
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);

            // One helper instance is reused for every date field, so its local-time conversion and
            // formatting are consistent across the document.
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

			FieldNodeArray fieldNodeArray = m_objIssueTypeNode.GetFieldNodeArray();
			//有布局属性和无布局属性的排到一起，都按流动布局处理。Issue就可以按流动布局对待了。
			//解析排好序的Ids。

			FieldNodeArray fieldNodeArrayNew = new FieldNodeArray();

			int iFieldCount = m_aryDisplayFieldIds.Count;
			// A display id with no matching field node is skipped rather than failing.
			for (int index = 0; index < iFieldCount; index++)
			{
				int fieldId = m_aryDisplayFieldIds.Get(index);
				FieldNode node = fieldNodeArray.GetFieldNodeByFieldId(fieldId);
				if (node != null)
				{
					fieldNodeArrayNew.Add(node);
				}
			}
			
			// Fields absent from the layout are appended after the displayed ones; they still get
			// XML nodes, with Display set to False.
			foreach (FieldNode node in fieldNodeArray)
			{
				int fieldId = node.GetFieldId();
				if (!m_aryDisplayFieldIds.Exists(fieldId))
				{
					fieldNodeArrayNew.Add(node);
				}
			}
			//按排好的序加载Field。

			IntArray ary = StringHelper.GetFieldIdsControledBySystem();
			foreach(FieldNode node in fieldNodeArrayNew)
			{
				int fieldId = node.GetFieldId();
				string strFieldName = node.GetFieldName();
				EnumFieldDataType enumFieldDataType = node.GetFieldDataType();
				int iDigitNum = node.GetDigitNum();

				//如果字段号复合特殊规定值，则根据规定走不同方案。
				//always return non-null.
				
				bool isControledBySystem = ary.Exists(fieldId);
				// This is the same test GetFormScript uses to decide on date pickers.
				bool isDisplay = m_aryDisplayFieldIds.Exists(fieldId);
				// Field id 14 never gets an XML node.
				if (fieldId != 14)
				{
                    string strFieldValue;
					if (isCreateIssue)
					{
						if (fieldId == 2)
						{							
							int iProjectId = m_objIssueTypeNode.GetProjectId();
							Project objThis =new Project(iProjectId, m_objDbProvider);
							string strProjectName = objThis.GetName();
							// A null project name becomes "" so that the Value element stays
							// empty.
							strFieldValue = (strProjectName == null ? "" : strProjectName);
						}
						else if (fieldId == 3)
						{
							strFieldValue = strIssueTypeName;
						}
						else
						{
							strFieldValue = "";
						}
					}
					else
					{
						object objFieldValue = objIssue.GetFieldValue(fieldId);
						// A missing value produces an empty Value element.
						if (objFieldValue == null)
						{
							strFieldValue = "";
						}
						else
						{	
							//显示前根据时区来显示
							if (enumFieldDataType == EnumFieldDataType.enumDateTime)
							{
								try
								{
									// Unboxing needs the stored object to be exactly a boxed long;
									// any other type throws InvalidCastException, which the catch
									// turns into an assertion and an empty value.
									long dateTimeLong = (long)objFieldValue;
									// Zero or negative stored values are shown as empty rather
									// than converted.
									if (dateTimeLong > 0)
									{
										DateTime dateTimeUtc = DateTimeHelper.ToDate(dateTimeLong);
										// The stored value is treated as UTC and shifted to the
										// configured local time before it is formatted.
										DateTime dateTimeLocal = dateTimeHelper.ToLocalDateTime(dateTimeUtc);
										strFieldValue = dateTimeHelper.ToDateTimeString(dateTimeLocal);
									}
									else
									{
										strFieldValue = "";
									}

								}
								catch
								{
									AssertHelper.Assert(false, "Date time field value convert failed.");
									strFieldValue = "";
								}
							}
							else if (enumFieldDataType == EnumFieldDataType.enumDate)
							{
								try
								{
									long dateTimeLong = (long)objFieldValue;
									if (dateTimeLong > 0)
									{
										DateTime dateTimeUtc = DateTimeHelper.ToDate(dateTimeLong);
										DateTime dateTimeLocal = dateTimeHelper.ToLocalDateTime(dateTimeUtc);
										// Same conversion as the date-time branch above, but only
										// the date part is formatted.
										strFieldValue = dateTimeHelper.ToDateString(dateTimeLocal);
									}
									else
									{
										strFieldValue = "";
									}

								}
								catch
								{
									AssertHelper.Assert(false, "Date field value convert failed.");
									strFieldValue = "";
								}
							}
							else
							{
								// Every other data type is written through its own ToString.
								strFieldValue = objFieldValue.ToString();
							}
						}
					}
					CreateFieldXmlNode(fieldId, strFieldName, enumFieldDataType, iDigitNum, strFieldValue, isDisplay, isControledBySystem);
				}
			}
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.Append("</Fields></ITARoot>");

			m_strbIssueFieldDataXml.Append("</xmp></xml>");
 
		}
		


		/// <summary>
		/// Writes one Field element carrying the id, the escaped name, the numeric data type, the
		/// digit count, the escaped value and two booleans. The booleans are formatted by
		/// bool.ToString, so they come out as True or False. A null or empty value becomes an empty
		/// Value element.
		/// </summary>
		private void CreateFieldXmlNode(int iFieldId, string strFieldName, EnumFieldDataType enumFieldDataType, int iDigitNum, string strValue, bool isDisplay, bool isControledBySystem)
		{				
			m_strbIssueFieldDataXml.AppendFormat("<Field id=\"{0}\">", iFieldId);
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.AppendFormat("<FieldName>{0}</FieldName>", Common.EncodeValueInXml(strFieldName));
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.AppendFormat("<DataType>{0}</DataType>", (int)enumFieldDataType);
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.AppendFormat("<DigitNumber>{0}</DigitNumber>", iDigitNum);
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			if (strValue == null || strValue == "")
			{
				m_strbIssueFieldDataXml.Append("<Value></Value>");				
			}
			else
			{
				m_strbIssueFieldDataXml.AppendFormat("<Value>{0}</Value>", Common.EncodeValueInXml(strValue));	
			}
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.AppendFormat("<Display>{0}</Display>", isDisplay);
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.AppendFormat("<SystemField>{0}</SystemField>", isControledBySystem);
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
			m_strbIssueFieldDataXml.Append("</Field>");
			DebugScript.AppendEnter(m_strbIssueFieldDataXml);
		}

		/// <summary>
		/// Assembles the page fragment: the hidden XML div, then a script defining
		/// _ITA_Function_OnInit and _ITA_Function_OnChange. OnInit sets the user, format, time zone
		/// and revision constants, loads the fields, sets up date pickers and declares one variable
		/// per field. It then runs the stored rule and workflow scripts, which reference those
		/// variables, and calls _ITA_Function_InitAllFields with the state field. lRev is written
		/// into ITA_ConstValue_IssueRev unchanged.
		/// </summary>
		public string GetFormScript(long lRev)
		{
			StringBuilder sbTemp = new StringBuilder();

			sbTemp.Append("<div style=\"display:none;\">");
			sbTemp.Append(m_strbIssueFieldDataXml.ToString());
			sbTemp.Append("</div>");
            DebugScript.AppendEnter(sbTemp);
			sbTemp.Append("<script language=\"javascript\">");
            DebugScript.AppendEnter(sbTemp);
			
			sbTemp.Append("function _ITA_Function_OnInit(){");
            DebugScript.AppendEnter(sbTemp);

			// The user name is escaped on the server and decoded on the client, so it cannot end
			// the string literal early.
			sbTemp.AppendFormat("ITA_ConstValue_CurrentUser=_ITA_Function_DecodeXmlString(\"{0}\");", 
				Common.EncodeValueInXml(m_strCurrentUser));
            DebugScript.AppendEnter(sbTemp);

			GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);
			string strDateFormat = objGeneralConfiguration.GetDateFormat();
			string strTimeFormat = objGeneralConfiguration.GetTimeFormat();
			decimal decTimeZone = objGeneralConfiguration.GetDecTimeZone();
			// The date-time format is the date format, a space and the time format; for example
			// "yyyy-MM-dd" and "HH:mm" give "yyyy-MM-dd HH:mm".
			string strDateTimeFormat = strDateFormat + " " + strTimeFormat; 

			sbTemp.AppendFormat("ITA_ConstValue_DateFormat=\"{0}\";", strDateFormat);
			DebugScript.AppendEnter(sbTemp);
			sbTemp.AppendFormat("ITA_ConstValue_DateTimeFormat=\"{0}\";", strDateTimeFormat);
			DebugScript.AppendEnter(sbTemp);
			sbTemp.AppendFormat("ITA_ConstValue_TimeZone=\"{0}\";", decTimeZone);
			DebugScript.AppendEnter(sbTemp);
			
			sbTemp.AppendFormat("ITA_ConstValue_IssueRev=\"{0}\";", lRev);
			DebugScript.AppendEnter(sbTemp);
			
			sbTemp.Append("_ITA_Function_LoadAllFields();");
            DebugScript.AppendEnter(sbTemp);
			
			FieldNodeArray nodeArray = m_objIssueTypeNode.GetFieldNodeArray();


			foreach (FieldNode node in nodeArray)
			{
				int fieldId = node.GetFieldId();
				string strFieldVariableName = WebClientDefine.GetFieldClientVariableName(fieldId);
				EnumFieldDataType enumFieldDataType = node.GetFieldDataType();
				// Only displayed date and date-time fields get a picker; the second argument is
				// true for date-time and false for date-only.
				if(m_aryDisplayFieldIds.Exists(fieldId))
				{
					if(enumFieldDataType==EnumFieldDataType.enumDate)
					{
						string strDatePickerTableName = WebClientDefine.GetDatePickerTableClientName(fieldId);
					
						sbTemp.AppendFormat(string.Format("_ITA_Function_InitDatePicker(\"{0}\", false, true, _ITA_Function_OnChange);", strDatePickerTableName));
						DebugScript.AppendEnter(sbTemp);
	
					}
					else if(enumFieldDataType==EnumFieldDataType.enumDateTime)
					{
						string strDatePickerTableName = WebClientDefine.GetDatePickerTableClientName(fieldId);
					
						sbTemp.AppendFormat(string.Format("_ITA_Function_InitDatePicker(\"{0}\", true, true, _ITA_Function_OnChange);", strDatePickerTableName));
						DebugScript.AppendEnter(sbTemp);
					}
				}
				
				// A variable is declared for every field in the node array, displayed or not,
				// because rule scripts may name hidden fields too.
				sbTemp.AppendFormat("var {0}=_ITA_Function_GetFieldObjectById({1});",
					strFieldVariableName, fieldId);
				DebugScript.AppendEnter(sbTemp);
			
			}

			// The rule scripts come after the variable declarations, so the field variables they
			// use are already assigned when they run.
			sbTemp.Append(m_strbFieldInitScript.ToString());
			DebugScript.AppendEnter(sbTemp);
			
			sbTemp.Append(m_strbWorkflowScript.ToString());
			DebugScript.AppendEnter(sbTemp);
			
			
			
			int iFieldIdForState = WebClientDefine.INT_FIELD_ID_FOR_WORKFLOW_STATE;
			string strFieldVariableIdForState = WebClientDefine.GetFieldClientVariableName(iFieldIdForState);
			
			// The workflow state field is passed in by its client variable, which was declared in
			// the loop above.
			sbTemp.AppendFormat("_ITA_Function_InitAllFields({0});", strFieldVariableIdForState);
			DebugScript.AppendEnter(sbTemp);
			sbTemp.Append("var btnSubmit_top=document.getElementById(\"ITA_SubmitButton_top\");");
			sbTemp.Append("var btnSubmit_bottom=document.getElementById(\"ITA_SubmitButton_bottom\");");			
			sbTemp.Append("_ITA_Function_WaitForReady(btnSubmit_top, btnSubmit_bottom);");


			sbTemp.Append("}");
			DebugScript.AppendEnter(sbTemp);
			//client submit page addevent function
			sbTemp.Append("function _ITA_Function_OnChange(objEventControl){");
			//发送当前值给服务器更新
			sbTemp.Append("var objEventControl = _ITA_Function_UpdateEventControlValue(objEventControl);");
			sbTemp.Append("var objITAObject=_ITA_Function_GetFieldObjectByClientId(objEventControl.id);");
			sbTemp.Append("objITAObject.OnTransition();");//目前onchange,onbutton结构相同，不必区分.
			sbTemp.Append("objITAObject.OnChange();");
			sbTemp.Append("objITAObject.RefreshRelatedFieldsWhenChange();");
			
			//大部分由ontransition,onchange刷成onbutton一个object，配置相应的控件.
			sbTemp.Append("_ITA_Function_RefreshForm(objEventControl);");
			//全部检查，基于当前值显示或关闭相应控件.
			sbTemp.Append("_ITA_Function_CheckAllFieldsWhenChange();");
			sbTemp.Append("}");


			sbTemp.Append("</script>");


			return sbTemp.ToString();
		}
	}
}
