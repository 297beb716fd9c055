using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Holds the blobs to send in one fax. Blobs, BlobTypes, Orientations and PrintIndexs are read
    /// as one entry per blob.
    /// </summary>
    public class Fax : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _server;
        private List<Int32> _blobs = new List<int>();
        private List<Int32> _orientations = new List<int>();
        private Int32 _blobCount;
        private List<Int32> _blobTypes = new List<int>();
        private List<Int32> _printIndexs = new List<int>();
        private Boolean _isFaxLookup;
        private String _tagBlock;

        /*! \property Server
         *  \brief Setter and getter for the _server. Fax server (Int32)
         ****/
        public Int32 Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /*! \property Blobs
         *  \brief Setter and getter for the _blobs.
         ****/
        public List<Int32> Blobs
        {
            get { return _blobs; }
            set { _blobs = value; }
        }

        /*! \property Orientations
         *  \brief Setter and getter for the _orientations.
         ****/
        public List<Int32> Orientations
        {
            get { return _orientations; }
            set { _orientations = value; }
        }

        /*! \property BlobTypes
         *  \brief Setter and getter for the _blobTypes.
         ****/
        public List<Int32> BlobTypes
        {
            get { return _blobTypes; }
            set { _blobTypes = value; }
        }

        /*! \property PrintIndexs
         *  \brief Setter and getter for the _printIndexs.
         ****/
        public List<Int32> PrintIndexs
        {
            get { return _printIndexs; }
            set { _printIndexs = value; }
        }

        /*! \property BlobCount
         *  \brief Setter and getter for the _blobCount. Number of blobs in the fax
         ****/
        public Int32 BlobCount
        {
            // BlobCount is set separately and is not derived from Blobs.Count, so the two must be
            // kept in step.
            get { return _blobCount; }
            set { _blobCount = value; }
        }

        /*! \property IsFaxLookup
         *  \brief Setter and getter for the _isFaxLookup.
         ****/
        public Boolean IsFaxLookup
        {
            get { return _isFaxLookup; }
            set { _isFaxLookup = value; }
        }

        /*! \property TagBlock
         *  \brief Setter and getter for the _tagBlock.
         ****/
        public String TagBlock
        {
            get { return _tagBlock; }
            set { _tagBlock = value; }
        }
    }
}
