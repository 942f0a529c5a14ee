using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ITA.Tests
{
    /// <summary>The issue form of Issue/IssueCreate.aspx or IssueEdit.aspx as its script sends it: the
    /// generated OnSubmit (UISupport/FormLayoutControlsPopulate.cs) with js/IssueForm.js posts
    /// "ITA_AjaxMethod=CreateIssue|EditIssue&amp;..." and the XML that Business/IssueParseXml.cs reads
    /// (global info, every field the user may set, the sys controls of the tabs, the issue rev), values
    /// base64 as Site.Encode.</summary>
    public class IssueForm
    {
        public readonly WebPage Page;
        /// <summary>The value of each field the form sends, by field id, as the form holds it when opened.</summary>
        public readonly Dictionary<int, string> Values = new Dictionary<int, string>();
        public string Comment = "", AttachmentIds = "", LinkIssueId = "", LinkDescription = "", DeletedLinkIds = "";
        readonly List<KeyValuePair<int, string>> fields = new List<KeyValuePair<int, string>>();   // id, data type

        public IssueForm(WebPage page)
        {
            Page = page;
            foreach (Match m in Regex.Matches(page.Html, "<Field id=\"(\\d+)\">(.*?)</Field>", RegexOptions.Singleline))
            {
                if (Child(m.Groups[2].Value, "SystemField") == "True") continue;
                int id = int.Parse(m.Groups[1].Value);
                fields.Add(new KeyValuePair<int, string>(id, Child(m.Groups[2].Value, "DataType")));
                string start = Regex.Match(InitRules(id), "UpdateValueNow\\(_ITA_Function_DecodeXmlString\\(\"([^\"]*)\"\\)\\)").Groups[1].Value;
                Values[id] = Decode(start != "" ? start : Child(m.Groups[2].Value, "Value"));
            }
        }

        /// <summary>The values the form's select offers for a field (for the state field, the states its transitions allow).</summary>
        public string[] AllowedValues(int fieldId)
        {
            return Regex.Matches(InitRules(fieldId), "m_aryAllowedValues\\.push\\(_ITA_Function_DecodeXmlString\\(\"([^\"]*)\"\\)\\)")
                .Cast<Match>().Select(m => Decode(m.Groups[1].Value)).ToArray();
        }

        public string Xml()
        {
            var xml = new StringBuilder("<ITARoot><GlobalInfo>");
            foreach (var name in new[] { "DateFormat", "DateTimeFormat", "TimeZone", "IssueRev" })
                xml.Append("<" + name + ">" + Encode(Regex.Match(Page.Html, "ITA_ConstValue_" + name + "=\"([^\"]*)\"").Groups[1].Value) + "</" + name + ">");
            xml.Append("</GlobalInfo><Fields>");
            foreach (var field in fields)
            {
                string rules = InitRules(field.Key);
                xml.Append("<Field id=\"" + field.Key + "\"><DataType>" + field.Value + "</DataType>");
                foreach (var flag in new[] { "Empty", "Required", "ReadOnly" })
                    if (rules.Contains(".Set" + flag + "()")) xml.Append("<" + flag + "/>");
                xml.Append("<Value>" + Encode(Values[field.Key]) + "</Value></Field>");
            }
            xml.Append("</Fields><SysControls>");
            if (Script.Contains("GetInsertedAttachmentIDs()"))
                xml.Append("<Control name=\"Attachment\"><Add>" + Encode(AttachmentIds) + "</Add><Delete></Delete></Control>");
            if (Script.Contains("GetAddedLinkInfo()"))
                xml.Append("<Control name=\"Link\"><Add><ID>" + Encode(LinkIssueId) + "</ID><Description>" + Encode(LinkDescription)
                    + "</Description></Add><Delete>" + Encode(DeletedLinkIds) + "</Delete></Control>");
            if (Script.Contains("GetCommentText()"))
                xml.Append("<Control name=\"Comment\"><Add>" + Encode(Comment) + "</Add></Control>");
            return xml.Append("</SysControls></ITARoot>").ToString();
        }

        /// <summary>Posts the form as Save does; the answer's ErrorType (0 saved, 1 refused) and its decoded Body
        /// (the issue's page, or the message shown above the form).</summary>
        public KeyValuePair<string, string> Save(WebSession session)
        {
            var post = new Dictionary<string, string>();
            foreach (var pair in Regex.Match(Script, "var body = \"([^\"]*)\";").Groups[1].Value.Split('&'))
                post[pair.Split('=')[0]] = pair.Split('=')[1];
            post["Xml"] = Xml();
            var answer = session.PostFields(Regex.Match(Script, "var AjaxFunctionUrl = \"([^\"]*)\";").Groups[1].Value.Replace("/ITA/", ""), post);
            return new KeyValuePair<string, string>(Regex.Match(answer.Html, "<ErrorType>(\\d)</ErrorType>").Groups[1].Value,
                Decode(Regex.Match(answer.Html, "<Body>([^<]*)</Body>").Groups[1].Value));
        }

        string Script { get { return Regex.Match(Page.Html, "function OnSubmit\\(\\).*?_ITA_Function_AjaxPOST", RegexOptions.Singleline).Value; } }

        string InitRules(int fieldId)
        {
            return Regex.Match(Page.Html, "objITAField_" + fieldId + "\\.InitRules=function\\(\\)\\{(.*?)\\}", RegexOptions.Singleline).Groups[1].Value;
        }

        static string Child(string xml, string name)
        {
            return Regex.Match(xml, "<" + name + ">([^<]*)</" + name + ">").Groups[1].Value;
        }

        static string Encode(string text) { return text == "" ? "" : Site.Encode(text); }

        static string Decode(string base64) { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
    }
}
