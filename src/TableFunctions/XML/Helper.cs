/*
 * Static helpers for the XML table functions. They build a column name from a stack of nested
 * element names and look up a text encoding by display name or code name, falling back to UTF-8.
 * They also remember the last load and save folders. ReadNextRecord tallies records and their
 * total length in static counters that every caller shares.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Vallerio.DataSlave.TableFunctions.XML
{
	/// <summary>
	/// Summary description for Helper.
	/// </summary>
	public class Helper
	{
		public Helper()
		{
		}

        #region Class Members

        /// <summary>
        /// Static, so one remembered folder pair is shared by every caller rather than held per
        /// instance.
        /// </summary>
        private static string _lastLoadFolder = string.Empty;
        private static string _lastSaveFolder = string.Empty;

        /// <summary>
        /// Only ReadNextRecord changes these; being static, they add up across every reader and
        /// every call.
        /// </summary>
        private static int _recordsRead = 0;
        private static int _totalRecordLength = 0;
        #endregion

        #region Methods

        public static string LastLoadFolder
        {
            get { return _lastLoadFolder; }
            set { _lastLoadFolder = value; }
        }

        public static string LastSaveFolder
        {
            get { return _lastSaveFolder; }
            set { _lastSaveFolder = value; }
        }

        /// <summary>
        /// ToArray lists a stack top first, so walking it backwards joins names from outermost to
        /// innermost: pushing "order" then "item" gives "order_item". An empty stack gives an empty
        /// string.
        /// </summary>
        public static string CreateColumnName(Stack<string> elementNames)
        {
            StringBuilder sb = new StringBuilder();
            string[] names = elementNames.ToArray();
            for (int i = names.Length - 1; i > -1; i--)
            {
                if (sb.Length > 0)
                {
                    sb.Append("_");
                }
                sb.Append(names[i]);                
            }
            return sb.ToString();
        }

        private static string ReadLine(StreamReader reader, XMLReadProperties properties)
        {
            return null;
        }

        public static string ReadNextRecord(StreamReader reader, XMLReadProperties properties)
        {
            string record = null;
			        
			record = ReadLine(reader, properties);

			// Only a non-null record counts, so reaching the end adds nothing to the tallies.
			if(record != null)
			{
				_recordsRead++;
                _totalRecordLength += record.Length;
			}

			return record;
        }

        /// <summary>
        /// Matches case-insensitively against each encoding's display name or code name and returns
        /// the display name of the first match in GetEncodings order. An unknown name yields the
        /// UTF-8 display name.
        /// </summary>
        public static string GetEncodingName(string name)
        {
            foreach (System.Text.EncodingInfo ei in System.Text.Encoding.GetEncodings())
            {
                if (ei.DisplayName.ToLower() == name.ToLower())
                {
                    return ei.DisplayName;
                }
                else if (ei.Name.ToLower() == name.ToLower())
                {
                    return ei.DisplayName;
                }   
            }
            return "Unicode (UTF-8)";         
        }

        /// <summary>
        /// Uses the same matching as GetEncodingName but returns the Encoding itself; unknown names
        /// fall back to UTF-8.
        /// </summary>
        public static System.Text.Encoding GetEncoding(string name)
        {
            foreach (System.Text.EncodingInfo ei in System.Text.Encoding.GetEncodings())
            {
                if (ei.DisplayName.ToLower() == name.ToLower())
                {
                    return ei.GetEncoding();
                }
                else if (ei.Name.ToLower() == name.ToLower())
                {
                    return ei.GetEncoding();
                }
            }
            // default to UTF-8
            return System.Text.Encoding.GetEncoding("UTF-8");

        }
        #endregion
	}
}
