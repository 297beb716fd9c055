using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// One page of search results, with the paging state for the whole search.
    /// </summary>
    public class Documents : System.Collections.Generic.List<Document>
    {
        /*! \brief Document type of the found document
         ****/
        private DocumentType _documentType;
        /*! \brief Number of matched documents
         ****/
        private Int32 _documentMatched;
        /*! \brief Current range start (first document of the page)
         ****/
        private Int32 _currentRangeStart;
        /*! \brief Current range end (last document of the page)
         ****/
        private Int32 _currentRangeEnd;
        /*! \brief Number of document per page
         ****/
        private Int32 _docRange;

        public Documents()
        {
            // The default page holds 50 documents, so the second page covers 51 to 100.
            _docRange = 50;
            _currentRangeEnd = 0;
            _currentRangeStart = 0;
            _documentMatched = 0;
        }

        /*! \property DocumentType
         *  \brief Setter and getter for the _documentType.
         ****/
        public DocumentType DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; }
        }

        /*! \property CurrentRangeStart
         *  \brief Setter and getter for the _currentRangeStart.
         ****/
        public Int32 CurrentRangeStart
        {
            get { return _currentRangeStart; }
            set { _currentRangeStart = value; }
        }

        /*! \property CurrentRangeEnd
         *  \brief Setter and getter for the _currentRangeEnd.
         ****/
        public Int32 CurrentRangeEnd
        {
            get { return _currentRangeEnd; }
            set { _currentRangeEnd = value; }
        }

        /*! \property DocumentMatched
         *  \brief Setter and getter for the _documentMatched.
         ****/
        public Int32 DocumentMatched
        {
            get { return _documentMatched; }
            set { _documentMatched = value; }
        }

        /*! \property DocumentRange
         *  \brief Setter and getter for the _docRange.
         ****/
        public Int32 DocumentRange
        {
            get { return _docRange; }
            set { _docRange = value; }
        }

        /*! \brief  Resets document search
         ****/
        public void ResetDocSearch()
        {
            _currentRangeEnd = 0;
            _currentRangeStart = 0;
            _documentMatched = 0;
        }
    }
}
