/*
 * Holds the string keys, text tokens and integer codes shared across the program, plus a few
 * static properties that read display settings through SystemUtil or hold process-wide values.
 * Most members are compile-time constants, so their values are copied into every assembly that
 * uses them, and a changed value only takes effect there once that assembly is rebuilt.
 * ApplicationName and DbQueryRegistryPath are settable statics that start out null.
 * GlobalUtil.AllocateTemporaryDirectory appends ApplicationName to the system temp path, so it
 * should be set before any temp folder is made. PermitExtendedResult and MaximumRows read their
 * settings again on every access and fall back to false and 50.
 */
namespace DBQuery.Common
{
    using Microsoft.Win32;
    using System;

    /// <summary>
    /// Every member is const or static, so the class is used through its name and an instance holds
    /// nothing.
    /// </summary>
    public class ConstantData
    {
        /// <summary>
        /// ANNOT_ strings are distinct from each other, but ANNOT_BLOB has the same text as BLOB
        /// below, so a compared value cannot show which of the two constants produced it.
        /// </summary>
        public const string ANNOT_ARCH_USER = "ARCH_USER";
        public const string ANNOT_ARCH_DATE = "ARCH_DATE";
        public const string ANNOT_BLOB = "BLOB";
        public const string ANNOT_TYPE = "TYPE";
        public const string ANNOT_VALUE = "VALUE";
        public const string ANNOT_EXTRA_INFO = "EXTRA_INFO";
        public const string ANNOT_XPOS = "XPOS";
        public const string ANNOT_YPOS = "YPOS";
        public const string ANNOT_WIDTH = "WIDTH";
        public const string ANNOT_HEIGHT = "HEIGHT";
        public const string ANNOT_BACK_COLOUR = "BACK_COLOUR";
        public const string ANNOT_FORE_COLOUR = "FORE_COLOUR";
        public const string ANNOT_TIME = "TIME";
        public const string ANNOT_FONT_NAME = "FONT_NAME";
        public const string ANNOT_FONT_SIZE = "FONT_SIZE";
        public const string ANNOT_ATTRIBUTES = "ATTRIBUTES";
        public const string ANNOT_PGNO = "PG_NO";
        public const string ANNOTATION_SESSION = "Annotations";
        public const string ARCHIVE_RETRIEVE_MAX_ROWS_KEY = "ArchiveRetrieveMaxRows";
        public const string AUTO_DISPLAY_VIEWER_KEY = "AutoDisplayViewer";
        /// <summary>
        /// Character codes for ',' (44), ';' (59), space (32) and tab (9), so (char)ASCII_COMMA ==
        /// ','.
        /// </summary>
        public const int ASCII_COMMA = 0x2c;
        public const int ASCII_SEMICOLON = 0x3b;
        public const int ASCII_SPACE = 0x20;
        public const int ASCII_TAB = 9;
        /// <summary>
        /// Operator tokens are compared as exact text. Their spelling, including the inner spaces
        /// in the two-word forms, is part of the value.
        /// </summary>
        public const string BEGIN = "BEGINS";
        public const string BLOB = "BLOB";
        /// <summary>
        /// Equals int.MinValue, with only the sign bit set, so it is the only negative BT_ code and
        /// sorts before all the others.
        /// </summary>
        public const int BT_CONTAINER = -2147483648;
        /// <summary>
        /// BT_ codes are declared alphabetically, not by value, and every value is distinct. A new
        /// code must avoid all listed values, because a switch over these constants rejects
        /// duplicate case labels.
        /// </summary>
        public const int BT_CPCL = 12;
        public const int BT_DL = 0xff;
        public const int BT_FAX = 4;
        public const int BT_FL = 0x100;
        public const int BT_HTML = 9;
        public const int BT_JL = 0x101;
        public const int BT_JPG = 11;
        public const int BT_PCL = 1;
        public const int BT_PCX = 5;
        public const int BT_PDF = 8;
        public const int BT_TEXT = 3;
        public const int BT_TF3_192 = 6;
        public const int BT_TF4 = 7;
        public const int BT_TIF = 2;
        public const int BT_UNKNOWN = 0;
        public const int BT_XML = 10;
        /// <summary>
        /// Same text as FONT_COLOR_KEY, so both constants name one stored key.
        /// </summary>
        public const string COLOR_KEY = "Colour";
        public const string CONTAINER_KEY = "Container";
        public const string CONTAINS = "CONTAINS";
        public const string DBQUERY_INST = "DbQueryInst";
        public const string DBQUERY_PATH = "DbQuery Path";
        public const string DBQUERY_PROG_ID = "DbQueryProgID";
        public const string DEFAULT_FONT_SESSION = "DefaultFont";
        public const string DEFAULT_SERVER = "Default Server";
        /// <summary>
        /// DISPLAY_KEY and DISPLAY_SESSION are both "Display", the same text the properties below
        /// pass as a literal section name.
        /// </summary>
        public const string DISPLAY_KEY = "Display";
        public const string DISPLAY_SESSION = "Display";
        public const int DM_ORIENTATION = 1;
        public const string DOC_DIR_STRUCT = "DocDirStruct";
        public const string DOC_TYPE_HIDDEN = "DocTypeHidden";
        public const string DOC_TYPE_SYSTEM = "DocTypeSystem";
        public const string DOC_TYPE_VERIFY_WITH_DEF = "DocTypeVerifyWithDef";
        public const string DOCDIR_FIELDNAME = "DocDirFieldName";
        public const string DOCNAME_FIELDNAME = "DocNameFieldName";
        public const string DOCUMENT = "Document";
        /// <summary>
        /// DF_ flags are single bits (1, 2, 4) and can be combined. For example, hidden plus
        /// verify-with-definition is 6, and each is tested with (flags &amp; DF_HIDDEN) != 0.
        /// </summary>
        public const int DF_HIDDEN = 2;
        public const int DF_SYSTEM = 1;
        public const int DF_VERIFY_WITH_DEF = 4;
        /// <summary>
        /// DP_ values are fourteen separate bits from 0x1 to 0x2000, so any set of rights fits in
        /// one int. All of them together is 0x3FFF, and view plus tag export is 0x2001. Each has a
        /// PER_ string with the matching name further down.
        /// </summary>
        public const int DP_ADD_DOCUMENT_ENTRY = 2;
        public const int DP_ANNOTATE_GROUP_1 = 0x40;
        public const int DP_ANNOTATE_GROUP_2 = 0x80;
        public const int DP_ANNOTATE_GROUP_3 = 0x100;
        public const int DP_BURN_ANNOTATION = 0x200;
        public const int DP_DELETE_ANNOTATION = 0x800;
        public const int DP_DELETE_ENTRY = 0x10;
        public const int DP_EXPORT_IMAGE_DATA = 0x1000;
        public const int DP_EXPORT_TAG_DATA = 0x2000;
        public const int DP_FILL_BLANK_TAGS = 4;
        public const int DP_MODIFY_ANNOTATION = 0x400;
        public const int DP_MODIFY_ENTRY = 8;
        public const int DP_TEMP_ANNOTATE = 0x20;
        public const int DP_VIEW_DOCUMENT = 1;
        public const string EQUALS = "EQUALS";
        public const int ERROR_SUCCESS = 0;
        public const string EXIT_MENU_ITEM = "mniExit";
        public const string EXPORT = "Export";
        public const string FAX_CONFIGURATION_SESSION = "Fax Configuration";
        public const string FAX_EXECUTABLE_PATH_KEY = "Fax_executable_path";
        public const string FAX_IN_PROCESS = "FaxInProcess";
        /// <summary>
        /// FF_ flags are bits 1, 2, 4 and 8. FF_REQUIRED (4) has the same bit as
        /// DF_VERIFY_WITH_DEF, so a mask must be tested against the family it came from.
        /// </summary>
        public const int FF_HIDDEN = 2;
        public const int FF_REQUIRED = 4;
        public const int FF_SYSTEM = 1;
        public const int FF_USE_MINMAX = 8;
        /// <summary>
        /// These extensions carry no leading dot. GlobalUtil.GetBlobFileName appends its extension
        /// argument as given, so a dot must be added before one of these is passed there.
        /// </summary>
        public const string FILE_HTML = "html";
        public const string FILE_JPG = "jpg";
        public const string FILE_NAME_REFRESH = "refresh.txt";
        public const string FILE_PDF = "pdf";
        public const string FILE_TIF = "tif";
        public const string FILE_TXT = "txt";
        public const string FILE_XML = "xml";
        public const string FIELD = "Field";
        public const string FONT_SIZE_KEY = "FontSize";
        public const string FONT_FACE_KEY = "TypeFace";
        public const string FONT_WEIGHT_KEY = "Weight";
        public const string FONT_ITALIC_KEY = "Italic";
        public const string FONT_UNDERLINE_KEY = "Underline";
        public const string FONT_COLOR_KEY = "Colour";
        /// <summary>
        /// FT_ codes run from 0 to 13 with one name each, and FT_UNKNOWN is 0, so an int left at
        /// its default reads as unknown.
        /// </summary>
        public const int FT_BLOB = 12;
        public const int FT_BYTE = 5;
        public const int FT_CURRENCY = 13;
        public const int FT_DATE = 10;
        public const int FT_DWORD = 7;
        public const int FT_FLOATING_POINT = 8;
        public const int FT_INT16 = 3;
        public const int FT_INT32 = 2;
        public const int FT_INT8 = 4;
        public const int FT_INTEGER = 1;
        public const int FT_STRING = 9;
        public const int FT_TIME = 11;
        public const int FT_UNKNOWN = 0;
        public const int FT_WORD = 6;
        public const string FTS = "FTS";
        public const string GENERAL_SESSION = "general";
        /// <summary>
        /// GMEM_ flags combine bitwise: moveable plus zero-initialised is 0x42.
        /// </summary>
        public const int GMEM_ZEROINIT = 0x40;
        public const int GMEM_MOVEABLE = 2;
        public const string GRAPHICAL_KEY = "Graphical";
        /// <summary>
        /// GREATER_OR_EQUALS begins with the GREATER text ("GTR"), and LESS_OR_EQUALS begins with
        /// LESS. Prefix or substring matching must therefore test the longer token first.
        /// </summary>
        public const string GREATER = "GTR";
        public const string GREATER_OR_EQUALS = "GTR OR EQUALS";
        public const string HELP_ABOUT_IN_PROCESS = "HelpAboutInProcess";
        /// <summary>
        /// Annotation type codes are spread through the class: STAMP 1, TEXT 2, NOTE 3, RECTOPA 4,
        /// RECTTRANS 5, HIGHLIGHT 6.
        /// </summary>
        public const int HIGHLIGHT_ANNOT = 6;
        public const int HORZRES = 8;
        public const string IMAGE_DEFAULT_PRINTER_KEY = "Image Default Printer";
        public const string IMAGE_MODE_KEY = "ImageMode";
        public const int IMAGE_BITMAP = 0;
        public const string INDICATE_KEY = "Indicate";
        public const string IN_RANGE = "INRANGE";
        public const string INSTANCE_SLOTS = "InstanceSlots";
        /// <summary>
        /// Shared process-wide state that starts as null. Any reader must handle null until
        /// something assigns a key.
        /// </summary>
        public static RegistryKey DbQueryRegistryPath { get; set; } = null;
        /// <summary>
        /// KEY_ access rights are single bits and are OR'd together. Query plus set is 3, and
        /// adding subkey enumeration gives 11.
        /// </summary>
        public const int KEY_QUERY_VALUE = 1;
        public const int KEY_SET_VALUE = 2;
        public const int KEY_CREATE_SUB_KEY = 4;
        public const int KEY_ENUMERATE_SUB_KEYS = 8;
        public const int KEY_NOTIFY = 0x10;
        public const int KEY_CREATE_LINK = 0x20;
        public const string LESS = "LESS";
        public const string LESS_OR_EQUALS = "LESS OR EQUALS";
        /// <summary>
        /// LC_ codes are 1 to 7, so none of them equals ERROR_SUCCESS (0).
        /// </summary>
        public const int LC_COMMS_ERROR = 7;
        public const int LC_INVALID_ACCESS_LEVEL = 5;
        public const int LC_INVALID_ARGS = 6;
        public const int LC_INVALID_USERNAME = 1;
        public const int LC_MAX_USERS_LOGGED_ON = 2;
        public const int LC_NO_LOGON_LIST = 3;
        public const int LC_NO_USER_DATA = 4;
        /// <summary>
        /// LOGPIXELSY is written in decimal (90) and LOGPIXELSX in hex (0x58 = 88). They are two
        /// apart, not adjacent.
        /// </summary>
        public const int LOGPIXELSY = 90;
        public const int LOGPIXELSX = 0x58;
        public const int LR_LOADFROMFILE = 0x10;
        public const string MAIL_CONFIGURATION_SESSION = "EMail Configuration";
        public const string MAIL_IN_PROCESS = "MailInProcess";
        public const string MAIL_TO_MULTI_PAGE_KEY = "MailToMiltyPage";
        public const string MAXIMUM_ROW_RETURN_KEY = "MaximumRows";
        /// <summary>
        /// Several MAPI_ names are aliases with equal values: AMBIG_RECIP and AMBIGUOUS_RECIPIENT
        /// are 21, LOGIN_FAILURE and LOGON_FAILURE are 3, USER_ABORT and E_USER_ABORT are 1, and
        /// ORIG and SUCCESS are 0. A switch may use only one name from each pair as a case label.
        /// </summary>
        public const int MAPI_BCC = 3;
        public const int MAPI_CC = 2;
        public const int MAPI_DIALOG = 8;
        public const int MAPI_E_AMBIG_RECIP = 21;
        public const int MAPI_E_AMBIGUOUS_RECIPIENT = 21;
        public const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;
        public const int MAPI_E_ATTACHMENT_OPEN_FAILURE = 12;
        public const int MAPI_E_ATTACHMENT_WRITE_FAILURE = 13;
        public const int MAPI_E_BAD_RECIPTYPE = 15;
        public const int MAPI_E_BLK_TOO_SMALL = 6;
        public const int MAPI_E_DISK_FULL = 4;
        public const int MAPI_E_FAILURE = 2;
        public const int MAPI_E_INSUFFICIENT_MEMORY = 5;
        public const int MAPI_E_INVALID_EDITFIELDS = 0x18;
        public const int MAPI_E_INVALID_MESSAGE = 0x11;
        public const int MAPI_E_INVALID_RECIPS = 0x19;
        public const int MAPI_E_INVALID_SESSION = 0x13;
        public const int MAPI_E_LOGIN_FAILURE = 3;
        public const int MAPI_E_LOGON_FAILURE = 3;
        public const int MAPI_E_MESSAGE_IN_USE = 0x16;
        public const int MAPI_E_NETWORK_FAILURE = 0x17;
        public const int MAPI_E_NO_MESSAGES = 0x10;
        public const int MAPI_E_NOT_SUPPORTED = 0x1a;
        public const int MAPI_E_TEXT_TOO_LARGE = 0x12;
        public const int MAPI_E_TOO_MANY_FILES = 9;
        public const int MAPI_E_TOO_MANY_RECIPIENTS = 10;
        public const int MAPI_E_TOO_MANY_SESSIONS = 8;
        public const int MAPI_E_TYPE_NOT_SUPPORTED = 20;
        public const int MAPI_E_UNKNOWN_RECIPIENT = 14;
        public const int MAPI_E_USER_ABORT = 1;
        public const int MAPI_FORCE_DOWNLOAD = 0x1000;
        public const int MAPI_LOGON_UI = 1;
        public const int MAPI_ORIG = 0;
        public const int MAPI_SUCCESS = 0;
        public const int MAPI_TO = 1;
        public const int MAPI_USER_ABORT = 1;
        public const string MSG_RECEIVED = "MsgReceived";
        /// <summary>
        /// Each NOT_ token is "NOT " followed by its positive token, so "NOT EQUALS" contains
        /// "EQUALS". Matching by containment must check the NOT form first.
        /// </summary>
        public const string NOT_BEGIN = "NOT BEGINS";
        public const string NOT_CONTAINS = "NOT CONTAINS";
        public const string NOT_EQUALS = "NOT EQUALS";
        public const string NOTE_HDR_KEY = "NoteHdr";
        public const int NOTE_ANNOT = 3;
        public const string OPERATOR = "Operator";
        public const string OPTION_MENU_ITEM = "mniOption";
        public const string PAGESETUP_IN_PROCESS = "PageSetupInProcess";
        public const string PASSWORD = "Password";        
        /// <summary>
        /// One PER_ name for each DP_ bit, fourteen in all, with matching suffixes. Renaming one
        /// side without the other breaks that pairing.
        /// </summary>
        public const string PER_ADD_DOCUMENT_ENTRY = "AddDocumentEntry";
        public const string PER_ANNOTATE_GROUP1 = "AnnotateGroup1";
        public const string PER_ANNOTATE_GROUP2 = "AnnotateGroup2";
        public const string PER_ANNOTATE_GROUP3 = "AnnotateGroup3";
        public const string PER_BURN_ANNOTATION = "BurnAnnotation";
        public const string PER_DELETE_ANNOTATION = "DeleteAnnotation";
        public const string PER_DELETE_ENTRY = "DeleteEntry";
        public const string PER_EXPORT_IMAGE_DATA = "ExportImageData";
        public const string PER_EXPORT_TAG_DATA = "ExportTagData";
        public const string PER_FILL_BLANK_TAGS = "FillBlankTags";
        public const string PER_MODIFY_ANNOTATION = "ModifyAnnotation";
        public const string PER_MODIFY_ENTRY = "ModifyEntry";
        public const string PER_TEMP_ANNOTATE = "TempAnnotate";
        public const string PER_VIEW_DOCUMENT = "ViewDocument";
        public const string PERMIT_EXTENDED_RESULT_KEY = "PermitExtendedResult";
        /// <summary>
        /// PHYSICALWIDTH (110, written in decimal), PHYSICALHEIGHT, PHYSICALOFFSETX and
        /// PHYSICALOFFSETY are the consecutive values 110 to 113.
        /// </summary>
        public const int PHYSICALHEIGHT = 0x6f;
        public const int PHYSICALOFFSETX = 0x70;
        public const int PHYSICALOFFSETY = 0x71;
        public const int PHYSICALWIDTH = 110;
        public const int PSD_DISABLEPAPER = 0x200;
        public const int PSD_DISABLEPRINTER = 0x20;
        public const int PSD_INHUNDREDTHSOFMILLIMETERS = 8;
        public const int PSD_INTHOUSANDTHSOFINCHES = 4;
        public const int PSD_MARGINS = 2;
        public const string PRINT_ANNOTATION_KEY = "PrintAnnotations";
        public const string PRINT_CONFIGURATION_SESSION = "Print Configuration";
        public const string PRINT_JOB_IN_PROCESS = "PrintJobInProcess";
        public const string PRINT_JOB_TYPE_KEY = "PrintJobType";
        public const string PRINTING_SESSION = "Printing";
        public const string PRINTING_UNITS_KEY = "PrintingUnits";
        public const string PROCESSING_DURATION_KEY = "Processing Duration";
        public const string QUERY_IN_PROCESS = "QueryInProcess";
        public const string QUERY_LAYOUT_MENU_ITEM = "mniQueryLayout";
        public const int RECTOPA_ANNOT = 4;
        public const int RECTTRANS_ANNOT = 5;
        public const string RUN_AS_BACKGROUND_PROCESS = "RunAsBackgroundProcess";
        public const string SAVEAS_IN_PROCESS = "SaveAsInProcess";
        public const string SERVER_CONNECTED = "Connected";
        /// <summary>
        /// Null until assigned. Because string concatenation treats null as empty, an unset name
        /// makes AllocateTemporaryDirectory return the bare temp path instead of a subfolder.
        /// </summary>
        public static string ApplicationName { get; set; }
        public const string SERVER_FILES_TARGET = "DbArchive";
        public const string SERVER_NAME = "Name";
        public const string SERVER_PORT = "Port";
        public const string SERVERNAME = "ServerName";
        public const string SERVERPORT = "ServerPort";
        /// <summary>
        /// SETTING_SESSION and SETTINGS share the text "Settings".
        /// </summary>
        public const string SETTING_SESSION = "Settings";
        public const string SETTINGS = "Settings";
        public const string ST_ANNOTATION = "_ANNOTATIONS";
        public const string ST_LINKS = "_LINKS";
        public const int STAMP_ANNOT = 1;
        public const int STANDARD_RIGHTS_ALL = 0x1f0000;
        public const int SW_SHOW = 5;
        public const int SYNCHRONIZE = 0x100000;
        public const string TAG_EXPORT_IN_PROCESS = "TagExportInProcess";
        public const string TETRA_SESSION = "Tetra";
        public const string TEXT_EXPORT_DELIMITER = "TextExportDelimiter";
        public const string TEXT_DEFAULT_PRINTER_KEY = "Text Default Printer";
        public const string TEXT_MODE_KEY = "TextMode";
        public const string TEXT_VIEWER_SESSION = "TextViewer";
        public const string TEXT_WORD_WRAP_KEY = "Wordwrap";
        public const int TEXT_ANNOT = 2;
        public const string USE_B_MAPI_KEY = "UseBMAPI";
        public const string USER_NAME = "UserName";
        public const string UNKNOWN = "UNKNOWN";
        public const string UNMATCHED_TAGS = "Unmatched tags";
        public const string VALUE1 = "Value1";
        public const int VERTRES = 10;
        public const string VIEWER_OPTIONS_IN_PROCESS = "ViewerOptionsInProcess";

