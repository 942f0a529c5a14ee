/*
 * Code-behind for an admin page that edits the form layout of one issue type: adding fields to
 * rows, changing field heights, removing fields and choosing which of the History, Links,
 * Attachments and Comments tabs appear and in what order. Every request runs Page_Load first,
 * which reads the issue type id from the URL and sets up the project tree. On the first visit,
 * InitForm fills the dropdowns, the layout preview and the tab settings. On a postback, the button
 * handler changes the layout in the database and then calls InitForm again, so the lists match the
 * saved layout. Each step opens its own DbProvider and closes it in a finally block.
 */
using System;
using System.ComponentModel;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page for editing the form layout of an issue type.
	/// </summary>
	public class FormEdit : System.Web.UI.Page
	{
		// ErrorLabel
		protected System.Web.UI.WebControls.Label lblErrMessage;
		// Add Field
		protected System.Web.UI.WebControls.DropDownList ddlFieldToAdd;
		protected System.Web.UI.WebControls.DropDownList ddlRow;
		protected System.Web.UI.WebControls.RadioButton radLeft;
		protected System.Web.UI.WebControls.RadioButton radRight;
		protected System.Web.UI.WebControls.RadioButton radWholeRow;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnAddField;
		// Change Height
		protected System.Web.UI.WebControls.DropDownList ddlFieldHeight;
		protected System.Web.UI.WebControls.TextBox txtFieldHeight;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnChangeHeight;
		// Remove Field
		protected System.Web.UI.WebControls.DropDownList ddlFieldToRemove;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnRemoveField;
		// Configure Tab
		protected System.Web.UI.WebControls.CheckBox chkHistory;
		protected System.Web.UI.WebControls.CheckBox chkLinks;
		protected System.Web.UI.WebControls.CheckBox chkAttachments;
		protected System.Web.UI.WebControls.CheckBox chkComments;
		protected System.Web.UI.WebControls.TextBox txtOrderHistory;
		protected System.Web.UI.WebControls.TextBox txtOrderLinks;
		protected System.Web.UI.WebControls.TextBox txtOrderAttachments;
		protected System.Web.UI.WebControls.TextBox txtOrderComments;
		// button
		protected System.Web.UI.HtmlControls.HtmlInputButton btnSave;

		// form main view
		protected System.Web.UI.HtmlControls.HtmlGenericControl divcontrols;
		protected System.Web.UI.HtmlControls.HtmlTable ITA_FormTabTable;
		protected System.Web.UI.HtmlControls.HtmlTableCell tab_td_0;
		protected System.Web.UI.HtmlControls.HtmlTableCell tab_td_1;
		protected System.Web.UI.HtmlControls.HtmlTableCell tab_td_2;
		protected System.Web.UI.HtmlControls.HtmlTableCell tab_td_3;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tab_div_0;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tab_div_1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tab_div_2;
		protected System.Web.UI.HtmlControls.HtmlGenericControl tab_div_3;
		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label lblPreview;

		// control define
		protected System.Web.UI.WebControls.Label FormMgrTitleLabel;
		protected System.Web.UI.WebControls.Label lblEdit;		

		/// <summary>
		/// Prefix put in front of raw exception messages before they are HTML-encoded into
		/// lblErrMessage.
		/// </summary>
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Stays -1 until GetParameter parses the IssueTypeId query value. Every layout query and
		/// update in this page uses it.
		/// </summary>
		private int iIssueTypeId = -1;

		#region Web Form Designer generated code

		/// <summary>
		/// The event handlers are wired before base.OnInit runs, so Load and the ServerClick
		/// handlers are attached before ASP.NET raises them.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support  do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{		
			this.btnAddField.ServerClick += new System.EventHandler(this.btnAddField_ServerClick);
			this.btnChangeHeight.ServerClick += new System.EventHandler(this.btnChangeHeight_ServerClick);
			this.btnRemoveField.ServerClick += new System.EventHandler(this.btnRemoveField_ServerClick);
			this.btnSave.ServerClick += new System.EventHandler(this.btnSave_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// ASP.NET raises Load before postback click events, so iIssueTypeId and the tree are set
		/// before any button handler uses them.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.Initialize();
		}

		/// <summary>
		/// The error label is cleared on every request, so a message only shows the errors from the
		/// current request. The form is built here only on the first visit. On postbacks the button
		/// handlers rebuild it after making their change.
		/// </summary>
		private void Initialize()
		{
			ClearErrorInformation();
			this.GetParameter();
			this.LoadTreeData();

			if (!this.IsPostBack)
			{
				// the first time
				this.InitForm();
			}
		}

		/// <summary>
		/// Checks that the issue type exists and stores its id. If the IssueType constructor throws
		/// one of the four "not exist" ITAException kinds, or any non-ITA exception occurs, the
		/// finally block redirects to the error page with Admin.aspx as the return target. Other
		/// ITAException kinds only leave a message on the label.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag eFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				
				// The object is built only so that its constructor can throw. GetIssueTypeId gives
				// 0 when the parameter is missing or malformed.
				IssueType issueType = new IssueType(GetIssueTypeId(), dbProvider);
				// Int32.Parse throws on a missing or non-numeric value. That falls into the
				// general catch and causes the redirect.
				this.iIssueTypeId = Int32.Parse(UrlHelper.GetParameter("IssueTypeId"));
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				if (exp.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					exp.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					exp.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					exp.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					eFlag = EnumFlag.SystemException;
				}
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				eFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					// The connection is closed before any redirect, so it is released even when
					// the request ends here.
					dbProvider.CloseConnection();
				}
				if (eFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");
				}
			}
		}

		private void ClearErrorInformation()
		{
			this.lblErrMessage.Text = "";
		}

		/// <summary>
		/// Points the tree at this issue type's Form node. A missing or non-numeric
		/// ProjectOrTemplateId or IssueTypeId only sets the error label and does not redirect.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Form,
					Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), this.GetIsTemplate(),
					Int32.Parse(UrlHelper.GetParameter("IssueTypeId"))));
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
		}

		/// <summary>
		/// Only the exact, case-sensitive string "True" counts as a template. "true", an empty
		/// value or a missing value gives false.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate") == "True")
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds every list and the preview from the database. The button handlers call this
		/// after each change, so the add list drops a field that was just added and the remove list
		/// drops one that was just removed.
		/// </summary>
		private void InitForm()
		{
			this.InitFieldsToAdd();
			this.InitFieldsToRemove();
			this.InitFieldsToChangeHeight();
			this.InitControls();
			this.InitTab();
		}

		/// <summary>
		/// Does nothing when the remove list is empty. The field name is read before the database
		/// call, so an ITAException message can name the field.
		/// </summary>
		private void DeleteFieldFromForm()
		{
			string strFieldName = "";				
			DbProvider dbProvider = null;
			try
			{
				if(this.ddlFieldToRemove.Items.Count != 0)
				{
					int iFieldId = Convert.ToInt32(this.ddlFieldToRemove.SelectedValue);

					strFieldName = this.ddlFieldToRemove.SelectedItem.Text;
					
					dbProvider = new DbProvider();
					LayoutControl target = new LayoutControl(this.iIssueTypeId, iFieldId, dbProvider);
					target.Delete();
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode("Error deleting field \"" + strFieldName + "\": " + exp.Message);
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}

		/// <summary>
		/// Offers only the issue type's fields that are not yet placed on the form. Example: if the
		/// issue type has fields A, B and C and the layout already holds B, the list shows A and C,
		/// sorted by field name.
		/// </summary>
		private void InitFieldsToAdd()
		{
			this.ddlFieldToAdd.Items.Clear();
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				FieldArray fieldArray = new FieldArray();

				FieldsInIssueType fTypes = new FieldsInIssueType(this.iIssueTypeId, dbProvider);
				
				FieldInIssueTypeArray all = fTypes.GetAllFieldsInIssueType();
				if (all != null && all.Count != 0)
				{
					Field temp;
					foreach(FieldInIssueType ft in all)
					{
						temp = ft.GetField();
						// The field whose id is 14 is always left out of the add list.
						if(temp.GetFieldId() != 14)
						{
							fieldArray.Add(temp);
						}
					}
				}

                fieldArray.Sort(typeof(Field), "GetFieldName", true);


				LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
				LayoutControlArray controlArray = lcs.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl);
				bool exist = false;
				// This is a nested scan: each candidate field is compared against every placed
				// control by field id, and it is kept only when no control matches.
				if (fieldArray != null && fieldArray.Count != 0)
				{
					foreach (Field fe in fieldArray)
					{
						exist = false;
						if(controlArray != null && controlArray.Count != 0)
						{
							foreach (LayoutControl lc in controlArray)
							{
								if(lc.GetFieldId() == fe.GetFieldId())
								{
									exist = true;
									break;
								}
							}
						}

						if (!exist)
						{
                            this.ddlFieldToAdd.Items.Add(new ListItem(fe.GetFieldName(), fe.GetFieldId().ToString()));
						}
					}
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error initializing form: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}

		/// <summary>
		/// Each item's value is "fieldId,height", for example "7,20". ChangeHeight uses only the
		/// part before the comma.
		/// </summary>
		private void InitFieldsToChangeHeight()
		{
			DbProvider dbProvider = null;
			try
			{
				ddlFieldHeight.Items.Clear();
				dbProvider = new DbProvider();

				LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
				LayoutControlArray controls = lcs.GetLayoutControlListForChangeHeight();
				if (controls != null && controls.Count != 0)
				{
					int fieldId;
					Field field;
					string value;
					foreach (LayoutControl lc in controls)
					{
						fieldId = lc.GetFieldId();
						field = new Field(fieldId, dbProvider);
						value = string.Format("{0},{1}", lc.GetFieldId(), lc.GetHeight());
                        this.ddlFieldHeight.Items.Add(new ListItem(field.GetFieldName(), value));
					}
				}

				// The first item is selected and the textbox shows its height. controls.Get(0) is
				// the control that produced that first item, so the two match.
				if (this.ddlFieldHeight.Items.Count != 0)
				{
					this.ddlFieldHeight.SelectedIndex = 0;
					LayoutControl control = controls.Get(0);
					this.txtFieldHeight.Text = control.GetHeight().ToString();
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error initializing form: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}

		/// <summary>
		/// The text is the field name and the value is the field id, ordered by the query's label
		/// order. DeleteFieldFromForm reads the selected value back as the id to delete.
		/// </summary>
		private void InitFieldsToRemove()
		{
			DbProvider dbProvider = null;

			try
			{
				this.ddlFieldToRemove.Items.Clear();
				dbProvider = new DbProvider();
				LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
				LayoutControlArray controls = lcs.GetLayoutControlListOrderByLabel(EnumLayoutControlType.enumControl);
				if (controls != null && controls.Count != 0)
				{
					int fieldId;
					Field field;
					foreach (LayoutControl lc in controls)
					{
						fieldId = lc.GetFieldId();
						field = new Field(fieldId, dbProvider);
                        this.ddlFieldToRemove.Items.Add(new ListItem(field.GetFieldName(), lc.GetFieldId().ToString()));
					}
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error initializing form: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}
		
		/// <summary>
		/// The Table passed in includes one header row, so a count of n gives row choices 1 to n-1.
		/// "1" is always added, so a table with only the header row still offers row 1. Example: 4
		/// rows gives 1, 2 and 3.
		/// </summary>
		private void InitRow(int iRowCount)
		{
			// iRowCount contain table header (1 row)
			this.ddlRow.Items.Clear();
			this.ddlRow.Items.Add(new ListItem("1","1"));
			for (int i = 2; i < iRowCount; i++)
			{
				this.ddlRow.Items.Add(new ListItem(i.ToString(),i.ToString()));
			}
		}

		/// <summary>
		/// Every tab checkbox and order box is reset first, so a tab that is not in the layout
		/// shows as unchecked with its order box disabled.
		/// </summary>
		private void InitTab()
		{
			DbProvider dbProvider = null;

			// first time
			this.txtOrderAttachments.Enabled = false;
			this.txtOrderComments.Enabled = false;
			this.txtOrderHistory.Enabled = false;
			this.txtOrderLinks.Enabled = false;
			this.chkAttachments.Checked = false;
			this.chkComments.Checked = false;
			this.chkHistory.Checked = false;
			this.chkLinks.Checked = false;
			
			try
			{
				dbProvider = new DbProvider();
				LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
				LayoutControlArray lcArray = lcs.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumTab);
				// With no tab controls, the whole tab strip is hidden, and the checkboxes stay
				// unchecked from the reset above.
				if (lcArray == null || lcArray.Count == 0)
				{
					this.ITA_FormTabTable.Visible = false;
				}
				else
				{
					this.ITA_FormTabTable.Visible = true;

					// The strip has four fixed cells. Cell 0 is styled active, cells below the tab
					// count get the hidden style plus a click handler, and the remaining cells get
					// the plain style with no click handler. Example: two tabs leaves cells 2 and
					// 3 inert. Every div except the first is hidden with display:none.
					int constCount = 4;
					int actuallyDoingCount = lcArray.Count;
					HtmlTableCell td;
					HtmlGenericControl div;
					for(int i=0; i<constCount; i++)
					{
						td = (HtmlTableCell)this.FindControl("tab_td_" + i);
						td.Attributes.Remove("class");
						td.Attributes.Remove("onclick");
						if(i == 0)
						{
							td.Attributes.Add("class","FormTab_TdActive");
							td.Attributes.Add("onclick", "javascript:handleTabEvent('"+ i +"');");
						}
						else if(i < actuallyDoingCount)
						{
							td.Attributes.Add("class","FormTab_TdHidden");
							td.Attributes.Add("onclick", "javascript:handleTabEvent('"+ i +"');");
						}
						else
						{
							td.Attributes.Add("class","FormTab_Td");
						}
						td.Align = "center";
						td.InnerHtml = "&nbsp;";

						div = (HtmlGenericControl)this.FindControl("tab_div_" + i);
						div.Attributes.Remove("class");
						div.Attributes.Add("class", "FormTab_Div");
						if (i != 0)
						{
							div.Style.Remove("display");
							div.Style.Add("display", "none");
						}
					}

					// Tabs are labelled in position order. When no cell or div exists for an
					// index, that tab is skipped. The tab's X position is shown as its order
					// number in the matching textbox.
					for (int i = 0; i < actuallyDoingCount; i++)
					{
						LayoutControl lc = lcArray.Get(i);

						td = (HtmlTableCell)this.FindControl("tab_td_" + i);
						div = (HtmlGenericControl)this.FindControl("tab_div_" + i);

						if (td != null && div != null)
						{
							div.Style["Height"] = "50px";

							switch (lc.GetFieldControlType())
							{
								case EnumFieldControlType.enumCommentControl:
									td.InnerHtml = "Comment";
									div.InnerHtml = "Comment";
									this.chkComments.Checked = true;
									this.txtOrderComments.Text = lc.GetXPosition().ToString();
									this.txtOrderComments.Enabled = true;
									break;
								case EnumFieldControlType.enumLinksControl:
									td.InnerHtml = "Links";
									div.InnerHtml = "Links";
									this.chkLinks.Checked = true;
									this.txtOrderLinks.Text = lc.GetXPosition().ToString();
									this.txtOrderLinks.Enabled = true;
									break;
								case EnumFieldControlType.enumHistoryControl:
									td.InnerHtml = "History";
									div.InnerHtml = "History";
									this.chkHistory.Checked = true;
									this.txtOrderHistory.Text = lc.GetXPosition().ToString();
									this.txtOrderHistory.Enabled = true;
									break;
								case EnumFieldControlType.enumAttachmentsControl:
									td.InnerHtml = "Attachments";
									div.InnerHtml = "Attachments";
									this.chkAttachments.Checked = true;
									this.txtOrderAttachments.Text = lc.GetXPosition().ToString();
									this.txtOrderAttachments.Enabled = true;
									break;
							}
						}
					}
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error initializing form: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}

		/// <summary>
		/// The editable layout Table is generated from the database and put into divcontrols. Its
		/// row count then sets which row numbers the add panel offers.
		/// </summary>
		private void InitControls()
		{
			DbProvider dbProvider = null;
			try
			{
				divcontrols.Controls.Clear();
				dbProvider = new DbProvider();
				FormLayoutControlsPopulate populate = new FormLayoutControlsPopulate(dbProvider);
				Table tb = populate.GetEditLayoutControlForm(this.iIssueTypeId);
				divcontrols.Controls.Add(tb);
				this.InitRow(tb.Rows.Count);
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error initializing form: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}

		/// <summary>
		/// Placement comes from the radio buttons: whole row is 0, right is 2, and left (the
		/// default) is 1. The row number is parsed from the selected row item's text.
		/// </summary>
		private void AddFieldToForm()
		{			
			DbProvider dbProvider = null;
			string strFieldName = "";
			EnumFlag eFlag = EnumFlag.Init;
			try
			{
				if(this.ddlFieldToAdd.Items.Count != 0)
				{
					int iFieldId = Convert.ToInt32(this.ddlFieldToAdd.SelectedValue);
					strFieldName = this.ddlFieldToAdd.SelectedItem.Text;
					int iRowPosition = Convert.ToInt32(this.ddlRow.SelectedItem.Text);

					int iXPosition = 1; // left
					if(this.radWholeRow.Checked) iXPosition = 0;
					else if(this.radRight.Checked) iXPosition = 2;

					dbProvider = new DbProvider();
					LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
                    Field targetField = new Field(iFieldId, dbProvider);
                    // The initial height depends on the field's data type: plain text and HTML
                    // fields get 60, and every other data type gets 20.
                    if (targetField.GetFieldDataType() == EnumFieldDataType.enumPlainText
                        || targetField.GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        lcs.AddField(iXPosition, iRowPosition, iFieldId, 60);
                    }
                    else
                    {
                        lcs.AddField(iXPosition, iRowPosition, iFieldId, 20);
                    }
				
				    eFlag = EnumFlag.Success;
			    }
			}
			catch (ITAException exp)
			{
                this.lblErrMessage.Text = HttpUtility.HtmlEncode("Error adding field \"" + strFieldName + "\": " + exp.Message);
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
				}
				if (eFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
				}
			}
		}

		
		/// <summary>
		/// Saves the height typed in the textbox for the selected field. A non-numeric height
		/// becomes an enumFormSetHeightError ITAException, so the outer catch shows it with the
		/// "changing field height" prefix.
		/// </summary>
		private void ChangeHeight()
		{
			DbProvider dbProvider = null;
			try
			{
				if (this.ddlFieldHeight.Items.Count != 0)
				{
					string strValue = this.ddlFieldHeight.SelectedValue;
					
					// The value is split on the comma, and only strArray[0] is used as the field
					// id. The stored height after the comma is ignored in favour of the textbox.
					string[] strArray = strValue.Split(new char[]{','});
					// fieldid;
					int fieldId = Convert.ToInt32(strArray[0]);
					// new height
					int height = 0;
					try
					{
						height = Convert.ToInt32(this.txtFieldHeight.Text);
					}
					catch (System.Exception)
					{
						throw new ITAException(EnumITAException.enumFormSetHeightError);
					}
					dbProvider = new DbProvider();
					LayoutControl lc = new LayoutControl(this.iIssueTypeId, fieldId, dbProvider);
					lc.SetHeight(height);
				}
			}
			catch (ITAException exp)
			{
				this.lblErrMessage.Text = "Error changing field height: " + exp.Message;
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}
			}
		}
	
		/// <summary>
		/// Returns 0 when IssueTypeId is missing, empty or not a valid Int32, and never throws.
		/// </summary>
		private int GetIssueTypeId()
		{
			int iId = 0;
			if (UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
			{
				try
				{
					iId = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
				}
				catch (Exception)
				{
				}
			}

			return iId;
		}

		/// <summary>
		/// After the change, each of the three layout buttons calls InitForm so that the dropdowns,
		/// preview and tab settings show the new layout.
		/// </summary>
		private void btnAddField_ServerClick(object sender, System.EventArgs e)
		{
			this.AddFieldToForm();
			this.InitForm();
		}

		private void btnChangeHeight_ServerClick(object sender, System.EventArgs e)
		{
			this.ChangeHeight();
			this.InitForm();
		}

		private void btnRemoveField_ServerClick(object sender, System.EventArgs e)
		{
			this.DeleteFieldFromForm();
			this.InitForm();
		}

		/// <summary>
		/// Builds matching lists of tab names and order numbers from the checked tabs and hands
		/// them, with a width of 100, to SaveTabs. The Add calls run in the order History, Links,
		/// Attachments, Comments, so the order boxes supply the order numbers.
		/// </summary>
		private void btnSave_ServerClick(object sender, System.EventArgs e)
		{
			DbProvider dbProvider = null;
			try
			{
				StringArray nameArray = new StringArray();
				IntArray positionArray = new IntArray();
				int value;
				if (this.chkHistory.Checked)
				{
					// The order falls back to 1 when the text is not a valid integer or is below
					// 1. Examples: "3" gives 3, "0" gives 1, and "abc" gives 1.
					value = 1;
					try
					{
						value = Convert.ToInt32(this.txtOrderHistory.Text);
						if (value < 1)
						{
							value = 1;
						}

					}
					catch { }
					
					nameArray.Add("History");
					positionArray.Add(value);
				}
				if (this.chkLinks.Checked)
				{
					value = 1;
					try
					{
						value = Convert.ToInt32(this.txtOrderLinks.Text);
						if (value < 1)
						{
							value = 1;
						}
					}
					catch { }
					nameArray.Add("Links");
					positionArray.Add(value);
				}
				if (this.chkAttachments.Checked)
				{
					value = 1;
					try
					{
						value = Convert.ToInt32(this.txtOrderAttachments.Text);
						if (value < 1)
						{
							value = 1;
						}
					}
					catch { }
					nameArray.Add("Attachments");
					positionArray.Add(value);
				}
				if (this.chkComments.Checked)
				{
					value = 1;
					try
					{
						value = Convert.ToInt32(this.txtOrderComments.Text);
						if (value < 1)
						{
							value = 1;
						}
					}
					catch { }
					nameArray.Add("Comments");
					positionArray.Add(value);
				}

				int iWidth = 100;

				dbProvider = new DbProvider();
				LayoutControls lcs = new LayoutControls(this.iIssueTypeId, dbProvider);
				lcs.SaveTabs(this.iIssueTypeId, nameArray, positionArray, iWidth);
			}
			catch (Exception exp)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if (dbProvider != null)
				{					
					dbProvider.CloseConnection();
					dbProvider.Dispose();
					dbProvider = null;
				}

				// This is in the finally block, so the form is rebuilt even when saving fails, and
				// the error label keeps the failure message.
				this.InitForm();
			}
		}
	}
}
