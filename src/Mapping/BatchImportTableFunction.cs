/*
 * Adds a batch protocol and a BatchMaster flag to an import table function. BatchStart resets the
 * exhaustion flag and record count; BatchExecute and BatchEnd here only report failure or return
 * zero, so subclasses supply the reading. BatchMaster round-trips through XML as an optional child
 * element.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using ADODB;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using System.Xml;

namespace Vallerio.DataSlave.Mapping
{
	/// <summary>
	/// An import table function that can process its data in batches.
	/// </summary>
	public class BatchImportTableFunction : ImportTableFunction
	{
		#region Private variables...
		private bool _batchMaster;
		private bool _batchDataExhausted;
		private int _batchRecordsRead;
		#endregion

		#region Initialisation...
		public BatchImportTableFunction() : base()
		{
		}
		#endregion

		#region Public properties...
		public bool BatchMaster {
			get
			{
				return this._batchMaster; 
			}
			set
			{
				// Only BatchMaster raises OnChanged; the exhaustion flag and record count change
				// without notifying observers.
				this._batchMaster = value;
				// Notify observers...
				this.OnChanged();
			}
		}

		public bool BatchDataExhausted {
			get
			{
				return this._batchDataExhausted; 
			}
			set
			{
				this._batchDataExhausted = value;
			}
		}

		public int BatchRecordsRead {
			get
			{
				return this._batchRecordsRead; 
			}
			set
			{
				this._batchRecordsRead = value;
			}
		}
		#endregion

		#region Public methods...
		public virtual void BatchStart(OutputStream output)
		{
			// Reset the indicators...
			this._batchDataExhausted = false;
			this._batchRecordsRead = 0;

			return;
		}

		public virtual bool BatchExecute(int batchSize, OutputStream output)
		{
			this.ErrorDescription = "Batch operation has not been implemented.";
			// The base class reports failure and leaves ErrorDescription set for the caller to
			// read.
			return false;
		}

		public virtual int BatchEnd(OutputStream output)
		{
			return 0;
		}		
		#endregion

		#region Xml routines..
		public override void LoadFromXmlNode(XmlNode node)
		{
			base.LoadFromXmlNode(node);

			XmlNode batchMaster = node.SelectSingleNode("BatchMaster");
			// Presence alone sets the flag, whatever its text; when the element is missing, the
			// current value is left unchanged rather than cleared.
			if (batchMaster != null)
				this._batchMaster = true;
		}

		public override void SaveToXmlNode(XmlNode node)
		{
			base.SaveToXmlNode(node);
			
			// Only a set flag is written, which matches the presence test in LoadFromXmlNode.
			if (this._batchMaster)
			{
				XmlNode element = node.OwnerDocument.CreateElement("BatchMaster");
				element.AppendChild(node.OwnerDocument.CreateTextNode(true.ToString()));
				node.AppendChild(element);
			}
		}
		#endregion
	}
}
