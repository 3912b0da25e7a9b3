// Stand-in for the ActiveX web browser wrapper (AxSHDocVw, generated from shdocvw.dll), which cannot
// be had here: Mono has no ActiveX hosting and its WebBrowser has no engine. AxWebBrowser is a plain
// control that loads a page (a file, a file: URL or an http(s) URL), shows its text with its links,
// and, like the real browser, raises the cancelable BeforeNavigate2 before each navigation: when a
// link is clicked (with the link resolved against the page) and when Navigate2 is called. A
// navigation nobody cancels loads the page. Used by frmTutorial.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    /// <summary>
    /// The arguments of BeforeNavigate2; setting cancel to true stops the navigation.
    /// </summary>
    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
        public object pDisp;
        public object uRL;
        public object flags;
        public object targetFrameName;
        public object postData;
        public object headers;
        public bool cancel;

        public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel)
        {
            this.pDisp = pDisp;
            this.uRL = uRL;
            this.flags = flags;
            this.targetFrameName = targetFrameName;
            this.postData = postData;
            this.headers = headers;
            this.cancel = cancel;
        }
    }

    public class AxWebBrowser : Control, ISupportInitialize
    {
        private Panel pnlPage;
        private LinkLabel lblPage;
        private AxHost.State objOcxState;
        private Uri uriCurrent;

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

        public AxWebBrowser()
        {
            pnlPage = new Panel();
            pnlPage.Dock = DockStyle.Fill;
            pnlPage.AutoScroll = true;
            pnlPage.BackColor = SystemColors.Window;
            lblPage = NewPageLabel();
            pnlPage.Controls.Add(lblPage);
            Controls.Add(pnlPage);
        }

        /// <summary>
        /// The label that shows one page. Each page gets a new one: Mono's LinkLabel keeps the index
        /// of the link clicked last, and fails on a focus change once its page has fewer links.
        /// </summary>
        private LinkLabel NewPageLabel()
        {
            LinkLabel l = new LinkLabel();
            l.AutoSize = false;
            l.UseMnemonic = false;
            l.Location = new Point(4, 4);
            l.LinkBehavior = LinkBehavior.HoverUnderline;
            l.LinkClicked += new LinkLabelLinkClickedEventHandler(lblPage_LinkClicked);
            return l;
        }

        /// <summary>
        /// The persisted state of the ActiveX control (from the form's resources). The stand-in keeps
        /// it and has nothing to restore from it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState
        {
            get { return objOcxState; }
            set { objOcxState = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Navigates to URL (a path or a URL). The other arguments are handed to BeforeNavigate2 as
        /// given; the page is loaded unless a handler cancels.
        /// </summary>
        public virtual void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            if (URL == null)
                return;
            Navigate(URL, ToUri(URL.ToString(), null), Flags, TargetFrameName, PostData, Headers);
        }

        private void Navigate(object url, Uri target, object flags, object targetFrameName, object postData, object headers)
        {
            DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(this, url, flags, targetFrameName, postData, headers, false);
            if (BeforeNavigate2 != null)
                BeforeNavigate2(this, e);
            if (e.cancel || target == null)
                return;
            LoadPage(target);
        }

        private void lblPage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string href = e.Link.LinkData as string;
            if (href == null)
                return;
            Uri target = ToUri(href, uriCurrent);
            object url = target != null ? (object)target.ToString() : href;
            Navigate(url, target, 0, null, null, null);
        }

        /// <summary>
        /// The URL of s: an absolute URL, a file path, or a link resolved against the page's URL.
        /// </summary>
        private static Uri ToUri(string s, Uri baseUri)
        {
            Uri u;
            if (baseUri != null && Uri.TryCreate(baseUri, s, out u))
                return u;
            if (Uri.TryCreate(s, UriKind.Absolute, out u))
                return u;
            try
            {
                return new Uri(Path.GetFullPath(s));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void LoadPage(Uri target)
        {
            string html;
            try
            {
                if (target.IsFile)
                    html = File.ReadAllText(target.LocalPath, Encoding.Default);
                else if (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                {
                    using (WebClient wc = new WebClient())
                        html = wc.DownloadString(target);
                }
                else
                    return;
            }
            catch (Exception ex)
            {
                html = "<p>The page " + WebUtilityEncode(target.ToString()) + " cannot be shown: " + WebUtilityEncode(ex.Message) + "</p>";
            }
            uriCurrent = target;
            ShowHtml(html);
        }

        private static string WebUtilityEncode(string s)
        {
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Shows the page's text (tags dropped, block tags as line breaks, entities decoded) with
        /// each &lt;a href&gt; as a link.
        /// </summary>
        private void ShowHtml(string html)
        {
            html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            html = Regex.Replace(html, @"<!--.*?-->", "", RegexOptions.Singleline);
            StringBuilder text = new StringBuilder();
            List<int[]> links = new List<int[]>();
            List<string> hrefs = new List<string>();
            string openHref = null;
            int openStart = 0;
            int pos = 0;
            foreach (Match m in Regex.Matches(html, @"<(/?)([a-zA-Z0-9]+)([^>]*)>"))
            {
                AppendText(text, html.Substring(pos, m.Index - pos));
                pos = m.Index + m.Length;
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (tag == "a")
                {
                    if (!closing)
                    {
                        Match h = Regex.Match(m.Groups[3].Value, @"href\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
                        if (h.Success)
                        {
                            openHref = System.Net.WebUtility.HtmlDecode(h.Groups[2].Success ? h.Groups[2].Value : h.Groups[3].Success ? h.Groups[3].Value : h.Groups[4].Value);
                            openStart = text.Length;
                        }
                    }
                    else if (openHref != null)
                    {
                        if (text.Length > openStart)
                        {
                            links.Add(new int[] { openStart, text.Length - openStart });
                            hrefs.Add(openHref);
                        }
                        openHref = null;
                    }
                }
                else if (tag == "br" || tag == "p" || tag == "div" || tag == "li" || tag == "tr" || tag == "table" ||
                         tag == "ul" || tag == "ol" || (tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1])))
                {
                    if (text.Length > 0 && text[text.Length - 1] != '\n')
                        text.Append('\n');
                    if (tag == "li" && !closing)
                        text.Append("- ");
                }
                else if (tag == "td" || tag == "th")
                {
                    if (!closing && text.Length > 0 && text[text.Length - 1] != '\n')
                        text.Append('\t');
                }
            }
            AppendText(text, html.Substring(pos));

            // The old label may be inside its own click handler here, so it is disposed afterwards.
            LinkLabel old = lblPage;
            lblPage = NewPageLabel();
            pnlPage.Controls.Add(lblPage);
            pnlPage.Controls.Remove(old);
            if (old.IsHandleCreated)
                old.BeginInvoke(new MethodInvoker(old.Dispose));
            else
                old.Dispose();
            lblPage.Text = text.ToString().Trim('\n');
            for (int i = 0; i < links.Count; i++)
            {
                if (links[i][0] + links[i][1] <= lblPage.Text.Length)
                {
                    LinkLabel.Link l = lblPage.Links.Add(links[i][0], links[i][1]);
                    l.LinkData = hrefs[i];
                }
            }
            LayoutPage();
            pnlPage.AutoScrollPosition = new Point(0, 0);
        }

        /// <summary>
        /// Appends the text between tags with its white space collapsed and its entities decoded.
        /// </summary>
        private static void AppendText(StringBuilder text, string s)
        {
            s = Regex.Replace(s, @"\s+", " ");
            s = System.Net.WebUtility.HtmlDecode(s).Replace('\u00a0', ' ');
            if (s.Length == 0)
                return;
            if (s[0] == ' ' && (text.Length == 0 || text[text.Length - 1] == '\n' || text[text.Length - 1] == ' ' || text[text.Length - 1] == '\t'))
                s = s.Substring(1);
            text.Append(s);
        }

        private void LayoutPage()
        {
            int width = Math.Max(20, pnlPage.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 8);
            Size size = TextRenderer.MeasureText(lblPage.Text.Length > 0 ? lblPage.Text : " ", lblPage.Font, new Size(width, 0), TextFormatFlags.WordBreak);
            lblPage.Size = new Size(width, size.Height + 8);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (lblPage != null)
                LayoutPage();
        }
    }
}
