using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// File, rotation and page details for the front and back of one scanned item.
    /// </summary>
    public class ScanImage : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private String _frontFileName;
        private String _frontFilePath;
        private String _backFileName;
        private String _backFilePath;
        private Int32 _frontRotation;
        private Int32 _backRotation;
        /// <summary>
        /// These two keep the rotation as first captured, so the front and back can be reset after
        /// they are rotated.
        /// </summary>
        private Int32 _dlOriginalBackRotation;
        private Int32 _dlOriginalFrontRotation;
        private Boolean _isImageOk;
        private Boolean _isBackImageOk;
        private String _filePath;
        private Int32 _frontPageNo;
        private Int32 _backPageNo;

        /*! \property FrontFileName
         *  \brief Setter and getter for the _frontFileName. Front scan image file name
         *         (String)
         ****/
        public String FrontFileName
        {
            get { return _frontFileName; }
            set { _frontFileName = value; }
        }

        /*! \property FrontFilePath
         *  \brief Setter and getter for the _frontFilePath. Front scan image file path
         *          (String)
         ****/
        public String FrontFilePath
        {
            get { return _frontFilePath; }
            set { _frontFilePath = value; }
        }


        /*! \property BackFileName
         *  \brief Setter and getter for the _backFileName. Back scan image file name
         *         (String)
         ****/
        public String BackFileName
        {
            get { return _backFileName; }
            set { _backFileName = value; }
        }

        /*! \property BackFilePath
        *  \brief Setter and getter for the _backFilePath. Back scan image file path
        *          (String)
        ****/
        public String BackFilePath
        {
            get { return _backFilePath; }
            set { _backFilePath = value; }
        }

        /*! \property FrontRotation
         *  \brief Setter and getter for the _frontRotation. File orientation for the front
         *         image
         ****/
        public Int32 FrontRotation
        {
            get { return _frontRotation; }
            set { _frontRotation = value; }
        }

        /*! \property BackRotation
         *  \brief Setter and getter for the _backRotation. File orientation for the back
         *         image
         ****/
        public Int32 BackRotation
        {
            get { return _backRotation; }
            set { _backRotation = value; }
        }

        /*! \property DLOriginalFrontRotation
         *  \brief Setter and getter for the _dlOriginalFrontRotation. Original rotation for front driver license image
         ****/
        public Int32 DLOriginalFrontRotation
        {
            get { return _dlOriginalFrontRotation; }
            set { _dlOriginalFrontRotation = value; }
        }

        /*! \property DLOriginalBackRotation
         *  \brief Setter and getter for the _dlOriginalBackRotation. Original rotation for back driver license image
         ****/
        public Int32 DLOriginalBackRotation
        {
            get { return _dlOriginalBackRotation; }
            set { _dlOriginalBackRotation = value; }
        }

        /*! \property IsImageOk
         *  \brief Setter and getter for the _isImageOk. Boolean wether the image is valid.
         ****/
        public Boolean IsImageOk
        {
            get { return _isImageOk; }
            set { _isImageOk = value; }
        }

        /*! \property _isBackImageOk
         *  \brief Setter and getter for the _isBackImageOk. Boolean wether the back image is
         *         valid.
         ****/
        public Boolean IsBackImageOk
        {
            // The back counts as valid only if it is flagged valid and also has a file name.
            get { return (_isBackImageOk && !String.IsNullOrEmpty(_backFileName)); }
            set { _isBackImageOk = value; }
        }

        /*! \property FilePath
         *  \brief Setter and getter for the _filePath. Scan image path
         *         (String)
         ****/
        public String FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /*! \property FrontPageNo
         *  \brief Setter and getter for the _frontPageNo. Front image page number
         ****/
        public Int32 FrontPageNo
        {
            get { return _frontPageNo; }
            set { _frontPageNo = value; }
        }

        /*! \property BackPageNo
         *  \brief Setter and getter for the _backPageNo. Back image page number
         ****/
        public Int32 BackPageNo
        {
            get { return _backPageNo; }
            set { _backPageNo = value; }
        }
    }
}
