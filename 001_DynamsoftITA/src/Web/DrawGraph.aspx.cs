/*
 * Serves a workflow diagram for one issue type as a JPEG instead of an HTML page. Page_Load first
 * calls GetWorkFlow, which reads the states and transitions for the IssueTypeId query value and
 * builds them into an XML string, closing the database connection on every path. DrawWorkFlow
 * loads that XML into the static DataController and then calls DrawImage1. DrawImage1 passes the
 * renderer only sizes and colours, so the load has to come first. The bitmap is then written
 * straight to the response, and the response is ended. If GetWorkFlow fails, it writes the error
 * to lblMessage and returns an empty string.
 */
using System;
using Dynamsoft.ITA.Framework;
using System.Text;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;


namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Draws the workflow graph of an issue type as an image.
	/// </summary>
	public class DrawGraph : System.Web.UI.Page
	{
		#region declaration of constants
        /// <summary>
        /// Prepended to the error text that GetWorkFlow shows in lblMessage.
        /// </summary>
        private string ERRORMESSAGEPEFIX = "Error show \"Workflow Visual Presentation\": ";        
		private string ERRORPREFIX = "Error: ";
		#endregion //end declaration of constants
		#region declaration of web controls
        protected System.Web.UI.WebControls.Label lblMessage;       
		#endregion// end declaration of web controls

        /// <summary>
        /// Draw the routine graph of states and transiitons.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event arguments</param>        
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Called outside the try block, so this call's own exceptions are already handled
            // inside GetWorkFlow, which then returns an empty string.
            string strWorkFlow = GetWorkFlow();

            try
            {
                Dynamsoft.ITA.Framework.WorkFlowChart.Appear appear = new Dynamsoft.ITA.Framework.WorkFlowChart.Appear();                
                // Only the bar background colour is set; every other setting keeps the Appear
                // defaults.
                appear.SetBarBackColor(appear.GetColorFromString("#FE8E14"));

                // Each element is drawn at 100 by 100, the sizes DrawWorkFlow passes on to
                // DrawImage1.
                DrawWorkFlow(strWorkFlow,appear);
                               
            }
            catch (Dynamsoft.ITA.Framework.WorkFlowChart.WorkFlowException ex)
            {
                // A WorkFlowException is caught here, but its message is kept only in this local
                // and is not written to the response.
                string strMessage = ex.Message;
              
            }
        }
       
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	          
        /// <summary>
        /// Plot graph.
        /// </summary>
        /// <param name="strWorkFlow">work flow xml string</param>
        /// <param name="objAppear">Appearance of graph.</param>        
        public void DrawWorkFlow(string strWorkFlow, Dynamsoft.ITA.Framework.WorkFlowChart.Appear objAppear)
        {
            // Must run before rendering, because the Images renderer takes no workflow data of its
            // own.
            Dynamsoft.ITA.Framework.WorkFlowChart.DataController.LoadFromXMLString(strWorkFlow);
            //draw image
            DrawImage1(100,100, objAppear);
        }

        /// <summary>
        /// Plot image.
        /// </summary>
        /// <param name="iWidth">Width of one element.</param>
        /// <param name="iHeight">Height of one element.</param>
        /// <param name="objAprearance">Appearance of graph.</param>        
        public void DrawImage(int iWidth, int iHeight, Dynamsoft.ITA.Framework.WorkFlowChart.Appear objAprearance)
        {
            Dynamsoft.ITA.Framework.WorkFlowChart.Images objImages = new Dynamsoft.ITA.Framework.WorkFlowChart.Images();
            System.Drawing.Bitmap bmpImage = objImages.RenderImage(iWidth, iHeight, objAprearance);
           
              // The page returns image bytes, so the content type is switched from HTML.
              Response.ContentType = "image/Jpeg";

              byte[] bBuffer = null;

              System.IO.MemoryStream objStream = new System.IO.MemoryStream();

              bmpImage.Save(objStream, System.Drawing.Imaging.ImageFormat.Jpeg);

              // GetBuffer hands back the stream's underlying array, and that whole array is
              // written below.
              bBuffer = objStream.GetBuffer();

              Response.OutputStream.Write(bBuffer, 0, bBuffer.Length);

              // Ends the response so that no page markup is appended after the image bytes.
              Response.End();
           
        }
        /// <summary>
        /// Plot image in single line.
        /// </summary>
        /// <param name="iWidth">Width of one element.</param>
        /// <param name="iHeight">Height of one element.</param>
        /// <param name="objAprearance">Appearance of graph.</param>        
        public void DrawImage1(int iWidth, int iHeight, Dynamsoft.ITA.Framework.WorkFlowChart.Appear objAprearance)
        {
            Dynamsoft.ITA.Framework.WorkFlowChart.Images objImages = new Dynamsoft.ITA.Framework.WorkFlowChart.Images();
            // RenderImage1 is the variant described as drawing the graph in a single line;
            // DrawImage calls RenderImage instead.
            System.Drawing.Bitmap bmpImage = objImages.RenderImage1(iWidth, iHeight, objAprearance);

            Response.ContentType = "image/Jpeg";

            byte[] bBuffer = null;

            System.IO.MemoryStream objStream = new System.IO.MemoryStream();

            bmpImage.Save(objStream, System.Drawing.Imaging.ImageFormat.Jpeg);

            bBuffer = objStream.GetBuffer();

            Response.OutputStream.Write(bBuffer, 0, bBuffer.Length);

            Response.End();
        }

        /// <summary>
        /// Plot error image
        /// </summary>
        /// <param name="strError">Error to be show.</param>
        /// <param name="iWidth">Width.</param>
        /// <param name="iHeight">Height.</param>        
        public void DrawErrorMessage(string strError, int iWidth, int iHeight)
        {
            Dynamsoft.ITA.Framework.WorkFlowChart.Images objImages = new Dynamsoft.ITA.Framework.WorkFlowChart.Images();
            // Draws the error text itself as a bitmap, so the caller still receives an image
            // rather than HTML.
            System.Drawing.Bitmap bmpImage = objImages.RenderErrorImage(strError, iWidth, iHeight);

            Response.ContentType = "image/Jpeg";

            byte[] bBuffer = null;

            System.IO.MemoryStream objStream = new System.IO.MemoryStream();

            bmpImage.Save(objStream, System.Drawing.Imaging.ImageFormat.Jpeg);

            bBuffer = objStream.GetBuffer();

            Response.OutputStream.Write(bBuffer, 0, bBuffer.Length);

            Response.End();


        }

        /// <summary>
        /// Get string of xml expression for routine
        /// </summary>
        /// <returns>xml exoress string.</returns>
        public string GetWorkFlow()
        {

            // Declared outside the try block so that the finally block can close whatever
            // connection was opened.
            Dynamsoft.ITA.Framework.DbProvider objDbProvider = null;
        
            System.Text.StringBuilder sb = null;
            string strOutPut = "";
            try
            {
                // A missing IssueTypeId gives Convert.ToInt32 a null string, which yields 0, while
                // a non-numeric value throws and is caught by the general handler below.
                int iIssueType = Convert.ToInt32(Request.QueryString["IssueTypeId"]);
                objDbProvider = new DbProvider();

                Dynamsoft.ITA.Business.WorkflowStates objStates = new Dynamsoft.ITA.Business.WorkflowStates(iIssueType, objDbProvider);

                Dynamsoft.ITA.Business.WorkflowStateArray obWorkflowState = objStates.GetAllWorkflowStatesInIssueType();

                // The result has the form <workflow><states><state name="Open"
                // id="1"/></states><transitions><transition id="5" fromstateid="1"
                // tostateid="2"/></transitions></workflow>, with the states section always coming
                // before the transitions.
                sb = new StringBuilder(@"<?xml version=""1.0"" encoding=""utf-8""?><workflow>");
                sb.Append("<states>");
                foreach (Dynamsoft.ITA.Business.WorkflowState objState in obWorkflowState)
                {
                    string strStateName = objState.GetStateName();
                    int iWorkflowStateId = objState.GetWorkflowStateId();
                    // The free-text state name passes through StringHelper.Replace before it goes
                    // into the quoted attribute; the ids are integers and are written as they are.
                    sb.AppendFormat("<state name=\"{0}\" id=\"{1}\"/>", Dynamsoft.ITA.Framework.WorkFlowChart.StringHelper.Replace(strStateName), iWorkflowStateId);
                }
                sb.Append("</states>");

                Dynamsoft.ITA.Business.WorkflowTransitions objTransition = new Dynamsoft.ITA.Business.WorkflowTransitions(iIssueType, objDbProvider);

                Dynamsoft.ITA.Business.WorkflowTransitionArray obTransitions = objTransition.GetAllTransitionsInIssueType();
                sb.Append("<transitions>");
                foreach (Dynamsoft.ITA.Business.WorkflowTransition objSingleTransition in obTransitions)
                {

                    int iWorkflowTransitionId = objSingleTransition.GetWorkflowTransitionId();
                    int iOrigWorkflowStateId = objSingleTransition.GetOrigWorkflowStateId();
                    int iDestWorkflowStateId = objSingleTransition.GetDestWorkflowStateId();                                        
                    // A transition points to its states only by their ids, so these ids must match
                    // the state ids written above.
                    sb.AppendFormat("<transition id=\"{0}\" fromstateid=\"{1}\" tostateid=\"{2}\"/>", iWorkflowTransitionId, iOrigWorkflowStateId, iDestWorkflowStateId);
                }
                sb.Append("</transitions>");

                sb.Append("</workflow>");

                strOutPut = sb.ToString();

                // The finally block still runs after this return, so the connection is closed on
                // success as well.
                return strOutPut;
                                        
            }
            catch (ITAException ex)
            {
                // The message is HTML-encoded because it is placed in a page label.
                lblMessage.Text = System.Web.HttpUtility.HtmlEncode(this.ERRORMESSAGEPEFIX + ex.Message);    
            }

            catch (System.Exception exSys)
            {
                lblMessage.Text = System.Web.HttpUtility.HtmlEncode(this.ERRORMESSAGEPEFIX + exSys.Message);    
            }

            finally
            {
               // This is null when the DbProvider constructor itself threw, so nothing is closed
               // in that case.
               if (objDbProvider != null)
               {
                  objDbProvider.CloseConnection();
               }            
            }
            

            
            // Reached only after an exception, and then strOutPut is still the empty string it was
            // initialised with.
            return strOutPut;
        }

        public void SortStates()
        { 
        
        
        }
    }
}
