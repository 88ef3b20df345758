using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SelroVo.Helper
{
    /// <summary>
    /// Builds a small HTML page. Font classes are named "f" + point size (f10, f12).
    /// </summary>
    public class Html
    {
        /// <summary>
        /// The colour fields are hex digits without '#'; the '#' is added when the style is
        /// written.
        /// </summary>
        private readonly string _foreColor;
        private readonly string _fontClass;
        private readonly string _backColor;
        private readonly StringBuilder _body = new StringBuilder();
        /// <summary>
        /// Every class used on the page, so HtmlString can write one size rule per class; a set, so
        /// repeated classes give one rule.
        /// </summary>
        private readonly HashSet<string> _fontClasses = new HashSet<string>();

        public Html(string foreColorHex, string fontClass, string backColorHex)
        {
            _foreColor = foreColorHex;
            _fontClass = fontClass;
            _backColor = backColorHex;
            _fontClasses.Add(fontClass);
        }

        /// <summary>
        /// Appends the text (which may hold markup) in the given font class and colour, else in
        /// the page's.
        /// </summary>
        public void InsertText(string text, string fontClass = "", string color = "")
        {
            if (string.IsNullOrEmpty(fontClass))
            {
                fontClass = _fontClass;
            }

            // Registering the class here is what gives it a font-size rule in HtmlString.
            _fontClasses.Add(fontClass);
            _body.Append("<span class=\"" + fontClass + "\"");
            if (!string.IsNullOrEmpty(color))
            {
                _body.Append(" style=\"color:#" + color + "\"");
            }

            _body.Append(">" + text + "</span>");
        }

        public void InsertLine()
        {
            _body.Append("<hr/>");
        }

        public string HtmlString
        {
            get
            {
                StringBuilder style = new StringBuilder();
                style.Append("body{font-family:Arial,sans-serif;color:#" + _foreColor + ";background-color:#" + _backColor + "}");
                foreach (string fontClass in _fontClasses)
                {
                    // Only "f" plus digits gets a size: "f12" gives ".f12{font-size:12pt}". Any
                    // other class is still used but gets no rule; null counts as no match.
                    Match size = Regex.Match(fontClass ?? "", @"^f(\d+)$");
                    if (size.Success)
                    {
                        style.Append("." + fontClass + "{font-size:" + size.Groups[1].Value + "pt}");
                    }
                }

                // The body carries the page's font class, so text outside the spans takes its
                // size.
                return "<html><head><meta charset=\"utf-8\"/><style>" + style + "</style></head><body class=\"" + _fontClass + "\">" +
                       _body + "</body></html>";
            }
        }
    }
}
