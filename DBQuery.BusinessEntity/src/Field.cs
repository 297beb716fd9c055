using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// A field definition, with its current query settings and a value used when an entry is added.
    /// </summary>
    public class Field : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _fieldNum;
        private String _fieldName;
        private String _fieldDisplayName;
        private String _fieldComment;
        private Int32 _fieldType;
        private Int32 _fieldMaxLen;
        private bool _toQuery;
        /// <summary>
        /// ResetFieldSearch sets this back to 0.
        /// </summary>
        private Int32 _queryType;
        private String _query;
        private bool _isSystem;
        private bool _isHidden;
        private FieldValue _fieldValue;

        /*! \property FieldNum
         *  \brief Setter and getter for the _fieldNum.
         ****/
        public Int32 FieldNum
        {
            get { return _fieldNum; }
            set { _fieldNum = value; }
        }

        /*! \property FieldName
         *  \brief Setter and getter for the _fieldName.
         ****/
        public String FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /*! \property FieldDisplayName
         *  \brief Setter and getter for the _fieldDisplayName.
         ****/
        public String FieldDisplayName
        {
            get { return _fieldDisplayName; }
            set { _fieldDisplayName = value; }
        }

        /*! \property FieldComment
         *  \brief Setter and getter for the _fieldComment.
         ****/
        public String FieldComment
        {
            get { return _fieldComment; }
            set { _fieldComment = value; }
        }

        /*! \property FieldType
         *  \brief Setter and getter for the _fieldType.
         ****/
        public Int32 FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        /*! \property FieldMaxLen
         *  \brief Setter and getter for the _fieldMaxLen.
         ****/
        public Int32 FieldMaxLen
        {
            get { return _fieldMaxLen; }
            set { _fieldMaxLen = value; }
        }

        /*! \property ToQuery
         *  \brief Setter and getter for the _toQuery.
         ****/
        public bool ToQuery
        {
            get { return _toQuery; }
            set { _toQuery = value; }
        }

        /*! \property QueryType
         *  \brief Setter and getter for the _queryType.
         ****/
        public Int32 QueryType
        {
            get { return _queryType; }
            set { _queryType = value; }
        }

        /*! \property Query
         *  \brief Setter and getter for the _query.
         ****/
        public String Query
        {
            get { return _query; }
            set { _query = value; }
        }

        /*! \property IsSystem
         *  \brief Setter and getter for the _isSystem. Whether the field is a system field
         *         (bool)
         ****/
        public bool IsSystem
        {
            get { return _isSystem; }
            set { _isSystem = value; }
        }

        /*! \property IsHidden
         *  \brief Setter and getter for the _isHidden.
         *         field is hidden
         *         (bool)
         ****/
        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; }
        }

        /*! \property Value
         *  \brief Setter and getter for the _fieldValue.
         ****/
        public FieldValue Value
        {
            get { return _fieldValue; }
            set { _fieldValue = value; }
        }

        /*! \brief Creates a new field object, a copy of this one.
         *  \returns The created field.
         ****/
        public Field CreateNew()
        {
            return (Field)MemberwiseClone();
        }
    }
}
