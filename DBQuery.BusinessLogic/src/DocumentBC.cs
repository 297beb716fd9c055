/*
 * Reads rows of a server-side document search into Document objects and pages through the matches
 * of a DocumentType. RetrieveDocument sets up the paging state on docType.DocumentsQuery and loads
 * the first page. The First, Previous, Next and LastRangeSearch methods move CurrentRangeStart and
 * CurrentRangeEnd and then reload through GrabDocRangeUpdateSearchEnv and GetSpecifiedRange. Each
 * page is fetched into a search buffer handle, read row by row and field by field, and then freed.
 * The other members pass blob, container, annotation and compound-search calls to the data access
 * classes.
 */
using System; 
using System.Collections.Generic;
using System.Text;
using ZALBEREN.Infrastructure.BusinessLogic; 
using DBQuery.Common; 
using DBQuery.BusinessEntity; 
using DBQuery.DataAccess; 

namespace DBQuery.BusinessLogic 
{ 
	public class DocumentBC : RootEntityBC<Document> 
	{ 
		/// <summary>
		/// Server handle given at construction. Several blob, container and update methods ignore
		/// it and take a server argument instead.
		/// </summary>
		private int _server;
		/// <summary>
		/// Static, so the start index from the last range load is shared by every DocumentBC
		/// instance. RetrieveDocument resets it to 0, and GrabDocRangeUpdateSearchEnv sets it to
		/// CurrentRangeStart.
		/// </summary>
		private static int _docStart;
		public static int DocumentStart 
		{
			get{ return _docStart ; }
			set{ _docStart = value; }
		}
		DocumentDAC _documentDac = new DocumentDAC(); 
		DocumentTypeDAC _documentTypeDac = new DocumentTypeDAC();
		FieldDAC _fieldDac = new FieldDAC(); 
		public DocumentBC(int server)
		{
			_server = server;
		}
		/// <summary>
		/// Builds one Document from row docIndex of fetched buffer numDocumentSearch. It returns
		/// null when GetRowsDeleted gives a nonzero value for that row. Each field is read into a
		/// 1024-character buffer and cut to the length returned. A field named BLOB, in any case,
		/// with numeric text also sets HBlob. Null entries in docType.Fields are skipped but still
		/// use up their index i.
		/// </summary>
		public Document GetDocument(DocumentType docType, int docTypeHandle, int numDocumentSearch, int docIndex) 
		{ 
			int results = _documentDac.GetRowsDeleted(docTypeHandle, numDocumentSearch, docIndex); 
			
			if (results != 0) 
			{ 
               return null;
			} 
			else 
			{ 
				Document doc = new Document();  

				doc.FieldValues = new List<FieldValue>();

				for (int i = 0; i < docType.Fields.Count; i++) 
				{ 
					Field field = docType.Fields[i]; 
					StringBuilder strBuf = new StringBuilder(1024); 
					string temp = string.Empty; 

					int returnSize = _fieldDac.GetStringField(docTypeHandle, i, numDocumentSearch, docIndex, strBuf, strBuf.Capacity); 
					temp = strBuf.ToString().Substring(0, returnSize); 
					if (field != null) 
					{
						if ((field.FieldName.ToUpper() == "BLOB") 
							&& (SystemUtil.IsNumeric(temp))) 
						{
							doc.HBlob = System.Convert.ToInt32(temp);
						}
						FieldValue fieldValue = new FieldValue();
						fieldValue.Value = temp;
						fieldValue.Position = field.FieldNum;
						fieldValue.FieldName = field.FieldName;
						doc.FieldValues.Add(fieldValue); 
					}
                   
				} 
				return doc;
			} 
		} 


