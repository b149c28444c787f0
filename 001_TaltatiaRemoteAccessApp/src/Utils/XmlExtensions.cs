/*
 * Adds XmlDocument and XmlElement helpers for reading attributes that tolerate case variants of
 * the name and fall back to a default. AttributeData and AttributeIntData try the exact name, then
 * all lower case, then the first letter lowered, then all upper case, and use the first one
 * present.
 */
using System.Xml;

namespace Taltatia.RemoteAccess.App.Utils;

internal static class XmlExtensions
{
    /// <summary>
    /// Returns the same document so loading can be chained; LoadXml throws XmlException on
    /// malformed text, and nothing here catches it.
    /// </summary>
    public static XmlDocument LoadXmlDocumentString(this XmlDocument xmlDoc, string xmlString)
    {
        xmlDoc.LoadXml(xmlString);
        return xmlDoc;
    }

    public static string AttributeData(this XmlElement el, string attributeName, string defaultValue = "")
    {
        if (el == null)
        {
            return defaultValue;
        }

        // For "UserName" the variants tried are "username", "userName" and "USERNAME"; names that
        // differ otherwise, such as "user_name", are not found.
        if (!el.HasAttribute(attributeName))
        {
            if (string.IsNullOrEmpty(attributeName))
            {
                return defaultValue;
            }

            if (el.HasAttribute(attributeName.ToLowerInvariant()))
            {
                return el.GetAttribute(attributeName.ToLowerInvariant());
            }

            if (el.HasAttribute(attributeName.PBLeft(1).ToLowerInvariant() + attributeName.PBMid(2)))
            {
                return el.GetAttribute(attributeName.PBLeft(1).ToLowerInvariant() + attributeName.PBMid(2));
            }

            if (el.HasAttribute(attributeName.ToUpperInvariant()))
            {
                return el.GetAttribute(attributeName.ToUpperInvariant());
            }

            return defaultValue;
        }

        // An attribute that is present but empty returns "", not defaultValue.
        return el.GetAttribute(attributeName);
    }

    public static int AttributeIntData(this XmlElement el, string attributeName, int defaultValue = 0)
    {
        if (el == null)
        {
            return defaultValue;
        }

        // Uses the same name variants as AttributeData, but an empty value gives defaultValue.
        if (!el.HasAttribute(attributeName))
        {
            if (string.IsNullOrEmpty(attributeName))
            {
                return defaultValue;
            }

            if (el.HasAttribute(attributeName.ToLowerInvariant()))
            {
                if (!string.IsNullOrEmpty(el.GetAttribute(attributeName.ToLowerInvariant())))
                {
                    return el.GetAttribute(attributeName.ToLowerInvariant()).PBToInt();
                }

                return defaultValue;
            }

            if (el.HasAttribute(attributeName.PBLeft(1).ToLowerInvariant() + attributeName.PBMid(2)))
            {
                if (!string.IsNullOrEmpty(el.GetAttribute(attributeName.PBLeft(1).ToLowerInvariant() + attributeName.PBMid(2))))
                {
                    return el.GetAttribute(attributeName.PBLeft(1).ToLowerInvariant() + attributeName.PBMid(2)).PBToInt();
                }

                return defaultValue;
            }

            if (el.HasAttribute(attributeName.ToUpperInvariant()))
            {
                if (!string.IsNullOrEmpty(el.GetAttribute(attributeName.ToUpperInvariant())))
                {
                    return el.GetAttribute(attributeName.ToUpperInvariant()).PBToInt();
                }

                return defaultValue;
            }

            return defaultValue;
        }

        // Text that is present but not a number goes through PBToInt and gives 0, not
        // defaultValue.
        if (!string.IsNullOrEmpty(el.GetAttribute(attributeName)))
        {
            return el.GetAttribute(attributeName).PBToInt();
        }

        return defaultValue;
    }
}
