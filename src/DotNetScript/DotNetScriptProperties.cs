/*
 * Holds a script transform's configuration (language, entry point, embedded source or a source
 * file list, references, warning suppression and a settings string) and keeps it in step with an
 * XML node. Scalar setters go through UpdateValue, so OnChanged fires only on a real change, while
 * the array setters fire it on every assignment. SaveToXmlNode writes only values that differ from
 * their defaults. LoadFromXmlNode reads each value back with the current field as its fallback, so
 * absent elements leave fields as they were. CreateScript turns the stored values into a Script,
 * and Clone copies everything into a new instance.
 */
using System.Xml;

namespace Vallerio.DataSlave.DotNetScript
{
	/// <summary>
	/// Transform properties for DotNetScript transform AddIn.
	/// </summary>
	public class DotNetScriptProperties : Mapping.Properties
	{
		private const bool DEFAULT_SUPPRESSWARNINGS=false;
		private const string DEFAULT_ENTRYPOINT="";
		private const string DEFAULT_LANGUAGE="C#";
		private const string DEFAULT_SOURCECODE="";
		private const bool DEFAULT_EMBEDDEDSOURCE=true; 
		private const string DEFAULT_SETTINGS="";

		/// <summary>
		/// Starts false, equal to DEFAULT_SUPPRESSWARNINGS, so a new instance writes no
		/// SuppressWarnings element.
		/// </summary>
		private bool _suppressWarnings = false;
		public bool SuppressWarnings
		{
			get { return _suppressWarnings; }
			set { UpdateValue(ref _suppressWarnings, value); }
		}
		private string _entryPoint = DEFAULT_ENTRYPOINT;
		public string EntryPoint
		{
			get { return _entryPoint; }
			set { UpdateValue(ref _entryPoint, value); }
		}
		private string _language = DEFAULT_LANGUAGE;
		public string Language 
		{
			get { return _language; }
			set { UpdateValue(ref _language, value); }
		}
		private bool _embeddedSource=DEFAULT_EMBEDDEDSOURCE;
		public bool EmbeddedSource
		{
			get { return _embeddedSource; }
			set { UpdateValue(ref _embeddedSource, value); }
		}
		private string _sourceCode=DEFAULT_SOURCECODE;
		public string SourceCode
		{
			get { return _sourceCode; }
			set { UpdateValue(ref _sourceCode, value); }
		}
		private string[] _references = new string[0];
		/// <summary>
		/// The array setters assign directly and call OnChanged even when the same array is
		/// assigned again.
		/// </summary>
		public string[] SourceFiles
		{
			get { return _sourceFiles; }
			set 
			{
				_sourceFiles=value;
				OnChanged(); 
			}
		}
		private string[] _sourceFiles = new string[0];
		public string[] References
		{
			get { return _references; }
			set 
			{ 
				_references=value;
				OnChanged(); 
			}
		}
		private string _settings=DEFAULT_SETTINGS;
		public string Settings
		{
			get { return _settings; }
			set { UpdateValue(ref _settings, value); }
		}

		/// <summary>
		/// For example, Language "C#" produces no element while "VB" produces a Language element
		/// holding VB. SourceCode and Settings are wrapped in CDATA sections, so script text
		/// containing &lt; or &amp; is stored as written.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			SaveValueToXmlNode("SuppressWarnings",node,_suppressWarnings,DEFAULT_SUPPRESSWARNINGS);
			SaveValueToXmlNode("EntryPoint",node,_entryPoint,DEFAULT_ENTRYPOINT);
			SaveValueToXmlNode("Language",node,_language,DEFAULT_LANGUAGE);
			SaveValueToXmlNode("EmbeddedSource",node,_embeddedSource,DEFAULT_EMBEDDEDSOURCE);
			SaveValueToXmlNode("SourceCode",node,_sourceCode,DEFAULT_SOURCECODE,true);
			// One SourceFile element is written per entry, in array order. Empty strings equal the
			// default and are skipped, so such entries are absent after a reload.
			foreach(string src in _sourceFiles)
				SaveValueToXmlNode("SourceFile",node,src,string.Empty);
			foreach(string reference in _references)
				SaveValueToXmlNode("Reference",node,reference,string.Empty);
			SaveValueToXmlNode("Settings",node,_settings,DEFAULT_SETTINGS,true);
		}


