/*
 * Holds a script's language name and source text, and saves them to or loads them from child
 * elements of an XML node. SaveToXmlNode adds a Language element and then a Code element.
 * LoadFromXmlNode finds each element by name and keeps the current value when one is absent.
 */
using System.Xml;

namespace Vallerio.DataSlave.Scripting
{
	/// <summary>
	/// A container class for the source code of a script and information about its
	/// language.
	/// </summary>
	public class ScriptCode
	{
    
		// Class member accessed through public properties:
		private string _language;
		private string _code;
    
		public ScriptCode()
		{
			_language = "VBScript";
			_code = "";
		}

    public string Code
    {
      get { return _code; }
      set { _code = value; }
    }

    public string Language
    {
      get { return _language; }
      set {
        // Null or empty values are ignored, so Language keeps its last value and is never empty.
        if (value != null && value != "")
        {
          _language = value;
        }
      }
    }

    public virtual void SaveToXmlNode(System.Xml.XmlNode node)
    {
      XmlNode child = node.OwnerDocument.CreateElement("Language");
      child.AppendChild(node.OwnerDocument.CreateTextNode(_language));
      node.AppendChild(child);
      
      child = node.OwnerDocument.CreateElement("Code");
      // A CDATA section stores characters such as < and & in the script text without escaping
      // them.
      child.AppendChild(node.OwnerDocument.CreateCDataSection(_code));
      node.AppendChild(child);
    }
    
    public virtual void LoadFromXmlNode(XmlNode node)
    {
      XmlNode child = node.SelectSingleNode("Language");
      if (child != null)
      {
        Language = child.FirstChild.Value;
      }

      child = node.SelectSingleNode("Code");
      if (child != null)
      {
        Code = child.FirstChild.Value;
      }
    }
    
    public ScriptCode Clone()
    {
      ScriptCode newCode = new ScriptCode();
      // Strings are immutable, so the clone shares no changeable state with this instance.
      newCode.Language = _language;
      newCode.Code = _code;
      return newCode;
    }

	}

}
