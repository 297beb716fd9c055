using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Holds the document types the user can see, kept apart from the system tables.
    /// </summary>
    public class DocumentTypes
    {
        /*! \brief A list of document types
         ****/
        private List<DocumentType> _documentTypes;
        private List<DocumentType> _systemTables;

        public DocumentTypes()
        { 
            _documentTypes = new List<DocumentType>();
            _systemTables = new List<DocumentType>();
        }

        public List<DocumentType> DocumentTypeList
        {
            get { return _documentTypes; }
            set { _documentTypes = value; }
        }

        /*! \property this    
         *  \brief Finds a document type
         ****/
        public DocumentType this[string name]
        {
            get
            {
                return this.FindDocumentTypes(name);
            }
            // The name must already be in the list. With no match, index equals Count and the
            // assignment throws ArgumentOutOfRangeException.
            set
            {
                Int32 index = 0;
                foreach (DocumentType type in _documentTypes)
                {
                    if(name.Equals(type.DocumentTypeName))
                        break;
                    index++;
                }
                _documentTypes[index] = value;
            }

        }

        /*! \property SystemTables
         *  \brief Setter and getter for the _systemTables.
         ****/
        public List<DocumentType> SystemTables
        {
            get { return _systemTables; }
            set { _systemTables = value; }
        }

        /*! \brief Adds a document type to the list of document types.
         ****/
        public void AddDocumentTypes(DocumentType type)
        {
            _documentTypes.Add(type);
        }

        public void AddSystemtables(DocumentType type)
        {
            _systemTables.Add(type);
        }

        /*! \brief Finds a document type with the specified name.
         *  \param [in]     name    The name of the document type to find.
         *  \return A document type entity. Will be null if no match.
         ****/
        public DocumentType FindDocumentTypes(string docTypeName)
        {
            DocumentType searchResult = null;

            foreach (DocumentType type in _documentTypes)
            {
                // The match is case-sensitive. A null docTypeName throws.
                if (docTypeName.Equals(type.DocumentTypeName))
                {
                    searchResult = type;
                    break;
                }
            }
            return searchResult;
        }

        public DocumentType FindSystemTables(string docTypeName)
        {
            DocumentType searchResult = null;

            foreach (DocumentType type in _systemTables)
            {
                if (docTypeName.Equals(type.DocumentTypeName))
                {
                    searchResult = type;
                    break;
                }
            }
            return searchResult;
        }

        /// <summary>
        /// Empties both lists but keeps the same list objects, so anything holding them sees them
        /// emptied.
        /// </summary>
        public void Reset()
        {
            _documentTypes.Clear();
            _systemTables.Clear();
        }
    }
}