        /// <summary>
        /// Duration codes are declared out of order, but their values rise with the length of time:
        /// 15 min 0, 30 min 1, 1 h 2, 2 h 3, 6 h 4, 12 h 5, 24 h 6. Comparing codes numerically
        /// therefore compares durations.
        /// </summary>
        public const int DURATION_15MINS = 0;

        public const int DURATION_1HOUR = 2;

        public const int DURATION_2HOURS = 3;

        public const int DURATION_30MINS = 1;

        public const int DURATION_6HOURS = 4;

        public const int DURATION_12HOURS = 5;

        public const int DURATION_24HOURS = 6;

        public const string ENABLED_KEY = "Enabled";

        public const string MODE_KEY = "Mode";

        public const string LOOKUP_KEY = "Lookup";

        /// <summary>
        /// Reads PERMIT_EXTENDED_RESULT_KEY from the "Display" section on every access, with no
        /// caching, and gives false when the setting is absent.
        /// </summary>
        public static bool PermitExtendedResult
        {
            get
            {
                return SystemUtil.GetSettingBool("Display", PERMIT_EXTENDED_RESULT_KEY, false);
            }
        }

        public static int MaximumRows
        {
            get
            {
                // This -1 is never returned: the try either returns the parsed value or the catch
                // replaces it with 50.
                int num = -1;
                try
                {
                    // "Display" and "MaximumRows" have the same text as DISPLAY_SESSION and
                    // MAXIMUM_ROW_RETURN_KEY. A stored "200" gives 200, and negative or zero
                    // values pass through with no range check.
                    string settingString = SystemUtil.GetSettingString("Display", "MaximumRows", "50");
                    return Convert.ToInt32(settingString);
                }
                catch
                {
                    // Any exception, whether from SystemUtil or from parsing, gives 50. For
                    // example, "abc" throws FormatException and "99999999999" throws
                    // OverflowException, and both come back as 50.
                    num = 50;
                }
                return num;
            }
        }

        /// <summary>
        /// The British culture puts the day before the month when dates are formatted or parsed
        /// with it.
        /// </summary>
        public static System.Globalization.CultureInfo UK_CULTURE
        {
            get
            {
                // Creates a new CultureInfo on every access, so two reads are never the same
                // reference. Callers in a loop should keep one instance.
                return new System.Globalization.CultureInfo("en-GB");
            }
        }
    }
}
