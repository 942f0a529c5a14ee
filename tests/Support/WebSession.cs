/*
 * Drives the running site over HTTP the way a browser would, for the tests. WebSession holds one
 * HttpClient whose handler keeps cookies and follows redirects, so a login made through it carries
 * into every later request. Each reply is wrapped as a WebPage holding the final URL, the status
 * and the body. WebPage reads that HTML with regular expressions to find control names, input
 * values, the form's action and the fields a browser would post. Submit and SubmitFile start from
 * those fields, lay the caller's values over them and post to the resolved action. Every call
 * blocks on .Result, so all methods are synchronous.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace ITA.Tests
{
    /// <summary>A browser-like client for the running site (scripts/test starts it): keeps cookies,
    /// follows redirects, and posts a page's form back with its hidden fields and control values.</summary>
    public class WebSession
    {
        /// <summary>
        /// Base address of the site; the environment variable replaces the default when it is set.
        /// Absolute joins a relative path to it with one slash.
        /// </summary>
        public static readonly string SiteUrl = Environment.GetEnvironmentVariable("ITA_SITE_URL") ?? "http://127.0.0.1:18080/ITA";
        readonly HttpClient client;

        public WebSession()
        {
            // The cookie container lives as long as the session, so the cookie set by Login goes
            // out with every later request. Because redirects are followed, a reply's Url is where
            // the site finally landed, not the address that was posted.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
            // Three minutes instead of HttpClient's default of 100 seconds.
            client.Timeout = TimeSpan.FromMinutes(3);
            // TryAddWithoutValidation sends the header as given instead of parsing it first.
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
        }

        public WebPage Get(string path)
        {
            // A non-success status does not throw here; it is kept in the page's Status.
            return Read(client.GetAsync(Absolute(path)).Result);
        }

        /// <summary>GETs the raw bytes of a URL (an image) and its media type.</summary>
        public byte[] GetBytes(string path, out string mediaType)
        {
            var response = client.GetAsync(Absolute(path)).Result;
            // Null when the reply has no Content-Type header.
            mediaType = response.Content.Headers.ContentType?.MediaType;
            return response.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>Posts name/value pairs to a URL, as client script does.</summary>
        public WebPage PostFields(string path, IEnumerable<KeyValuePair<string, string>> fields)
        {
            // The pairs are sent as application/x-www-form-urlencoded; a key that appears twice in
            // the sequence is sent twice.
            return Read(client.PostAsync(Absolute(path), new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>Posts the page's form back: its inputs as the page holds them, changed by
        /// <paramref name="values"/>; <paramref name="button"/> names the clicked submit button,
        /// <paramref name="eventTarget"/> a control that posts back by script.</summary>
        public WebPage Submit(WebPage page, IDictionary<string, string> values = null, string button = null, string eventTarget = null)
        {
            // Starts from what a browser would post with no user input: hidden state fields, input
            // values, checked boxes and selected options.
            var fields = page.FormFields();
            if (values != null)
                foreach (var pair in values) fields[pair.Key] = pair.Value;
            // A submit button is only part of a post when it is clicked, so it is added here. Its
            // value attribute is used, or the name itself when ValueOf finds no such input.
            if (button != null) fields[button] = page.ValueOf(button) ?? button;
            // Imitates the __doPostBack script: the server reads __EVENTTARGET to learn which
            // control raised the postback, and the argument is left empty.
            if (eventTarget != null) { fields["__EVENTTARGET"] = eventTarget; fields["__EVENTARGUMENT"] = ""; }
            var action = page.FormAction();
            // The action is HTML-decoded (an &amp; in its query becomes &) and resolved against
            // the page URL, so a relative action lands next to the page. With no form tag, the
            // page's own URL is used.
            return PostFields(action == null ? page.Url.ToString() : new Uri(page.Url, WebUtility.HtmlDecode(action)).ToString(), fields);
        }

        /// <summary>Posts a page's multipart form back as <see cref="Submit"/> does, with a file in
        /// its file input <paramref name="fileField"/>.</summary>
        public WebPage SubmitFile(WebPage page, IDictionary<string, string> values, string button, string fileField, string fileName, byte[] content)
        {
            // Unlike Submit, values and button are required here; a null values throws in this
            // loop.
            var fields = page.FormFields();
            foreach (var pair in values) fields[pair.Key] = pair.Value;
            fields[button] = page.ValueOf(button) ?? button;
            var form = new MultipartFormDataContent();
            // Each field becomes its own part; the name is quoted by hand so the
            // Content-Disposition header carries it in quotes.
            foreach (var pair in fields) form.Add(new StringContent(pair.Value), "\"" + pair.Key + "\"");
            var file = new ByteArrayContent(content);
            // The media type is fixed, whatever the file name is.
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            // fileField must be the input's form name. FormFields leaves file inputs out, so this
            // is the only part posted for it.
            form.Add(file, "\"" + fileField + "\"", "\"" + fileName + "\"");
            var action = page.FormAction();
            return Read(client.PostAsync(action == null ? page.Url : new Uri(page.Url, WebUtility.HtmlDecode(action)), form).Result);
        }

        public WebPage Login(string user, string password)
        {
            // Fetching the login page first gives the post its hidden state fields and the
            // generated names of its controls.
            var page = Get("Login.aspx");
            // The result is wherever the login redirect ends, so callers check its Url to tell
            // whether the login worked.
            return Submit(page, new Dictionary<string, string> { { page.NameOf("txtUserName"), user }, { page.NameOf("txtPassword"), password } }, page.NameOf("btnLogin"));
        }

        static string Absolute(string path)
        {
            // Any path that starts with "http" is taken as already absolute. Others lose their
            // leading slashes, so "/Login.aspx" becomes SiteUrl + "/Login.aspx".
            return path.StartsWith("http") ? path : SiteUrl + "/" + path.TrimStart('/');
        }

        static WebPage Read(HttpResponseMessage response)
        {
            // After redirects RequestMessage is the last request sent, so the page's Url is the
            // final address.
            return new WebPage(response.RequestMessage.RequestUri, (int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }
    }

    /// <summary>
    /// Snapshot of one reply. Its helpers parse the HTML again on every call.
    /// </summary>
    public class WebPage
    {
        public readonly Uri Url;
        public readonly int Status;
        public readonly string Html;

        public WebPage(Uri url, int status, string html) { Url = url; Status = status; Html = html; }

        /// <summary>The form field name of the control whose id ends with <paramref name="id"/>.</summary>
        public string NameOf(string id)
        {
            // Matches a control whose name ends in the id at a word boundary, so "txtName" finds
            // "ctl00$Main$txtName". The first such control in the page wins.
            var m = Regex.Match(Html, "<(input|select|textarea)[^>]*\\bname=\"([^\"]*\\b" + Regex.Escape(id) + ")\"", RegexOptions.IgnoreCase);
            // With no match the id comes back unchanged, so pages whose names equal their ids work
            // too.
            return m.Success ? m.Groups[2].Value : id;
        }

        public string ValueOf(string name)
        {
            // The name must match exactly, and only input elements are searched, so a select or
            // textarea gives null.
            var m = Regex.Match(Html, "<input[^>]*\\bname=\"" + Regex.Escape(name) + "\"[^>]*>", RegexOptions.IgnoreCase);
            return m.Success ? Attribute(m.Value, "value") : null;
        }

        public string FormAction()
        {
            // Only the first form in the page is read.
            var m = Regex.Match(Html, "<form[^>]*>", RegexOptions.IgnoreCase);
            return m.Success ? Attribute(m.Value, "action") : null;
        }

        public Dictionary<string, string> FormFields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                // An input with no type attribute counts as text.
                string name = Attribute(m.Value, "name"), type = (Attribute(m.Value, "type") ?? "text").ToLower();
                // Buttons are left for Submit to add, and file inputs for SubmitFile.
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                // As in a browser, boxes and radios that are not checked are not posted.
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\bchecked", RegexOptions.IgnoreCase)) continue;
                // A checked box with no value posts "on". A later input with the same name
                // overwrites an earlier one.
                fields[name] = Attribute(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // The lazy match with Singleline stops each select at its own closing tag, even across
            // lines.
            foreach (Match m in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The name is read only from the opening tag, so a name attribute inside an option
                // is never picked up.
                var name = Attribute(m.Value.Substring(0, m.Value.IndexOf('>') + 1), "name");
                if (name == null) continue;
                var options = Regex.Matches(m.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                // As in a browser, the first option is the default when none is selected; if
                // several are selected, the last one wins.
                string value = options.Count > 0 ? Attribute(options[0].Value, "value") : null;
                foreach (Match o in options)
                    if (Regex.IsMatch(o.Value, "\\bselected", RegexOptions.IgnoreCase)) value = Attribute(o.Value, "value");
                // An option with no value attribute gives null, and the field is then left out.
                if (value != null) fields[name] = value;
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var name = Attribute(m.Value.Substring(0, m.Value.IndexOf('>') + 1), "name");
                // The content is decoded, so &lt; becomes <.
                if (name != null) fields[name] = WebUtility.HtmlDecode(m.Groups[1].Value);
            }
            return fields;
        }

        static string Attribute(string tag, string name)
        {
            // Only double- or single-quoted values are found, and the first match in the tag wins.
            // The name goes into the pattern unescaped.
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            // Group 2 holds a double-quoted value and group 3 a single-quoted one; either way the
            // result is HTML-decoded.
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
