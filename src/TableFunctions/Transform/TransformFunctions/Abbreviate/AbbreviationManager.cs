/*
 * Holds one process-wide abbreviation library, read from and written to an XML file in the
 * reference folder. The static constructor calls Load once, and callers then edit the collections
 * behind Groups and Abbreviations in place and call Save. Load creates one Abbreviation per Guid
 * and puts that same object into every group that lists it, so an edit to Long or Short made
 * through one group shows in all of them. AbbreviationLink only pairs a group name with a Guid
 * string, both kept as given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
	/// <summary>
	/// The abbreviation library: named groups of abbreviations, kept in Abbreviations.xml in the
	/// reference folder. An abbreviation is one object however many groups hold it.
	/// </summary>
	public static class AbbreviationManager
	{
		private const string FILENAME = "Abbreviations.xml";
		/// <summary>
		/// Created once and, in the code shown, only cleared and refilled by Load, so references
		/// obtained from Groups or Abbreviations stay current across reloads.
		/// </summary>
		private static AbbreviationGroups _groups = new AbbreviationGroups();
		private static Abbreviations _abbreviations = new Abbreviations();

		/// <summary>
		/// Runs before first use; an exception from Load here surfaces as
		/// TypeInitializationException, and the class stays unusable for the rest of the process.
		/// </summary>
		static AbbreviationManager()
		{
			Load();
		}

		public static AbbreviationGroups Groups { get { return _groups; } }
		public static Abbreviations Abbreviations { get { return _abbreviations; } }

		private static string FilePath
		{
			get { return Path.Combine(Runtime.MachineSettings.ReferenceFolder, FILENAME); }
		}

		public static bool IsWritable
		{
			get { return IsFileWritable(FilePath); }
		}

		/// <summary>
		/// Reads the library again; a missing or empty file (as a write check leaves it) is an
		/// empty library.
		/// </summary>
		public static void Load()
		{
			_groups.Clear();
			_abbreviations.Clear();
			// XmlDocument.Load would throw on a zero-length file, so that case is treated like a
			// missing file.
			if (!File.Exists(FilePath) || new FileInfo(FilePath).Length == 0)
				return;
			XmlDocument document = new XmlDocument();
			document.Load(FilePath);
			foreach (XmlElement groupNode in document.DocumentElement.SelectNodes("Group"))
			{
				AbbreviationGroup group = new AbbreviationGroup(groupNode.GetAttribute("Name"));
				foreach (XmlElement node in groupNode.SelectNodes("Abbreviation"))
				{
					Guid guid = new Guid(node.GetAttribute("Guid"));
					Abbreviation abbreviation;
					// A Guid seen before reuses the existing object and ignores this element's
					// Long and Short: a Guid listed in groups A and then B takes its texts from
					// A's element.
					if (!_abbreviations.TryGetValue(guid, out abbreviation))
						abbreviation = _abbreviations.Add(new Abbreviation(node.GetAttribute("Long"), node.GetAttribute("Short"), guid));
					// Add stores by Guid, so a Guid repeated inside one group leaves a single
					// entry.
					group.Add(abbreviation);
				}
				_groups.Add(group);
			}
		}

		public static void Save()
		{
			XmlDocument document = new XmlDocument();
			XmlNode root = document.AppendChild(document.CreateElement("Abbreviations"));
			foreach (KeyValuePair<string, AbbreviationGroup> group in _groups)
			{
				XmlElement groupNode = (XmlElement)root.AppendChild(document.CreateElement("Group"));
				groupNode.SetAttribute("Name", group.Key);
				foreach (KeyValuePair<Guid, Abbreviation> pair in group.Value)
				{
					XmlElement node = (XmlElement)groupNode.AppendChild(document.CreateElement("Abbreviation"));
					node.SetAttribute("Guid", pair.Key.ToString());
					node.SetAttribute("Long", pair.Value.Long);
					node.SetAttribute("Short", pair.Value.Short);
				}
			}
			// Only abbreviations that belong to some group are written; one held only in
			// Abbreviations is gone after the next Load.
			document.Save(FilePath);
		}
	}

	/// <summary>
	/// The groups in the order added, each listed under its current name.
	/// </summary>
	public class AbbreviationGroups : IEnumerable<KeyValuePair<string, AbbreviationGroup>>
	{
		private List<AbbreviationGroup> _groups = new List<AbbreviationGroup>();

		public int Count { get { return _groups.Count; } }

		public void Add(AbbreviationGroup group) { _groups.Add(group); }
		public void Remove(AbbreviationGroup group) { _groups.Remove(group); }
		internal void Clear() { _groups.Clear(); }

		public IEnumerator<KeyValuePair<string, AbbreviationGroup>> GetEnumerator()
		{
			// Pairs are built at each enumeration, so a renamed group is listed, and saved, under
			// its new name.
			foreach (AbbreviationGroup group in _groups)
				yield return new KeyValuePair<string, AbbreviationGroup>(group.GroupName, group);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>
	/// Abbreviations keyed by their Guid.
	/// </summary>
	public class Abbreviations : Dictionary<Guid, Abbreviation>
	{
		/// <summary>
		/// Sets by key instead of calling Dictionary.Add, so an existing Guid is replaced rather
		/// than throwing, and returns its argument so it can be used in one expression.
		/// </summary>
		public Abbreviation Add(Abbreviation abbreviation)
		{
			this[abbreviation.Guid] = abbreviation;
			return abbreviation;
		}

		public void Remove(Abbreviation abbreviation)
		{
			// Removes only from this collection; the same object stays in other groups and in the
			// library.
			this.Remove(abbreviation.Guid);
		}
	}

	public class AbbreviationGroup : Abbreviations
	{
		private string _groupName;

		public AbbreviationGroup(string groupName)
		{
			_groupName = groupName;
		}

		public string GroupName { get { return _groupName; } set { _groupName = value; } }
	}

	/// <summary>
	/// A word and its short form.
	/// </summary>
	public class Abbreviation
	{
		private string _long;
		private string _short;
		private Guid _guid;

		public Abbreviation(string longWord, string shortForm) : this(longWord, shortForm, Guid.NewGuid()) { }

		internal Abbreviation(string longWord, string shortForm, Guid guid)
		{
			_long = longWord;
			_short = shortForm;
			_guid = guid;
		}

		public string Long { get { return _long; } set { _long = value; } }
		public string Short { get { return _short; } set { _short = value; } }
		public Guid Guid { get { return _guid; } }

		public override string ToString()
		{
			return _long + " = " + _short;
		}
	}

	/// <summary>
	/// The ticked groups (by name) and single abbreviations (by Guid) of an AbbreviationEditor.
	/// </summary>
	public class AbbreviationLinks : List<AbbreviationLink> { }

	public class AbbreviationLink
	{
		private string _group;
		private string _guid;

		public AbbreviationLink(string group, string guid)
		{
			_group = group;
			_guid = guid;
		}

		public string Group { get { return _group; } }
		public string Guid { get { return _guid; } }
	}
}
