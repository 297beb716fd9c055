/*
 * Pass-through wrappers over DBCSArchiveLib for document types: each method forwards its arguments
 * unchanged and returns the library's result, if any. GetDocumentType gives a type handle by
 * position, and ReleaseDocumentTypeHandle gives it back, as FieldDAC and PermissionDAC do once
 * they have read a type. Search handles made by the DbCSCreate*Search calls are closed with
 * DbCSEndSearch.
 */
using DBQuery.BusinessEntity;
using V1Common;
using ZALBEREN.Infrastructure.DataAccess;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Document type handles, searches on a type and new entries from tag files.
    /// </summary>
    public class DocumentTypeDAC : RootEntityDAC<DocumentType>
    {
        public int SetTagData(int server, string tagFileName)
        {
            return DBCSArchiveLib.SetTagData(server, tagFileName);
        }

        public void DbCSEndSearch(int server, int searchHandle)
        {
            DBCSArchiveLib.DbCSEndSearch(server, searchHandle);
        }

        public int GetDocumentType(int server, int position)
        {
            return DBCSArchiveLib.GetDocumentType(server, position);
        }

        public void ReleaseDocumentTypeHandle(int hDocumentType)
        {
            DBCSArchiveLib.ReleaseDocumentTypeHandle(hDocumentType);
        }

        /// <summary>
        /// ftsQuery goes in as text beside the byte-array request, unlike DbCSCreateFTSSearch,
        /// which takes only the request buffer.
        /// </summary>
        public int DbCSCreateCompoundSearch(int server, string documentTypeName, string ftsQuery, byte[] searchRequest)
        {
            return DBCSArchiveLib.DbCSCreateCompoundSearch(server, documentTypeName, ftsQuery, searchRequest);
        }

        public int DbCSCreateFTSSearch(int server, string documentTypeName, byte[] searchRequest)
        {
            return DBCSArchiveLib.DbCSCreateFTSSearch(server, documentTypeName, searchRequest);
        }

        public int DbCSCreateSearch(int server, string tableName, byte[] searchRequest)
        {
            return DBCSArchiveLib.DbCSCreateSearch(server, tableName, searchRequest);
        }

        public int DbCSCreateUpdateSearch(int server, string tableName, byte[] searchRequest)
        {
            return DBCSArchiveLib.DbCSCreateUpdateSearch(server, tableName, searchRequest);
        }
    }
}
