using System;
using System.IO;
using System.Windows.Forms;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using DBQuery.Common;
using DbImageViewer;
using V1Common;
using ZALBEREN.Globalization;
using ZALBEREN.Infrastructure.Common.MessageBoxEx;

namespace DbQuery
{
    /// <summary>
    /// Shows a document's image: fetches its blob from the archive server into the local blob
    /// cache and opens it in the image viewer.
    /// </summary>
    public class uctlDbQuery : UserControl
    {
        private readonly uctlImageViewer _viewer = new uctlImageViewer();

        public uctlDbQuery()
        {
            _viewer.Dock = DockStyle.Fill;
            Controls.Add(_viewer);
        }

        /// <summary>
        /// Whether all pages of a multi-page image are loaded (else only the first).
        /// </summary>
        public bool MultiPageImage
        {
            get { return _viewer.MultiPage; }
            set { _viewer.MultiPage = value; }
        }

        /// <summary>
        /// Connects to the server under the session of sessionToken, fetches the blob (an image
        /// page, or a text drawn as an image) and shows it.
        /// </summary>
        public void ViewBlobDocument(string serverName, int serverPort, int sessionToken, int blobId)
        {
            ServerBC serverBC = new ServerBC();
            int server = serverBC.DbCSConnect(new Server(serverName, serverPort));
            int failReason = 0;
            if (server == 0 || DBCSArchiveLib.DbCSTokenLogon(server, sessionToken, ref failReason) == 0)
            {
                if (server != 0)
                {
                    serverBC.DbCSDisconnect(server);
                }
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("Unable_Connect_Server"));
                return;
            }

            string fileName = null;
            try
            {
                fileName = FetchBlob(server, blobId);
            }
            finally
            {
                serverBC.DbCSLogoff(server);
                serverBC.DbCSDisconnect(server);
            }

            if (fileName != null)
            {
                string error = string.Empty;
                if (_viewer.OpenImage(fileName, ref error))
                {
                    // Asking for the first page makes RefreshImage load and show it.
                    _viewer.PageIdx = 0;
                    _viewer.RefreshImage();
                }
            }
        }

        /// <summary>
        /// The cache file the blob's image was written to; null (after a message) when it cannot
        /// be shown.
        /// </summary>
        private string FetchBlob(int server, int blobId)
        {
            DocumentBC documentBC = new DocumentBC(server);
            int blobType = documentBC.GetBlobType(blobId);
            // The archive client and the viewer open the files natively, so the cache path gets
            // this system's separator.
            string folder = (GlobalUtil.GetLocalBlobCacheDir(blobId) + "\\").Replace('\\', Path.DirectorySeparatorChar);
            string fileName;
            int returnCode;

            if (blobType == ConstantData.BT_TEXT)
            {
                string textFile = GlobalUtil.GetBlobFileName(folder, blobId, "." + ConstantData.FILE_TXT);
                returnCode = documentBC.GetBlob(server, blobId, textFile);
                fileName = GlobalUtil.GetBlobFileName(folder, blobId, ".png");
                if (returnCode > 0)
                {
                    GlobalUtil.ConvertTextToBitmap(File.ReadAllText(textFile), fileName);
                }
            }
            else if (blobType == ConstantData.BT_TIF && MultiPageImage)
            {
                // The stored TIFF keeps all its pages.
                fileName = GlobalUtil.GetBlobFileName(folder, blobId, "." + ConstantData.FILE_TIF);
                returnCode = documentBC.GetBlob(server, blobId, fileName);
            }
            else
            {
                // Pages as an image: 0 when the blob is no image, -1 when it cannot be read.
                int pages = documentBC.ConvertBlob(server, blobId, ConstantData.BT_TIF, 0);
                if (pages == 0)
                {
                    MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("DbImageViewerLib_Unknown_Image_Format"));
                    return null;
                }
                // JPEG blobs stay JPEG; other images are converted to TIFF.
                bool jpeg = blobType == ConstantData.BT_JPG || blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_JL);
                fileName = GlobalUtil.GetBlobFileName(folder, blobId, "." + (jpeg ? ConstantData.FILE_JPG : ConstantData.FILE_TIF));
                returnCode = pages < 0 ? pages : documentBC.GetConvertedBlobPage(server, blobId, fileName, 0, jpeg ? ConstantData.BT_JPG : ConstantData.BT_TIF);
            }

            if (returnCode <= 0)
            {
                MessageBoxEx.ShowErrorMessage(string.Format(MessageFactory.GetString("Cannot_Access_Blob"), blobId));
                return null;
            }
            return fileName;
        }
    }
}