		/// <summary>
		/// Turns at most rowDisplayNum rows from the start of search searchHandle into Documents.
		/// For example, 120 matches with rowDisplayNum 50 gives searchCount 50, a fetch of rows 0
		/// to 49, and 50 GetDocument calls. Deleted rows are added as null, so list positions match
		/// buffer rows.
		/// </summary>
		public List<Document> GetDocuments(DocumentType docType, 
											  int docTypeHandle, 
											  int searchHandle, int rowDisplayNum) 
		{ 
			int searchIndex = 0; 
			int searchCount = 0;
			List<Document> documents = new List<Document>();

			int docSearch = _documentDac.GetNumSearchRows(_server, searchHandle); 

			if (docSearch != 0) 
			{ 
				searchIndex = 0; 

				if (rowDisplayNum > docSearch) 
                    searchCount = docSearch;
				else 
					searchCount = rowDisplayNum;
			}  

			// The end index passed is inclusive, hence searchCount - 1.
			int fetchNum = _documentDac.GetSearchRows(_server, searchHandle, searchIndex, 
													 searchCount - 1); 

			// A zero buffer handle means nothing was fetched. A new exception goes to the shared
			// exception helper, whose result decides whether it is thrown.
			if (fetchNum == 0) 
			{ 
                Exception exception = new Exception();
				if (ZALBEREN.Infrastructure.Common.Exceptions.ExceptionHelper.ProcessException(exception, "BusinessLogic")) 
					throw exception; 
			}

			for (int loop = 0; loop < searchCount - searchIndex; loop++) 
			{ 
				documents.Add(GetDocument(docType, docTypeHandle, fetchNum, loop)); 
			} 
			
			new ServerDAC().FreeBuffer(fetchNum);

			return documents;

		} 
		public int GetNumSearchRow(int searchHandle)
		{
			return _documentDac.GetNumSearchRows(_server, searchHandle);
		}
		
		/// <summary>
		/// This method and the container and conversion wrappers below use the server passed in,
		/// not _server.
		/// </summary>
		public int GetBlob(int server, int blobHandle, string fileName)
		{
			return _documentDac.GetBlob(server, blobHandle, fileName);
		}

		public int GetBlobType(int blobHandle)
		{
			return _documentDac.GetBlobType(_server, blobHandle); 
		}

		
		public int ConvertBlob(int server, int blobHandle, int type, int rotation)
		{
			return _documentDac.ConvertBlob(server, blobHandle, type, rotation); 
		}

		
		public int GetContainerEntry(int server, int blobHandle, string fileName, int pageNo)
        {
			return _documentDac.GetContainerEntry(server, blobHandle, fileName, pageNo); 
		}

		public int GetContainerEntryCount(int server, int blobHandle)
		{
			return _documentDac.GetContainerEntryCount(server, blobHandle); 
		}

		
		public int GetContainerEntryHandle(int server, int blobHandle, int pageNo)
		{
			return _documentDac.GetContainerEntryHandle(server, blobHandle, pageNo); 
		}

		
		public int GetConvertedBlobPage(int server, int blobHandle, string fileName, int pageNo, int fileType)
		{
			return _documentDac.GetConvertBlobPage(server, blobHandle, fileName, pageNo, fileType);
		}


		#region Compound Search Methods

		/// <summary>
		/// Initialises the caller's request buffer. The Add methods below then fill that same
		/// array, which DocumentTypeBC's Create*Search methods accept.
		/// </summary>
		public void DbCSInitSearchRequestOperation(byte[] buff)
		{
			_documentDac.DbCSInitSearchRequestOperation(buff);
		}
		
		public int DbCSAddStringSearchRequestOperation(int hDocumentType, byte[] searchRequest, int index, Field field)
		{
			return _documentDac.AddStringSearchRequestOperation(hDocumentType, searchRequest, index, 
				field.QueryType, field.Query);
		}
		
		public void AddIntSearchRequestOperation(int hDocumentType, byte[] bufSearchRequest, 
									int fieldIndex, int fieldType, Int32 queryValue)
		{
			_documentDac.DbCSAddIntSearchRequestOperation(hDocumentType, bufSearchRequest, 
				fieldIndex, fieldType, queryValue);  
		}

		public void AddFloatSearchRequestOperation(int hDocumentType, byte[] bufSearchRequest, 
									int fieldIndex, int fieldType, double queryValue)
		{
			_documentDac.DbCSAddFloatSearchRequestOperation(hDocumentType, bufSearchRequest, 
				fieldIndex, fieldType, queryValue);   
		}

		#endregion
		
		/// <summary>
		/// Goes back to the first page. The range becomes 0 to DocumentRange only when the start is
		/// past 0; at 0, the current range is reloaded unchanged.
		/// </summary>
		public void FirstRangeSearch(ref DocumentType docType)
		{  
			if (docType.DocumentsQuery.CurrentRangeStart > 0)
			{ 
				docType.DocumentsQuery.CurrentRangeStart = 0; 
				docType.DocumentsQuery.CurrentRangeEnd  = 
					docType.DocumentsQuery.DocumentRange;
			} 

			GrabDocRangeUpdateSearchEnv(ref docType);
               
		} 

