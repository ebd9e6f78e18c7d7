using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Vallerio.DataSlave.TableFunctions.VisualDataFlex
{
    internal class APIDLL
    {
        /// <summary>
        /// These are the integer boolean values the native interface uses for its numeric
        /// attributes.
        /// </summary>
        internal const int DFTRUE = 1;
        internal const int DFFALSE = 0;

        /// <summary>
        /// Attribute numbers are grouped in blocks of 100: global 0+, file 100+, field 200+, index
        /// 300+ and segment 400+. Driver-specific blocks start at 500. The DF_START_* members mark
        /// where a block begins. The same number is passed as iType to the dfAttributeGet and
        /// dfAttributeSet calls.
        /// </summary>
        internal enum Attributes
        {
			DF_START_GLOBAL_ATTRIBUTES = 0,             /* Start of Driver Attributes */
			DF_LOCK_DELAY              = 1,             /* Lock Delay Time (seconds) */
			DF_LOCK_TIMEOUT            = 2,             /* Time to timeout lock (minutes) */
			DF_OPEN_PATH               = 3,             /* Current Logical Open Path */
			DF_DATE_FORMAT             = 4,             /* Date Format DF_DATE ... */
			DF_DATE_SEPARATOR          = 5,             /* Date Separator '/' ... */
			DF_DECIMAL_SEPARATOR       = 6,             /* Decimal Separator '.' ... */
			DF_THOUSANDS_SEPARATOR     = 7,             /* Thousands Separator ',' ... */
			DF_ALL_FILES_TOUCHED       = 8,             /* Have all files in list been touched */
			DF_HIGH_DATA_INTEGRITY     = 9,             /* High Data Integrity on top of transaction */
			DF_TRAN_COUNT              = 10,            /* Current Transaction Count */
			DF_TRANSACTION_ABORT       = 11,            /* Transactions are currently being aborted */
			DF_REREAD_REQUIRED         = 12,            /* Reread is required */
			DF_FILELIST_NAME           = 13,            /* Current Filelist Name */
			DF_REPORT_UNSUPPORTED_ATTRIBUTES = 14,      /* Report Unsupported Driver Attribute Numbers */
			DF_STRICT_ATTRIBUTES       = 15,            /* Generate Error if Attribute not supported */
			DF_NUMBER_DRIVERS          = 16,            /* Number of Drivers Available */
			DF_DRIVER_NAME             = 17,            /* Current Driver Name */
			DF_DRIVER_NUMBER_SERVERS   = 18,            /* Number of servers on current server set */
			DF_DRIVER_SERVER_NAME      = 19,            /* Current Server Name */
			DF_API_DISABLED            = 20,            /* API is not available at the moment */
			DF_API_DISABLED_ERROR      = 21,            /* The DFERR_ERROR has to be checked */
			DF_TRANABORT_ONERROR       = 22,            /* Automatically abort on an error */
			DF_OPEN_FILE_COUNT         = 23,            /* Number of currently open input files */
			DF_DATE_4_STATE            = 24,            /* Date state switch for 2000 century date */
			DF_EPOCH_VALUE             = 25,            /* Epoch value [IN]  */
			DF_SYSDATE_4_STATE         = 26,            /* Driver uses 4 digit system dates */
			DF_NUMBER_FILES_SUPPORTED  = 27,            /* Number of files supported */
			DF_DRIVERDUPSUFFIX		   = 28,			/* File name prefix or suffix */

			DF_START_FILE_ATTRIBUTES   = 100,           /* Start of File Attributes */
			DF_FILE_STATUS             = 101,           /* Logical File Status */
			DF_FILE_MODE               = 102,           /* Checks on file operations */
			DF_FILE_MAX_RECORDS        = 103,           /* Maximum Records in file at open */
			DF_FILE_RECORDS_USED       = 104,           /* Number of Records In File */
			DF_FILE_TYPE               = 105,           /* DataFlex or ODBC File */
			DF_FILE_MULTIUSER          = 106,           /* Multiuser File Or Not */
			DF_FILE_REUSE_DELETED      = 107,           /* Reuse Deleted Records or Not */
			DF_FILE_NUMBER             = 108,           /* Logical File Number (1..n) */
			DF_FILE_COMPRESSION        = 109,           /* File Compression Scheme */
			DF_FILE_LAST_INDEX_NUMBER  = 110,           /* Logical Number of Last Index (1..n) */
			DF_FILE_NUMBER_FIELDS      = 111,           /* Logical Number of Fields (1..n) */
			DF_FILE_LOGICAL_NAME       = 112,           /* Logical File Name  (Max Length =8) */
			DF_FILE_ROOT_NAME          = 113,           /* Physical Root File Name (Long) */
			DF_FILE_CHANGED            = 114,           /* Current Record has been changed */
			DF_FILE_ALIAS              = 115,           /* Master or alias file */
			DF_FILE_TOUCHED            = 116,           /* G_Touched switch file has been touched */
			DF_FILE_TRANSACTION        = 117,           /* Support for transactions none. server, client, SQL92ish */
			DF_FILE_OPENED             = 118,           /* File is opened via filehandle */
			DF_FILE_DISPLAY_NAME       = 119,           /* File display name (Length depends on driver) */
			DF_FILE_PHYSICAL_NAME      = 120,           /* File's array of physical parts (not zero terminated) */
			DF_FILE_NEXT_OPENED        = 121,           /* Handle of next opened file or 0 if there is none. */
			DF_FILE_NEXT_USED          = 122,           /* File's next record on filelist, 0 if there is none. */
			DF_FILE_NEXT_EMPTY         = 123,           /* File's next empty record on filelist, 0 if there is none. */
			DF_FILE_RECORD_LENGTH      = 124,           /* File's record length defined. Including structure. */
			DF_FILE_RESTRUCTURE        = 125,           /* File's restructure mode at file open time */
			DF_FILE_OPEN_MODE          = 126,           /* File's mode for exclusive access */
			DF_FILE_INTEGRITY_CHECK    = 127,           /* Cause API to check file structure before sort..>0..n bad data action */
			DF_FILE_OWNER              = 128,           /* For system files, idenfies which drivers own them (single or multi user) , retrieve only */
			DF_FILE_IS_SYSTEM_FILE     = 129,           /* which internal DVDriver file number does this file correspond, retrieve only  - zero if not a system file */
			DF_FILE_LOCK_TYPE          = 130,           /* Kind of locking done for the file */
			DF_FILE_COMMITTED          = 131,           /* Has it been committed boolean DF_TRUE or DF_FALSE, only valid for server transactions */
			DF_FILE_DRIVER             = 132,           /* Driver Handle that is handling this file */
			DF_FILE_RECORD_LENGTH_USED = 133,           /* Actual record length used on the file. */
			DF_FILE_HANDLE_TYPE        = 134,           /* Type of file handle */
			DF_FILE_RECORD_IDENTITY    = 135,           /* Identity of current record */
			DF_FILE_LOGIN              = 136,           /* Login Name given by driver for file */
			DF_FILE_RECORD_PRIVILEGE   = 137,           /* Next Access privilege */
			DF_FILE_PRIVILEGE          = 138,           /* Overall access privileges for the user */
			DF_FILE_CREATION_SERIAL    = 139,           /* Datafiles created serial number (relevant on for existing driver) */
			DF_FILE_REVISION           = 140,           /* VDF Revision Number */
			DF_FILE_RELATED_COUNT      = 141,           /* Number of Unique Related Files to this Root */
			DF_FILE_RELATED_FIELDS     = 142,           /* Number of Related Fields for this file */
			DF_FILE_SYSTEM_FILE        = 143,           /* Return logical file number of matching Driver's SystemFile */
			DF_FILE_SYSTEM_FIELD       = 144,           /* For system files, idenfies which field its related to*/
			DF_FILE_RECORD_REREAD      = 145,           /* does current record require a reread */
			DF_FILE_FILELIST_NAME      = 146,           /* name of the filelist which owns this file handle */
			DF_OPEN_FILE_HANDLE        = 147,           /* api file handle of a logical file */
			

			DF_START_FIELD_ATTRIBUTES  = 200,           /* Start of Field Attributes */
			DF_FIELD_NUMBER            = 201,           /* Logical Field Number 1..n in file */
			DF_FIELD_TYPE              = 202,           /* Field Data Type */
			DF_FIELD_LENGTH            = 203,           /* Field Data Length */
			DF_FIELD_PRECISION         = 204,           /* Field Data Precision (for numerics) */
			DF_FIELD_RELATED_FILE      = 205,           /* Field's Related File */
			DF_FIELD_RELATED_FIELD     = 206,           /* Field's Related Field */
			DF_FIELD_NAME              = 207,           /* Field Name */
			DF_FIELD_INDEX             = 208,           /* Field Number in file structure */
			DF_FIELD_OFFSET            = 209,           /* Field Offset in file structure */
			DF_FIELD_OLD_NUMBER        = 210,           /* Field Number in with duplicates from original filelist */
			DF_FIELD_OVERLAP           = 211,           /* Field Overlap for Overlap type fields */
			DF_FIELD_NATIVE_LENGTH     = 212,           /* Field's Native Record Length */

			DF_START_INDEX_ATTRIBUTES  = 300,           /* Start of Index Attributes */
			DF_INDEX_NUMBER_SEGMENTS   = 301,           /* Number of Fields in key */
			DF_INDEX_NUMBER_BUFFERS    = 302,           /* Number of index buffers in memory, retrieve only */
			DF_INDEX_TYPE              = 303,           /* Online / Batch */
			DF_INDEX_LEVELS            = 304,           /* Number of levels in btree, retrieve only */
			DF_INDEX_KEY_LENGTH        = 305,           /* Length of index key */  

			DF_START_SEGMENT_ATTRIBUTES = 400,          /* Start of Segment Attributes */
			DF_INDEX_SEGMENT_DIRECTION  = 401,          /* Ascending / Descending*/
			DF_INDEX_SEGMENT_CASE       = 402,          /* Ignored or Used */
			DF_INDEX_SEGMENT_FIELD      = 403,          /* Field Number in segment */ 

			DF_START_DRIVER_GLOBAL_ATTRIBUTES = 500,    /* Start of Driver Specific Global Attributes = 500+ */
			DF_START_DRIVER_FILE_ATTRIBUTES   = 600,    /* Start of Driver Specific File Attributes 600+ */
			DF_START_DRIVER_FIELD_ATTRIBUTES  = 700,    /* Start of Driver Specific Field Attributes 700+ */
			DF_START_DRIVER_INDEX_ATTRIBUTES  = 800,    /* Start of Driver Specific Index Attributes 800+ */
			DF_START_DRIVER_SEGMENT_ATTRIBUTES= 900,    /* Start of Driver Specific Segment Attributes 900+ */
			DF_START_DRIVER_DATABASE_ATTRIBUTES=1000,   /* Start of Driver Specific Database Attributes 1000+ */
			DF_START_DRIVER_DRIVER_ATTRIBUTES =1100,    /* Start of Driver Specific Driver Attributes 1100+ */
			DF_START_DRIVER_ATTRIBUTES        =1200,    /* Start of features functions 1200+ */
			DF_DRIVER_CONFORMANCE             =1201,    /* Firm the driver role */
			DF_START_DATABASE_ATTRIBUTES      =1300     /* Start of database setup data */
        }

        internal enum AllCloseMode
        {
            DF_PERMANENT = 0,
            DF_TEMPORARY = 1,
        }


        /// <summary>
        /// DF_FILE_ACTIVE_CHANGED means the file is active and its current record has also been
        /// changed since it was read.
        /// </summary>
        internal enum FileStatusValues
        {
            DF_FILE_INACTIVE = 0,   /* File is Inactive */
            DF_FILE_ACTIVE   = 1,   /* File is Active */
            DF_FILE_ACTIVE_CHANGED = 2 /* File is Active and current record changed */
        }

        internal enum FileTypeValues
        {
            DF_DATAFLEX   = 0, /* Normal DataFlex file */
            DF_ODBC       = 1, /* ODBC link to SQL based file */
            DF_SE         = 2  /* DataFlex Server Edition */
        }


        internal enum FileAlias
        {
            DF_FILE_ALIAS_DEFAULT = 0, /* File Alias is not applaceable */
            DF_FILE_IS_MASTER     = 1, /* File Alias is master */
            DF_FILE_IS_ALIAS      = 2  /* File Alias is alias */
        }

        internal enum FileTouchedAttribute // file attributes
        {
            /// <summary>
            /// These members are character codes, not 0, 1 and 2. DF_FILE_NOT_TOUCHED is the code
            /// of '0', which is 48. Compare a value returned for DF_FILE_TOUCHED against these
            /// members, not against small integers.
            /// </summary>
            DF_FILE_NOT_TOUCHED       = '0',
            DF_FILE_TOUCHED_INACTIVE  = '1',
            DF_FILE_TOUCHED_ACTIVE    = '2'
        }

        internal enum FileTransaction
        {
            DF_FILE_TRANSACTION_NONE           = 0 , /* Not a server or transaction supported file */
            DF_FILE_TRANSACTION_CLIENT_ATOMIC  = 1 , /* Client atomic DataFlex and Some ODBC */
            DF_FILE_TRANSACTION_SERVER_ATOMIC  = 2 , /* DataFlex remote server transaction */
            DF_FILE_TRANSACTION_SERVER_LOGGED  = 3   /* DataFlex local file transaction logged */
        }

        internal enum FileOpenMode
        {
            DF_SHARE           = 0,    /* Driver lock mode is not exclusive */
            DF_EXCLUSIVE       = 1     /* Driver has to hold exclusive lock to file */
        }

        internal enum FileRestructure
        {
            DF_NO_RESTRUCTURE       = 0,    /* No restructure will take place */
            DF_RESTRUCTURE_FILE     = 1,    /* Driver has to restructure file*/
            DF_RESTRUCTURE_INDEX    = 2,    /* Driver has to restructure index */
            DF_RESTRUCTURE_BOTH     = 3,    /* Driver has to restructure file and index */
        }

        internal enum FileLockType
        {
            DF_LOCK_TYPE_NONE   = 0,      /* No file locks are done by open driver */
            DF_LOCK_TYPE_FILE   = 1,      /* File Locks only */
            DF_LOCK_TYPE_RECORD = 2,      /* Record Locks only */
        }

        internal enum FileUserValues
        {
            DF_FILE_USER_SINGLE = 0,    /* File is Single User  */
            DF_FILE_USER_MULTI  = 1     /* File is Multi User   */
        }

        internal enum FileCompression
        {
            DF_FILE_COMPRESS_NONE      = 0,    /* File is not compressed  */
            DF_FILE_COMPRESS_FAST      = 1,    /* File is fastest compressed (DOS 1)  */
            DF_FILE_COMPRESS_STANDARD  = 2,    /* File is std compressed (DOS 2) */
            DF_FILE_COMPRESS_CUSTOM    = 3     /* File is custom compressed (DOS 3) */
        }

        internal enum FileDeletedValues
        {
            DF_FILE_DELETED_NOREUSE    = 0,    /* Deleted records are NOT reused */
            DF_FILE_DELETED_REUSE      = 1     /* Deleted records are reused */
        }

        /// <summary>
        /// Values for the DF_INDEX_SEGMENT_DIRECTION attribute.
        /// </summary>
        internal enum IndexDirection
        {
            DF_ASCENDING      = 0, /* Index segment is sorted upwards */
            DF_DESCENDING     = 1  /* Index segment is sorted downwards */
        }

        /// <summary>
        /// Values for the DF_INDEX_SEGMENT_CASE attribute. Note that 0 means case is used.
        /// </summary>
        internal enum IndexCase
        {
            DF_CASE_USED      = 0, /* Index segment is case sensitive  */
            DF_CASE_IGNORED   = 1  /* Index segment is case insensitive */
        }

        internal enum IndexType
        {
            DF_INDEX_TYPE_ONLINE = 0, /* Online index type, always available; the default */
            DF_INDEX_TYPE_BATCH  = 1  /* Index is accessible in batch mode only */
        }

        internal enum FillType
        {
            DF_HIGH     = 0, /* Field is to be filled with 0xFF */
            DF_LOW      = 1  /* Field is to be filled with 0x00 */
        }

        internal enum FieldMapStructureBits
        {
            DF_STRUCTURE_OLD = 0, /* Returned field number refer to the old structure */
            DF_STRUCTURE_NEW = 1  /* Returned field number refer to the new structure */
        }

        /// <summary>
        /// Only handles of type DF_FILE_HANDLE_OPENED refer to an open file.
        /// </summary>
        internal enum HandleType
        {
            DF_FILE_HANDLE_BAD             = 0, /* Bad file handle */
            DF_FILE_HANDLE_CLOSED          = 1, /* File handle which is closed and can be opened */
            DF_FILE_HANDLE_OPENED          = 2, /* File handle which is opened */
            DF_FILE_HANDLE_EXISTING_RESTRUCTURE= 3, /* Handle of file restructured from an original */
            DF_FILE_HANDLE_NEW_RESTRUCTURE = 4  /* Handle of a new file created using structure start */
        }

        internal enum StructureOptionBits
        {
            /// <summary>
            /// These are bit flags that may be combined. NONE (0) means no option is set.
            /// </summary>
            DF_STRUCTEND_OPT_NONE       = 0x0000,  /* No options are specified */
            DF_STRUCTEND_OPT_FORCE      = 0x0001,  /* Do the restructure regardless */
            DF_STRUCTEND_OPT_RECOMPRESS = 0x0002,  /* Rebuild compression table */
            DF_STRUCTEND_OPT_IN_PLACE   = 0x0004,  /* Restructure in place */
            DF_STRUCTEND_OPT_NO_SORT    = 0x0008   /* Do not sort data file re-organize index files only */
        }

        /// <summary>
        /// These are bit flags that may be combined.
        /// </summary>
        internal enum SortOptionBits
        {
            DF_SORT_OPTION_NO_DATA_CHECK = 0x0008,  /* Do not perform data check */
            DF_SORT_OPTION_BAD_DATA_FIXUP = 0x0010,  /* Bad data, attempt to fix record */
            DF_SORT_OPTION_BAD_DATA_FILE = 0x0020,  /* Bad data, write data to file */
            DF_SORT_OPTION_BAD_DATA_ABORT = 0x0040,  /* Bad data, abort sort operation */
            DF_SORT_OPTION_DUP_DATA_FILE = 0x0080,  /* Duplicate data, write data to file */
            DF_SORT_OPTION_DUP_DATA_ABORT = 0x0100   /* Duplicate data, abort sort operation */
        }

        internal enum DFEqualityOperators
        {
            DF_LT    = 0, /* Less Than */
            DF_LE    = 1, /* Less Than or Equal To */
            DF_EQ    = 2, /* Equal To */
            DF_GE    = 3, /* Greater Than or Equal To */
            DF_GT    = 4  /* Greater Than */
        }

        /// <summary>
        /// The US and European date separators are both '/'. The date format alone, not the
        /// separator, tells these two styles apart.
        /// </summary>
        internal const char DF_US_DATE_SEPARATOR = '/';
        internal const char DF_MILITARY_DATE_SEPARATOR = '.';
        internal const char DF_EUROPEAN_DATE_SEPARATOR = '/';
        internal const char DF_US_DECIMAL_SEPARATOR = '.';
        internal const char DF_EUROPEAN_DECIMAL_SEPARATOR = ',';
        internal const char DF_US_THOUSANDS_SEPARATOR = ',';
        internal const char DF_EUROPEAN_THOUSANDS_SEPARATOR = '.';

        /// <summary>
        /// Values for the DF_DATE_FORMAT attribute.
        /// </summary>
        internal const int DF_DATE_USA = 0;
        internal const int DF_DATE_EUROPEAN = 1;
        internal const int DF_DATE_MILITARY = 2;

        /// <summary>
        /// Use these to test the short and int results of the native calls. Zero means success and
        /// -1 means an error. The details can then be read with dfErrorGet or dfErrorGetNumber.
        /// </summary>
        internal const int DFSUCCESS = 0;
        internal const int DFERR_ERROR = (-1);

        internal const int DF_FILEMODE_DEFAULT = 0x0000;    /* Allow all operations, current  behavior */
        internal const int DF_FILEMODE_NO_REREAD = 0x0001;  /* No auto Reread when file is opened */
        internal const int DF_FILEMODE_NO_LOCKS = 0x0002;  /* No lock methods are invoked */
        internal const int DF_FILEMODE_NO_EDITS = 0x0008;  /* If fields changed, no records will be saved */
        internal const int DF_FILEMODE_NO_DELETES = 0x0010;  /* Actual deletion of record not performed in driver  */
        internal const int DF_FILEMODE_NO_FINDS = 0x0020;  /* Finds prohibited: return 'no record selected' error code standard fixup */
        internal const int DF_FILEMODE_NO_CREATES = 0x0040;  /* New records are prohibited: return 'end of file' error code standard fixup */
        /// <summary>
        /// This is NO_REREAD | NO_LOCKS | NO_EDITS | NO_DELETES | NO_CREATES, that is 0x01 | 0x02 |
        /// 0x08 | 0x10 | 0x40 = 0x5B. DF_FILEMODE_NO_FINDS (0x20) is not included, so finds still
        /// work on a file in this mode.
        /// </summary>
        internal const int DF_FILEMODE_READONLY = (DF_FILEMODE_NO_REREAD | DF_FILEMODE_NO_LOCKS | DF_FILEMODE_NO_EDITS | DF_FILEMODE_NO_DELETES | DF_FILEMODE_NO_CREATES);
        /// <summary>
        /// 0x0003 has the same bits as DF_FILEMODE_NO_REREAD | DF_FILEMODE_NO_LOCKS. A value read
        /// back as 3 therefore cannot tell these two modes apart.
        /// </summary>
        internal const int DF_FILEMODE_SINGLE_USER = 0x0003;  /* File is OPEN and will behave as though it is single user */

        /// <summary>
        /// This matches the distance between the attribute blocks in Attributes. Adding it to a
        /// standard block start gives the block above it, for example 100 + 100 = 200.
        /// </summary>
        internal const int DF_ATTRB_INC = 100;      /* Increment required driver attributes with this number */
        /// <summary>
        /// Field type codes as read through DF_FIELD_TYPE. The value 4 is not used in this list.
        /// </summary>
        internal const int DF_ASCII = 0; /* Ascii type */
        internal const int DF_BCD = 1; /* BCD type */
        internal const int DF_DATE = 2; /* Date Type */
        internal const int DF_OVERLAP = 3; /* Overlap type */
        internal const int DF_TEXT = 5; /* Text Type  */
        internal const int DF_BINARY = 6; /* Binary Type  */
        internal const int DF_BCD_SIZE = 12; /* Range of Size for a Packed Decimal Field */

        /// <summary>
        /// Native calls that take a callback get a pointer built from this delegate. The delegate
        /// object must stay referenced at least until that call returns. Otherwise the garbage
        /// collector may collect it while native code still calls it. The strings are marshalled
        /// with the DllImport default, which is ANSI.
        /// </summary>
        internal delegate short DataFlexEventHandler(string lpszMessage, short iMessageType);

        /// <summary>
        /// Twelve single-byte fields give a 12-byte value, the same as DF_BCD_SIZE. It is passed by
        /// reference to the BCD calls, so the native side reads and writes these bytes in place.
        /// Keep the count, the order and the byte type exactly as they are, or the layout no longer
        /// matches.
        /// </summary>
        internal struct DFBCD_T
        {
            byte b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12;
        }

        // Driver Functions
        [DllImport("apidll.dll")]
        internal static extern short dfInitialize(string lpszConfigurationFile, string lpszOpenPath);

        [DllImport("apidll.dll")]
        internal static extern void dfDeinitialize();

        /// <summary>
        /// lpszErrorString is filled by native code. Give the StringBuilder enough capacity for the
        /// message before calling, because no length is passed here.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern short dfErrorGet(ref short lpDfError,StringBuilder lpszErrorString);

        [DllImport("apidll.dll")]
        internal static extern short dfErrorSet(short iDfError, string lpszErrorString);

        [DllImport("apidll.dll")]
        internal static extern short dfErrorGetNumber();

        [DllImport("apidll.dll")]
        internal static extern short dfErrorStackClear();

        [DllImport("apidll.dll")]
        internal static extern short dfErrorStackDispose(System.IntPtr ErrorStack);

        /// <summary>
        /// The returned pointer is a handle owned by the native library. Pass it back to
        /// dfErrorStackRestore or to dfErrorStackDispose. Do not read it as managed data.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern System.IntPtr dfErrorStackSave();

        [DllImport("apidll.dll")]
        internal static extern short dfErrorStackRestore(System.IntPtr ErrorStack);

        // File Handling Functions
        [DllImport("apidll.dll")]
        internal static extern void dfFileClearAll();

        /// <summary>
        /// iType takes an AllCloseMode value, DF_PERMANENT (0) or DF_TEMPORARY (1).
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfFileCloseAll(int iType);

        [DllImport("apidll.dll")]
        internal static extern void dfFileRelate(int hFile);

        [DllImport("apidll.dll")]
        internal static extern void dfFileAttach(int hFile);

        [DllImport("apidll.dll")]
        internal static extern void dfFileReread();

        /// <summary>
        /// The callback may be invoked during the copy. Keep the delegate referenced until this
        /// call returns.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfFileCopyRecords(int hFromFile, int hToFile, int lNumberRecords, int lFindIndex, DataFlexEventHandler CallBack);

        [DllImport("apidll.dll")]
        internal static extern void dfTransactionStart();

        [DllImport("apidll.dll")]
        internal static extern void dfTransactionCommit();

        [DllImport("apidll.dll")]
        internal static extern void dfTransactionAbort();

        [DllImport("apidll.dll")]
        internal static extern int dfAttributeGetNumeric(int hFile, int lField_Index, int lSegmentNumber, int iType);

        /// <summary>
        /// Set iMaxStringLength to no more than the capacity of lpszValue. It is the only bound the
        /// native side gets for the text it writes.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfAttributeGetString(int hFile, int lField_Index, int lSegmentNumber, int iType, StringBuilder lpszValue, int iMaxStringLength);

        [DllImport("apidll.dll")]
        internal static extern void dfAttributeSetNumeric(int hFile, int lField_Index, int lSegmentNumber, int iType, int lValue);

        [DllImport("apidll.dll")]
        internal static extern void dfAttributeSetString(int hFile, int lField_Index, int lSegmentNumber, int iType, string lpszValue);

        /// <summary>
        /// hFile is passed by reference so the driver can return the handle it uses for the new or
        /// changed structure. Read the handle back after the call rather than keeping the value
        /// passed in.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern int dfStructureStart(ref int hFile, string lpszDriverName);

        /// <summary>
        /// lOptions takes StructureOptionBits combined with OR, for example FORCE | NO_SORT =
        /// 0x0009.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern int dfStructureEnd(int hFile, int lOptions, string lpszDir, DataFlexEventHandler CallBack);

        [DllImport("apidll.dll")]
        internal static extern void dfStructureAbort(int hFile);

        [DllImport("apidll.dll")]
        internal static extern void dfStructureCopy(int hFromFile, int hToFile);

        /// <summary>
        /// On success hFile holds the handle that every later file, field and record call needs.
        /// iMode takes the DF_FILEMODE_* flags.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern short dfFileOpen(string lpszFileName, int iMode, ref int hFile);

        [DllImport("apidll.dll")]
        internal static extern short dfFileClear(int hFile);

        [DllImport("apidll.dll")]
        internal static extern short dfFileClose(int hFile);

        [DllImport("apidll.dll")]
        internal static extern short dfFileDeleteAllRecords(int hFile);

        [DllImport("apidll.dll")]
        internal static extern int dfFileDelete(int hFile);

        /// <summary>
        /// lOptions takes SortOptionBits combined with OR. These bits start at 0x0008, so they do
        /// not overlap the lower StructureOptionBits values.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern short dfFileSort(int hFile, string lpszIndexNumbers, int lOptions, DataFlexEventHandler CallBack);

        // Field Handling Functions
        [DllImport("apidll.dll")]
        internal static extern int dfFieldGetString(int hFile, int lFieldNumber, StringBuilder lpszField, int iOffset, int iLength);

        [DllImport("apidll.dll")]
        internal static extern void dfFieldPutString(int hFile, int lFieldNumber, string lpszField, int iOffset, int iLength, int iNoTruncate);

        [DllImport("apidll.dll")]
        internal static extern void dfFieldGetBCD(int hFile, int lFieldNumber, ref DFBCD_T BCDNumber);

        [DllImport("apidll.dll")]
        internal static extern void dfFieldPutBCD(int hFile, int lFieldNumber, ref DFBCD_T BCDNumber);

        /// <summary>
        /// iFillType takes a FillType value. Note that DF_HIGH is 0 and fills with 0xFF, while
        /// DF_LOW is 1 and fills with 0x00.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfFieldFill(int hFile, int lFieldNumber, int iFillType);

        [DllImport("apidll.dll")]
        internal static extern int dfFieldMap(int hFile, string lpszFieldName);

        [DllImport("apidll.dll")]
        internal static extern int dfFieldCreate(int hFile, int lBeforeField);

        [DllImport("apidll.dll")]
        internal static extern void dfFieldDelete(int hFile, int lFieldNumber);

        // Record Handling Functions
        [DllImport("apidll.dll")]
        internal static extern void dfRecordDelete(int hFile);

        [DllImport("apidll.dll")]
        internal static extern void dfRecordSave(int hFile);

        /// <summary>
        /// The comparison used to position the record is given by iFindMode, from DF_LT (0) to
        /// DF_GT (4). lFindIndex selects the index.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfRecordFind(int hFile, int lFindIndex, DFEqualityOperators iFindMode);

        // Historic Functions
        [DllImport("apidll.dll")]
        internal static extern int dfDateToJulian(string lpszDate);

        /// <summary>
        /// lpszDate is written by native code with no length argument. Size the StringBuilder for
        /// the longest date text the current date format can produce.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfJulianToDate(int nJulianDate, StringBuilder lpszDate);

        [DllImport("apidll.dll")]
        internal static extern int dfBCDToLong(ref DFBCD_T BCDNumber);

        [DllImport("apidll.dll")]
        internal static extern void dfLongToBCD(int nNumber, ref DFBCD_T BCDNumber);

        [DllImport("apidll.dll")]
        internal static extern double dfBCDToReal(ref DFBCD_T BCDNumber);

        [DllImport("apidll.dll")]
        internal static extern void dfRealToBCD(double fNumber, ref DFBCD_T BCDNumber);

        [DllImport("apidll.dll")]
        internal static extern void dfStringToBCD(string lpszNumber, ref DFBCD_T BCDNumber);

        /// <summary>
        /// lpszNumber is written by native code. Give the StringBuilder a capacity of at least
        /// iWidth characters.
        /// </summary>
        [DllImport("apidll.dll")]
        internal static extern void dfBCDToString(ref DFBCD_T BCDNumber, StringBuilder lpszNumber, int iWidth, int iPrecision);

    }
}
