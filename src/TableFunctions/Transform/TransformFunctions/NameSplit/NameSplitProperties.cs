/*
 * Holds the name split settings: which of the given, middle and family name fields can occur,
 * whether a title and post-nominal letters may appear, and a letter code for how one, two and
 * three words map onto fields. SaveToXmlNode writes a child element only for a value that differs
 * from its default. LoadFromXmlNode overwrites only the fields whose elements are present, so an
 * omitted element reads back as the default on a fresh instance. Clone gives the dialog an
 * independent copy to edit.
 */
using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	public class NameSplitProperties : Properties
	{
		#region Private Constants

		private const bool DEFAULT_GIVENNAME		= true;
		private const bool DEFAULT_MIDDLENAMES		= true;
		private const bool DEFAULT_FAMILYNAME		= true;
		private const bool DEFAULT_TITLE			= true;
		private const bool DEFAULT_POSTNOMINALLETTERS = true;
		/// <summary>
		/// Order codes use one letter per word (G given, M middle, F family), so "GMF" reads three
		/// words as given, middle, family.
		/// </summary>
		private const string DEFAULT_ONEWORD		= "F";
		private const string DEFAULT_TWOWORDS		= "GF";
		private const string DEFAULT_THREEWORDS		= "GMF";

		#endregion

		#region Private Members

		private bool _givenName					= DEFAULT_GIVENNAME;
		private bool _middleNames				= DEFAULT_MIDDLENAMES;
		private bool _familyName				= DEFAULT_FAMILYNAME;
		private bool _title						= DEFAULT_TITLE;
		private bool _postNominalLetters		= DEFAULT_POSTNOMINALLETTERS;
		private string _oneWord					= DEFAULT_ONEWORD;
		private string _twoWords				= DEFAULT_TWOWORDS;
		private string _threeWords				= DEFAULT_THREEWORDS;

		#endregion

		/// <summary>
		/// Counts the ticked name fields, from 0 to 3; e.g. given and family ticked with middle
		/// unticked gives 2. The dialog uses this count to choose how many ordering rows to show
		/// and validate.
		/// </summary>
		public int PossibleNameFields
		{
			get
			{
				int ret = 0;
				if (_givenName)
					ret++;
				if (_middleNames)
					ret++;
				if (_familyName)
					ret++;
				return ret;
			}
		}

		#region Public Properties

		public bool GivenName
		{
			get{return _givenName;}
			set{_givenName = value;}
		}

		public bool MiddleNames
		{
			get{return _middleNames;}
			set{_middleNames = value;}
		}

		public bool FamilyName
		{
			get{return _familyName;}
			set{_familyName = value;}
		}

		public bool Title
		{
			get{return _title;}
			set{_title = value;}
		}

		public bool PostNominalLetters
		{
			get{return _postNominalLetters;}
			set{_postNominalLetters = value;}
		}
	
		public string OneWord
		{
			get {return _oneWord;}
			set {_oneWord = value;}
		}

		public string TwoWords
		{
			get{return _twoWords;}
			set{_twoWords=value;}
		}

		public string ThreeWords
		{
			get{return _threeWords;}
			set{_threeWords=value;}
		}
		#endregion


		#region Serialization methods

		/// <summary>
		/// Values equal to their default are omitted; e.g. settings differing only in MiddleNames
		/// being false produce just a MiddleNames element holding "False". Booleans are written
		/// with bool.ToString, which bool.Parse in LoadFromXmlNode reads back.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			//only set checkboxes if they are not the default state
			if (_givenName != DEFAULT_GIVENNAME)
			{
				XmlNode child = node.OwnerDocument.CreateElement("GivenName");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_givenName.ToString()));
				node.AppendChild(child);
			}
			if (_middleNames != DEFAULT_MIDDLENAMES)
			{
				XmlNode child = node.OwnerDocument.CreateElement("MiddleNames");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_middleNames.ToString()));
				node.AppendChild(child);
			}
			if (_familyName != DEFAULT_FAMILYNAME)
			{
				XmlNode child = node.OwnerDocument.CreateElement("FamilyName");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_familyName.ToString()));
				node.AppendChild(child);
			}
			if (_title != DEFAULT_TITLE)
			{
				XmlNode child = node.OwnerDocument.CreateElement("Title");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_title.ToString()));
				node.AppendChild(child);
			}
			if (_postNominalLetters != DEFAULT_POSTNOMINALLETTERS)
			{
				XmlNode child = node.OwnerDocument.CreateElement("PostNominalLetters");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_postNominalLetters.ToString()));
				node.AppendChild(child);
			}

			//only set properties if they are not the default value
			if (_oneWord != DEFAULT_ONEWORD)
			{
				XmlNode child = node.OwnerDocument.CreateElement("OneWord");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_oneWord));
				node.AppendChild(child);
			}
			if (_twoWords != DEFAULT_TWOWORDS)
			{
				XmlNode child = node.OwnerDocument.CreateElement("TwoWords");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_twoWords));
				node.AppendChild(child);
			}
			if (_threeWords != DEFAULT_THREEWORDS)
			{
				XmlNode child = node.OwnerDocument.CreateElement("ThreeWords");
				child.AppendChild(node.OwnerDocument.CreateTextNode(_threeWords));
				node.AppendChild(child);
			}
		}

		/// <summary>
		/// Each element that is present must have a text child, since its FirstChild value is read
		/// directly. Order codes are stored as found, without checking them against the allowed
		/// combinations; the dialog corrects invalid codes for the rows it shows.
		/// </summary>
		public override void LoadFromXmlNode(XmlNode node)
		{
			XmlNode child = node.SelectSingleNode("GivenName");
			if (child!= null)
			{
				_givenName = bool.Parse(child.FirstChild.Value);
			}
			child = node.SelectSingleNode("MiddleNames");
			if (child!= null)
			{
				_middleNames = bool.Parse(child.FirstChild.Value);
			}
			child = node.SelectSingleNode("FamilyName");
			// An element named LastName is accepted when FamilyName is absent; SaveToXmlNode only
			// ever writes FamilyName.
			if (child == null)
				child = node.SelectSingleNode("LastName");
			if (child!= null)
			{
				_familyName = bool.Parse(child.FirstChild.Value);
			}
			child = node.SelectSingleNode("Title");
			if (child!= null)
			{
				_title = bool.Parse(child.FirstChild.Value);
			}
			child = node.SelectSingleNode("PostNominalLetters");
			if (child!= null)
			{
				_postNominalLetters = bool.Parse(child.FirstChild.Value);
			}

			child = node.SelectSingleNode("OneWord");
			if (child!= null)
			{
				_oneWord = child.FirstChild.Value;
			}
			child = node.SelectSingleNode("TwoWords");
			if (child!= null)
			{
				_twoWords = child.FirstChild.Value;
			}
			child = node.SelectSingleNode("ThreeWords");
			if (child!= null)
			{
				_threeWords = child.FirstChild.Value;
			}
		}
		#endregion

		#region Cloning
		/// <summary>
		/// Copies all eight values into a new instance, so edits to the copy leave this one
		/// unchanged; bools and immutable strings need no deeper copy.
		/// </summary>
		public override Properties Clone()
		{
			NameSplitProperties other = new NameSplitProperties();
			other.GivenName = _givenName;
			other.MiddleNames = _middleNames;
			other.FamilyName = _familyName;
			other.Title = _title;
			other.PostNominalLetters = _postNominalLetters;
			other.OneWord = _oneWord;
			other.TwoWords = _twoWords;
			other.ThreeWords = _threeWords;
			return other;
		}
		#endregion

	}
}
