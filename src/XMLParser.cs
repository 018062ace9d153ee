/*
 * Pulls attribute tables out of a narrow XML shape using string searches, with no real XML parser:
 * an optional <?xml ?> header, one <system ...> element, and a run of <body ...> elements inside
 * it. ParseString strips the header, reads system's attributes, and cuts the text down to system's
 * inner content. It then reads and removes the first body element, repeating until none is found.
 * Each table maps attribute names to their values with the surrounding quotes removed. XMLTag is a
 * name, value and children node whose only constructor is private.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;


internal class XMLTag
{
    public string Name;
    public UnityEngine.Object Value;
    public System.Collections.ArrayList Children = new System.Collections.ArrayList();

    private XMLTag(string aName, UnityEngine.Object aValue)
    {
        Name = aName;
        Value = aValue;
    }
}

internal class XMLParser
{
    public XMLParser() { }

    /// <summary>
    /// Returns the system tag's attributes first, followed by one table for each body
    /// tag, in order.
    /// </summary>
    public Hashtable[] ParseString(string aXMLString)
    {
        ArrayList dAttributes = new ArrayList();

        aXMLString = RemoveXMLHeaderTag(aXMLString);

        // If there is no system tag, GetElementAttributes returns null, and that null is still
        // stored as the first entry.
        Hashtable dSystem = GetElementAttributes(aXMLString, "system");
        dAttributes.Add(dSystem);

        aXMLString = RemoveSystemTag(aXMLString);

        Hashtable dAttribute = GetElementAttributes(aXMLString, "body");
        // Ends once no body tag is found before the first '>'. RemoveBodyTag must shorten the text
        // on every pass, or the same tag would be read again and again.
        while (dAttribute != null)
        {
            dAttributes.Add(dAttribute);
            aXMLString = RemoveBodyTag(aXMLString);

            dAttribute = GetElementAttributes(aXMLString, "body");
        }

        return dAttributes.ToArray(typeof(Hashtable)) as Hashtable[];
    }

    /// <summary>
    /// Only the first '&gt;' in the string is used, so the tag must come before any other '&gt;'.
    /// Values must be quoted and contain no spaces; spaces around '=' are dropped.
    /// </summary>
    private Hashtable GetElementAttributes(string aXMLString, string aElementName)
    {
        int dOpenTagIndex = aXMLString.IndexOf("<" + aElementName + " ");
        int dCloseTagIndex = aXMLString.IndexOf(">");
        if (dOpenTagIndex > -1 && dCloseTagIndex > dOpenTagIndex)
        {
            Hashtable dAttributes = new Hashtable();

            // Skips '<', the name and the following space. Example: for "<body a=..." at index 0,
            // attributes start at 1 + 1 + 4 = 6.
            int dAttributesStart = dOpenTagIndex + 1 + 1 + aElementName.Length;
            int dAttributesLength = dCloseTagIndex - dAttributesStart;

            string dAttributesString = aXMLString.Substring(dAttributesStart, dAttributesLength);
            // After trimming, the '/' that ends a self-closing tag is removed.
            dAttributesString = dAttributesString.Trim().TrimEnd("/"[0]);
            // Example: a = "1" becomes a="1", so it stays one piece when split on spaces.
            dAttributesString = Regex.Replace(dAttributesString, " *= *", "=");

            string[] dAttributePairs = dAttributesString.Split(new char[] { " "[0] }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < dAttributePairs.Length; i++)
            {
                string pair = dAttributePairs[i];

                if (pair != "/")
                {
                    string[] dAttributePair = pair.Split("="[0]);

                    string dAttributeName = dAttributePair[0];
                    string dAttributeValue = dAttributePair[1];

                    // Drops the first and last characters, the quotes, so "1" in quotes becomes 1.
                    // A repeated name keeps its last value. A pair without '=' throws
                    // IndexOutOfRangeException at dAttributePair[1].
                    dAttributes[dAttributeName] = dAttributeValue.Substring(1, dAttributeValue.Length - 2);
                }
            }

            return dAttributes;
        }

        return null;
    }

    private string RemoveBodyTag(string aXMLString)
    {
        int dOpenTagIndex = aXMLString.IndexOf("<body ");
        // The text up to and including the tag's '/>', or its '</body>' when it isn't self-closing,
        // is dropped.
        int dCloseTagIndex = aXMLString.IndexOf("/>");
        string dCloseTag = "/>";
        // If the first '>' does not directly follow the first '/>', the first body is treated as
        // closed by a separate </body>.
        if (aXMLString.IndexOf(">") != dCloseTagIndex + 1)
        {
            dCloseTag = "</body>";
            dCloseTagIndex = aXMLString.IndexOf(dCloseTag);
        }
        if (dOpenTagIndex > -1 && dCloseTagIndex > dOpenTagIndex)
        {
            int dTagStart = dCloseTagIndex + dCloseTag.Length;
            aXMLString = aXMLString.Substring(dTagStart);
        }

        return aXMLString;
    }

    private string RemoveSystemTag(string aXMLString)
    {
        // The first '>' is expected to end the <system> open tag once the header is gone, and only
        // the text between it and '</system>' is kept. Without '</system>', the text is returned
        // unchanged.
        int dOpenTagIndex = aXMLString.IndexOf(">");
        int dCloseTagIndex = aXMLString.IndexOf("</system>");
        if (dOpenTagIndex > -1 && dCloseTagIndex > dOpenTagIndex)
        {
            int dTagStart = dOpenTagIndex + 1;
            int dTagLength = dCloseTagIndex - dTagStart;
            aXMLString = aXMLString.Substring(dTagStart, dTagLength);
        }

        return aXMLString;
    }

    private string RemoveXMLHeaderTag(string aXMLString)
    {
        int dOpenTagIndex = aXMLString.IndexOf("<?xml");
        int dCloseTagIndex = aXMLString.IndexOf("?>");
        if (dOpenTagIndex > -1 && dCloseTagIndex > dOpenTagIndex)
        {
            // Adding 2 skips the '?>' itself.
            int dTagStart = dCloseTagIndex + 2;
            aXMLString = aXMLString.Substring(dTagStart);
        }

        return aXMLString;
    }
}