		/// <summary>
		/// On a fresh instance the fallbacks are the defaults.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			_suppressWarnings = LoadValueFromXmlNode("SuppressWarnings",node,_suppressWarnings);
			_entryPoint = LoadValueFromXmlNode("EntryPoint",node,_entryPoint);
			_language = LoadValueFromXmlNode("Language",node,_language);
			_embeddedSource = LoadValueFromXmlNode("EmbeddedSource",node,_embeddedSource);
			_sourceCode = LoadValueFromXmlNode("SourceCode",node,_sourceCode);
			XmlNodeList nl = node.SelectNodes("SourceFile");
			// The array is replaced only when at least one matching element exists. With none, the
			// previous array is kept rather than cleared.
			if (nl!=null && nl.Count>0)
			{
				_sourceFiles = new string[nl.Count];
				// Each matched node is passed itself. Its Name equals the lookup name, so
				// LoadValueFromXmlNode reads it directly instead of searching its children.
				for(int n = 0; n<nl.Count; n++)
					_sourceFiles[n]= LoadValueFromXmlNode("SourceFile",nl[n],string.Empty);
			}
			nl = node.SelectNodes("Reference");
			if (nl!=null && nl.Count>0)
			{
				_references = new string[nl.Count];
				for(int n = 0; n<nl.Count; n++)
					_references[n]= LoadValueFromXmlNode("Reference",nl[n],string.Empty);
			}
			_settings = LoadValueFromXmlNode("Settings",node,_settings);
		}

		/// <summary>
		/// Values are assigned through the public setters, so OnChanged can fire on the new object
		/// while it is filled. Array.Clone gives the copy its own arrays, so replacing their
		/// entries does not touch this instance.
		/// </summary>
		public override Mapping.Properties Clone()
		{
			DotNetScriptProperties properties = new DotNetScriptProperties();                           
			properties.SuppressWarnings=_suppressWarnings;
			properties.EntryPoint=_entryPoint;
			properties.Language=_language;
			properties.EmbeddedSource=_embeddedSource;
			properties.SourceCode=_sourceCode;
			properties.Settings=_settings;

			properties.References = (string[])_references.Clone();
			properties.SourceFiles = (string[])_sourceFiles.Clone();

			properties.Settings=_settings;          
			return properties;
		}


		public Script CreateScript()
		{
			Script scr = new Script();
			scr.Language.Name = _language;
			scr.SuppressWarnings = _suppressWarnings;		
			scr.References.AddRange(_references);
			// With EmbeddedSource true, only SourceCode is handed to the script and SourceFiles is
			// ignored. With false, the file list is used and SourceCode is ignored.
			if (_embeddedSource)
				scr.SourceCode = _sourceCode;
			else
				scr.SourceFiles.AddRange(_sourceFiles);
			scr.EntryPoint= _entryPoint;
			return scr;	
		}

		/// <summary>
		/// Внутренняя функция, определяет было ли изменено значение свойство переданное по ссылке
		/// </summary>
		private void UpdateValue(ref string value, string newValue)
		{
			// String != compares contents, so assigning an equal string raises no OnChanged.
			if (value != newValue)
			{
				value = newValue;
				OnChanged();
			}
		}

		/// <summary>
		/// Внутренняя функция, определяет было ли изменено значение свойство переданное по ссылке
		/// </summary>
		private void UpdateValue(ref bool value, bool newValue)
		{
			if (value != newValue)
			{
				value = newValue;
				OnChanged();
			}
		}

		private void SaveValueToXmlNode(string name, XmlNode node, string value, string defaultValue)
		{
			SaveValueToXmlNode(name, node, value, defaultValue, false);			
		}

		private void SaveValueToXmlNode(string name, XmlNode node, string value, string defaultValue, bool cdata)
		{
			// A null value writes no element, just like a default value.
			if (value != null && value != defaultValue)			
			{
				XmlNode element =node.OwnerDocument.CreateElement(name);
				if (cdata)
					element.AppendChild(node.OwnerDocument.CreateCDataSection(value));
				else
					element.AppendChild(node.OwnerDocument.CreateTextNode(value));
				node.AppendChild(element);
			}
		}

		private void SaveValueToXmlNode(string name, XmlNode node, bool value, bool defaultValue)
		{
			// True is written as "True" by ToString, and bool.Parse reads that back regardless of
			// case.
			if (value != defaultValue)
			{
				XmlNode element =node.OwnerDocument.CreateElement(name);
				element.AppendChild(node.OwnerDocument.CreateTextNode(value.ToString()));
				node.AppendChild(element);
			}
		}

		private string LoadValueFromXmlNode(string name, XmlNode node, string defaultValue)
		{
			XmlNode element = null;
			// When the node itself carries the name, the node is used. Otherwise the first child
			// element with that name is taken.
			if (node.Name==name)
				element = node;
			else
				element=node.SelectSingleNode(name);
			if (element == null)
				return defaultValue;
			// An empty element such as EntryPoint with no content loads as an empty string, not
			// the default. Only the first child node's value is read.
			if (element.FirstChild == null)
				return string.Empty;
			return element.FirstChild.Value;
		}

		private bool LoadValueFromXmlNode(string name, XmlNode node, bool defaultValue)
		{
			XmlNode element = null;
			if (node.Name==name)
				element = node;
			else
				element=node.SelectSingleNode(name);
			if (element == null)
				return defaultValue;
			// Any parse failure falls back to the default instead of throwing. This includes an
			// empty element, whose FirstChild is null.
			try
			{
				return bool.Parse(element.FirstChild.Value);
			}
			catch
			{
				return defaultValue;
			}
		}
	}
}
