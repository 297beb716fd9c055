using System;
using System.Drawing;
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
    /// cache and opens it in the image viewer; a bar below turns the pages of a multi-page image.
    /// </summary>
    public class uctlDbQuery : UserControl
    {
        private readonly uctlImageViewer _viewer = new uctlImageViewer();
        private readonly Panel _pageBar = new Panel { Dock = DockStyle.Bottom, Height = 26, Visible = false };
        private readonly Label _pageText = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private string _serverName;
        private int _serverPort, _sessionToken, _blobId, _page, _pages;

        public uctlDbQuery()
        {
            _viewer.Dock = DockStyle.Fill;
            Button previous = new Button { Text = "<", Width = 40, Dock = DockStyle.Left };
            Button next = new Button { Text = ">", Width = 40, Dock = DockStyle.Right };
            previous.Click += (sender, e) => TurnPage(-1);
            next.Click += (sender, e) => TurnPage(1);
            _pageBar.Controls.AddRange(new Control[] { _pageText, previous, next });
            Controls.Add(_viewer);
            Controls.Add(_pageBar);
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
        /// Connects to the server under the session of sessionToken, fetches the blob (its first
        /// page, or a text drawn as an image) and shows it.
        /// </summary>
        public void ViewBlobDocument(string serverName, int serverPort, int sessionToken, int blobId)
        {
            _serverName = serverName;
            _serverPort = serverPort;
            _sessionToken = sessionToken;
            _blobId = blobId;
            _page = 0;
            ShowBlobPage();
        }

        /// <summary>
        /// Shows page step pages on from the current one, when the image has it.
        /// </summary>
        private void TurnPage(int step)
        {
            if (_page + step < 0 || _page + step >= _pages)
            {
                return;
            }
            _page += step;
            if (MultiPageImage)
            {
                // The viewer holds every page already.
                _viewer.PageIdx = _page;
                _viewer.RefreshImage();
                ShowPageBar();
            }
            else
            {
                ShowBlobPage();
            }
        }

        private void ShowPageBar()
        {
            _pageText.Text = string.Format("{0} / {1}", _page + 1, _pages);
            _pageBar.Visible = _pages > 1;
        }

        /// <summary>
        /// Fetches the current page of the blob (every page when MultiPageImage) and shows it.
        /// </summary>
        private void ShowBlobPage()
        {
            ServerBC serverBC = new ServerBC();
            int server = serverBC.DbCSConnect(new Server(_serverName, _serverPort));
            int failReason = 0;
            if (server == 0 || DBCSArchiveLib.DbCSTokenLogon(server, _sessionToken, ref failReason) == 0)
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
                fileName = FetchBlob(server, _blobId);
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
            if (MultiPageImage)
            {
                _pages = _viewer.PagesCount;
            }
            ShowPageBar();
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
            _pages = 1;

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
                _pages = pages;
                if (pages == 0)
                {
                    MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("DbImageViewerLib_Unknown_Image_Format"));
                    return null;
                }
                // JPEG blobs stay JPEG; other images are converted to TIFF.
                bool jpeg = blobType == ConstantData.BT_JPG || blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_JL);
                fileName = GlobalUtil.GetBlobFileName(folder, blobId, "." + (jpeg ? ConstantData.FILE_JPG : ConstantData.FILE_TIF));
                returnCode = pages < 0 ? pages : documentBC.GetConvertedBlobPage(server, blobId, fileName, _page, jpeg ? ConstantData.BT_JPG : ConstantData.BT_TIF);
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
