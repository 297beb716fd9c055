using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Joins a field of this document type to a field of the document type named in
    /// LinkDestTableName.
    /// </summary>
    public class Link : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _sourceFieldNo;
        private Int32 _destFieldNo;
        private String _linkDestTableName;
        private String _linkDescription;

        /*! \property sourceFieldNo
         *  \brief Setter and getter for the source document field number.
         ****/
        public Int32 SourceFieldNo
        {
            get { return _sourceFieldNo; }
            set { _sourceFieldNo = value; }
        }

        /*! \property destFieldNo
         *  \brief Setter and getter for the destination document field number.
         ****/
        public Int32 DestFieldNo
        {
            get { return _destFieldNo; }
            set { _destFieldNo = value; }
        }

        /*! \property linkDestTableName
         *  \brief Setter and getter for the linked document type name.
         ****/
        public String LinkDestTableName
        {
            get { return _linkDestTableName; }
            set { _linkDestTableName = value; }
        }

        /*! \property linkDescription
         *  \brief Setter and getter for the linked document type description.
         ****/
        public String LinkDescription
        {
            get { return _linkDescription; }
            set { _linkDescription = value; }
        }
    }
}
