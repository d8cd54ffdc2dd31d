using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Stores settings as a tree of XML elements addressed by dot-separated paths such as
/// "template1.name". Every lookup starts at the root node, so the first path segment is a child of
/// the root, not the root itself.
/// </summary>
internal class XmlAppSettings
{
    #region Private members
    private XmlNode privRootNode;
    private XmlDocument privXML = new XmlDocument();

    /// <summary>
    /// Text written for a true bool. GetValueBool also accepts "1", "true", "yes" and "y", so a
    /// value written with an older true-text still reads back as true.
    /// </summary>
    public string privTrueValue = "1";
    /// <summary>
    /// Text written for a false bool. GetValueBool never compares against it: any text that does
    /// not match a true form reads as false.
    /// </summary>
    public string privFalseValue = "0";
    #endregion
    #region Public methods

    /// <summary>
    /// Creates an XML document
    /// </summary>
    public XmlAppSettings()
    {
        CreateXmlDelaration("utf-8");
    }

    /// <summary>
    /// Loads an XML file
    /// </summary>
    /// <param name="sFileName">The path to the XML file</param>
    public XmlAppSettings(string sFileName)
    {
        // A missing, unreadable or empty file leaves a fresh document with a "gAppSettings" root,
        // so later SetValue calls have a root to build on. Nodes that the failed load already
        // appended are cleared first, so the new declaration and root are not rejected.
        if (!LoadFromFile(sFileName))
        {
            try
            {
                Clear();
                CreateXmlDelaration("utf-8");
                CreateRootNode("gAppSettings");

            } catch { }
        }
    }

