using System;
using System.IO;
using System.Xml;
using System.Collections;

using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.Common;

namespace Vallerio.DataSlave.TableFunctions.Transform
{
	/// <summary>
	/// <para>AliasLists encapsulates  a list of AliasList, each AliasList has a list of alias that can be used interchangably.</para>
	/// <para>The contents are controlled by the AliasLists.xml file</para>
	/// <para>Note that not all alias need to be be in the same list.</para>
	/// </summary>
	public class AliasLists : CollectionBase
	{
		//
		// Constants
		//
		private const string ALIASLISTS_FILENAME = "AliasLists.xml";

		//
		// Construction
		//
		/// <summary>Loads AliasLists.xml</summary>
		internal AliasLists() : base()
		{
			this.Load();
		}

		public bool Contains(AliasList list)
		{
			return List.Contains(list);
		}

		public AliasList this[int index]
		{
			get
			{
				return List[index] as AliasList;
			}
		}

		public AliasList this[string alias]
		{
			get 
			{
				foreach (AliasList list in this)
				{
					// Stored aliases are lower-cased on load, so lookup lower-cases too; null
					// alias throws, and the first matching list wins when an alias appears in
					// several.
					if (list.Contains(alias.ToLower()))  return list;
				}
				return null;
			}
		}

		/// <summary>Loads the contents of AliasLists.xml into the component model</summary>
		public int Load()
		{
			// Clearing first means a failed reload leaves the collection empty rather than stale.
			Clear();
			XmlDocument oDoc = new XmlDocument();
			try
			{
				string path = Path.Combine(Runtime.MachineSettings.ReferenceFolder, ALIASLISTS_FILENAME);
				oDoc.Load(path);
			}
			catch (Exception)
			{
				// A missing or malformed file is not an error; it yields zero lists.
				return 0;
			}

			XmlNodeList groups = oDoc.DocumentElement.SelectNodes("AliasList");
			foreach (XmlNode group in groups)
			{
				AliasList list = new AliasList();
				XmlNodeList aliases = group.SelectNodes("Alias");
				foreach (XmlNode alias in aliases)
				{
					// Duplicates within one group are dropped after lower-casing, so "ABC" and
					// "abc" count once.
					if (!list.Contains(alias.FirstChild.Value.ToLower()))	list.Add(alias.FirstChild.Value.ToLower());
				}
				// Groups with no aliases are skipped, so Count only includes non-empty lists.
				if (list.Count > 0) InnerList.Add(list);
			}						

			return Count;
		}

	}
}
