using System;
using System.Collections.Generic;
using System.Linq;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// A document type together with its fields, search results, links and the permissions the user
    /// has on it.
    /// </summary>
    public class DocumentType : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _hSearch;
        private String _documentTypeName;
        private String _documentTypeDisplay;
        private Int32 _position;
        private Int32 _linkId;
        private Fields _fields;
        private Documents _documentsQuery;
        private Documents _documentsBuffer;
        private List<Link> _links;
        private Permissions _permissions;
        private Field _ftsField;

        /// <summary>
        /// Links and Permissions start as null and must be set before they are used.
        /// </summary>
        public DocumentType()
        {
            _fields = new Fields();                    // field list
            _documentsQuery = new Documents();              // list of found documents
            _documentsBuffer = new Documents();              // list of found documents
        }
        /*! \property Search Hanle
         *  \brief Setter and getter for the _hSearch. Document type search handle (Int32)
         ****/
        public Int32 SearchHandle
        {
            get { return _hSearch; }
            set { _hSearch = value; }
        }

        /*! \property DocumentTypeName
         *  \brief Setter and getter for the _documentTypeName. Document type name (String)
         ****/
        public String DocumentTypeName
        {
            get { return _documentTypeName; }
            set { _documentTypeName = value; }
        }

        /*! \property DocumentTypeDisplay
         *  \brief Setter and getter for the _documentTypeDisplay. Document type visible name (String)
         ****/
        public String DocumentTypeDisplay
        {
            get { return _documentTypeDisplay; }
            set { _documentTypeDisplay = value; }
        }

        /*! \property Position
         *  \brief Setter and getter for the _position. Document type position (Int32)
         ****/
        public Int32 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /*! \property LinkId
         *  \brief Setter and getter for the _linkId. Is document type liked to other document types (Int32)
         ****/
        public Int32 LinkId
        {
            get { return _linkId; }
            set { _linkId = value; }
        }

        /*! \property Fields
         *  \brief Setter and getter for the _fields.
         ****/
        public Fields Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        /*! \property DocumentsQuery
         *  \brief Setter and getter for the _documentsQuery. Found documents during search by query. (Documents)
         ****/
        public Documents DocumentsQuery
        {
            get { return _documentsQuery; }
            set { _documentsQuery = value; }
        }

        /*! \property DocumentsBuffer
         *  \brief Setter and getter for the _documentsBuffer. Found documents from the session(Documents)
         ****/
        public Documents DocumentsBuffer
        {
            get { return _documentsBuffer; }
            set { _documentsBuffer = value; }
        }

        /*! \property Links
         *  \brief Setter and getter for the _links.
         ****/
        public List<Link> Links
        {
            get { return _links; }
            set { _links = value; }
        }

        /*! \property Permissions
         *  \brief Setter and getter for the _permissions.
         ****/
        public Permissions Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        }

        /*! \property FTSField
         *  \brief Setter and getter for the _ftsField.
         ****/
        public Field FTSField
        {
            get { return _ftsField; }
            set { _ftsField = value; }
        }

        /*! \brief  Resets field search
         ****/
        public void ResetFieldSearch()
        {
            foreach (Field field in _fields)
            {
                field.QueryType = 0;
                field.Query = String.Empty;
                field.ToQuery = false;
            }
        }

        /*! \brief  Creates a new document type
         *  \return A new document type
         ****/
        public DocumentType CreateNew()
        {
            DocumentType temp = new DocumentType();

            temp.Fields = new Fields();

            // Each field is copied and the copy gets a new empty FieldValue, so this type's own
            // fields and values stay as they are.
            foreach (Field tempField in Fields)
            {
                Field field = tempField.CreateNew();
                field.Value = new FieldValue();
                temp.Fields.Add(field);
            }

            temp.DocumentTypeName = _documentTypeName;
            temp.DocumentTypeDisplay = _documentTypeDisplay;
            temp.Position = _position;
            // Links is not copied; it starts empty. SearchHandle and FTSField keep their default
            // values.
            temp.Links = new List<Link>();
            temp.LinkId = _linkId;
            // The Permissions list is shared, so changing a value in the copy also changes it
            // here.
            temp.Permissions = _permissions;
            return temp;
        }

        /*! \brief Gets the value of the permission field that this value references.
         *  \param [in]     Type of the commonly used permission types
         *  \return The value of the permission with the matching name.
         *  \remarks
         *  This function finds a permission with the same name as the
         *  provided commonly used named permission enumeration. This type is used to target
         *  common permissions (see PermissionTypes). Its value field is returned.
         ****/
        public bool GetPermissionValue(PermissionType permissionType)
        {
            // The lookup is by name, which relies on Permissions holding an entry for each enum
            // name.
            string name = System.Enum.GetName(typeof(PermissionType), (Int32)permissionType);
            // Throws NullReferenceException if Permissions is null or has no entry with that name.
            return Permissions[name].Value;
        }
    }
}