    /// <summary>
    /// Loads an XML file
    /// </summary>
    /// <param name="sFileName">The path to the XML file</param>
    public bool LoadFromFile(string sFileName)
    {
        try
        {
            privXML.Load(sFileName);

            // The first child is usually the XML declaration, which has no children. In that case
            // the root element is taken instead, past any comment or processing instruction.
            privRootNode = privXML.FirstChild;

            if (!privRootNode.HasChildNodes)
            {
                privRootNode = privXML.DocumentElement;
            }

            // A root with no children counts as a failed load, so the constructor starts a fresh
            // document. privRootNode still points at that empty node at this point.
            if (!privRootNode.HasChildNodes)
            {
                return false;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool SaveToFile(string sFileName)
    {
        try
        {
            privXML.Save(sFileName);

            return true;
        }
        catch
        {
            return false;
        }
    }

    public void SetTrueFalseValues(string sTrueValue, string sFalseValue)
    {
        privTrueValue = sTrueValue;
        privFalseValue = sFalseValue;
    }

    /// <summary>
    /// Creates the XML delaration element for the class' XML document
    /// </summary>
    /// <param name="sEncoding">The encoding for the document</param>
    public void CreateXmlDelaration(string sEncoding)
    {
        XmlDeclaration xDec = privXML.CreateXmlDeclaration("1.0", sEncoding, null);
        privXML.AppendChild(xDec);
    }

    /// <summary>
    /// Creates the root node for the class' XML document
    /// </summary>
    /// <param name="sRootNodeName">The name of the new root node</param>
    public void CreateRootNode(string sRootNodeName)
    {
        XmlElement root = privXML.CreateElement(sRootNodeName);
        privRootNode = privXML.AppendChild(root);
    }

    /// <summary>
    /// Clears all elements and child elements of the class' XML document.
    /// </summary>
    public void Clear()
    {
        // This also drops the declaration and the element privRootNode points to. privRootNode is
        // not reset, so later path calls work on a detached node until CreateRootNode runs again.
        privXML.RemoveAll();
    }
    #endregion
    #region Private function members
    /// <summary>
    /// Checks if a given node is existing and creates it, if not.
    /// </summary>
    /// <param name="Node">The parent node to create the child node in</param>
    /// <param name="sNodeName">The name of the new (child) node</param>
    /// <returns>XmlNode: pointer to the new node, if successful; null if not</returns>
    private XmlNode CreateChildNodeByName(XmlNode Node, string sNodeName)
    {
        // Returns the first child with a matching name and creates one only when none exists, so
        // calling it again with the same name is idempotent.
        if (Node == null) { return null; }
        int i;
        if (Node.HasChildNodes)
        {
            for (i = 0; i < Node.ChildNodes.Count; i++)
            {
                if (sNodeName == Node.ChildNodes[i].Name)
                {
                    return Node.ChildNodes[i];
                }
            }
        }

        XmlElement element = privXML.CreateElement(sNodeName);
        // New elements go after existing siblings. Duplicate names that already exist in a loaded
        // file are never merged; only the first is ever used.
        return Node.AppendChild(element);
    }
    #endregion
    #region Public function members
    /// <summary>
    /// Create a new node by its path.
    /// </summary>
    /// <param name="sPath">The path to the node</param>
    /// <returns>XmlNode: pointer to the node, if successful; null if not</returns>
    public XmlNode CreatePath(string sPath)
    {
        // Missing segments are created on the way, so "a.b.c" on an empty root yields root/a/b/c.
        // An empty segment, as in "a..b", gives an empty element name, CreateElement throws, and
        // the exception propagates to the caller.
        XmlNode CurNode = privRootNode;
        XmlNode NewNode = null;
        int i;

        if (privRootNode == null) { return null; }
        // A null path throws here rather than returning null.
        if (sPath.Trim() == "") { return null; }

        string[] sNodes = sPath.Split('.');
        for (i = 0; i < sNodes.Length; i++)
        {
            NewNode = CreateChildNodeByName(CurNode, sNodes[i]);
            if (NewNode == null) { return null; }
            CurNode = NewNode;
        }
        return NewNode;
    }

    /// <summary>
    /// Searches for a given node in a given parent.
    /// </summary>
    /// <param name="Node">The parent node to search the node in</param>
    /// <param name="sNodeName">The name of the node to search for</param>
    /// <returns>XmlNode: pointer to the node, if found; null if not</returns>
    private XmlNode GetChildNodeByName(XmlNode Node, string sNodeName)
    {
        if (Node == null) { return null; }
        if (!Node.HasChildNodes) { return null; }

        for (int i = 0; i < Node.ChildNodes.Count; i++)
        {
            if (sNodeName == Node.ChildNodes[i].Name)
            {
                return Node.ChildNodes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Get a node by its path.
    /// </summary>
    /// <param name="sPath">The path to the node</param>
    /// <returns>XmlNode: pointer to the node, if successful; null if not</returns>
    public XmlNode GetNodeByPath(string sPath)
    {
        // Read-only counterpart of CreatePath. It stops at the first missing segment and never
        // changes the document.
        XmlNode CurNode = privRootNode;
        XmlNode NewNode = null;
        int i;

        if (privRootNode == null) { return null; }
        if (sPath.Trim() == "") { return null; }

        string[] sNodes = sPath.Split('.');
        for (i = 0; i < sNodes.Length; i++)
        {
            NewNode = GetChildNodeByName(CurNode, sNodes[i]);
            if (NewNode == null) { return null; }
            CurNode = NewNode;
        }
        return NewNode;
    }


    /// <summary>
    /// Returns value of type string of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="sDefaultValue">Default value if node is not found</param>
    /// <returns>string: value of the node, sDefaultValue if node is not found</returns>
    public string GetValueString(string sPath, string sDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        if (node != null)
        {
            // InnerText joins the text of all descendants, so a node that has child elements
            // returns their text concatenated.
            return node.InnerText;
        }
        return sDefaultValue;
    }

    /// <summary>
    /// Returns value of type string of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <returns>string: value of the node, sDefaultValue (null) if node is not found</returns>
    public string GetValueString(string sPath)
    {
        return GetValueString(sPath, null);
    }

    /// <summary>
    /// Returns value of type int of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iDefaultValue">Default value if node is not found</param>
    /// <returns>int: value of the node, iDefaultValue if node is not found</returns>
    public int GetValueInt(string sPath, int iDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        int intRetVal;

        if (node != null)
        {
            try
            {
                // Convert.ToInt32 throws on empty text, non-digits and values out of range. Each
                // of these falls back to the default, the same as a missing node.
                intRetVal = System.Convert.ToInt32(node.InnerText);
            }
            catch
            {
                intRetVal = iDefaultValue;
            }
        }
        else
        {
            return iDefaultValue;
        }

        return intRetVal;
    }
    
    /// <summary>
    /// Returns value of type long of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iDefaultValue">Default value if node is not found</param>
    /// <returns>long: value of the node, iDefaultValue if node is not found</returns>
    public long GetValueLong(string sPath, long iDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        long lngRetVal;

        if (node != null)
        {
            try
            {
                lngRetVal = System.Convert.ToInt64(node.InnerText);
            }
            catch
            {
                lngRetVal = iDefaultValue;
            }
        }
        else
        {
            return iDefaultValue;
        }

        return lngRetVal;
    }

    /// <summary>
    /// Returns value of type uint of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iDefaultValue">Default value if node is not found</param>
    /// <returns>uint: value of the node, iDefaultValue if node is not found</returns>
    public uint GetValueUInt(string sPath, uint iDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        uint uintRetVal;

        if (node != null)
        {
            try
            {
                uintRetVal = System.Convert.ToUInt32(node.InnerText);
            }
            catch
            {
                uintRetVal = iDefaultValue;
            }
        }
        else
        {
            return iDefaultValue;
        }

        return uintRetVal;
    }
    
    /// <summary>
    /// Returns value of type ulong of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iDefaultValue">Default value if node is not found</param>
    /// <returns>ulong: value of the node, iDefaultValue if node is not found</returns>
    public ulong GetValueULong(string sPath, ulong iDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        ulong ulngRetVal;

        if (node != null)
        {
            try
            {
                ulngRetVal = System.Convert.ToUInt64(node.InnerText);
            }
            catch
            {
                ulngRetVal = iDefaultValue;
            }
        }
        else
        {
            return iDefaultValue;
        }

        return ulngRetVal;
    }

    /// <summary>
    /// Returns value of type bool of the node referenced by given path.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="bDefaultValue">Default value if node is not found</param>
    /// <returns>bool: value of the node, bDefaultValue if node is not found</returns>
    public bool GetValueBool(string sPath, bool bDefaultValue)
    {
        XmlNode node = GetNodeByPath(sPath);
        string sVal;
        bool boolRetVal;

        if (node != null)
        {
            try
            {
                sVal = node.InnerText.Trim().ToLower();
                // The comparison is done in lower case, so "TRUE" and "Yes" count as true. Text
                // that matches nothing, including an empty node, gives false, not the default.
                boolRetVal =
                    sVal == "1" ||
                    sVal == "true" ||
                    sVal == "yes" ||
                    sVal == "y" ||
                    sVal == privTrueValue.ToLower();
            }
            catch
            {
                boolRetVal = bDefaultValue;
            }
        }
        else
        {
            return bDefaultValue;
        }

        return boolRetVal;
    }

    public List<string> GetValueListOfStrings(string sPath)
    {
        XmlNode node = GetNodeByPath(sPath);
        List<string> lsRetVal = new List<string>();

        if (node != null)
        {
            // Items are separated by the control character U+0010, and SetValue(List) writes one
            // after every item, including the last. RemoveEmptyEntries drops that trailing empty
            // piece, and it also silently drops any empty strings that were stored. For example,
            // stored "a␐␐b␐" reads back as [a, b].
            string[] sItemDelim = new string[] { "\u0010" };
            string[] sItemVals = node.InnerText.Split(sItemDelim, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string s in sItemVals)
            {
                lsRetVal.Add(s);
            }

            return lsRetVal;
        }

        return lsRetVal;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="sValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, string sValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            node.InnerText = sValue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, int iValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            node.InnerText = iValue.ToString();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, long iValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            node.InnerText = iValue.ToString();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, uint iValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            node.InnerText = iValue.ToString();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="iValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, ulong iValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            node.InnerText = iValue.ToString();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets value for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="bValue">Value to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, bool bValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            if (bValue)
            {
                node.InnerText = privTrueValue;
            }
            else
            {
                node.InnerText = privFalseValue;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets values of a List(Of String) for the node referenced by given path, if exists. Creates node if necessary.
    /// </summary>
    /// <param name="sPath">Path to the node</param>
    /// <param name="lsValue">List of values to set</param>
    /// <returns>True if successful</returns>
    public bool SetValue(string sPath, List<string> lsValue)
    {
        XmlNode node = CreatePath(sPath);
        if (node != null)
        {
            string sVal = "";
            // Items containing U+0010 would be split apart on reading. An empty list stores an
            // empty string, which reads back as an empty list.
            foreach (string s in lsValue)
            {
                sVal = sVal + s + "\u0010";
            }
            node.InnerText = sVal;
            return true;
        }
        return false;
    }
    #endregion
}