		/// <summary>
		/// Steps back one page unless the start is already 0. For example, start 100 with
		/// DocumentRange 50 becomes 50 to 100. At 0, the same page is reloaded.
		/// </summary>
		public void PreviousRangeSearch(ref DocumentType docType)
		{ 
			if (docType.DocumentsQuery.CurrentRangeStart > 0)
			{ 
				docType.DocumentsQuery.CurrentRangeStart = 
					docType.DocumentsQuery.CurrentRangeStart - 
					docType.DocumentsQuery.DocumentRange;

				docType.DocumentsQuery.CurrentRangeEnd   = 
				docType.DocumentsQuery.CurrentRangeStart + 
					docType.DocumentsQuery.DocumentRange;
			} 

			GrabDocRangeUpdateSearchEnv(ref docType); 
		} 

		/// <summary>
		/// The next page starts at the old end, and its end is capped at DocumentMatched. For
		/// example, end 100, DocumentRange 50 and 120 matches gives 100 to 120.
		/// </summary>
		public void NextRangeSearch(ref DocumentType docType)
		{ 
			int remainder = 0;  

			docType.DocumentsQuery.CurrentRangeStart = 
				docType.DocumentsQuery.CurrentRangeEnd; 
			
			remainder = docType.DocumentsQuery.CurrentRangeEnd 
				+  docType.DocumentsQuery.DocumentRange;

			if (remainder > docType.DocumentsQuery.DocumentMatched)
			{ 
				docType.DocumentsQuery.CurrentRangeEnd = 
					docType.DocumentsQuery.DocumentMatched;
			} 
			else 
			{ 
				docType.DocumentsQuery.CurrentRangeEnd = remainder;
			}

			GrabDocRangeUpdateSearchEnv(ref docType);
		} 

		public void LastRangeSearch(ref DocumentType docType)
		{ 
			int remainder = 0;

			// Subtracts DocumentRange while the result stays above zero, which leaves the size of
			// the last page. With 120 matches and range 50 it goes 120, 70, 20, so the page is 100
			// to 120. With 100 matches it stops at 50, giving 50 to 100.
			for (remainder  = docType.DocumentsQuery.DocumentMatched; 
				remainder - docType.DocumentsQuery.DocumentRange  > 0;
				remainder -= docType.DocumentsQuery.DocumentRange);

			if (remainder == 0)
			{ 
				docType.DocumentsQuery.CurrentRangeStart = 
					docType.DocumentsQuery.DocumentMatched - 
					docType.DocumentsQuery.DocumentRange; 
			} 
			else 
			{ 
				docType.DocumentsQuery.CurrentRangeStart = 
					docType.DocumentsQuery.DocumentMatched - remainder;
			}

			docType.DocumentsQuery.CurrentRangeEnd = 
				docType.DocumentsQuery.DocumentMatched; 

			GrabDocRangeUpdateSearchEnv(ref docType); 
		} 
		/// <summary>
		/// Reloads the page set by CurrentRangeStart and CurrentRangeEnd, using a document type
		/// handle taken from docType.Position. Rows are read only while a search is open, meaning
		/// SearchHandle is nonzero. The handle is released after GetSpecifiedRange, because that
		/// method reads every row through it.
		/// </summary>
		private void GrabDocRangeUpdateSearchEnv(ref DocumentType docType)
		{ 
			int hDocumentType = 0; 

			hDocumentType = _documentTypeDac.GetDocumentType(_server, docType.Position); 

			// Reset / invalidate Search Doc in the View 
 
			docType.DocumentsBuffer.ResetDocSearch();   

			if (docType.SearchHandle != 0)
			{
				GetSpecifiedRange(hDocumentType, docType.DocumentsQuery.CurrentRangeStart, 
					docType.DocumentsQuery.CurrentRangeEnd, ref docType); 
			} 

			_documentTypeDac.ReleaseDocumentTypeHandle(hDocumentType); // free the handle

			_docStart = docType.DocumentsQuery.CurrentRangeStart; // Document index to start at
				 
		} 

