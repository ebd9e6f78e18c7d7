using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using static Vallerio.DataSlave.Runtime;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	/// <summary>
	/// The word lists the name split reads: titles, family-name prefixes and post-nominal letters,
	/// kept in NameWords.xml in the reference folder. Until that file is first saved, the starting
	/// list built into the program is used.
	/// </summary>
	public static class NameWordManager
	{
		private const string FILENAME = "NameWords.xml";
		private static NameWords _titles = new NameWords();
		private static NameWords _lastNamePrefixes = new NameWords();
		private static NameWords _postNominalLetters = new NameWords();

		static NameWordManager()
		{
			Load();
		}

		public static NameWords Titles { get { return _titles; } }
		public static NameWords LastNamePrefixes { get { return _lastNamePrefixes; } }
		public static NameWords PostNominalLetters { get { return _postNominalLetters; } }

		private static string FilePath
		{
			get { return Path.Combine(Runtime.MachineSettings.ReferenceFolder, FILENAME); }
		}

		public static bool IsWritable
		{
			get { return IsFileWritable(FilePath); }
		}

		/// <summary>
		/// Reads the lists again; an empty file (as a write check leaves it) counts as none.
		/// </summary>
		public static void Load()
		{
			XmlDocument document = new XmlDocument();
			if (File.Exists(FilePath) && new FileInfo(FilePath).Length > 0)
				document.Load(FilePath);
			else
				document.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(NameWordManager).Namespace + "." + FILENAME));
			_titles.Load(document, "Title");
			_lastNamePrefixes.Load(document, "LastNamePrefix");
			_postNominalLetters.Load(document, "PostNominalLetters");
		}

		public static void Save()
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement("NameWords"));
			_titles.Save(document, "Title");
			_lastNamePrefixes.Save(document, "LastNamePrefix");
			_postNominalLetters.Save(document, "PostNominalLetters");
			document.Save(FilePath);
		}
	}

	/// <summary>
	/// One list of name words keyed by word, case ignored.
	/// </summary>
	public class NameWords : Dictionary<string, NameWord>
	{
		public NameWords() : base(StringComparer.OrdinalIgnoreCase) { }

		public IEnumerable<KeyValuePair<string, NameWord>> Sort()
		{
			return this.OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True when the word is in the list; without its full stops too, so "Ph.D." matches "PhD".
		/// </summary>
		public bool Matches(string word)
		{
			return this.ContainsKey(word) || this.ContainsKey(word.Replace(".", string.Empty));
		}

		internal void Load(XmlDocument document, string element)
		{
			this.Clear();
			foreach (XmlNode node in document.DocumentElement.SelectNodes(element))
			{
				NameWord word = new NameWord();
				word.Word = node.InnerText;
				this[word.Word] = word;
			}
		}

		internal void Save(XmlDocument document, string element)
		{
			foreach (KeyValuePair<string, NameWord> pair in this.Sort())
				document.DocumentElement.AppendChild(document.CreateElement(element)).InnerText = pair.Value.Word;
		}
	}

	public class NameWord
	{
		private string _word;

		public string Word { get { return _word; } set { _word = value; } }

		public override string ToString()
		{
			return _word;
		}
	}
}
