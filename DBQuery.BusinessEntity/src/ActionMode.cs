/*
 * Declares the enumerations shared by the business entities: action and delivery modes, document
 * and field flags, field data types, login and logon results, permissions, search operators,
 * transform commands, blob kinds and lookup outcomes. The flag enums use distinct powers of two so
 * that values can be combined. PermissionType member names also serve as lookup keys, because
 * Permissions builds one entry per name and DocumentType.GetPermissionValue finds an entry by
 * name.
 */
using System;

namespace DBQuery.BusinessEntity
{
    public enum ActionMode { SELECT, ADD, EDIT, DELETE };
    public enum BlobViewers { VIEWER_TIFF, VIEWER_GENERIC };
    /// <summary>
    /// Each value is its own bit, so DF_SYSTEM and DF_HIDDEN together give 3.
    /// </summary>
    public enum DocumentFlags { DF_SYSTEM = 1, DF_HIDDEN = 2, DF_VERIFY_WITH_DEF = 4 };
    public enum FaxMode { CLIENT, SERVER };
    /// <summary>
    /// Bit values combine the same way: FF_REQUIRED with FF_USE_MINMAX gives 12.
    /// </summary>
    public enum FieldFlags { FF_SYSTEM = 1, FF_HIDDEN = 2, FF_REQUIRED = 4, FF_USE_MINMAX = 8 };
    /// <summary>
    /// Field.FieldType holds these numbers as a plain Int32, so the explicit values must stay as
    /// they are.
    /// </summary>
    public enum FieldTypes {
        FT_UNKNOWN = 0, FT_INTEGER = 1, FT_INT32 = 2, FT_INT16 = 3, FT_INT8 = 4,
        FT_BYTE = 5, FT_WORD = 6, FT_DWORD = 7, FT_FLOATING_POINT = 8, FT_STRING = 9,
        FT_DATE = 10, FT_TIME = 11, FT_BLOB = 12, FT_CURRENCY = 13,
        FT_ASCII = 14, FT_UTF8 = 15
    };
    /// <summary>
    /// None is 0, so the trailing numbers are the implicit values, and each reason has the same
    /// number as the matching LogonCodes member.
    /// </summary>
    public enum LoginFailReasonType {
        None,
        Invalid_UserName,                                   /* 1 */
        Max_Users_LoggedOn,                                 /* 2 */
        No_Logon_List,                                      /* 3 */
        No_User_Data,                                       /* 4 */
        Invalid_Access_Level,                               /* 5 */
        Invalid_Args,                                       /* 6 */
        Comms_Error	    };                                  /* 7 */
    public enum MailMode { CLIENT, SERVER };
    public enum PrintMode { CLIENT, SERVER };

    /// <summary>
    /// Renaming a member changes the Permission name that Permissions creates and that
    /// GetPermissionValue looks up. Both use the same names, so the lookup still works after a
    /// rename.
    /// </summary>
    public enum PermissionType
    {
        ViewDocument = 0,
        AddDocumentEntry,
        FillBlankTags,
        ModifyEntry,
        DeleteEntry,
        TempAnnotate,
        AnnotateGroup1,
        AnnotateGroup2,
        AnnotateGroup3,
        BurnAnnotation,
        ModifyAnnotation,
        DeleteAnnotation,
        ExportImageData,
        ExportTagData,
        DocTypeSystem,
        DocTypeHidden,
        DocTypeVerifyWithDef
    };

    // Flags for a document entry row
    public enum RowEntryFlags { RE_DELETED = 1, RE_HIVED = 2 };
    public enum SearchOperations {
        SO_EQ, SO_NE, SO_LT, SO_LE, SO_GT, SO_GE, SO_BEGINS,
        SO_NOT_BEGINS, SO_CONTAINS, SO_NOT_CONTAINS,
        SO_INRANGE, SO_NOT_INRANGE
    };

    // Transform commands
    public enum TransformCommands {
        /// <summary>
        /// Values after TCMD_ADD_DOC count up from 1, so TCMD_FAX is 2 and TCMD_MILTIPRINT is 7.
        /// </summary>
        TCMD_UNKNOWN = 0, TCMD_ADD_DOC = 1, TCMD_FAX,
        TCMD_EMAIL, TCMD_PRINT, TCMD_LOOKUP, TCMD_VALIDATE, TCMD_MILTIPRINT
    };

    public enum BLOBTypes
    {
        /// <summary>
        /// Implicit values run from BT_UNKNOWN at 0 to BT_CPCL at 12.
        /// </summary>
        BT_UNKNOWN, BT_PCL, BT_TIF, BT_TEXT, BT_FAX, BT_PCX, BT_TF3_192, BT_TF4,
	    BT_PDF, BT_HTML, BT_XML, BT_JPG, BT_CPCL,

        /// <summary>
        /// The numbering jumps here, so BT_FL and BT_JL follow at 256 and 257.
        /// </summary>
        BT_DL = 255, // Driver License capture
        BT_FL = 256,
        BT_JL = 257
    };

    // The type of operation associated with a blob
    public enum BLOBOperationTypes
    {
        BLOB_View, BLOB_Print, BLOB_Fax, BLOB_Mail, BLOB_Fax_Lookup, BLOB_Mail_Lookup
    }

    public enum DocLookup // Document lookup options
    {
        DOC_NOT_VERIFIED,            // No verification of the document name attempted
        DOC_VERIFIED_SUCCESS,        // Document name lookup success
        DOC_VERIFIED_FAIL            // Document name lookup failure
    }

    public enum TagLookup // Tag lookup options
    {
        TAG_NOT_VERIFIED,            // No verification of the tag name attempted
        TAG_VERIFIED_SUCCESS,        // Tag name lookup success
        TAG_VERIFIED_FAIL            // Tag name lookup failure
    }

    /// <summary>
    /// LC_OK is 0 and LC_COMMS_ERROR is 7, matching LoginFailReasonType member by member.
    /// </summary>
    public enum LogonCodes
    {
        LC_OK,
        LC_INVALID_USERNAME,
        LC_MAX_USERS_LOGGED_ON,
        LC_NO_LOGON_LIST,
        LC_NO_USER_DATA,
        LC_INVALID_ACCESS_LEVEL,
        LC_INVALID_ARGS,
        LC_COMMS_ERROR
    };
}
