using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Holds the blobs to send in one mail. The lists are indexed together, one entry per blob.
    /// </summary>
    public class Mail : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _server;
        private Int32 _blobHandle;
        private Int32 _blobCount;
        private Boolean _isLookupEnabled;
        /// <summary>
        /// The lists start empty rather than null, so items can be added straight away.
        /// </summary>
        private List<Int32> _orientations = new List<Int32>();
        private List<Int32> _blobTypes = new List<int>();
        private List<Int32> _printIndexs = new List<int>();
        private List<String> _longFileNames = new List<String>();
        private List<Int32> _blobs = new List<Int32>();
        private String _tagBlock;
        private Boolean _isOutMultiFile;
        private Boolean _isColor;


        /*! \property Server
         *  \brief Setter and getter for the _server. Mail server (Int32)
         ****/
        public Int32 Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /*! \property BlobHandle
         *  \brief Setter and getter for the _blobHandle. Blob handle (Int32)
         ****/
        public Int32 BlobHandle
        {
            get { return _blobHandle; }
            set { _blobHandle = value; }
        }

        /*! \property BlobTypes
         *  \brief Setter and getter for the _blobTypes.
         ****/
        public List<Int32> BlobTypes
        {
            get { return _blobTypes; }
            set { _blobTypes = value; }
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

        /*! \property PrintIndexs
         *  \brief Setter and getter for the _printIndexs.
         ****/
        public List<Int32> PrintIndexs
        {
            get { return _printIndexs; }
            set { _printIndexs = value; }
        }


        /*! \property BlobCount
         *  \brief Setter and getter for the _blobCount. Number of blobs in the mail
         ****/
        public Int32 BlobCount
        {
            // BlobCount is set separately and is not derived from Blobs.Count, so the two must be
            // kept in step.
            get { return _blobCount; }
            set { _blobCount = value; }
        }

        /*! \property IsLookupEnabled
         *  \brief Setter and getter for the _isLookupEnabled.
         ****/
        public Boolean IsLookupEnabled
        {
            get { return _isLookupEnabled; }
            set { _isLookupEnabled = value; }
        }

        /*! \property IsOutMultiFile
         *  \brief Setter and getter for the _isOutMultiFile.
         ****/
        public Boolean IsOutMultiFile
        {
            get { return _isOutMultiFile; }
            set { _isOutMultiFile = value; }
        }

        /*! \property IsColor
         *  \brief Setter and getter for the _isColor.
         ****/
        public Boolean IsColor
        {
            get { return _isColor; }
            set { _isColor = value; }
        }

        /*! \property TagBlock
         *  \brief Setter and getter for the _tagBlock.
         ****/
        public String TagBlock
        {
            get { return _tagBlock; }
            set { _tagBlock = value; }
        }

        /*! \property LongFileNames
         *  \brief Setter and getter for the _longFileNames. File names inside the BLOB
         ****/
        public List<String> LongFileNames
        {
            get { return _longFileNames; }
            set { _longFileNames = value; }
        }
    }
}
