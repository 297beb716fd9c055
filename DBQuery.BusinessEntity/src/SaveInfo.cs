using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Which blob to save, and the directory and file prefix to write it under.
    /// </summary>
    public class SaveInfo : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _blob;
        private Int32 _blobType;
        private String _filePrefix;
        private String _targetDirectory;

        /*! \property BLOB
         *  \brief Setter and getter for the _blob. BLOB handle (Int32)
         ****/
        public Int32 BLOB
        {
            get { return _blob; }
            set { _blob = value; }
        }
        
        /*! \property BlobType
         *  \brief Setter and getter for the _blobType.
         ****/
        public Int32 BlobType
        {
            get { return _blobType; }
            set { _blobType = value; }
        }

        /*! \property FilePrefix
         *  \brief Setter and getter for the _filePrefix. File name inside the BLOB (String)
         ****/
        public String FilePrefix
        {
            get { return _filePrefix; }
            set { _filePrefix = value; }
        }

        /*! \property TargetDirectory
         *  \brief Setter and getter for the _targetDirectory. File path after saving the BLOB (String)
         ****/
        public String TargetDirectory
        {
            get { return _targetDirectory; }
            set { _targetDirectory = value; }
        }
    }
}
