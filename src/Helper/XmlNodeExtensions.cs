/*
 * Reads typed child values from an XML node. A missing or unparsable value becomes a default
 * instead of throwing.
 */
using System.Globalization;
using System.Xml;

namespace GARVERA.UnitInfo.Helper
{
    public static class XmlNodeExtensions
    {
        /// <summary>Text of the child element; "" when absent.</summary>
        public static string GetNodeValue(this XmlNode node, string name) =>
            node.SelectSingleNode(name)?.InnerText ?? "";
        public static int GetNodeIntValue(this XmlNode node, string name) =>
            int.TryParse(node.GetNodeValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        /// <summary>
        /// The invariant culture keeps 80.5 as 80.5 under locales that use a comma as the decimal
        /// separator.
        /// </summary>
        public static double GetNodeDoubleValue(this XmlNode node, string name) =>
            double.TryParse(node.GetNodeValue(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }
}
