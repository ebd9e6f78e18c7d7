using System;
using System.Collections.Generic;
using System.Xml;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.MSExcel
{
	/// <summary>
	/// Settings of the Excel read: the workbook, whether its first row holds the column names,
	/// and the record source (a worksheet or a cell range of it, a named range, or an SQL
	/// statement).
	/// </summary>
	public class ReadExcelProperties : Properties
	{
		private string _workbook = "";
		private bool _firstRowHeaders = true;
		private QueryType _queryType = QueryType.Worksheet;
		private string _worksheet = "";
		private bool _isRange;
		private string _range = "";
		private string _namedRange = "";
		private string _query = "";

		public string Workbook { get { return _workbook; } set { Set(ref _workbook, value); } }
		public bool FirstRowHeaders { get { return _firstRowHeaders; } set { Set(ref _firstRowHeaders, value); } }
		public QueryType QueryType { get { return _queryType; } set { Set(ref _queryType, value); } }
		public string Worksheet { get { return _worksheet; } set { Set(ref _worksheet, value); } }
		/// <summary>Only the cells in Range (e.g. A1:C10) of the worksheet are read.</summary>
		public bool IsRange { get { return _isRange; } set { Set(ref _isRange, value); } }
		public string Range { get { return _range; } set { Set(ref _range, value); } }
		public string NamedRange { get { return _namedRange; } set { Set(ref _namedRange, value); } }
		public string Query { get { return _query; } set { Set(ref _query, value); } }

		private void Set<T>(ref T field, T value)
		{
			if (!EqualityComparer<T>.Default.Equals(field, value))
			{
				field = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Every value is written; on load a missing element leaves the default.
		/// </summary>
		public override void SaveToXmlNode(XmlNode node)
		{
			foreach (string[] pair in new[] { new[] { "Workbook", _workbook }, new[] { "FirstRowHeaders", _firstRowHeaders.ToString() },
				new[] { "QueryType", _queryType.ToString() }, new[] { "Worksheet", _worksheet }, new[] { "IsRange", _isRange.ToString() },
				new[] { "Range", _range }, new[] { "NamedRange", _namedRange }, new[] { "Query", _query } })
			{
				XmlNode child = node.OwnerDocument.CreateElement(pair[0]);
				child.InnerText = pair[1];
				node.AppendChild(child);
			}
		}

		public override void LoadFromXmlNode(XmlNode node)
		{
			Func<string, string, string> get = (name, value) => node.SelectSingleNode(name) == null ? value : node.SelectSingleNode(name).InnerText;
			_workbook = get("Workbook", _workbook);
			_firstRowHeaders = bool.Parse(get("FirstRowHeaders", _firstRowHeaders.ToString()));
			_queryType = (QueryType)Enum.Parse(typeof(QueryType), get("QueryType", _queryType.ToString()), true);
			_worksheet = get("Worksheet", _worksheet);
			_isRange = bool.Parse(get("IsRange", _isRange.ToString()));
			_range = get("Range", _range);
			_namedRange = get("NamedRange", _namedRange);
			_query = get("Query", _query);
		}

		public override Properties Clone()
		{
			return new ReadExcelProperties { _workbook = _workbook, _firstRowHeaders = _firstRowHeaders, _queryType = _queryType, _worksheet = _worksheet,
				_isRange = _isRange, _range = _range, _namedRange = _namedRange, _query = _query };
		}
	}
}
