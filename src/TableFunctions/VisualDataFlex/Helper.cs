/*
 * Wraps the DataFlex driver calls in APIDLL so callers can list, create, open, read, fill, save
 * and delete tables named in a filelist. The driver is brought up and torn down through the
 * InstanceCount setter, which also caches the date format and separator that PutDate and GetDate
 * use to turn dates into field text and back. Most table calls first set the filelist name (and
 * often the open path) as global driver attributes, then work on an integer handle that the caller
 * must later pass to CloseTable. Schemas built by GetTableSchema put the record number at ordinal
 * 0, and ReadRecord and GetIndexSegments rely on that layout. Errors are found by reading the
 * driver's error list after a call, through OperationWasSuccessful.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Collections.Generic;

using Vallerio.DataSlave;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{

    public static class Helper
    {

        /// <summary>
        /// Not read by any method shown here.
        /// </summary>
        internal const string ADDIN_NAME_BASE = "Visual DataFlex";
        /// <summary>
        /// Name of the column GetTableSchema places at ordinal 0; it holds the value of DataFlex
        /// field 0.
        /// </summary>
        internal const string RECORD_NUMBER_COLUMN = "Recnum";

        /// <summary>
        /// Date format read from the driver when it is initialized; it picks the part order in
        /// PutDate and GetDate.
        /// </summary>
        private static int _dateFormat = 0;
        private static int _instanceCount = 0;
        /// <summary>
        /// Date separator read from the driver when it is initialized; PutDate inserts it and
        /// GetDate splits on it.
        /// </summary>
        private static char _dateSeparator = '\0';
        /// <summary>
        /// Only stored and returned by LastLoadFolder; nothing here reads it.
        /// </summary>
        private static string _lastLoadFolder = string.Empty;

        public static int InstanceCount
        {
            get { return _instanceCount; }
            // Acts as a reference count for the driver. Negative values and the current value are
            // ignored. Leaving 0 initializes the driver and caches the date settings; going to 0
            // deinitializes it. For example 0→1 initializes, 1→2 does nothing, 2→0 deinitializes.
            // Jumping from 0 straight to 3 also initializes.
            set
            {
                if ((value >= 0) && (value != _instanceCount))
                {
                    if (_instanceCount == 0)
                    {
                        // If initialization fails, the exception is thrown before the count is
                        // stored, so it stays at 0 and the next set tries again.
                        if (APIDLL.dfInitialize("", null) == -1)
                        {
                            throw new InvalidOperationException("Failed to initialize the DataFlex Database driver.");
                        }

                        _dateFormat = APIDLL.dfAttributeGetNumeric(0, 0, 0, (int)APIDLL.Attributes.DF_DATE_FORMAT);
                        _dateSeparator = (char)APIDLL.dfAttributeGetNumeric(0, 0, 0, (int)APIDLL.Attributes.DF_DATE_SEPARATOR);
                    }
                    else if (value == 0)
                    {
                        APIDLL.dfDeinitialize();
                    }

                    _instanceCount = value;
                }
            }
        }

        public static string LastLoadFolder
        {
            get { return _lastLoadFolder; }
            set { _lastLoadFolder = value; }
        }


        #region Machine Interaction Methods

        /// <summary>
        /// Walks the filelist entries in order, starting from 0 and asking for the next used entry,
        /// until the driver returns 0 or less. Returns the first entry whose display name equals
        /// tableName, ignoring case through ToUpper, or 0 when none matches.
        /// </summary>
        private static int GetFileNumber(string fileList, string tableName)
        {
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_FILELIST_NAME, fileList);

            int hTable = 0;
            while ((hTable = APIDLL.dfAttributeGetNumeric(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_NEXT_USED)) > 0)
            {
                StringBuilder tn = new StringBuilder(255);
                // Display names are read into a 255-character buffer, so longer names come back
                // cut off and cannot match.
                APIDLL.dfAttributeGetString(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_DISPLAY_NAME, tn, 255);

                if (tn.ToString().ToUpper() == tableName.ToUpper())
                {
                    return hTable;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when the table is not in the filelist; otherwise the handle that dfFileOpen
        /// leaves in hTable. The caller owns that handle and must release it with CloseTable.
        /// </summary>
        public static int OpenTable(string fileList, string tableName)
        {
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_FILELIST_NAME, fileList);

            int hTable = GetFileNumber(fileList, tableName);
            if (hTable != 0)
            {
                StringBuilder physicalName = new StringBuilder(255);
                // The name read here is what gets opened, not the display name that was matched.
                APIDLL.dfAttributeGetString(hTable, 0, 0, 112, physicalName, physicalName.Capacity);

                // The open path is set to the filelist's folder, so the file name is resolved next
                // to the filelist.
                APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_OPEN_PATH, Path.GetDirectoryName(fileList));
                APIDLL.dfFileOpen(physicalName.ToString(), 0, ref hTable);
            }
            return hTable;
        }

        /// <summary>
        /// Returns false when the table cannot be found. Otherwise the result reflects only the
        /// delete call, because errors are checked before the handle is closed.
        /// </summary>
        public static bool DeleteTable(string fileList, string tableName)
        {
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_FILELIST_NAME, fileList);

            int hTable = Helper.OpenTable(fileList, tableName);
            if (hTable == 0)
            {
                return false;
            }

            APIDLL.dfFileDelete(hTable);

            bool success = OperationWasSuccessful();
            CloseTable(hTable);

            return success;
        }

        /// <summary>
        /// Deletes records one at a time, always seeking the first record whose number in field 0
        /// is greater than the last one removed. Records 3 and 7: a seek above 0 finds 3 and
        /// deletes it, a seek above 3 finds 7 and deletes it, and a seek above 7 fails, so 2 is
        /// returned. A handle of 0 returns 0 at once.
        /// </summary>
        public static int DeleteAllRecords(int hFile)
        {
            if (hFile == 0)
            {
                return 0;
            }

            int recordCounter = 0;
            int recordNbr = 0;

            while (true)
            {
                APIDLL.DFBCD_T dfNbr = new APIDLL.DFBCD_T();
                APIDLL.dfLongToBCD(recordNbr, ref dfNbr);
                APIDLL.dfFieldPutBCD(hFile, 0, ref dfNbr);
                APIDLL.dfRecordFind(hFile, 0, APIDLL.DFEqualityOperators.DF_GT);

                // The loop stops on a driver error or when the file status is 0 after the seek,
                // meaning no record was found.
                if (!OperationWasSuccessful() || (APIDLL.dfAttributeGetNumeric(hFile, 0, 0, (int)APIDLL.Attributes.DF_FILE_STATUS) == 0))
                {
                    break;
                }

                APIDLL.dfFieldGetBCD(hFile, 0, ref dfNbr);
                recordNbr = APIDLL.dfBCDToLong(ref dfNbr);
                APIDLL.dfRecordDelete(hFile);

                if (!OperationWasSuccessful())
                {
                    break;
                }

                recordCounter++;
            }
            return recordCounter;
        }

        /// <summary>
        /// Builds a new table from a DataTable's columns inside a structure session. Any failure
        /// after dfStructureStart calls dfStructureAbort and returns false, so no half-built
        /// structure is left open. Only the column names and types are used, never any rows.
        /// </summary>
        public static bool CreateTable(string fileList, string tableName, DataTable schema)
        {
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_FILELIST_NAME, fileList);
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_OPEN_PATH, Path.GetDirectoryName(fileList));

            // This global value is copied onto the new table's structure attributes unchanged.
            int codesetId = APIDLL.dfAttributeGetNumeric(0, 0, 0, 123);

            int hTable = 0;
            // dfStructureStart fills hTable with a handle to the structure that is being built.
            APIDLL.dfStructureStart(ref hTable, "DATAFLEX");
            if (!OperationWasSuccessful())
            {
                return false;
            }

            APIDLL.dfAttributeSetNumeric(hTable, 0, 0, 108, codesetId);
            APIDLL.dfAttributeSetString(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_PHYSICAL_NAME, tableName);

            foreach (DataColumn column in schema.Columns)
            {
                int hField = APIDLL.dfFieldCreate(hTable, 0);
                if (hField == 0)
                {
                    APIDLL.dfStructureAbort(hTable);
                    return false;
                }

                // Text is Alpha, dates are Date, whole numbers 9 digits and other numbers 14 with 4 decimals.
                bool isText = column.DataType == typeof(string);
                bool isDate = column.DataType == typeof(DateTime);
                bool isWhole = column.DataType == typeof(byte) || column.DataType == typeof(Int16) || column.DataType == typeof(Int32);
                APIDLL.dfAttributeSetString(hTable, hField, 0, (int)APIDLL.Attributes.DF_FIELD_NAME, column.ColumnName);
                APIDLL.dfAttributeSetNumeric(hTable, hField, 0, (int)APIDLL.Attributes.DF_FIELD_TYPE, isText ? APIDLL.DF_ASCII : isDate ? APIDLL.DF_DATE : APIDLL.DF_BCD);
                // DataColumn.MaxLength is -1 when not set, so such text columns become 255 long. A
                // long or decimal column fails all three type tests and becomes a BCD field 14
                // long with 4 decimals.
                APIDLL.dfAttributeSetNumeric(hTable, hField, 0, (int)APIDLL.Attributes.DF_FIELD_LENGTH, isText ? (column.MaxLength > 0 ? column.MaxLength : 255) : isDate ? 10 : isWhole ? 9 : 14);
                APIDLL.dfAttributeSetNumeric(hTable, hField, 0, (int)APIDLL.Attributes.DF_FIELD_PRECISION, isText || isDate || isWhole ? 0 : 4);
            }

            // The structure is committed here. DataFlexCallback receives the driver's messages
            // during that step.
            APIDLL.dfStructureEnd(hTable, 0, null, DataFlexCallback);
            if (!OperationWasSuccessful())
            {
                APIDLL.dfStructureAbort(hTable);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 for every message and does nothing else.
        /// </summary>
        private static short DataFlexCallback(string lpszMessage, short iMessageType)
        {
            return 0;
        }

        public static void CloseTable(int hFile)
        {
            APIDLL.dfFileClose(hFile);
        }

        /// <summary>
        /// Lists display names in filelist order. Entries with an empty name, or with a name
        /// starting with '@', are left out.
        /// </summary>
        public static string[] GetAvailableTables(string fileList)
        {
            APIDLL.dfAttributeSetString(0, 0, 0, (int)APIDLL.Attributes.DF_FILELIST_NAME, fileList);

            int hTable = 0;
            List<string> tableNames = new List<string>();
            while ((hTable = APIDLL.dfAttributeGetNumeric(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_NEXT_USED)) > 0)
            {
                StringBuilder tn = new StringBuilder(255);
                APIDLL.dfAttributeGetString(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_DISPLAY_NAME, tn, 255);

                if ((tn.Length > 0) && (tn[0] != '@'))
                {
                    tableNames.Add(tn.ToString());
                }

                APIDLL.dfAttributeGetString(hTable, 0, 0, 112, tn, 255);
            }

            return tableNames.ToArray();
        }

        /// <summary>
        /// Index numbers start at 0, so the count is the last index number plus one. A last index
        /// of 3 gives 4, and GetMatchingIndex then tries indexes 0 to 3. If the table cannot be
        /// opened, the result is 0.
        /// </summary>
        public static int GetTableIndexCount(string fileList, string tableName)
        {
            int ret = 0;

            int hFile = OpenTable(fileList, tableName);
            if (hFile != 0)
            {
                ret = APIDLL.dfAttributeGetNumeric(hFile, 0, 0, (int)APIDLL.Attributes.DF_FILE_LAST_INDEX_NUMBER);
                ret++;

                APIDLL.dfFileClose(hFile);
            }

            return ret;
        }

        /// <summary>
        /// Opens its own handle and closes it again. It returns the field number of each segment of
        /// the index, in segment order 1 to numSeg, or an empty array if the table cannot be
        /// opened.
        /// </summary>
        public static int[] GetIndexSegments(string fileList, string tableName, int indexNumber)
        {
            List<int> segmentFieldNumbers = new List<int>();

            int hFile = OpenTable(fileList, tableName);
            if (hFile != 0)
            {
                int numSeg = APIDLL.dfAttributeGetNumeric(hFile, indexNumber, 0, (int)APIDLL.Attributes.DF_INDEX_NUMBER_SEGMENTS);

                for (int j = 1; j <= numSeg; j++)
                {
                    int fieldNumber = APIDLL.dfAttributeGetNumeric(hFile, indexNumber, j, (int)APIDLL.Attributes.DF_INDEX_SEGMENT_FIELD);
                    segmentFieldNumbers.Add(fieldNumber);
                }

                APIDLL.dfFileClose(hFile);
            }

            return segmentFieldNumbers.ToArray();
        }

        public static SchemaTable GetTableSchema(string fileList, string tableName)
        {
            return GetTableSchema(fileList, tableName, -1);
        }

        /// <summary>
        /// Returns null if the table cannot be opened. A primaryKeyIndex of -1, which is what the
        /// shorter overload passes, leaves every IsKey flag false.
        /// </summary>
        public static SchemaTable GetTableSchema(string fileList, string tableName, int primaryKeyIndex)
        {
            int hTable = OpenTable(fileList, tableName);
            if (hTable == 0)
            {
                return null;
            }

            int fieldCount = APIDLL.dfAttributeGetNumeric(hTable, 0, 0, (int)APIDLL.Attributes.DF_FILE_NUMBER_FIELDS);
            SchemaTable st = new SchemaTable();
            st.TableName = tableName;

            // The record number column goes first, so DataFlex field i is appended right after the
            // columns for fields 1 to i-1.
            st.Columns.Add(new SchemaColumn(RECORD_NUMBER_COLUMN, typeof(int)));
            for (int i = 1; i <= fieldCount; i++)
            {

                StringBuilder fieldName = new StringBuilder(255);
                APIDLL.dfAttributeGetString(hTable, i, 0, (int)APIDLL.Attributes.DF_FIELD_NAME, fieldName, 255);

                // Fields with an empty name get no column.
                if (fieldName.Length > 0)
                {
                    SchemaColumn column = new SchemaColumn(fieldName.ToString());

                    int length = APIDLL.dfAttributeGetNumeric(hTable, i, 0, (int)APIDLL.Attributes.DF_FIELD_LENGTH);
                    int dataType = APIDLL.dfAttributeGetNumeric(hTable, i, 0, (int)APIDLL.Attributes.DF_FIELD_TYPE);

                    switch (dataType)
                    {
                        case APIDLL.DF_ASCII: // Alpha
                            column.DataType = typeof(string);
                            column.Length = length;
                            break;
                        case APIDLL.DF_BCD: // Integer/BCD
                            int decimals = APIDLL.dfAttributeGetNumeric(hTable, i, 0, (int)APIDLL.Attributes.DF_FIELD_PRECISION);
                            // BCD fields without decimals are sized by length: up to 2 gives byte,
                            // up to 4 Int16, up to 9 Int32, and anything longer a double. For
                            // example length 6 with 0 decimals gives Int32, while length 6 with 2
                            // decimals gives double.
                            if (decimals == 0)
                            {
                                if (length <= 2)
                                {
                                    column.DataType = typeof(byte);
                                }
                                else if (length <= 4)
                                {
                                    column.DataType = typeof(Int16);
                                }
                                else if (length <= 9)
                                {
                                    column.DataType = typeof(Int32);
                                }
                                else
                                {
                                    column.DataType = typeof(double);
                                }
                            }
                            else
                            {
                                column.DataType = typeof(double);
                            }
                            break;
                        case APIDLL.DF_DATE: // Date
                            column.DataType = typeof(DateTime);
                            column.Length = length;
                            break;
                        case APIDLL.DF_TEXT:
                            column.DataType = typeof(string);
                            column.Length = length;
                            break;
                        case APIDLL.DF_BINARY: // BLOB
                            column.DataType = typeof(byte[]);
                            column.Length = length;
                            break;
                        case APIDLL.DF_OVERLAP:
                            // An overlap field still gets a column, but its type and length are
                            // not set here.
                            break;
                        default:
                            // Any other field type is skipped without adding a column, because
                            // continue moves straight to the next field.
                            continue;
                    }

                    st.Columns.Add(column);
                }
            }

            if (primaryKeyIndex > -1)
            {
                // Segment field numbers are used directly as schema ordinals. This relies on
                // Recnum sitting at ordinal 0.
                int[] segmentFieldNumbers = GetIndexSegments(fileList, tableName, primaryKeyIndex);
                foreach (int segmentFieldNumber in segmentFieldNumbers)
                {
                    st.Columns[segmentFieldNumber].IsKey = true;
                }
            }

            APIDLL.dfFileClose(hTable);

            return st;
        }

        /// <summary>
        /// Tries each index in turn, marks its segment fields as IsKey in schema, and compares the
        /// resulting key columns with primaryKey. It returns the first index that matches and
        /// leaves schema's IsKey flags set for that index. If none matches, it clears all flags and
        /// returns -1. A null or empty primaryKey returns -1 and does not touch schema.
        /// </summary>
        public static int GetMatchingIndex(string fileList, string tableName, SchemaColumns primaryKey, SchemaTable schema)
        {
            if ((primaryKey == null) || (primaryKey.Count == 0))
            {
                return -1;
            }

            int indexCount = GetTableIndexCount(fileList, tableName);
            for (int i = 0; i < indexCount; i++)
            {
                int[] segmentFieldNumbers = GetIndexSegments(fileList, tableName, i);

                // The flags are reset before each index, so flags from the previous index do not
                // carry over into the comparison.
                foreach (SchemaColumn column in schema.Columns)
                {
                    column.IsKey = false;
                }

                for (int j = 0; j < segmentFieldNumbers.Length; j++)
                {
                    schema.Columns[segmentFieldNumbers[j]].IsKey = true;
                }

                if (schema.KeyColumns.AreIdentical(primaryKey))
                {
                    return i;
                }
            }

            foreach (SchemaColumn column in schema.Columns)
            {
                column.IsKey = false;
            }

            return -1;
        }

        public static int GetRecordCount(int hFile)
        {
            return APIDLL.dfAttributeGetNumeric(hFile, 0, 0, (int)APIDLL.Attributes.DF_FILE_RECORDS_USED);
        }

        /// <summary>
        /// Loads the schema's key column values into the record buffer, including column 0 because
        /// skipColumnZero is false. It then looks for an exact match on the given index. Returns
        /// whether the driver reported no error.
        /// </summary>
        public static bool FindRecord(int hFile, int index, SchemaTable schema, DataRow values)
        {
            FillRecord(hFile, schema.KeyColumns, values, schema, false);

            APIDLL.dfRecordFind(hFile, index, APIDLL.DFEqualityOperators.DF_EQ);
            return OperationWasSuccessful();
        }

        public static bool ReRead()
        {
            APIDLL.dfFileReread();
            return OperationWasSuccessful();
        }

        public static bool ClearRecord(int hFile)
        {
            APIDLL.dfFileClear(hFile);
            return OperationWasSuccessful();
        }

        /// <summary>
        /// Errors make this throw an ApplicationException instead of returning false, so a normal
        /// return is always true.
        /// </summary>
        public static bool SaveRecord(int hFile)
        {
            APIDLL.dfRecordSave(hFile);
            return OperationWasSuccessful(true);
        }

        public static void FillRecord(int hFile, SchemaColumns columns, DataRow values, SchemaTable schema)
        {
            FillRecord(hFile, columns, values, schema, true);
        }

        /// <summary>
        /// The DataFlex field number is the schema ordinal minus one, since Recnum is field 0; the
        /// value is taken from the row by the column's name. Column 0 is skipped unless skipColumnZero is
        /// false; FindRecord passes false so the record number can be part of the key.
        /// </summary>
        public static void FillRecord(int hFile, SchemaColumns columns, DataRow values, SchemaTable schema, bool skipColumnZero)
        {
            APIDLL.DFBCD_T bcd = new APIDLL.DFBCD_T();

            foreach (SchemaColumn column in columns)
            {
                // Columns that are not in schema are ignored.
                if (schema.Columns.Contains(column.Name))
                {
                    int ordinal = schema.Columns[column.Name].Ordinal - 1;

                    if ((ordinal != 0) || (!skipColumnZero))
                    {
                        // Conversion failures in the numeric and byte array cases are swallowed,
                        // so that field keeps whatever the record buffer already held. Types that
                        // are not listed are not written at all. The BCD buffer is reused from one
                        // column to the next.
                        switch (column.DataType.Name)
                        {
                            case "String":
                                // A DBNull value gives an empty string here, because
                                // DBNull.ToString returns an empty string.
                                APIDLL.dfFieldPutString(hFile, ordinal, values[column.Name].ToString(), 0, 0, 0);
                                break;

                            case "DateTime":
                                // PutDate returns an empty string for null, DBNull or values that
                                // cannot be converted, so the date field gets empty text.
                                string txt = PutDate(values[column.Name]);
                                APIDLL.dfFieldPutString(hFile, ordinal, txt, 0, txt.Length, 0);
                                break;

                            case "Double":
                                try
                                {
                                    double resDouble = Convert.ToDouble(values[column.Name]);
                                    APIDLL.dfRealToBCD(resDouble, ref bcd);
                                    APIDLL.dfFieldPutBCD(hFile, ordinal, ref bcd);
                                }
                                catch { }
                                break;

                            case "Byte":
                                try
                                {
                                    int resInt = Convert.ToInt32(values[column.Name]);
                                    APIDLL.dfLongToBCD(resInt, ref bcd);
                                    APIDLL.dfFieldPutBCD(hFile, ordinal, ref bcd);
                                }
                                catch { }
                                break;

                            case "Int16":
                                try
                                {
                                    int resInt = Convert.ToInt32(values[column.Name]);
                                    APIDLL.dfLongToBCD(resInt, ref bcd);
                                    APIDLL.dfFieldPutBCD(hFile, ordinal, ref bcd);
                                }
                                catch { }
                                break;

                            case "Int32":
                                try
                                {
                                    int resInt = Convert.ToInt32(values[column.Name]);
                                    APIDLL.dfLongToBCD(resInt, ref bcd);
                                    APIDLL.dfFieldPutBCD(hFile, ordinal, ref bcd);
                                }
                                catch { }
                                break;

                            case "Byte[]":
                                try
                                {
                                    byte[] data = (byte[])values[column.Name];
                                    // The bytes are turned into text with the system's default
                                    // encoding. ReadRecord uses the same encoding to turn them
                                    // back into bytes.
                                    string resString = System.Text.Encoding.Default.GetString(data);

                                    APIDLL.dfFieldPutString(hFile, ordinal, resString, 0, resString.Length, 0);
                                }
                                catch { }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the record whose number is recordNumber or the next higher one, and writes the
        /// found number back through recordNumber. It returns one value per schema column, in
        /// ordinal order, or null when the handle is 0 or no record is found.
        /// </summary>
        public static object[] ReadRecord(int hFile, ref int recordNumber, SchemaTable schema)
        {
            if (hFile == 0)
            {
                return null;
            }

            APIDLL.DFBCD_T bcd = new APIDLL.DFBCD_T();
            APIDLL.dfLongToBCD(recordNumber, ref bcd);
            APIDLL.dfFieldPutBCD(hFile, 0, ref bcd);
            // Because the seek is greater-or-equal, a gap in record numbers moves on to the next
            // existing record instead of failing.
            APIDLL.dfRecordFind(hFile, 0, APIDLL.DFEqualityOperators.DF_GE);

            if (APIDLL.dfAttributeGetNumeric(hFile, 0, 0, (int)APIDLL.Attributes.DF_FILE_STATUS) == 0)
            {
                return null;
            }

            APIDLL.dfFieldGetBCD(hFile, 0, ref bcd);
            recordNumber = APIDLL.dfBCDToLong(ref bcd);

            object[] ret = new object[schema.Columns.Count];

            int counter = 0;
            // Each column's ordinal is used as the field number, so the Int32 Recnum column at
            // ordinal 0 reads field 0.
            foreach (SchemaColumn c in schema.Columns)
            {
                StringBuilder sb;
                switch (c.DataType.Name)
                {
                    case "String":
                        sb = new StringBuilder(c.Length);
                        APIDLL.dfFieldGetString(hFile, counter, sb, 0, c.Length);
                        // Trailing padding in the Alpha field is removed with Trim.
                        ret[counter] = sb.ToString().Trim();
                        break;

                    case "DateTime":
                        sb = new StringBuilder(c.Length);
                        APIDLL.dfFieldGetString(hFile, counter, sb, 0, c.Length);
                        ret[counter] = GetDate(sb.ToString());
                        break;

                    case "Double":
                        APIDLL.dfFieldGetBCD(hFile, counter, ref bcd);
                        ret[counter] = APIDLL.dfBCDToReal(ref bcd);
                        break;

                    case "Byte":
                        APIDLL.dfFieldGetBCD(hFile, counter, ref bcd);
                        // The long from the BCD value is cast without a range check. The schema
                        // only picks byte for fields of length 2 or less.
                        ret[counter] = (byte)APIDLL.dfBCDToLong(ref bcd);
                        break;

                    case "Int16":
                        APIDLL.dfFieldGetBCD(hFile, counter, ref bcd);
                        ret[counter] = (Int16)APIDLL.dfBCDToLong(ref bcd);
                        break;

                    case "Int32":
                        APIDLL.dfFieldGetBCD(hFile, counter, ref bcd);
                        ret[counter] = APIDLL.dfBCDToLong(ref bcd);
                        break;

                    case "Byte[]":
                        sb = new StringBuilder(c.Length);
                        APIDLL.dfFieldGetString(hFile, counter, sb, 0, c.Length);
                        // Columns whose type does not match any case below come back as DBNull.
                        ret[counter] = System.Text.Encoding.Default.GetBytes(sb.ToString());
                        break;

                    default:
                        ret[counter] = DBNull.Value;
                        break;
                }
                counter++;
            }
            return ret;
        }

        /// <summary>
        /// Reads up to maxRecords records after recordNumber and leaves recordNumber at the last
        /// record read, so the next call carries on from there. With records 2, 5 and 9, a start of
        /// 0 and maxRecords 2: it asks for 1 or higher and gets 2, then 3 or higher and gets 5,
        /// then stops with recordNumber 5. Any exception ends the loop, and the rows loaded so far
        /// are returned.
        /// </summary>
        public static DataTable ReadRecords(int hFile, ref int recordNumber, int maxRecords, SchemaTable schema)
        {
            DataTable dt = DataHelper.CreateTable(schema, schema.TableName);
            try
            {
                dt.BeginLoadData();

                for (int i = 0; i < maxRecords; i++)
                {
                    // The number is raised before each read, so the record just returned is not
                    // read again.
                    recordNumber++;
                    object[] dr = ReadRecord(hFile, ref recordNumber, schema);

                    if (dr == null)
                    {
                        break;
                    }

                    // LoadDataRow with true accepts the rows, so they are loaded as unchanged
                    // rows.
                    dt.LoadDataRow(dr, true);
                }

                try
                {
                    // Errors raised when loading ends, such as constraint checks, are ignored.
                    dt.EndLoadData();
                }
                catch { }
            }
            catch (Exception)
            {
            }
            return dt;
        }

        public static bool TransactionStart()
        {
            APIDLL.dfTransactionStart();
            return OperationWasSuccessful();
        }

        /// <summary>
        /// Throws an ApplicationException if the driver reports an error on commit.
        /// </summary>
        public static void TransactionCommit()
        {
            APIDLL.dfTransactionCommit();
            OperationWasSuccessful(true);
        }

        public static void TransactionRollback()
        {
            // The error check runs, but its result is dropped, so a rollback failure is not
            // reported to the caller.
            APIDLL.dfTransactionAbort();
            OperationWasSuccessful();
        }

        /// <summary>
        /// Returns at most 50 rows from the start of the table, or null if it cannot be opened.
        /// GetTableSchema opens and closes its own handle before this method opens the one it reads
        /// from.
        /// </summary>
        public static DataTable GetPreviewRecords(string fileList, string tableName)
        {
            SchemaTable schema = GetTableSchema(fileList, tableName);

            int hFile = OpenTable(fileList, tableName);
            if (hFile == 0)
            {
                return null;
            }

            int recordNumber = 0;
            DataTable previewTable = Helper.ReadRecords(hFile, ref recordNumber, 50, schema);

            CloseTable(hFile);
            return previewTable;
        }
        #endregion Machine Interaction Methods

        #region Helper Methods

        /// <summary>
        /// Builds the field text from the cached format, with two digits for day and month and four
        /// for the year. With the European format and '-' as separator, day 7 of month 3 gives
        /// "07-03-" followed by the year. An unknown format leaves all three parts empty, so only
        /// the two separators come back.
        /// </summary>
        private static string PutDate(object date)
        {
            if ((date == null) || (date == DBNull.Value))
            {
                return string.Empty;
            }
            DateTime d = DateTime.MinValue;
            try
            {
                d = Convert.ToDateTime(date);
            }
            catch
            {
                return string.Empty;
            }

            string first = string.Empty;
            string second = string.Empty;
            string third = string.Empty;

            switch (_dateFormat)
            {
                case APIDLL.DF_DATE_USA:
                    first = d.Month.ToString("00");
                    second = d.Day.ToString("00");
                    third = d.Year.ToString("0000");
                    break;

                case APIDLL.DF_DATE_EUROPEAN:
                    first = d.Day.ToString("00");
                    second = d.Month.ToString("00");
                    third = d.Year.ToString("0000");
                    break;

                case APIDLL.DF_DATE_MILITARY:
                    first = d.Year.ToString("0000");
                    second = d.Month.ToString("00");
                    third = d.Day.ToString("00");
                    break;
            }

            return string.Format("{0}{1}{2}{3}{4}", first, _dateSeparator, second, _dateSeparator, third);
        }

        /// <summary>
        /// Returns DBNull for blank text, for fewer than three parts, or when any part is not a
        /// number. Parts after the third are ignored. With an unknown format, year, month and day
        /// stay 0, and new DateTime throws, so the result is DBNull as well.
        /// </summary>
        private static object GetDate(string date)
        {
            if (string.IsNullOrEmpty(date.Trim()))
            {
                return DBNull.Value;
            }

            string[] segments;
            int year, month, day;

            try
            {
                segments = date.Split(_dateSeparator);
                if (segments.Length < 3)
                {
                    return DBNull.Value;
                }

                year = 0; month = 0; day = 0;
                switch (_dateFormat)
                {
                    case APIDLL.DF_DATE_USA:
                        month = int.Parse(segments[0]);
                        day = int.Parse(segments[1]);
                        year = int.Parse(segments[2]);
                        break;

                    case APIDLL.DF_DATE_EUROPEAN:
                        day = int.Parse(segments[0]);
                        month = int.Parse(segments[1]);
                        year = int.Parse(segments[2]);
                        break;

                    case APIDLL.DF_DATE_MILITARY:
                        year = int.Parse(segments[0]);
                        month = int.Parse(segments[1]);
                        day = int.Parse(segments[2]);
                        break;
                }

                return new DateTime(year, month, day);
            }
            catch
            {
                return DBNull.Value;
            }
        }

        private static bool OperationWasSuccessful()
        {
            return OperationWasSuccessful(false);
        }

        /// <summary>
        /// Reads entries from the driver's error list until dfErrorGet returns 0. Without
        /// throwException, any entry makes the result false. With it, the first entry is thrown as
        /// an ApplicationException carrying the error type and text.
        /// </summary>
        private static bool OperationWasSuccessful(bool throwException)
        {
            bool ret = true;
            short errorType = 0;
            StringBuilder errorString = new StringBuilder(1024);

            while (APIDLL.dfErrorGet(ref errorType, errorString) != 0)
            {
                if (throwException)
                {
                    throw new ApplicationException(string.Format("DADBAPI Error: ({0}) {1}", errorType, errorString));
                }

                ret = false;
            }

            return ret;
        }

        #endregion Helper Methods

    }

}