		/// <summary>
		/// Begins paging a search. It replaces DocumentsQuery, sets DocumentMatched from the row
		/// count and picks the page size. DocumentRange is capped at MaximumRows only when extended
		/// results are permitted, MaximumRows is not -1 and the match count reaches it. For
		/// example, 500 matches with MaximumRows 200 gives a first page of 0 to 200. Otherwise all
		/// matches form one page. The caller keeps ownership of hDocumentType.
		/// </summary>
		public void RetrieveDocument(int hDocumentType, ref DocumentType docType)
		{  
			docType.DocumentsQuery = new Documents();
			_docStart = 0;
            
			int matchedDocument = _documentDac.GetNumSearchRows(_server, docType.SearchHandle); 

			docType.DocumentsQuery.DocumentMatched = matchedDocument;

			if (matchedDocument > 0) 
			{ 
				if (ConstantData.PermitExtendedResult &&
				   (ConstantData.MaximumRows != -1) &&
				   (matchedDocument >= ConstantData.MaximumRows))
					docType.DocumentsQuery.DocumentRange = ConstantData.MaximumRows; 
				else 
					docType.DocumentsQuery.DocumentRange = matchedDocument; 
			}
 
			if (docType.DocumentsQuery.DocumentMatched != 0) 
			{ 
				docType.DocumentsQuery.CurrentRangeStart = 0; 

				if (docType.DocumentsQuery.DocumentRange > docType.DocumentsQuery.DocumentMatched) 
					docType.DocumentsQuery.CurrentRangeEnd = docType.DocumentsQuery.DocumentMatched;
				else 
					docType.DocumentsQuery.CurrentRangeEnd = docType.DocumentsQuery.DocumentRange;

				GetSpecifiedRange(hDocumentType, docType.DocumentsQuery.CurrentRangeStart, 
					docType.DocumentsQuery.CurrentRangeEnd, ref docType);
			} 
		} 

		/// <summary>
		/// Fills DocumentsQuery with rows docStart up to, but not including, docEnd, which is why
		/// docEnd - 1 is passed. The fetched buffer is read from row 0 up to docEnd - docStart - 1.
		/// A zero handle leaves the list empty. The do-while reads one row even when docEnd equals
		/// docStart.
		/// </summary>
		private void GetSpecifiedRange(int hDocumentType, int docStart, int docEnd, ref DocumentType docType) 
		{ 
            int docSearchHandle = 0;
			int docIndex = 0; 
			Document doc = null; 

			docType.DocumentsQuery.Clear();

			docSearchHandle = _documentDac.GetSearchRows(_server, docType.SearchHandle, docStart, 
														docEnd - 1);
			if( docSearchHandle == 0)  
				return;
			
			
			do
			{ 
				doc = ExtractDocumentData(hDocumentType, docSearchHandle, docType, docIndex);

				// Null results for deleted rows are still added, so list positions match buffer
				// rows.
				docType.DocumentsQuery.Add(doc); 
				docIndex++; 
			} while (docIndex < docEnd - docStart);

			new ServerDAC().FreeBuffer(docSearchHandle);
		}

       /// <summary>
       /// Same field walk as GetDocument, but the text comes from DbCSGetStringField and the
       /// numeric test uses StringHelper. It returns null for a row reported as deleted.
       /// </summary>
       private Document ExtractDocumentData(int hDocumentType, int numDocumentSearched, DocumentType docType, int foundDocIdx)
	   {
			Document doc = null;
			int fieldIdx = 0; 
			string temp = string.Empty; 
			int results = 0;

			results = _documentDac.GetRowsDeleted(hDocumentType, numDocumentSearched, foundDocIdx);

            if (results == 0) 
			{ 
				doc = new Document();  

			do 
				{ 
					Field field = docType.Fields[fieldIdx]; 

					if (field != null)
					{
						temp = _documentDac.DbCSGetStringField(hDocumentType, fieldIdx, 
							numDocumentSearched, foundDocIdx);

                        if ((field.FieldName.ToUpper() == "BLOB") 
							&& (StringHelper.IsNumeric(temp))) 
						{
							doc.HBlob = System.Convert.ToInt32(temp);
						}

						FieldValue fieldValue = new FieldValue();

						//fix to the extended acsii characters
						if (field.FieldType == 15)
						{
							// Only for FieldType 15: the text is turned into bytes with the system
							// default code page, and those bytes are decoded as UTF-8.
							fieldValue.Value = System.Text.UTF8Encoding.UTF8.GetString(System.Text.Encoding.Default.GetBytes(temp));
						}
						else
						{
							fieldValue.Value = temp;
						}
						fieldValue.Position = field.FieldNum;
						fieldValue.FieldName = field.FieldName;
						doc.FieldValues.Add(fieldValue); 
					}
                    fieldIdx++; 
				} while (fieldIdx < docType.Fields.Count); 
			} 
			else 
				doc = null;

			return doc;
		}

		
		public int GetNumDocPages(SaveInfo save)
		{
			return _documentDac.GetNumDocPages(_server, save);
		}

		
		public int DownloadWithExternalFile(int blobPageIdx, SaveInfo save, 
											   string external)
		{
			return _documentDac.DownloadWithExternalFile(_server, blobPageIdx, save, external);
		}

		
		public int DownloadPage(int blobPageIdx, SaveInfo save)
		{
			return _documentDac.DownloadPage(_server, blobPageIdx, save);
		}

