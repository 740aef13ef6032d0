/*
 * Serves the laid-out "webroot" folder through ASP.NET in a separate AppDomain made by
 * ApplicationHost. Tests hold only a remoting proxy, since WebHost is a MarshalByRefObject, so
 * every call runs inside the web domain and sees its static state. That is why ConfigIds is here:
 * it reads the config list the pages themselves use. Get and Post wrap a request in Request, hand
 * it to HttpRuntime.ProcessRequest and block until EndOfRequest, returning the written HTML. Post
 * rebuilds the browser's form from the previous response with Form, hidden fields such as view
 * state included, so a test can chain postbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Microsoft.SharePoint;

namespace Lorlevo.SPS2010.Features.Tests
{
    // the laid-out web root served in-process; a page's form posted back as a browser would
    public class WebHost : MarshalByRefObject
    {
        /// <summary>
        /// Default user agent; the edit dialog refuses other browsers.
        /// </summary>
        public const string sc_IE = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0)";

        public static WebHost Start()
        {
            string sRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "webroot");
            // Creates a new AppDomain with its application at virtual "/" in sRoot, and returns a
            // proxy to a WebHost made there. This assembly must be loadable from that domain.
            return (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", sRoot);
        }

        public string Get(string sPage, string sUserAgent = sc_IE)
        {
            return Process(sPage, null, sUserAgent);
        }

        // posts the form of sHtml back to sPage with the given name, value pairs changed
        public string Post(string sPage, string sHtml, params string[] aFields)
        {
            Dictionary<string, string> aForm = Form(sHtml);
            // aFields alternates names and values, for example ("x$a", "1", "x$b", "2"). An odd
            // count makes aFields[i + 1] throw IndexOutOfRangeException.
            for (int i = 0; i < aFields.Length; i += 2) aForm[aFields[i]] = aFields[i + 1];
            // Sends the body as application/x-www-form-urlencoded text, with each key and value
            // encoded separately and the pairs joined by "&".
            return Process(sPage, string.Join("&", aForm.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value))), sc_IE);
        }

        string Process(string sPage, string sBody, string sUserAgent)
        {
            // Splits at the first "?" only, so "p.aspx?ACTION=EDIT&ID=3" keeps "ACTION=EDIT&ID=3"
            // as one query string.
            string[] aUrl = sPage.Split(new[] { '?' }, 2);
            StringWriter oOut = new StringWriter();
            // SimpleWorkerRequest takes the page relative to the application, hence the trimmed
            // "/", which Request adds back for its own path.
            Request oRequest = new Request(aUrl[0].TrimStart('/'), aUrl.Length > 1 ? aUrl[1] : "", oOut, sBody, sUserAgent);
            HttpRuntime.ProcessRequest(oRequest);
            // ProcessRequest can finish asynchronously, so the output is read only after
            // EndOfRequest signals.
            oRequest.m_oDone.WaitOne();
            return oOut.ToString();
        }

        // behind the licence check, as the licensed settings page does: its own CreateList makes the config list; its item IDs
        public int[] ConfigIds()
        {
            // Runs inside the web domain, where the pages keep their data. Tests use the IDs to
            // find the entry a save added, or to confirm one is gone.
            return ((SPList)Farm.Call(new LorlevoAutoNumConfig(), "CreateList")).Items.Select(i => i.ID).ToArray();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy alive for the fixture's whole life; under the default
            // remoting lease it would be disconnected after minutes of idleness.
            return null;
        }

        // the values a browser posts from the page's form
        public static Dictionary<string, string> Form(string sHtml)
        {
            Dictionary<string, string> aForm = new Dictionary<string, string>();
            foreach (Match oInput in Regex.Matches(sHtml, "<input [^>]*>"))
            {
                string sName = Attr(oInput.Value, "name"), sType = Attr(oInput.Value, "type");
                // Skips nameless inputs and submit buttons, so only the button named in aFields is
                // posted, as a browser sends only the one clicked. Unchecked radios are skipped
                // too; "checked" is looked for anywhere in the tag.
                if (sName == null || sType == "submit" || (sType == "radio" && !oInput.Value.Contains("checked"))) continue;
                // An input with no value attribute posts an empty string.
                aForm[sName] = Attr(oInput.Value, "value") ?? "";
            }
            foreach (Match oSelect in Regex.Matches(sHtml, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
            {
                // Takes the selected option, else the first one. This relies on ASP.NET writing
                // selected before value.
                Match oOption = Regex.Match(oSelect.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!oOption.Success) oOption = Regex.Match(oSelect.Value, "<option value=\"([^\"]*)\"");
                // A select with no options is left out of the form.
                if (oOption.Success) aForm[oSelect.Groups[1].Value] = HttpUtility.HtmlDecode(oOption.Groups[1].Value);
            }
            return aForm;
        }

        public static string Attr(string sTag, string sName)
        {
            // Finds only double-quoted attributes preceded by a space, and takes the first match.
            Match oMatch = Regex.Match(sTag, " " + sName + "=\"([^\"]*)\"");
            return oMatch.Success ? HttpUtility.HtmlDecode(oMatch.Groups[1].Value) : null;
        }

        // the value of the option with the text sText
        public static string Option(string sHtml, string sText)
        {
            // Needs the option's exact visible text. When nothing matches, the failed group's
            // Value is "", so an empty string comes back rather than null.
            return HttpUtility.HtmlDecode(Regex.Match(sHtml, "value=\"([^\"]*)\">" + Regex.Escape(sText) + "</option>").Groups[1].Value);
        }

        class Request : SimpleWorkerRequest
        {
            internal readonly ManualResetEvent m_oDone = new ManualResetEvent(false);
            readonly byte[] m_aBody;
            readonly string m_sUserAgent, m_sPath;

            public Request(string sPage, string sQuery, TextWriter oOutput, string sBody, string sUserAgent) : base(sPage, sQuery, oOutput)
            {
                m_sPath = "/" + sPage;
                // A null body makes a GET; an empty string would make a POST with length 0.
                m_aBody = sBody == null ? null : Encoding.UTF8.GetBytes(sBody);
                m_sUserAgent = sUserAgent;
            }

            public override string GetHttpVerbName()
            {
                return m_aBody == null ? "GET" : "POST";
            }

            // the whole path is the page: no path info
            public override string GetUriPath()
            {
                return m_sPath;
            }

            public override string GetFilePath()
            {
                return m_sPath;
            }

            public override string GetPathInfo()
            {
                // An empty path info makes the whole path the page, so ASP.NET finds no extra
                // segments after the .aspx.
                return "";
            }

            public override string GetKnownRequestHeader(int index)
            {
                // The user agent is sent on every request; the content type and length are sent
                // only for a POST.
                if (index == HeaderUserAgent) return m_sUserAgent;
                if (m_aBody != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (m_aBody != null && index == HeaderContentLength) return m_aBody.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return m_aBody;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // The whole body is handed over up front, so the runtime asks for no more.
                return true;
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                // Signals only after the base class has finished, releasing the wait in Process.
                m_oDone.Set();
            }
        }
    }
}
