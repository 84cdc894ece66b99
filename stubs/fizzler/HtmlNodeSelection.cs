// Stand-in for Fizzler (Fizzler.Systems.HtmlAgilityPack), the CSS-selector extensions of HtmlAgilityPack that
// Cyrinor.HtmlToPDF uses to find the body, header, footer, rows and cells of a report template. Fizzler is not
// served by a package registry; this replacement has only the two members Cyrinor.HtmlToPDF calls and handles the selectors it
// passes (a bare element name such as "body" or "td"), handing the search on to HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        /// <summary>
        /// The descendants of node, in document order, that match the selector.
        /// </summary>
        public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
        {
            string name = selector.Trim();
            if (name.Length == 0 || !name.All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_'))
            {
                throw new NotSupportedException("Only element-name selectors are supported: " + selector);
            }
            return node.Descendants(name.ToLowerInvariant());
        }

        /// <summary>
        /// The first descendant of node that matches the selector, or null.
        /// </summary>
        public static HtmlNode QuerySelector(this HtmlNode node, string selector)
        {
            return node.QuerySelectorAll(selector).FirstOrDefault();
        }
    }
}
