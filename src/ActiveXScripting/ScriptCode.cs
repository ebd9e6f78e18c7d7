using System.Xml;

namespace Vallerio.DataSlave.ActiveXScripting
{
	///<summary>
	///Represents ActiveX script code.
	///</summary>
	public class ScriptCode
	{
		#region · Instance Fields ·

		private string _language;
		private string _code;

		#endregion

		#region · Constructors ·

		///<summary>
		///Initializes a new instance of the ScriptCode class.
		///</summary>
		public ScriptCode()
		{
			// VBScript is the default because a new instance has to name a language before
			// PrepareScript hands it to the script control.
			_language		=	"VBScript";
			_code					=	"";
		}

		#endregion

		#region · Instance Properties ·

		///<summary>
		///The ActiveX script code.
		///</summary>
		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
			}
		}
		
		///<summary>
		///The scripting language.
		///</summary>
		///<remarks>
		///The default language is VBScript.
		///</remarks>
		public string Language
		{
			get
			{
				return _language;
			}
			set
			{
				// A null or empty language is ignored and the previous value kept, so the script
				// control is never given a blank language.
				if(value != null && value != "")
				{
					_language = value;
				}
			}
		}

		#endregion

		#region · Instance Methods ·
		
		///<summary>
		///Saves the script code to an XML node.
		///</summary>
		///<param name="node">The XML node to which the script code is saved.</param>
		public virtual void SaveToXmlNode(XmlNode node)
		{
			XmlNode nodeLanguage	=	node.OwnerDocument.CreateElement("Language");
			nodeLanguage.AppendChild(node.OwnerDocument.CreateTextNode(_language));
			node.AppendChild(nodeLanguage);

			XmlNode nodeCode	=	node.OwnerDocument.CreateElement("Code");
			// The code goes in a CDATA section so characters such as < and & in script text are
			// stored without escaping.
			nodeCode.AppendChild(node.OwnerDocument.CreateCDataSection(_code));
			node.AppendChild(nodeCode);
		}

		///<summary>
		///Loads the script code from an XML node.
		///</summary>
		///<param name="node">The XML node from which the script code is loaded.</param>
		public virtual void LoadFromXmlNode(XmlNode node)
		{
			XmlNode nodeLanguage	=	node.SelectSingleNode("Language");
			if(nodeLanguage != null)
			{
				// FirstChild is read without a null check, so an empty Language element throws
				// rather than being skipped.
				Language	= nodeLanguage.FirstChild.Value;
			}
	
			XmlNode nodeCode	=	node.SelectSingleNode("Code");
			if(nodeCode != null)
			{
				// An empty Code element has no child node and throws here; a missing Code element
				// leaves the current code unchanged.
				Code	= nodeCode.FirstChild.Value;
			}
		}

		///<summary>
		///Creates an identical copy of the ScriptCode.
		///</summary>
		///<returns>The cloned ScriptCode.</returns>
		public ScriptCode Clone()
		{
			ScriptCode cloned	= new ScriptCode();

			// Copying through the properties keeps the Language rule, which always holds because
			// the source value was already non-empty.
			cloned.Language	=	_language;
			cloned.Code			=	_code;

			return cloned;
		}

		#endregion
	}
}
