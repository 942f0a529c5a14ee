/*
 * Computes the settings the home frame page needs in its markup: one browser family flag and the
 * width of the left frame. The family comes from the reported browser name, or otherwise from user
 * agent substrings, with IE as the fallback. The width comes from a cookie, is bounded and is
 * formatted as a two-column size string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
    public class Home : System.Web.UI.Page
    {
        /// <summary>
        /// Ends up as, for example, "209,*": the left frame width in pixels, then the rest for the
        /// other frame.
        /// </summary>
        protected String m_strLeftFrameWidth = "";

        #region Page Event
        protected bool m_isIE;
        protected bool m_isFirefox;
        protected bool m_isSarafi;
        protected bool m_isOpera;
        private void Page_Load(object sender, System.EventArgs e)
        {
            System.Web.HttpBrowserCapabilities browser = Request.Browser;


            // The IE check uses the reported browser name; for any other browser, the first user
            // agent substring that matches below decides the flags.
            if (browser.Browser == "IE" || browser.Browser.IndexOf("IE/") > -1)
            {
                m_isIE = true;
                m_isFirefox = false;
                m_isSarafi = false;
                m_isOpera = false;
            }
            else
            {
                string strAgent = Request.UserAgent;
                if (strAgent.IndexOf("Gecko/") >= 0)
                {
                    m_isIE = false;
                    m_isFirefox = true;
                    m_isSarafi = false;
                    m_isOpera = false;
                }
                else if (strAgent.IndexOf("AppleWebKit/") >= 0)
                {
                    m_isIE = false;
                    m_isFirefox = false;
                    m_isSarafi = true;
                    m_isOpera = false;
                }
                else if (strAgent.IndexOf("Opera/") >= 0)
                {
                    m_isIE = false;
                    m_isFirefox = false;
                    m_isSarafi = false;
                    m_isOpera = true;
                }
                else
                {
                    m_isIE = true;
                    m_isFirefox = false;
                    m_isSarafi = false;
                    m_isOpera = false;
                }
            }

            int iLeftFrameWidthMin = 20;
            int iLeftFrameWidthMax = 400;
            int iDefineLeftFrameWidth = 209;
            int iLeftFrameWidth = 0;

            try
            {
                // A missing or non-numeric cookie value makes the conversion throw, and the
                // default of 209 is used.
                iLeftFrameWidth = System.Convert.ToInt32(AccountController.GetLeftFrameWidthFromCookie());
            }
            catch (System.Exception)
            {
                iLeftFrameWidth = iDefineLeftFrameWidth;
            }

            // A value below the minimum falls back to the default rather than the minimum, while a
            // value above the maximum is capped: 10 becomes 209, 500 becomes 400, and 300 stays
            // 300.
            if (iLeftFrameWidth < iLeftFrameWidthMin)
            {
                iLeftFrameWidth = iDefineLeftFrameWidth;
            }
            else if (iLeftFrameWidth > iLeftFrameWidthMax)
            {
                iLeftFrameWidth = iLeftFrameWidthMax;
            }

            // "F0" prints the integer without decimals, so 209 gives "209,*".
            this.m_strLeftFrameWidth = iLeftFrameWidth.ToString("F0") + ",*";
        }
        #endregion

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