	    public int DeleteSearchRow(int server, int searchHandle, int rowNum)
		{
			return _documentDac.DeleteSearchRows(server, searchHandle, rowNum);
		}
        
		public int UpdateRows(int server, int docTypeHandle, int searchHandle, int rowPosition)
	    {
			return _documentDac.UpdateRows(server, docTypeHandle, searchHandle, rowPosition);
		}

		public int GetSearchRows(int server,int search, int start, int end)
		{
			return _documentDac.GetSearchRows(server, search, start, end);
		}

		public int SetFieldInSearchBuffer(int docTypeHandle, string fieldName, int rowBuffer, int rowNum, string fieldValue)
		{
			return _fieldDac.SetFieldInSearchBuffer(docTypeHandle, fieldName, rowBuffer, rowNum, fieldValue);
		}

		public int GetAnnotationSearch(int _blobHandle)
		{
			return _documentDac.FindAnnotationForBlob(_server, _blobHandle);
		}

		public int GetAnnotationSearchRows(int server, int annotationSearchHandle)
		{
			return _documentDac.FindAnnotationForBlob(_server, annotationSearchHandle);
		}
		 
		/// <summary>
		/// Writes text into fieldName of one annotation row. The row count comes from a new
		/// annotation search for doc.HBlob, and rows 0 to count - 1 are fetched from the
		/// _annotationSearch handle. rowPosition is used both as the document type position and as
		/// the edited row. The edit runs only if both handles are nonzero, and each handle obtained
		/// is released.
		/// </summary>
		public void UpdateDocumentAnnotation(Document doc, DocumentType docType, int rowPosition, string fieldName, string text, int _annotationSearch)
		{
			int documentTypeHandle = 0;
			int documentSearchHandle = 0;
			int numDocument = _annotationSearch;
			int numDocSearched = GetAnnotationSearchRows(doc.HBlob);

            if (documentTypeHandle == 0) 
				documentTypeHandle = _documentTypeDac.GetDocumentType(_server, rowPosition); 

			if (documentSearchHandle == 0) 
				documentSearchHandle = _documentDac.GetSearchRows(_server, numDocument, 0, 
					numDocSearched - 1); 

			// Add/Edit Annotation
			if ((documentTypeHandle != 0) && (documentSearchHandle != 0)) 
			{ 
				EditAnnotation(documentTypeHandle, documentSearchHandle, docType, doc, 
					fieldName, text, rowPosition); 
			} 
			
			// Release handles
			if (documentTypeHandle != 0) 
				_documentTypeDac.ReleaseDocumentTypeHandle(documentTypeHandle); 

			if (documentSearchHandle != 0) 
				new ServerDAC().FreeBuffer(documentSearchHandle);  
		}

		/// <summary>
		/// The text is put into the search buffer first, and then UpdateRows is called for the same
		/// row on _server.
		/// </summary>
		private void EditAnnotation(int documentTypeHandle, int documentSearchHandle, 
									  DocumentType docType, Document doc, string fieldName, 
									  string text, int rowPosition)
		{
			SetFieldInSearchBuffer(documentTypeHandle, fieldName, documentSearchHandle, rowPosition, text); 
			UpdateRows(_server, documentTypeHandle, documentSearchHandle, rowPosition);  
		}

		public int GetAnnotationSearchRows(int blobHandle)
		{
			int annotationSearchHandle = GetAnnotationSearch(blobHandle); 
			return _documentDac.GetNumSearchRows(_server, annotationSearchHandle);
		}

		/// <summary>
		/// Copies SelectedDocument's values into row docIdx of buffer docSearch, where docIdx is
		/// the document's position in DocumentsQuery. BLOB fields are skipped. Each value is found
		/// by field name, not by field order.
		/// </summary>
		public void UpdateField(int docTypeHandle, int docSearch, DocumentType SelectedDocumentType, Document SelectedDocument)
		{
			// update the Field in the search buffer
			int fieldIndex = 0;
			int docIdx = SelectedDocumentType.DocumentsQuery.IndexOf(SelectedDocument);

			// Take the data from the Document View and save in the Document Search buffer 
			foreach (Field fld in SelectedDocumentType.Fields)
			{	
				if (fld.FieldName.ToUpper() == "BLOB")
					continue; 

				fieldIndex = SelectedDocument.FindIndexByName(fld.FieldName);
				new FieldDAC().SetFieldInSearchBuffer(docTypeHandle, 
													  fld.FieldName, 
													  docSearch, docIdx, 
													  SelectedDocument.FieldValues[fieldIndex].Value);
			} 
		}
        
	}
} 
