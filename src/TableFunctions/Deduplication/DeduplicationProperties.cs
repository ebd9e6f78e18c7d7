/*
 * Holds the settings for duplicate matching: the column pairs to compare, the minimum percentage
 * score and three option flags. It also moves them to and from XML and into copies. A fresh
 * instance starts with a score of 75, every flag off and no column pairs. The score is always
 * saved, and each flag is saved only when it is on.
 */
using System;
using System.Xml;

using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Extensibility;

namespace Vallerio.DataSlave.TableFunctions.Deduplication
{
	public class DeduplicationProperties : Properties
	{
		public const int MAXIMUM_MATCH_SCORE = 100;

		private ItemPairs _columns;
		private int _matchScore;
		private bool _optimizeForInitials;
		private bool _matchNulls;
		private bool _retainFirstDuplicate;

		public DeduplicationProperties()
		{
			_columns = new ItemPairs();
			_matchScore = 75;
			_optimizeForInitials = false;
			_matchNulls = false;
			_retainFirstDuplicate = false;
		}

		public ItemPairs Columns
		{
			get { return _columns; }
		}

		public int MatchScore
		{
			get { return _matchScore; }
			set 
			{
				// Values outside 0 to 100 are dropped without error, so setting 120 keeps the
				// previous score, such as the default 75.
				if (value >= 0 && value <= MAXIMUM_MATCH_SCORE)
					_matchScore = value;
			}
		}

		public bool OptimizeForInitials
		{
			get { return _optimizeForInitials; }
			set { _optimizeForInitials = value; }
		}

		public bool MatchNulls
		{
			get { return _matchNulls; }
			set { _matchNulls = value; }
		}

		public bool RetainFirstDuplicate
		{
			get { return _retainFirstDuplicate; }
			set { _retainFirstDuplicate = value; }
		}

		#region Save/Load

		public override void SaveToXmlNode(XmlNode node)
		{
			_columns.SaveToXmlNode(node);

			XmlNode matchScore = node.OwnerDocument.CreateElement("MatchScore");
			matchScore.AppendChild(node.OwnerDocument.CreateTextNode(_matchScore.ToString()));
			node.AppendChild(matchScore);

			// LoadFromXmlNode treats a flag element that is present as true, so the "True" text is
			// never parsed.
			if (_optimizeForInitials)
			{
				XmlNode optimizeForInitials = node.OwnerDocument.CreateElement("OptimizeForInitials");
				optimizeForInitials.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(optimizeForInitials);
			}

			if (_matchNulls)
			{
				XmlNode matchNulls = node.OwnerDocument.CreateElement("MatchNulls");
				matchNulls.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(matchNulls);
			}

			if (_retainFirstDuplicate)
			{
				XmlNode retain = node.OwnerDocument.CreateElement("RetainFirstDuplicate");
				retain.AppendChild(node.OwnerDocument.CreateTextNode("True"));
				node.AppendChild(retain);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			_columns.LoadFromXmlNode(node);

			XmlNode matchScore = node.SelectSingleNode("MatchScore");
			// A missing or unparsable value keeps the current score, such as 75 on a fresh
			// instance. The field is set directly, so the setter's range check does not apply
			// here.
			try
			{
			if (matchScore != null)
					_matchScore = Int32.Parse(matchScore.FirstChild.Value);
			}
			catch {}

			XmlNode optimizeForInitials = node.SelectSingleNode("OptimizeForInitials");
			_optimizeForInitials = optimizeForInitials != null;

			XmlNode matchNulls = node.SelectSingleNode("MatchNulls");
			_matchNulls = matchNulls != null;

			XmlNode retain = node.SelectSingleNode("RetainFirstDuplicate");
			_retainFirstDuplicate = retain != null;
		}

		public override Properties Clone()
		{
			DeduplicationProperties clone = new DeduplicationProperties();

			// The copy gets its own pair list filled with each pair's Clone, so adding or removing
			// pairs on one list leaves the other unchanged.
			foreach (ItemPair item in _columns)
				clone.Columns.Add(item.Clone());
			// The score is copied through the setter, so a loaded score outside 0 to 100 does not
			// carry over, and the clone keeps 75.
			clone.MatchScore = this.MatchScore;
			clone.OptimizeForInitials = this.OptimizeForInitials;
			clone.MatchNulls = this.MatchNulls;
			clone.RetainFirstDuplicate = this.RetainFirstDuplicate;

			return clone;
		}

		#endregion
	}
}
