/*
 * Loads a DocumentType's schema and wraps document type, search and field calls to the data layer.
 * BuildDocumentType and GetLinkDocTypeFields load Fields, Permissions and Links only while Fields
 * is empty, so later calls reuse the loaded data. Search handles stored on a DocumentType are
 * closed through FreeSearchHandle. Document type handles are given back through
 * ReleaseDocumentTypeHandle, as DocumentBC does after each page load.
 */
using ZALBEREN.Infrastructure.BusinessLogic; 
using DBQuery.Common; 
using DBQuery.BusinessEntity; 
using DBQuery.DataAccess; 

namespace DBQuery.BusinessLogic 
{ 
	public class DocumentTypeBC : RootEntityBC<DocumentType> 
	{ 
		private DocumentTypeDAC _dac = new DocumentTypeDAC(); 

		public int SetTagData(int server, string tagFileName)
		{
			return _dac.SetTagData(server, tagFileName);
		}
		public void BuildDocumentType(int server, ref DocumentType docType) 
		{
		    // Get fields from new Document type object

			if (docType.Fields.Count == 0) 
			{ 
				docType.Fields = new FieldDAC().GetDocumentTypeFields(server, docType.Position); 
				docType.Permissions = new PermissionDAC().GetPermissions(server, docType.Position); 
				docType.Links = new LinkBC().GetLinks(server, docType.DocumentTypeName); 
			}
        }

		/// <summary>
		/// Finds the link's destination type by LinkDestTableName and returns null if there is
		/// none. Its links are loaded by that table name, while BuildDocumentType uses
		/// DocumentTypeName.
		/// </summary>
		public DocumentType GetLinkDocTypeFields(int server, DocumentTypes docTypes, Link link)
		{
			// returns the destination document type from a link
            string tableName = link.LinkDestTableName;
			DocumentType docType = docTypes.FindDocumentTypes(tableName);

			if (docType == null)
				return null;

			if (docType.Fields.Count == 0) 
			{ 
				docType.Fields     = new FieldDAC().GetDocumentTypeFields(server, docType.Position); 
				docType.Permissions= new PermissionDAC().GetPermissions(server, docType.Position); 
				docType.Links      = new LinkBC().GetLinks(server, tableName);
			}

			return docType ; 
		}
		public void CreateNew(ref DocumentType selectedDocument) 
		{ 
			DocumentType docType = new DocumentType(); 
		}
		 
		/// <summary>
		/// Setting SearchHandle to 0 makes a repeat call do nothing. It also makes DocumentBC skip
		/// row fetching for this type.
		/// </summary>
		public void FreeSearchHandle(int server, DocumentType docType) 
		{ 
			if (docType.SearchHandle != 0) 
			{ 
				_dac.DbCSEndSearch(server, docType.SearchHandle); 
				docType.SearchHandle = 0; 
			} 
		} 

		#region Wrapper Method

		
		/// <summary>
		/// Makes the same data-layer call as GetDocumentTypeHandle.
		/// </summary>
		public int DbCSGetDocumentTypeN(int server, int position)
		{
			return _dac.GetDocumentType(server, position);
		}

		
		/// <summary>
		/// Only this variant passes the FTSField query text along with the request buffer.
		/// </summary>
		public int CreateCompoundSearch(int server, DocumentType documentType, 
										   byte[] searchRequest)
		{
			return _dac.DbCSCreateCompoundSearch(server, 
													documentType.DocumentTypeName,
													documentType.FTSField.Query, 
													searchRequest);
		}

		
		public int CreateFTSSearch(int server, DocumentType documentType, 
										   byte[] searchRequest)
		{
			return _dac.DbCSCreateFTSSearch(server, documentType.DocumentTypeName, 
										    searchRequest);
		}

		
		public int CreateSearch(int server, string tableName, 
										   byte[] searchRequest)
		{
			return _dac.DbCSCreateSearch(server, tableName, 
										    searchRequest);
		}

		
		public int CreateUpdateSearch(int server, string tableName, 
										   byte[] searchRequest)
		{
			return _dac.DbCSCreateUpdateSearch(server, tableName, 
										    searchRequest);
		}

		
		public int GetDocumentTypeHandle(int server, int position)
		{
			return _dac.GetDocumentType(server, position);
		}

		
		public void ReleaseDocumentTypeHandle(int hDocumentType)
		{
			_dac.ReleaseDocumentTypeHandle(hDocumentType);
		}

		
		public int SetFieldValueFromString(int docTypeHandle, string fieldName, 
										  int rowBuffer, string fieldValue)
		{ 
			FieldDAC fielddac = new FieldDAC();
			
			return fielddac.SetFieldValueFromString(docTypeHandle, fieldName, 
												  rowBuffer, fieldValue);
		}
		#endregion Wrapper Method
	} 
} 
