using System;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Reads one element of the text frames sent by the terminals of the char server, such as
    /// &lt;name type="c" rN="1" rU="2"&gt;TR&lt;/name&gt;. The frames are not always well-formed
    /// XML, so the text is read tag by tag instead of through an XmlDocument.
    /// </summary>
    public class XmlNodeReaderTxt
    {
        private Dictionary<string, string> _Attributes = new Dictionary<string, string>();
        private string _InnerText = string.Empty;

        /// <summary>
        /// Attributes of the element, by name.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get { return _Attributes; }
        }

        /// <summary>
        /// Text of the element, up to its first child or closing tag.
        /// </summary>
        public string InnerText
        {
            get { return _InnerText; }
        }

        public XmlNodeReaderTxt()
        {
        }

        /// <summary>
        /// Decodes the first element that holds text: enclosing elements (such as a msg element
        /// left around it) are stepped into, and elements after it are ignored.
        /// </summary>
        public void decodeString(string text)
        {
            _Attributes = new Dictionary<string, string>();
            _InnerText = string.Empty;
            if (string.IsNullOrEmpty(text))
                return;

            int pos = 0;
            XmlNodeTypeTxt nodeType;
            Dictionary<string, string> attributes;
            bool empty;
            while (readTag(text, ref pos, out nodeType, out attributes, out empty))
            {
                if (nodeType == XmlNodeTypeTxt.Closing)
                    break;
                _Attributes = attributes;
                if (empty)
                    break;
                int next = text.IndexOf('<', pos);
                string content = next < 0 ? text.Substring(pos) : text.Substring(pos, next - pos);
                // Text, a closing tag or the end of the frame ends the search; a child element
                // right after the tag is stepped into.
                if (content.Trim().Length > 0 || next < 0 || (next + 1 < text.Length && text[next + 1] == '/'))
                {
                    _InnerText = decodeEntities(content);
                    break;
                }
                pos = next;
            }
        }

        /// <summary>
        /// Reads the next tag from pos on and moves pos past it. False when no tag is left.
        /// </summary>
        private static bool readTag(string text, ref int pos, out XmlNodeTypeTxt nodeType,
                                    out Dictionary<string, string> attributes, out bool empty)
        {
            nodeType = XmlNodeTypeTxt.Opening;
            attributes = new Dictionary<string, string>();
            empty = false;

            int start = text.IndexOf('<', pos);
            if (start < 0)
                return false;
            int end = text.IndexOf('>', start);
            if (end < 0)
                return false;
            pos = end + 1;

            string tag = text.Substring(start + 1, end - start - 1).Trim();
            if (tag.StartsWith("/", StringComparison.Ordinal))
            {
                nodeType = XmlNodeTypeTxt.Closing;
                return true;
            }
            if (tag.EndsWith("/", StringComparison.Ordinal))
            {
                empty = true;
                tag = tag.Substring(0, tag.Length - 1);
            }

            // Skips the element name, then reads name="value" pairs (single quotes too).
            int i = 0;
            while (i < tag.Length && !char.IsWhiteSpace(tag[i]))
                i++;
            while (i < tag.Length)
            {
                int eq = tag.IndexOf('=', i);
                if (eq < 0)
                    break;
                string name = tag.Substring(i, eq - i).Trim();
                int q = eq + 1;
                while (q < tag.Length && char.IsWhiteSpace(tag[q]))
                    q++;
                if (q >= tag.Length || (tag[q] != '"' && tag[q] != '\''))
                    break;
                int close = tag.IndexOf(tag[q], q + 1);
                if (close < 0)
                    close = tag.Length;
                string value = tag.Substring(q + 1, close - q - 1);
                i = close + 1;
                if (name.Length > 0 && !attributes.ContainsKey(name))
                    attributes.Add(name, decodeEntities(value));
            }
            return true;
        }

        private static string decodeEntities(string s)
        {
            if (s.IndexOf('&') < 0)
                return s;
            return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
                    .Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }
}
