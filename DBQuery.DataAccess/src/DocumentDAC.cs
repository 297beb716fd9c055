/*
 * Data access for documents over DBCSArchiveLib. Every method except the last three passes its
 * arguments straight through and returns the library's result unchanged. Search rows, field text,
 * row updates and deletes, and search-request buffers are addressed by server, search and
 * document-type handles that the caller supplies; the blob methods take a blob handle.
 * GetNumDocPages, DownloadPage and DownloadWithExternalFile work from a SaveInfo, and both
 * download methods end in one path that maps the blob type, builds the file name and fetches one
 * converted page.
 */
using System.IO;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using V1Common;
using ZALBEREN.Infrastructure.DataAccess;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Search rows, row buffers and blobs of documents.
    /// </summary>
    public class DocumentDAC : RootEntityDAC<Document>
    {
        public int GetRowsDeleted(int hDocumentType, int buffer, int row)
        {
            return DBCSArchiveLib.GetRowsDeleted(hDocumentType, buffer, row);
        }

        public int GetNumSearchRows(int server, int searchHandle)
        {
            return DBCSArchiveLib.GetNumSearchRows(server, searchHandle);
        }

        public int GetSearchRows(int server, int searchHandle, int start, int end)
        {
            return DBCSArchiveLib.GetSearchRows(server, searchHandle, start, end);
        }

        public string DbCSGetStringField(int hDocumentType, int fieldIdx, int buffer, int rowIdx)
        {
            return DBCSArchiveLib.DbCSGetStringField(hDocumentType, fieldIdx, buffer, rowIdx);
        }

        public int DeleteSearchRows(int server, int searchHandle, int rowNum)
        {
            return DBCSArchiveLib.DeleteSearchRows(server, searchHandle, rowNum);
        }

        public int UpdateRows(int server, int docTypeHandle, int searchHandle, int rowPosition)
        {
            return DBCSArchiveLib.UpdateRows(server, docTypeHandle, searchHandle, rowPosition);
        }

        public void DbCSInitSearchRequestOperation(byte[] buff)
        {
            DBCSArchiveLib.DbCSInitSearchRequestOperation(buff);
        }

        /// <summary>
        /// Unlike the int and float variants below, this one returns the library's result; its name
        /// drops the DbCS prefix, but it calls DbCSAddStringSearchRequestOperation.
        /// </summary>
        public int AddStringSearchRequestOperation(int hDocumentType, byte[] searchRequest, int index, int queryType, string query)
        {
            return DBCSArchiveLib.DbCSAddStringSearchRequestOperation(hDocumentType, searchRequest, index, queryType, query);
        }

        public void DbCSAddIntSearchRequestOperation(int hDocumentType, byte[] buf, int fieldIndex, int op, int value)
        {
            DBCSArchiveLib.DbCSAddIntSearchRequestOperation(hDocumentType, buf, fieldIndex, op, value);
        }

        public void DbCSAddFloatSearchRequestOperation(int hDocumentType, byte[] buf, int fieldIndex, int op, double value)
        {
            DBCSArchiveLib.DbCSAddFloatSearchRequestOperation(hDocumentType, buf, fieldIndex, op, value);
        }

        public int GetBlob(int server, int blobHandle, string fileName)
        {
            return DBCSArchiveLib.GetBlob(server, blobHandle, fileName);
        }

        public int GetBlobType(int server, int blobHandle)
        {
            return DBCSArchiveLib.GetBlobType(server, blobHandle);
        }

        public int ConvertBlob(int server, int blobHandle, int type, int rotation)
        {
            return DBCSArchiveLib.ConvertBlob(server, blobHandle, type, rotation);
        }

        public int GetConvertBlobPage(int server, int blobHandle, string fileName, int pageNo, int fileType)
        {
            return DBCSArchiveLib.GetConvertBlobPage(server, blobHandle, fileName, pageNo, fileType);
        }

        public int GetContainerEntry(int server, int blobHandle, string fileName, int pageNo)
        {
            return DBCSArchiveLib.GetContainerEntry(server, blobHandle, fileName, pageNo);
        }

        public int GetContainerEntryCount(int server, int blobHandle)
        {
            return DBCSArchiveLib.GetContainerEntryCount(server, blobHandle);
        }

        public int GetContainerEntryHandle(int server, int blobHandle, int pageNo)
        {
            return DBCSArchiveLib.GetContainerEntryHandle(server, blobHandle, pageNo);
        }

        public int FindAnnotationForBlob(int server, int annotationSearchHandle)
        {
            return DBCSArchiveLib.FindAnnotationForBlob(server, annotationSearchHandle);
        }

        /// <summary>
        /// Pages of the blob of save, as TIFF pages when it is an image.
        /// </summary>
        public int GetNumDocPages(int server, SaveInfo save)
        {
            // Passes rotation 0 and save.BlobType as the conversion type, and returns the
            // ConvertBlob result as is.
            return DBCSArchiveLib.ConvertBlob(server, save.BLOB, save.BlobType, 0);
        }

        /// <summary>
        /// Writes one page to TargetDirectory\FilePrefix<page>.<extension>.
        /// </summary>
        public int DownloadPage(int server, int blobPageIdx, SaveInfo save)
        {
            // blobPageIdx is zero-based while file names are one-based: with FilePrefix "page" and
            // index 0 the name is "page1", and DownloadWithExternalFile adds the extension.
            return DownloadWithExternalFile(server, blobPageIdx, save, save.FilePrefix + (blobPageIdx + 1));
        }

        /// <summary>
        /// Writes one page to TargetDirectory\external.<extension> (TIFF for images).
        /// </summary>
        public int DownloadWithExternalFile(int server, int blobPageIdx, SaveInfo save, string external)
        {
            // JPG stays JPG, TIF and FAX both become TIF, and any other type passes through
            // unchanged; a FAX blob is therefore fetched as TIF.
            int type = save.BlobType == ConstantData.BT_JPG ? ConstantData.BT_JPG : save.BlobType == ConstantData.BT_TIF || save.BlobType == ConstantData.BT_FAX ? ConstantData.BT_TIF : save.BlobType;
            // Only JPG, TIF and TEXT get their own extensions; every other mapped type is saved as
            // ".dat".
            string extension = type == ConstantData.BT_JPG ? ".jpg" : type == ConstantData.BT_TIF ? ".tif" : type == ConstantData.BT_TEXT ? ".txt" : ".dat";
            // Makes every missing level of the target path and does nothing when the folder
            // already exists.
            Directory.CreateDirectory(save.TargetDirectory);
            // The library receives the mapped type rather than save.BlobType, which matches the
            // extension chosen above.
            return DBCSArchiveLib.GetConvertBlobPage(server, save.BLOB, Path.Combine(save.TargetDirectory, external + extension), blobPageIdx, type);
        }
    }
}
