/*
 * Shows one archived document's index tags in an editable grid beside its stored image, and lets
 * the user edit the tags in place, copy the document under a document type, or move it to another
 * type. The caller sets SelectedDocument, SelectedDocumentType, WorkingDocumentType and
 * RetrieveForm, then calls LoadDocumentSelected. That call fills the type combo, builds the tag
 * table, shows the image and applies permissions. A toolbar click sets _status to EditTag, Copy or
 * Move and unlocks the grid. Save then branches on _status: an edit writes the values into the
 * server search buffer and updates the row, while copy and move write a temporary tag file for
 * SetTagData, and a move also deletes the original search row. Cells are validated against the
 * server as they are edited, and all of them are validated whenever the grid is rebuilt or saved.
 */
using System;
using System.Collections.Generic;
using ZALBEREN.Globalization;
using ZALBEREN.Infrastructure.Common.MessageBoxEx;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using DbQuery;
using DBQuery.Common;
using System.Data;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using System.IO;
using System.Text;
using V1Common;

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Each instance works on one document. _status records which toolbar action is pending, and
    /// Save and the combo handler read it to decide what to do.
    /// </summary>
    public class DisplayForm : BaseForm
    {

        #region Private Properties

        /// <summary>
        /// Blob handle copied from SelectedDocument.HBlob on load. Zero hides the image viewer. The
        /// value is also shown in the title and written as the BLOB line of every tag file.
        /// </summary>
        private int BLOBID = 0;
        /// <summary>
        /// Built when the form is constructed, so DbQueryViewHelper._hServer must already be set by
        /// then.
        /// </summary>
        private DocumentBC _documentBc = new DocumentBC(DbQueryViewHelper._hServer);
        private ScanImage _scanImage = new ScanImage();
        private ArchiveRetrieveForm retrieveForm;
        /// <summary>
        /// Pending action. It is None after load and after ResetForm, and EditTag, Copy or Move
        /// after the matching toolbar click. Save does nothing for None.
        /// </summary>
        private STATUS _status = STATUS.None;
        private Document _selectedDocument = new Document();
        private DocumentType _selectedDocumentType = new DocumentType();
        private string _localImageCacheDir;
        private int _blobType;
        /// <summary>
        /// Registry path under the current user where SaveFormState and LoadFormState keep the
        /// window bounds and state.
        /// </summary>
        private const string REG_KEY = "HKEY_CURRENT_USER\\Software\\Version One\\DbArchiveIndexManager\\DisplayForm";
        #endregion

        #region Public Properties
        /// <summary>
        /// Save calls RetrieveDialogSearchData and ProcessSearchFoundResults on this form after a
        /// successful save, so it must be set before any save.
        /// </summary>
        public ArchiveRetrieveForm RetrieveForm
        {
            set { retrieveForm = value; }
            get { return retrieveForm; }
        }

        public Document SelectedDocument
        {
            get { return _selectedDocument; }
            set { _selectedDocument = value; }
        }

        /// <summary>
        /// The document type the grid is built against. When its name differs from
        /// SelectedDocumentType's, the grid shows the target type's fields plus the document's
        /// unmatched tags. cbxValue_ValueChanged replaces it, and it must be set before
        /// LoadDocumentSelected because CreateTagFieldValue reads its name.
        /// </summary>
        public DocumentType WorkingDocumentType { get; set; }

        public DocumentType SelectedDocumentType
        {
            get { return _selectedDocumentType; }
            set { _selectedDocumentType = value; }
        }

        public string LocalImageCacheDir
        {
            set { _localImageCacheDir = value; }
            get { return _localImageCacheDir; }
        }

        public int BlobType
        {
            set { _blobType = value; }
            get { return _blobType; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only builds the controls. No document data is shown until LoadDocumentSelected runs.
        /// </summary>
        public DisplayForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Load all information of document Selected
        /// </summary>
        public void LoadDocumentSelected()
        {

            // The title is rebuilt as product name, localized label and blob id, for example
            // "ProductName - label:42". The toolbar handler appends a mode label to the same
            // pattern.
            this.Text = string.Empty;

            BLOBID = SelectedDocument.HBlob;
            this.Text = string.Format("{0} - {1}:{2}", System.Windows.Forms.Application.ProductName,
                                                       MessageFactory.GetString("BlogId"),
                                                       BLOBID.ToString());
            // Order matters. The combo must be filled before TableSelectedDocumentType can pick
            // the document's type, and DisplayGrid must have bound the table before SetEditGrid
            // touches the Value column. Selecting the combo item can raise cbxValue_ValueChanged,
            // which also rebuilds the grid.
            DisplayTable();
            TableSelectedDocumentType();
            SetEditTable(false);
            DisplayGrid();
            SetEditGrid(false);
            ResetButton(false);
            ResetDisplayImage();
            // Runs after ResetButton(false), which enables Edit Tag and Move unconditionally.
            // SetPermissions then turns them off again where the document type forbids them.
            SetPermissions();
            SetErrorDescription(string.Empty);
            // Maps Return, while a cell is in edit mode, to the BelowCell action.
            // gvwValue_BeforePerformAction cancels that action and instead moves to the next row's
            // Value cell and reopens it for editing.
            gvwValue.KeyActionMappings.Add(
                new GridKeyActionMapping(System.Windows.Forms.Keys.Return,
                                            UltraGridAction.BelowCell,
                                            0,
                                            UltraGridState.InEdit,
                                            SpecialKeys.All,
                                            0)
                );
            // The form starts in view mode, so Save and Cancel stay disabled until a toolbar
            // action picks a mode.
            _status = STATUS.None;

            UIFactory.Instance.AddForm(this);

        }

        /// <summary>
        /// Set the permissions for the document type
        /// </summary>
        private void SetPermissions()
        {
            // Edit Tag needs ModifyEntry on the document's own type, and Move needs DeleteEntry on
            // it. Copy keeps whatever ResetButton gave it, and its Save button is checked later
            // against the target type.
            tbm.Tools[TOOL_EDITTAG].SharedProps.Enabled = _selectedDocumentType.GetPermissionValue(PermissionType.ModifyEntry);
            tbm.Tools[TOOL_MOVE].SharedProps.Enabled = _selectedDocumentType.GetPermissionValue(PermissionType.DeleteEntry);
        }

        /// <summary>
        /// Rellena el combo de tipos de documentos
        /// </summary>
        private void DisplayTable()
        {
            // Each item stores the type name as its data value and the display name as its text.
            // TableSelectedDocumentType and cbxValue_ValueChanged match on the stored name.
            foreach (DocumentType documentType in DbQueryViewHelper._session.DocumentTypes.DocumentTypeList)
            {
                cbxValue.Items.Add(documentType.DocumentTypeName, documentType.DocumentTypeDisplay);
            }
        }

        /// <summary>
        /// Init display table
        /// </summary>
        private void TableSelectedDocumentType()
        {
            // Picks the first item whose data value equals the selected type's name. If no item
            // matches, the current selection stays as it is.
            foreach (ValueListItem v in cbxValue.Items)
            {
                if (v.DataValue.Equals(SelectedDocumentType.DocumentTypeName))
                {
                    cbxValue.SelectedItem = v;
                    break;
                }
            }
        }

        /// <summary>
        ///Create new table for display tags and tags values into grid
        /// </summary>
        private DataTable CreateTagFieldValue()
        {
            // Value holds the text the user sees and edits. The hidden columns carry what the
            // other methods need: Position for server validation, FieldName for lookup and tag
            // lines, FieldType for editors and conversions, FieldMaxLen for tooltips, and
            // IsUnmatchedTags to keep rows out of validation and saving.
            DataTable table = new DataTable();
            table.Columns.Add("FieldDisplayName", typeof(string));
            table.Columns.Add("Value", typeof(string));
            table.Columns.Add("Position", typeof(int));
            table.Columns.Add("FieldName", typeof(string));
            table.Columns.Add("FieldType", typeof(int));
            table.Columns.Add("FieldMaxLen", typeof(int));
            table.Columns.Add("IsUnmatchedTags", typeof(bool));
            // Same type: one row per document field value. Display name, type and length come from
            // SelectedDocumentType.Fields at the same index, so this branch relies on FieldValues
            // and Fields being in the same order.
            if (SelectedDocumentType.DocumentTypeName.Equals(WorkingDocumentType.DocumentTypeName))
            {//Cuando el tipo de documento a seleccionado coincide con el tipo de documento del documento

                Document document = SelectedDocument;
                for (int i = 0; i < document.FieldValues.Count; i++)
                {
                    DataRow row = table.NewRow();
                    // Values named exactly BLOB or FTS never become grid rows. CreateTagFile
                    // writes the blob line itself from BLOBID.
                    if (!(document.FieldValues[i].FieldName == "BLOB") && !(document.FieldValues[i].FieldName == "FTS"))
                    {
                        //Set field's display name
                        row["FieldDisplayName"] = SelectedDocumentType.Fields[i].FieldDisplayName;
                        row["Position"] = document.FieldValues[i].Position;//This doesn't ever change
                        row["FieldName"] = document.FieldValues[i].FieldName;//This doesn't ever change
                        int _fieldtype = SelectedDocumentType.Fields[i].FieldType;
                        if (_fieldtype.Equals((int)FieldTypes.FT_DATE))
                        {
                            // Stored dates are read as day/month/year and shown in the user's
                            // short date format. Save and CreateTagFile convert them back with
                            // ConvertDateToServerCulture.
                            row["Value"] = ConvertDateToCurrentCulture(document.FieldValues[i].Value + string.Empty);
                        }
                        else
                        {
                            row["Value"] = document.FieldValues[i].Value + string.Empty;
                        }
                        row["FieldType"] = SelectedDocumentType.Fields[i].FieldType;//This doesn't ever change
                        row["FieldMaxLen"] = SelectedDocumentType.Fields[i].FieldMaxLen;//This doesn't ever change
                        row["IsUnmatchedTags"] = false;
                        table.Rows.Add(row);
                    }
                }
            }
            else
            {//Cuando el tipo de documento a seleccionado no coincide con el tipo de documento del documento
                // Different type: first one row for every field of the target type. Each value is
                // copied by name from the document and is empty when the document has no such tag.
                for (int i = 0; i < WorkingDocumentType.Fields.Count; i++)
                {
                    if (!(WorkingDocumentType.Fields[i].FieldName == "BLOB") && !(WorkingDocumentType.Fields[i].FieldName == "FTS"))
                    {
                        string _tagfieldname = WorkingDocumentType.Fields[i].FieldName;
                        string _tagvalue = GetValueFromFieldName(_tagfieldname);
                        int _fieldtype = WorkingDocumentType.Fields[i].FieldType;
                        if (_fieldtype.Equals((int)FieldTypes.FT_DATE))
                        {
                            _tagvalue = ConvertDateToCurrentCulture(_tagvalue);
                        }
                        DataRow row = table.NewRow();
                        row["FieldDisplayName"] = WorkingDocumentType.Fields[i].FieldDisplayName;
                        row["Value"] = _tagvalue;
                        // Here Position is the target type's FieldNum, because validation and
                        // saving address the field in the target type.
                        row["Position"] = WorkingDocumentType.Fields[i].FieldNum;     //This doesn't ever change
                        row["FieldName"] = _tagfieldname;                             //This doesn't ever change
                        row["FieldType"] = WorkingDocumentType.Fields[i].FieldType;   //This doesn't ever change
                        row["FieldMaxLen"] = WorkingDocumentType.Fields[i].FieldMaxLen;//This doesn't ever change
                        row["IsUnmatchedTags"] = false;
                        table.Rows.Add(row);
                    }
                }

                // Second pass: every document tag with no row of the same name becomes a disabled
                // unmatched row. NbOfAddRow makes the yellow header row appear only once, before
                // the first of them. Example: target fields A and B with document tags A, C and D
                // give the rows A, B, header, C, D.
                int NbOfAddRow = 0;
                Document document = SelectedDocument;
                for (int i = 0; i < document.FieldValues.Count; i++)
                {
                    if (!(document.FieldValues[i].FieldName == "BLOB") && !(document.FieldValues[i].FieldName == "FTS"))
                    {
                        string _tagfieldname = document.FieldValues[i].FieldName;
                        if (!ExistInSelectedDocument(_tagfieldname, table))
                        {
                            NbOfAddRow++;
                            if (NbOfAddRow == 1)
                            {
                                // The header has Position, FieldType and FieldMaxLen of -1 and an
                                // empty FieldName. DisableUnmatchedTags finds it by its display
                                // text, so that text and the check there must stay identical.
                                DataRow _tagheader = table.NewRow();
                                _tagheader["FieldDisplayName"] = "Unmatched tags";
                                _tagheader["Value"] = string.Empty;
                                _tagheader["Position"] = -1; //This doesn't ever change
                                _tagheader["FieldName"] = string.Empty;//This doesn't ever change
                                _tagheader["FieldType"] = -1;//This doesn't ever change
                                _tagheader["FieldMaxLen"] = -1;//This doesn't ever change
                                _tagheader["IsUnmatchedTags"] = true;
                                table.Rows.Add(_tagheader);

                                DataRow _tagvalues = table.NewRow();
                                //Set field's display name
                                _tagvalues["FieldDisplayName"] = SelectedDocumentType.Fields[i].FieldDisplayName;
                                int _fieldtype = SelectedDocumentType.Fields[i].FieldType;
                                if (_fieldtype.Equals((int)FieldTypes.FT_DATE))
                                {
                                    _tagvalues["Value"] = ConvertDateToCurrentCulture(document.FieldValues[i].Value + string.Empty);
                                }
                                else
                                {
                                    _tagvalues["Value"] = document.FieldValues[i].Value + string.Empty;

                                }


                                _tagvalues["Position"] = document.FieldValues[i].Position;//This doesn't ever change
                                _tagvalues["FieldName"] = _tagfieldname;//This doesn't ever change
                                _tagvalues["FieldType"] = SelectedDocumentType.Fields[i].FieldType;//This doesn't ever change
                                _tagvalues["FieldMaxLen"] = SelectedDocumentType.Fields[i].FieldMaxLen;//This doesn't ever change
                                _tagvalues["IsUnmatchedTags"] = true;
                                table.Rows.Add(_tagvalues);
                            }
                            else
                            {
                                // Every later unmatched tag gets the same row as the first one,
                                // without another header.
                                DataRow _tagvalues = table.NewRow();
                                //Set field's display name
                                _tagvalues["FieldDisplayName"] = SelectedDocumentType.Fields[i].FieldDisplayName;
                                if (SelectedDocumentType.Fields[i].FieldType.Equals((int)FieldTypes.FT_DATE))
                                {
                                    _tagvalues["Value"] = ConvertDateToCurrentCulture(document.FieldValues[i].Value + string.Empty);
                                }
                                else
                                {
                                    _tagvalues["Value"] = document.FieldValues[i].Value + string.Empty;
                                }


                                _tagvalues["Position"] = document.FieldValues[i].Position;//This doesn't ever change
                                _tagvalues["FieldName"] = _tagfieldname;//This doesn't ever change
                                _tagvalues["FieldType"] = SelectedDocumentType.Fields[i].FieldType;//This doesn't ever change
                                _tagvalues["FieldMaxLen"] = SelectedDocumentType.Fields[i].FieldMaxLen;//This doesn't ever change
                                _tagvalues["IsUnmatchedTags"] = true;
                                table.Rows.Add(_tagvalues);
                            }
                        }
                    }
                }
            }
            // The rows as built are the original values; HasChange looks for modified rows.
            table.AcceptChanges();
            return table;
        }


        /// <summary>
        /// Check if a tag exist in the document selected
        /// </summary>
        /// <param name="_fieldName">Tag field name</param>
        /// <param name="table">table</param>
        private bool ExistInSelectedDocument(string _fieldName, DataTable table)
        {
            // Scans every row, including the unmatched header, whose FieldName is empty, and
            // returns on the first name match.
            foreach (DataRow row in table.Rows)
            {
                string name = row["FieldName"] + string.Empty;
                // Matches the exact name, the name in all lower case, or the name in all upper
                // case. "Date" matches "Date", "date" or "DATE", but not "dAtE".
                if (_fieldName.Equals(name) || _fieldName.ToLower().Equals(name) || _fieldName.ToUpper().Equals(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the value from fieldName
        /// </summary>
        /// <param name="_fieldName"></param>
        /// <returns></returns>
        private string GetValueFromFieldName(string _fieldName)
        {
            // Returns an empty string when no tag matches. The loop does not stop early, so if
            // several tags match, the value of the last one wins.
            string _value = string.Empty;
            Document document = SelectedDocument;
            for (int i = 0; i < document.FieldValues.Count; i++)
            {
                string _name = document.FieldValues[i].FieldName;
                if (_fieldName.Equals(_name) || _fieldName.ToLower().Equals(_name) || _fieldName.ToUpper().Equals(_name))
                {
                    _value = document.FieldValues[i].Value + string.Empty;
                }
            }
            return _value;
        }

        /// <summary>
        /// Display a grid with the all fields values of the document
        /// </summary>
        private void DisplayGrid()
        {
            // Assigning a new table replaces the grid rows, so any unsaved edits are lost.
            // Validation runs last because the row error display is switched on in InitGrid.
            gvwValue.DataSource = CreateTagFieldValue();
            DisableUnmatchedTags();
            SetTagDisplayTooltip();
            InitGrid();
            SetErrorDescription(ValidateAllCell());
        }

        /// <summary>
        /// Desable all "Unmatched Tags"
        /// </summary>
        private void DisableUnmatchedTags()
        {
            foreach (UltraGridRow row in gvwValue.Rows)
            {
                // Unmatched rows are never editable. The header row is also painted yellow and its
                // Value cell is set to NoEdit.
                bool IsUnmatchedTags = Convert.ToBoolean(row.Cells["IsUnmatchedTags"].Value);
                if (IsUnmatchedTags)
                {
                    string fieldDisplayName = row.Cells["FieldDisplayName"].Value + string.Empty;
                    if (fieldDisplayName.Equals("Unmatched tags"))
                    {
                        row.Appearance.BackColor = Color.Yellow;
                        row.Activation = Activation.Disabled;
                        row.Cells["Value"].Activation = Activation.NoEdit;
                    }
                    else
                    {
                        row.Activation = Activation.Disabled;
                    }
                }
            }
        }

        /// <summary>
        /// Config the columns headers of the grid
        /// </summary>
        private void InitGrid()
        {
            // Captions come from localized strings, and all the bookkeeping columns are hidden.
            // Field names can only be selected as a row, never edited.
            gvwValue.DisplayLayout.Bands[0].Columns["FieldDisplayName"].Header.Caption = MessageFactory.GetString("FName");
            gvwValue.DisplayLayout.Bands[0].Columns["Value"].Header.Caption = MessageFactory.GetString("FValue");
            gvwValue.DisplayLayout.Bands[0].Columns["Position"].Hidden = true;
            gvwValue.DisplayLayout.Bands[0].Columns["FieldName"].Hidden = true;
            gvwValue.DisplayLayout.Bands[0].Columns["FieldType"].Hidden = true;
            gvwValue.DisplayLayout.Bands[0].Columns["FieldMaxLen"].Hidden = true;
            gvwValue.DisplayLayout.Bands[0].Columns["IsUnmatchedTags"].Hidden = true;
            gvwValue.DisplayLayout.Bands[0].Columns["FieldDisplayName"].CellActivation = Activation.Disabled;
            gvwValue.DisplayLayout.Bands[0].Columns["FieldDisplayName"].CellClickAction = CellClickAction.RowSelect;
            // The RowError and SetColumnError calls in SetRowError only show in the grid
            // when data-error support is enabled for rows and cells.
            gvwValue.DisplayLayout.Bands[0].Columns[0].SupportDataErrorInfo = DefaultableBoolean.True;
            // Switches on the grid display of errors for both rows and cells. SetRowError needs
            // this for its RowError and column errors to appear.
            gvwValue.DisplayLayout.Override.SupportDataErrorInfo = SupportDataErrorInfo.RowsAndCells;
        }


        /// <summary>
        /// Reset buttons
        /// </summary>
        private void ResetButton(bool value)
        {
            // True means an action is pending: the three action buttons are off and only Save and
            // Cancel work. False restores view mode, and callers follow it with SetPermissions to
            // narrow Edit Tag and Move again.
            if (value)
            {
                tbm.Tools[TOOL_EDITTAG].SharedProps.Enabled = false;
                tbm.Tools[TOOL_COPY].SharedProps.Enabled = false;
                tbm.Tools[TOOL_MOVE].SharedProps.Enabled = false;
                tbm.Tools[TOOL_SAVE].SharedProps.Enabled = true;
                tbm.Tools[TOOL_CANCEL].SharedProps.Enabled = true;
            }
            else
            {
                tbm.Tools[TOOL_EDITTAG].SharedProps.Enabled = true;
                tbm.Tools[TOOL_COPY].SharedProps.Enabled = true;
                tbm.Tools[TOOL_MOVE].SharedProps.Enabled = true;
                tbm.Tools[TOOL_SAVE].SharedProps.Enabled = false;
                tbm.Tools[TOOL_CANCEL].SharedProps.Enabled = false;
            }
        }


        /// <summary>
        /// Set Edit grid
        /// </summary>
        private void SetEditGrid(bool value)
        {
            // Only the Value column becomes editable. FieldDisplayName stays disabled and
            // unmatched rows stay disabled at row level. False disables the whole grid, so clicks
            // in view mode do nothing.
            if (value)
            {
                gvwValue.DisplayLayout.Bands[0].Columns["Value"].CellActivation = Activation.AllowEdit;
                gvwValue.DisplayLayout.Bands[0].Columns["Value"].CellClickAction = CellClickAction.EditAndSelectText;
                gvwValue.Enabled = true;
            }
            else
            {
                gvwValue.DisplayLayout.Bands[0].Columns["Value"].CellActivation = Activation.Disabled;
                gvwValue.DisplayLayout.Bands[0].Columns["Value"].CellClickAction = CellClickAction.RowSelect;
                gvwValue.Enabled = false;
            }
        }


        /// <summary>
        /// Set Editable cbxValue table
        /// </summary>
        private void SetEditTable(bool value)
        {
            cbxValue.Enabled = value;
        }

        /// <summary>
        /// set and format error description
        /// </summary>
        private void SetErrorDescription(string error)
        {
            // An empty or null message clears the box. Any other message is shown followed by a
            // line break.
            tbxError.Text = string.Empty;
            StringBuilder _errorToDisplay = new StringBuilder();
            if (!string.IsNullOrEmpty(error))
            {
                _errorToDisplay.AppendLine(error);
            }
            tbxError.Text = _errorToDisplay.ToString();
        }


        /// <summary>
        /// Reset Image that will be display
        /// </summary>
        private void ResetDisplayImage()
        {

            // A zero blob id hides the viewer. Otherwise the viewer loads that blob using the
            // server name, port and session token.
            if (BLOBID.Equals(0))
            {
                UctlDbQuery1.Visible = false;
            }
            else
            {
                UctlDbQuery1.Visible = true;
                UctlDbQuery1.ViewBlobDocument(DbQueryViewHelper._serverName, DbQueryViewHelper._serverPort, DbQueryViewHelper._session.Token, BLOBID);
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Set the displaymode
        /// </summary>
        private void gvwValue_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Only whole single rows can be selected. Row selectors and column selection are
            // turned off.
            e.Layout.Override.RowSelectors = DefaultableBoolean.False;
            e.Layout.Override.SelectTypeRow = SelectType.Single;
            e.Layout.Override.HeaderClickAction = HeaderClickAction.Select;
            e.Layout.Override.SelectTypeCol = SelectType.None;
        }

        /// <summary>
        /// These keys must equal the ButtonTool keys created in InitializeComponent.
        /// SetPermissions, ResetButton and the click handler all look tools up by them.
        /// </summary>
        private const string TOOL_EDITTAG = "btnEditTag";
        private const string TOOL_COPY = "btnCopy";
        private const string TOOL_MOVE = "btnMove";
        private const string TOOL_SAVE = "btnSave";
        private const string TOOL_CANCEL = "btnCancel";
        /// <summary>
        /// Actions buttons
        /// </summary>
        private void tbm_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // Edit, copy and move add a mode label to the title and only prepare the form. Save
            // does the actual work for whichever mode is in _status.
            switch (e.Tool.Key)
            {
                case TOOL_EDITTAG:
                    this.Text = string.Format("{0} - {1}:{2} - {3}", System.Windows.Forms.Application.ProductName,
                                                                     MessageFactory.GetString("BlogId"),
                                                                     BLOBID.ToString(),
                                                                     MessageFactory.GetString("Msg_EditTags"));
                    EditTag();
                    break;
                case TOOL_COPY:
                    this.Text = string.Format("{0} - {1}:{2} - {3}", System.Windows.Forms.Application.ProductName,
                                                                     MessageFactory.GetString("BlogId"),
                                                                     BLOBID.ToString(),
                                                                     MessageFactory.GetString("Msg_CopyDocument"));
                    CopyDocument();
                    break;
                case TOOL_MOVE:
                    this.Text = string.Format("{0} - {1}:{2} - {3}", System.Windows.Forms.Application.ProductName,
                                                                     MessageFactory.GetString("BlogId"),
                                                                     BLOBID.ToString(),
                                                                     MessageFactory.GetString("Msg_MoveDocument"));
                    MoveDocument();
                    break;
                case TOOL_SAVE:
                    Save();
                    break;
                case TOOL_CANCEL:
                    Cancel();
                    break;
            }
        }


        /// <summary>
        /// Cancel action
        /// </summary>
        private void Cancel()
        {
            // Asks for confirmation only when HasChange reports edits. Answering No leaves the
            // pending action and its edits in place.
            if (HasChange())
            {
                DialogResult result = MessageBox.Show(MessageFactory.GetString("WarningCancel"), System.Windows.Forms.Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (DialogResult.Yes == result)
                {
                    ResetForm();
                }
            }
            else
            {
                ResetForm();
            }

        }


        /// <summary>
        /// Reset all controls when click on cancel button or on load
        /// </summary>
        private void ResetForm()
        {
            // Rebuilds the grid from SelectedDocument and returns to view mode, which discards all
            // edits. The combo is pointed back at the document's type, but the image is not
            // reloaded.
            this.Text = string.Format("{0} - {1}:{2}", System.Windows.Forms.Application.ProductName,
                                                       MessageFactory.GetString("BlogId"),
                                                       BLOBID.ToString());
            TableSelectedDocumentType();
            SetEditTable(false);
            DisplayGrid();
            SetEditGrid(false);
            ResetButton(false);
            SetPermissions();
            SetErrorDescription(string.Empty);
            _status = STATUS.None;
        }

        /// <summary>
        /// Save document value changed
        /// </summary>
        private void Save()
        {
            int _ROWS_MAX = ConstantData.MaximumRows;
            // Server row numbers are the document's index in the query list plus DocumentStart.
            // The same sum is used for the update and for the delete after a move.
            int _DOC_START = DocumentBC.DocumentStart;

            // Validation runs before any save. On an error the message goes to both the error box
            // and a message box, and the form stays in its editing mode.
            string error = ValidateAllCell();
            SetErrorDescription(error);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxEx.ShowErrorMessage(error);
                return;
            }
            // Once the save starts, Cancel is turned off. Every failure except an exception during
            // a move goes back to view mode through ResetForm.
            tbm.Tools[TOOL_CANCEL].SharedProps.Enabled = false;
            if (_status == STATUS.EditTag)
            {

                try
                {
                    int _row = SelectedDocumentType.DocumentsQuery.IndexOf(SelectedDocument) + _DOC_START;
                    // Looks up the cached server type handle at SelectedDocumentType.Position. The
                    // combo is disabled in edit mode, so the rows belong to that same type.
                    int _docTypeHandle = new ServerBC().GetCachedDocumentTypeN(SelectedDocumentType.Position);
                    int _searchdata = 0;
                    // Loads the search rows from 0 to DocumentMatched - 1 of the type's search.
                    // The result identifies them for the buffer writes and for UpdateRows below.
                    _searchdata = _documentBc.GetSearchRows(DbQueryViewHelper._hServer, SelectedDocumentType.SearchHandle, 0, SelectedDocumentType.DocumentsQuery.DocumentMatched - 1);
                    for (int j = 0; j < gvwValue.Rows.Count; j++)
                    {
                        // Each row value is converted back to server form: dates become
                        // day/month/year, and everything else is normalized by GetCorrectValue
                        // with the lower-case type name.
                        string _fieldName = gvwValue.Rows[j].Cells["FieldName"].Value + string.Empty;
                        string _value = string.Empty;
                        if (gvwValue.Rows[j].Cells["FieldType"].Value.Equals((int)FieldTypes.FT_DATE))
                        {
                            _value = ConvertDateToServerCulture(gvwValue.Rows[j].Cells["Value"].Text);
                        }
                        else
                        {
                            _value = UIFactory.GetCorrectValue(GetFieldType(gvwValue.Rows[j].Cells["FieldType"].Value).ToLower(), gvwValue.Rows[j].Cells["Value"].Text);
                        }
                        // Rows whose name the type's Fields indexer does not resolve, such as the
                        // unmatched header with its empty name, are skipped by the null check.
                        Field field = SelectedDocumentType.Fields[_fieldName];
                        if (field != null)
                        {
                            new ServerBC().DbCSSetFieldInSearchBufferFromString(_docTypeHandle, field.FieldName, _searchdata, _row, _value);

                        }
                    }
                    var _updateResult = _documentBc.UpdateRows(DbQueryViewHelper._hServer, _docTypeHandle, _searchdata, _row);

                    // A result of zero means the update succeeded. The retrieve form re-runs its
                    // search so its list shows the new values, and then this form closes.
                    if (_updateResult == 0)
                    {
                        retrieveForm.RetrieveDialogSearchData();
                        retrieveForm.ProcessSearchFoundResults(DbQueryViewHelper._hServer);

                        MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("EditTag"));
                        Close();
                    }
                    else
                    {
                        MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("ErrorUpdate"));
                        ResetForm();
                    }

                }
                catch (Exception f)
                {
                    MessageBoxEx.ShowErrorMessage(f.Message);
                    ResetForm();
                }
            }
            else if (_status == STATUS.Copy)
            {
                string file = CreateTagFile();
                int result = DbQueryViewHelper.SetTagData(file);
                // The temporary tag file is deleted whatever SetTagData returned. A result of zero
                // is success.
                File.Delete(file);
                if (result.Equals(0))
                {
                    retrieveForm.RetrieveDialogSearchData();
                    retrieveForm.ProcessSearchFoundResults(DbQueryViewHelper._hServer);
                    MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("CopyDocument"));
                    Close();
                }
                else
                {
                    MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("ErrorCopyDocument"));
                    ResetForm();
                }
            }
            else if (_status == STATUS.Move)
            {
                try
                {
                    string file = CreateTagFile();
                    int result = DbQueryViewHelper.SetTagData(file);
                    File.Delete(file);
                    // The original entry is deleted only after the copy under the target type has
                    // succeeded, using the same index plus DocumentStart row number as an edit.
                    if (result == 0)
                    {
                        //Borra el documento que se movió
                        DbQueryViewHelper.DeleteSearchRow(SelectedDocumentType.SearchHandle, SelectedDocumentType.DocumentsQuery.IndexOf(SelectedDocument) + _DOC_START);
                        retrieveForm.RetrieveDialogSearchData();
                        retrieveForm.ProcessSearchFoundResults(DbQueryViewHelper._hServer);
                        MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("MoveDocument"));
                        Close();
                    }
                    else
                    {
                        MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("ErrorMoveDocument"));
                        ResetForm();
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowErrorMessage(ex.Message);
                }

            }

        }

        /// <summary>
        /// Move Document
        /// </summary>
        private void MoveDocument()
        {
            // The combo is enabled so a target type can be picked. Until the type changes, Save
            // stays enabled by ResetButton. cbxValue_ValueChanged then recomputes it from the add
            // and delete permissions.
            TableSelectedDocumentType();
            SetEditTable(true);
            SetEditGrid(true);
            ResetButton(true);
            SetErrorDescription(string.Empty);
            _status = STATUS.Move;
        }

        /// <summary>
        /// Copy Document
        /// </summary>

        private void CopyDocument()
        {
            // Copying within the same type needs AddDocumentEntry on it, and without that both
            // Save and grid editing stay off. Copying to another type is checked when the combo
            // changes.
            TableSelectedDocumentType();
            SetEditTable(true);
            SetEditGrid(true);
            ResetButton(true);
            SetErrorDescription(string.Empty);
            // For a different target type, cbxValue_ValueChanged sets Save and grid editing once
            // the user picks it.
            if (SelectedDocumentType.DocumentTypeName.Equals(WorkingDocumentType.DocumentTypeName))
            {
                tbm.Tools[TOOL_SAVE].SharedProps.Enabled = WorkingDocumentType.GetPermissionValue(PermissionType.AddDocumentEntry);
                SetEditGrid(tbm.Tools[TOOL_SAVE].SharedProps.Enabled);
            }
            _status = STATUS.Copy;
        }

        /// <summary>
        /// EditTag action
        /// </summary>
        private void EditTag()
        {
            // The combo stays disabled, so the save writes back into the document's own type and
            // search rows.
            TableSelectedDocumentType();
            SetEditTable(false);
            SetEditGrid(true);
            ResetButton(true);
            SetErrorDescription(string.Empty);
            _status = STATUS.EditTag;
        }


        private void gvwValue_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
        {
            // Validates the active row each time a cell leaves edit mode, so its error shows
            // before the user moves on.
            ValidateCell(gvwValue.ActiveRow);
        }

        /// <summary>
        /// Change the dataset of the grid when we change the selected document type
        /// </summary>
        private void cbxValue_ValueChanged(object sender, EventArgs e)
        {
            // Finds the session type whose name equals the selected item. If none matches,
            // WorkingDocumentType keeps its previous value.
            ValueListItem value = cbxValue.SelectedItem;
            foreach (DocumentType documentType in DbQueryViewHelper._session.DocumentTypes.DocumentTypeList)
            {
                if (value.DataValue.Equals(documentType.DocumentTypeName))
                {
                    WorkingDocumentType = documentType;
                    break;
                }
            }
            // The grid is rebuilt for the new type, so any values typed before the switch are
            // lost.
            DisplayGrid();
            // The target type must allow adding entries. A move also needs delete permission on
            // the document's current type (it deletes the entry there); a copy does not.
            bool save = WorkingDocumentType.GetPermissionValue(PermissionType.AddDocumentEntry);
            bool move = SelectedDocumentType.GetPermissionValue(PermissionType.DeleteEntry);
            if (_status == STATUS.Move)
            {
                save = save && move;
            }
            tbm.Tools[TOOL_SAVE].SharedProps.Enabled = save;
            SetEditGrid(save);
            SetErrorDescription(string.Empty);
        }


        private string FormatError(string s, string fieldName)
        {
            // Trims a validator message. If it contains a line break, the text from that break
            // onward is kept, then the text from the first colon onward. Every colon is then
            // replaced with the field name and ": ". Example: "Error\r\nbad: too long" for Amount
            // gives "Amount:  too long".
            int index_first = s.IndexOf("\r\n");
            if (!index_first.Equals(-1))
            {
                s = s.Substring(index_first);
                int index_second = s.IndexOf(":");
                if (!index_second.Equals(-1))
                {
                    s = s.Substring(index_second);
                }
            }

            // This prefix is what SetRowError later removes, so the row tooltip shows only the
            // message itself.
            s = s.Replace(":", fieldName + ": ");
            return s;
        }

        /// <summary>
        /// Validate all cells of the grid and return the errors found
        /// </summary>
        private string ValidateAllCell()
        {
            // Checks every matched row and concatenates the formatted messages in row order, so an
            // empty result means every row passed. Each failing row also gets its own row error.
            string error = string.Empty;
            string cellError = string.Empty;
            foreach (UltraGridRow row in gvwValue.Rows)
            {
                bool IsUnmatchedTags = Convert.ToBoolean(row.Cells["IsUnmatchedTags"].Value);
                if (!IsUnmatchedTags)
                {
                    string correctValue = string.Empty;
                    correctValue = UIFactory.GetCorrectValue(GetFieldType(row.Cells["FieldType"].Value).ToLower(), row.Cells["Value"].Text);
                    // Validation is done against the type picked in the combo, using the field's
                    // Position within that type.
                    cellError = DbQueryViewHelper.ValidateCurrentCell(correctValue, Convert.ToInt32(row.Cells["Position"].Value), cbxValue.SelectedItem.DataValue.ToString());
                    if (!string.IsNullOrEmpty(cellError))
                    {
                        cellError = FormatError(cellError, string.Format("{0}", row.Cells["FieldDisplayName"].Value));
                        if (string.IsNullOrEmpty(error))
                        {
                            error = cellError;
                        }
                        else
                        {
                            error += cellError;
                        }
                        SetRowError(row, cellError);
                    }
                }

            }
            return error;
        }

        /// <summary>
        /// Set the error of the row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="error"></param>
        private void SetRowError(UltraGridRow row, string error)
        {
            // Removes the "DisplayName:" prefix that FormatError added, then sets the message on
            // the row and on the Value column. An empty message clears both.
            object listObject = row.ListObject;
            DataRowView rowView = null;
            if (listObject is DataRowView)
            {
                rowView = (DataRowView)listObject;
            }
            error = error.Replace(row.Cells["FieldDisplayName"].Value + ":", "");
            if (!string.IsNullOrEmpty(error))
            {
                rowView.Row.RowError = error;
                rowView.Row.SetColumnError(1, error);
            }
            else
            {
                rowView.Row.RowError = string.Empty;
                rowView.Row.SetColumnError(1, string.Empty);
            }
        }


        /// <summary>
        /// Convert the date from the server to the current culture
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        private string ConvertDateToCurrentCulture(string dateString)
        {
            // An empty or null input is returned as it is, and so is any text that cannot be
            // parsed.
            if (string.IsNullOrEmpty(dateString))
            {
                return dateString;
            }
            try
            {
                // The stored text is read day first, as en-GB, and written out in the current
                // culture's short date pattern. Under en-US, day 14 of month 3 stored as
                // 14/03/yyyy is shown as 3/14/yyyy.
                DateTime d1 = Convert.ToDateTime(dateString, new System.Globalization.CultureInfo("en-GB"));
                DateTime d2 = Convert.ToDateTime(d1, new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name));
                return d2.ToString("d");
            }
            catch
            {

            }
            return dateString;
        }


        /// <summary>
        /// Convert the date from the current culture to the server culture
        /// </summary>
        /// <param name="dateString"></param>
        /// <returns></returns>
        private string ConvertDateToServerCulture(string dateString)
        {
            if (string.IsNullOrEmpty(dateString))
            {
                return dateString;
            }
            try
            {

                // The first attempt requires the exact current short date pattern.
                System.DateTime currentDate = System.DateTime.ParseExact(dateString, System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern, new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name));
                System.DateTime targetDate = Convert.ToDateTime(currentDate, new System.Globalization.CultureInfo("en-GB"));
                // The output has no zero padding and always puts the day first. Under en-US,
                // 3/14/yyyy becomes 14/3/yyyy.
                return string.Format("{0}/{1}/{2}", targetDate.Day, targetDate.Month, targetDate.Year);

            }
            catch
            {
                try
                {
                    // If that parse fails, the text is read as en-GB and written as
                    // day/month/year too. For example, "14/03/2024" becomes "14/3/2024". Text that
                    // fails both parses is returned unchanged.
                    System.DateTime targetDate = Convert.ToDateTime(dateString, new System.Globalization.CultureInfo("en-GB"));
                    return string.Format("{0}/{1}/{2}", targetDate.Day, targetDate.Month, targetDate.Year);
                }
                catch
                {
                }
            }
            return dateString;
        }


        /// <summary>
        /// Set tooltip for all tags displayName
        /// </summary>
        private void SetTagDisplayTooltip()
        {
            // Each matched row gets a tooltip on its name cell in the form
            // "FieldName:TYPE(maxlen)", for example "AMOUNT:CURRENCY(10)". Unmatched rows, and
            // types not listed here, get no tooltip.
            foreach (UltraGridRow row in gvwValue.Rows)
            {
                bool IsUnmatchedTags = Convert.ToBoolean(row.Cells["IsUnmatchedTags"].Value);
                if (!IsUnmatchedTags)
                {
                    // The cell holds a boxed Int32 from the table's int column, so Equals compares
                    // it with each FieldTypes code cast to int.
                    if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_UNKNOWN))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "UNKNOWN", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INTEGER))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "INTEGER", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT32))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "INT32", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT16))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "INT16", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT8))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "INT8", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_BYTE))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "BYTE", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_WORD))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "WORD", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_DWORD))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "DWORD", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_FLOATING_POINT))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "FLOATING_POINT", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_STRING))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "STRING", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_DATE))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "DATE", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_TIME))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "TIME", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_BLOB))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "BLOB", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                    else if (row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_CURRENCY))
                    {
                        row.Cells["FieldDisplayName"].ToolTipText = string.Format("{0}:{1}({2})", row.Cells["FieldName"].Value + string.Empty, "CURRENCY", row.Cells["FieldMaxLen"].Value + string.Empty);
                    }
                }
            }
        }


        /// <summary>
        /// Get Fieldname with type name string
        /// </summary>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public string GetFieldType(object objValue)
        {
            // Maps a boxed FieldTypes code to its name. Callers lower-case the result and pass it
            // to UIFactory.GetCorrectValue. Only a boxed Int32 can match a code.
            if (objValue.Equals((int)FieldTypes.FT_UNKNOWN))
            {
                return "UNKNOWN";
            }
            else if (objValue.Equals((int)FieldTypes.FT_INTEGER))
            {
                return "INTEGER";
            }
            else if (objValue.Equals((int)FieldTypes.FT_INT32))
            {
                return "INT32";
            }
            else if (objValue.Equals((int)FieldTypes.FT_INT16))
            {
                return "INT16";
            }
            else if (objValue.Equals((int)FieldTypes.FT_INT8))
            {
                return "INT8";
            }
            else if (objValue.Equals((int)FieldTypes.FT_BYTE))
            {
                return "BYTE";
            }
            else if (objValue.Equals((int)FieldTypes.FT_WORD))
            {
                return "WORD";
            }
            else if (objValue.Equals((int)FieldTypes.FT_DWORD))
            {
                return "DWORD";
            }
            else if (objValue.Equals((int)FieldTypes.FT_FLOATING_POINT))
            {
                return "FLOATING_POINT";
            }
            else if (objValue.Equals((int)FieldTypes.FT_STRING))
            {
                return "STRING";
            }
            else if (objValue.Equals((int)FieldTypes.FT_DATE))
            {
                return "DATE";
            }
            else if (objValue.Equals((int)FieldTypes.FT_TIME))
            {
                return "TIME";
            }
            else if (objValue.Equals((int)FieldTypes.FT_BLOB))
            {
                return "BLOB";
            }
            else if (objValue.Equals((int)FieldTypes.FT_CURRENCY))
            {
                return "CURRENCY";
            }
            // Unknown codes give an empty string, and that empty name is then passed on to
            // GetCorrectValue.
            return "";
        }

        /// <summary>
        /// Select the current cell
        /// </summary>
        private void gvwValue_CellChange(object sender, CellEventArgs e)
        {
            // Validates after every change in a cell, so the error box follows each keystroke.
            ValidateCell(gvwValue.ActiveRow);

        }

        /// <summary>
        /// Active the editor cell
        /// </summary>
        private void gvwValue_ClickCell(object sender, ClickCellEventArgs e)
        {
            // A click on a cell also revalidates its row and refreshes the error box.
            ValidateCell(gvwValue.ActiveRow);
        }


        private void ValidateCell(UltraGridRow ActiveRow)
        {

            // Unmatched rows are not validated, and both the error box and their row errors are
            // left untouched.
            bool IsUnmatchedTags = Convert.ToBoolean(ActiveRow.Cells["IsUnmatchedTags"].Value);
            if (!IsUnmatchedTags)
            {
                string correctErrorDescription = string.Empty;
                tbxError.Text = correctErrorDescription;
                string correctValue = ActiveRow.Cells["Value"].Text + string.Empty;

                // Normalizes the text by type before asking the server, the same way
                // ValidateAllCell and Save do.
                correctValue = UIFactory.GetCorrectValue(GetFieldType(ActiveRow.Cells["FieldType"].Value).ToLower(), correctValue);
                correctErrorDescription = DbQueryViewHelper.ValidateCurrentCell(correctValue, Convert.ToInt32(ActiveRow.Cells["Position"].Value), cbxValue.SelectedItem.DataValue.ToString());
                if (!string.IsNullOrEmpty(correctErrorDescription))
                {
                    correctErrorDescription = FormatError(correctErrorDescription, string.Format("{0}", ActiveRow.Cells["FieldDisplayName"].Value));
                    SetErrorDescription(correctErrorDescription);
                    SetRowError(ActiveRow, correctErrorDescription);
                }
                else
                {
                    SetErrorDescription(string.Empty);
                    SetRowError(ActiveRow, string.Empty);
                }
            }


        }
        /// <summary>
        /// Create a Tag file
        /// </summary>
        /// <returns></returns>
        private string CreateTagFile()
        {
            // Writes the tag file for copy and move. The first line is the target type name, then
            // one "FieldName:value" line per matched row, then "BLOB:<id>". Example: "INVOICE",
            // "NUMBER:123", "BLOB:42". The caller deletes the file after SetTagData.
            string filepath = string.Empty;
            string file = string.Empty;
            string tagname = string.Empty;
            string tagvalue = string.Empty;

            StringBuilder sb = new StringBuilder();
            // The file names WorkingDocumentType, so copy and move go to the type picked in the
            // combo.
            sb.AppendLine(WorkingDocumentType.DocumentTypeName);
            for (int i = 0; i < gvwValue.Rows.Count; i++)
            {
                bool IsUnmatchedTags = Convert.ToBoolean(gvwValue.Rows[i].Cells["IsUnmatchedTags"].Value);
                if (!IsUnmatchedTags)
                {
                    tagname = gvwValue.Rows[i].Cells["FieldName"].Value + string.Empty;
                    if (gvwValue.Rows[i].Cells["FieldType"].Value.Equals((int)FieldTypes.FT_DATE))
                    {
                        tagvalue = ConvertDateToServerCulture(gvwValue.Rows[i].Cells["Value"].Text);
                    }
                    else
                    {
                        tagvalue = UIFactory.GetCorrectValue(GetFieldType(gvwValue.Rows[i].Cells["FieldType"].Value).ToLower(), gvwValue.Rows[i].Cells["Value"].Text);
                    }


                    // Dates are written day/month/year, and other values use GetCorrectValue's
                    // form, matching what the edit save sends to the server.
                    sb.AppendLine(string.Format("{0}:{1}", tagname, tagvalue));
                }
            }
            // The blob line links the new entry to the same stored image as the original document.
            tagname = "BLOB";
            tagvalue = BLOBID.ToString();
            sb.AppendLine(string.Format("{0}:{1}", tagname, tagvalue));
            // The temporary file is named after the type and the server port, for example
            // "INVOICE.5000.TAG" in the user's temp directory.
            filepath = Path.Combine(Path.GetTempPath(), string.Format("{0}.{1}.TAG", WorkingDocumentType.DocumentTypeName, DbQueryViewHelper._serverPort));
            file = sb.ToString();
            try
            {
                // Any existing file of that name is replaced. If the write fails, a message is
                // shown and the path is still returned.
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                    File.WriteAllText(filepath, file);
                }
                else
                {
                    File.WriteAllText(filepath, file);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(MessageFactory.GetString("Error writing to disk"), "DbArchiveIndexManager");
            }
            return filepath;
        }

        /// <summary>
        /// Check if documentType or fieldValue has changes
        /// </summary>
        private bool HasChange()
        {
            //When the document to save is not the same as the selected one, the changes take place in the first one
            if (!WorkingDocumentType.DocumentTypeName.Equals(SelectedDocumentType.DocumentTypeName))
            {
                return true; //Server Update needed
            }
            else
            {
                // Same type: a matched row counts as changed if its shown text differs from its
                // bound value, which catches an edit not yet committed, or if its DataRow is
                // Modified since the AcceptChanges in CreateTagFieldValue.
                foreach (UltraGridRow row in gvwValue.Rows)
                {
                    bool IsUnmatchedTags = Convert.ToBoolean(row.Cells["IsUnmatchedTags"].Value);
                    if (!IsUnmatchedTags)
                    {
                        // The text comparison is exact, so typing a value and then typing back the
                        // original still counts as a change if the row was committed in between.
                        if (!row.Cells["Value"].Text.Equals(row.Cells["Value"].Value + string.Empty)
                            || ((DataRowView)row.ListObject).Row.RowState == DataRowState.Modified)
                        {
                            return true;
                        }
                    }
                }

            }
            return false;
        }

        private void gvwValue_BeforePerformAction(object sender, BeforeUltraGridPerformActionEventArgs e)
        {

            UltraGrid grid = (UltraGrid)sender;
            // Both cases cancel the grid's own action and open the next row's Value cell for
            // editing instead. On the last row nothing happens.
            switch (e.UltraGridAction)
            {
                case UltraGridAction.BelowCell:
                    {
                        e.Cancel = true;
                        // Cells[1] is the Value column, the second column of the table built in
                        // CreateTagFieldValue.
                        if (grid.ActiveRow.HasNextSibling())
                        {
                            UltraGridRow nextRow = grid.ActiveRow.GetSibling(SiblingRow.Next);
                            grid.ActiveCell = nextRow.Cells[1];
                            grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                        }
                    } break;
                // A typed character that would start edit mode is handled like Return, so it moves
                // editing to the next row.
                case UltraGridAction.EnterEditModeWithCharacter:
                    {
                        e.Cancel = true;

                        if (grid.ActiveRow.HasNextSibling())
                        {
                            UltraGridRow nextRow = grid.ActiveRow.GetSibling(SiblingRow.Next);
                            grid.ActiveCell = nextRow.Cells[1];
                            grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
                        }
                    } break;
            }


        }

        private void gvwValue_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            // Chooses the editor for each row's Value cell by its field type. Date and time cells
            // use the hidden calendar and time controls, currency uses a masked decimal editor,
            // floating point and all integer types use the numeric control, and everything else
            // uses plain text.
            EditorWithMask editor = new EditorWithMask();
            if (e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_DATE))
            {

                e.Row.Cells[1].EditorControl = cboDate;
            }
            else if (e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_TIME))
            {

                e.Row.Cells[1].EditorControl = cboTime;
            }
            else if (e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_CURRENCY))
            {

                // The currency branch sets the Value column's editor to a masked editor that
                // expects decimal values.
                e.Row.Cells[1].Column.EditorControl = txtCurrency;
                e.Row.Cells[1].Column.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
                editor.ExpectedType = typeof(decimal);
                e.Row.Cells[1].Column.Editor = editor;
            }
            else if (e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_FLOATING_POINT))
            {
                e.Row.Cells[1].Column.EditorControl = txtFloatingPoint;
                e.Row.Cells[1].Style = ColumnStyle.Double;
                e.Row.Cells[1].Column.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
            }
            else if (e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INTEGER)
                    || e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT32)
                    || e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT16)
                    || e.Row.Cells["FieldType"].Value.Equals((int)FieldTypes.FT_INT8))
            {
                e.Row.Cells[1].Column.EditorControl = txtFloatingPoint;
                e.Row.Cells[1].Style = ColumnStyle.Integer;
                e.Row.Cells[1].Column.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
            }
            else
            {
                e.Row.Cells[1].Column.EditorControl = txtString;
                e.Row.Cells[1].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
            }
            // A blank prompt character keeps empty mask positions from showing placeholder marks.
            e.Row.Cells[1].Column.PromptChar = ' ';
        }

        #endregion
        /// <summary>
        /// Configuration on load
        /// </summary>
        private void DisplayForm_Load(object sender, EventArgs e)
        {
            // The time editor's prompt character is the culture's time separator, and its mask is
            // the culture's long time pattern in lower case. For en-US, "h:mm:ss tt" gives
            // "{LOC}h:mm:ss tt".
            cboTime.PromptChar = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator);
            cboTime.MaskInput = "{LOC}" + System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern.ToLower();
        }

        protected override void SaveFormState()
        {
            // Bounds are saved only in the normal state, so maximized or minimized sizes never
            // replace the restore bounds. The state itself is always saved.
            if (WindowState == FormWindowState.Normal)
            {
                RegEdit.SaveSetting(REG_KEY, "Left", Left);
                RegEdit.SaveSetting(REG_KEY, "Top", Top);
                RegEdit.SaveSetting(REG_KEY, "Width", Width);
                RegEdit.SaveSetting(REG_KEY, "Height", Height);
            }
            RegEdit.SaveSetting(REG_KEY, "State", (int)WindowState);
        }

        protected override void LoadFormState()
        {
            // Defaults for a first run are 100 by 100 at 973 by 654, in the normal state.
            Left = RegEdit.GetSetting(REG_KEY, "Left", 100);
            Top = RegEdit.GetSetting(REG_KEY, "Top", 100);
            Width = RegEdit.GetSetting(REG_KEY, "Width", 973);
            Height = RegEdit.GetSetting(REG_KEY, "Height", 654);
            WindowState = (FormWindowState)RegEdit.GetSetting(REG_KEY, "State", (int)FormWindowState.Normal);
        }

        private void DisplayForm_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens the help file with fixed arguments for this form and marks the key as
            // handled.
            if ((int)e.KeyCode == (int)System.Windows.Forms.Keys.F1)
            {
                V1Common.HelpFile.GetHelp(this, "12", "", e.KeyCode.ToString());
                e.Handled = true;
            }
        }

        #region Designer
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager tbm;
        private System.Windows.Forms.Panel DisplayForm_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DisplayForm_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DisplayForm_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DisplayForm_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _DisplayForm_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.Misc.UltraPanel pnlValue;
        private Infragistics.Win.Misc.UltraGroupBox gbxValue;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cbxValue;
        private Infragistics.Win.UltraWinGrid.UltraGrid gvwValue;
        private Infragistics.Win.Misc.UltraGroupBox gbxError;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor tbxError;
        private Infragistics.Win.Misc.UltraPanel pnlImage;
        /// <summary>
        /// Image viewer that ResetDisplayImage shows, hides and loads with the document's blob.
        /// </summary>
        internal DbQuery.uctlDbQuery UctlDbQuery1;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource dsDocumentType;
        /// <summary>
        /// These hidden editors are never shown on their own. gvwValue_InitializeRow assigns them
        /// as editors for the grid's Value cells by field type.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtString;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor cboTime;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor txtFloatingPoint;
        private Infragistics.Win.UltraWinEditors.UltraCurrencyEditor txtCurrency;
        private Infragistics.Win.UltraWinSchedule.UltraCalendarCombo cboDate;

        /// <summary>
        /// Disposes the designer container, including the toolbar manager and the data source
        /// created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the value panel on the left holds the type combo, the grid and the
        /// error box, and the image panel fills the rest. The grid starts bound to a six-column
        /// data source, which DisplayGrid replaces with its own table.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton dateButton1 = new Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FieldDisplayName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Value");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Position");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FieldName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FieldType");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("FieldMaxLen");
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion1 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(305);
            Infragistics.Win.UltraWinGrid.ColScrollRegion colScrollRegion2 = new Infragistics.Win.UltraWinGrid.ColScrollRegion(95);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FieldDisplayName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Value");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Position");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FieldName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FieldType");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("FieldMaxLen");
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnEditTag");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCopy");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnMove");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCancel");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnEditTag");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCopy");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnMove");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnSave");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCancel");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            this.DisplayForm_Fill_Panel = new System.Windows.Forms.Panel();
            this.pnlImage = new Infragistics.Win.Misc.UltraPanel();
            this.txtString = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.cboTime = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.txtFloatingPoint = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.txtCurrency = new Infragistics.Win.UltraWinEditors.UltraCurrencyEditor();
            this.cboDate = new Infragistics.Win.UltraWinSchedule.UltraCalendarCombo();
            this.UctlDbQuery1 = new DbQuery.uctlDbQuery();
            this.pnlValue = new Infragistics.Win.Misc.UltraPanel();
            this.gvwValue = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.dsDocumentType = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.gbxError = new Infragistics.Win.Misc.UltraGroupBox();
            this.tbxError = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.gbxValue = new Infragistics.Win.Misc.UltraGroupBox();
            this.cbxValue = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this._DisplayForm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.tbm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._DisplayForm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._DisplayForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._DisplayForm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.DisplayForm_Fill_Panel.SuspendLayout();
            this.pnlImage.ClientArea.SuspendLayout();
            this.pnlImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFloatingPoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDate)).BeginInit();
            this.pnlValue.ClientArea.SuspendLayout();
            this.pnlValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvwValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsDocumentType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbxError)).BeginInit();
            this.gbxError.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbxValue)).BeginInit();
            this.gbxValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbm)).BeginInit();
            this.SuspendLayout();
            // 
            // DisplayForm_Fill_Panel
            // 
            this.DisplayForm_Fill_Panel.Controls.Add(this.pnlImage);
            this.DisplayForm_Fill_Panel.Controls.Add(this.pnlValue);
            this.DisplayForm_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.DisplayForm_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DisplayForm_Fill_Panel.Location = new System.Drawing.Point(0, 43);
            this.DisplayForm_Fill_Panel.Name = "DisplayForm_Fill_Panel";
            this.DisplayForm_Fill_Panel.Size = new System.Drawing.Size(957, 575);
            this.DisplayForm_Fill_Panel.TabIndex = 0;
            // 
            // pnlImage
            // 
            this.pnlImage.AutoScroll = true;
            this.pnlImage.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.pnlImage.ClientArea.Controls.Add(this.txtString);
            this.pnlImage.ClientArea.Controls.Add(this.cboTime);
            this.pnlImage.ClientArea.Controls.Add(this.txtFloatingPoint);
            this.pnlImage.ClientArea.Controls.Add(this.txtCurrency);
            this.pnlImage.ClientArea.Controls.Add(this.cboDate);
            this.pnlImage.ClientArea.Controls.Add(this.UctlDbQuery1);
            this.pnlImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlImage.Location = new System.Drawing.Point(307, 0);
            this.pnlImage.Name = "pnlImage";
            this.pnlImage.Size = new System.Drawing.Size(650, 575);
            this.pnlImage.TabIndex = 1;
            this.pnlImage.Text = "ultraPanel1";
            // 
            // txtString
            // 
            this.txtString.Location = new System.Drawing.Point(437, 24);
            this.txtString.Name = "txtString";
            this.txtString.Size = new System.Drawing.Size(100, 21);
            this.txtString.TabIndex = 20;
            this.txtString.Text = "ultraTextEditor1";
            this.txtString.Visible = false;
            // 
            // cboTime
            // 
            this.cboTime.CausesValidation = false;
            this.cboTime.DateTime = new System.DateTime(0L);
            this.cboTime.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
            this.cboTime.Location = new System.Drawing.Point(134, 24);
            this.cboTime.MaskInput = "";
            this.cboTime.Name = "cboTime";
            this.cboTime.PromptChar = ' ';
            this.cboTime.Size = new System.Drawing.Size(83, 21);
            this.cboTime.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            this.cboTime.SpinWrap = true;
            this.cboTime.TabIndex = 19;
            this.cboTime.Value = null;
            this.cboTime.Visible = false;
            // 
            // txtFloatingPoint
            // 
            this.txtFloatingPoint.Location = new System.Drawing.Point(329, 24);
            this.txtFloatingPoint.Name = "txtFloatingPoint";
            this.txtFloatingPoint.Size = new System.Drawing.Size(100, 21);
            this.txtFloatingPoint.TabIndex = 18;
            this.txtFloatingPoint.Visible = false;
            // 
            // txtCurrency
            // 
            this.txtCurrency.AlwaysInEditMode = true;
            this.txtCurrency.Location = new System.Drawing.Point(223, 24);
            this.txtCurrency.MaskInput = "";
            this.txtCurrency.MaxValue = new decimal(new int[] { 1316134911, 2328, 0, 0 });
            this.txtCurrency.MinValue = new decimal(new int[] { 1316134911, 2328, 0, -2147483648 });
            this.txtCurrency.Name = "txtCurrency";
            this.txtCurrency.Size = new System.Drawing.Size(100, 21);
            this.txtCurrency.TabIndex = 16;
            this.txtCurrency.Visible = false;
            // 
            // cboDate
            // 
            this.cboDate.AllowMonthPopup = false;
            this.cboDate.AutoSelect = false;
            this.cboDate.BackColor = System.Drawing.SystemColors.Window;
            this.cboDate.DateButtons.Add(dateButton1);
            this.cboDate.Location = new System.Drawing.Point(7, 25);
            this.cboDate.Name = "cboDate";
            this.cboDate.NonAutoSizeHeight = 21;
            this.cboDate.NullDateLabel = "";
            this.cboDate.Size = new System.Drawing.Size(121, 21);
            this.cboDate.TabIndex = 17;
            this.cboDate.Visible = false;
            // 
            // UctlDbQuery1
            // 
            this.UctlDbQuery1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UctlDbQuery1.Location = new System.Drawing.Point(0, 0);
            this.UctlDbQuery1.Margin = new System.Windows.Forms.Padding(4);
            this.UctlDbQuery1.MinimumSize = new System.Drawing.Size(644, 575);
            this.UctlDbQuery1.MultiPageImage = false;
            this.UctlDbQuery1.Name = "UctlDbQuery1";
            this.UctlDbQuery1.Size = new System.Drawing.Size(650, 575);
            this.UctlDbQuery1.TabIndex = 1;
            // 
            // pnlValue
            // 
            this.pnlValue.AutoScroll = true;
            this.pnlValue.ClientArea.Controls.Add(this.gvwValue);
            this.pnlValue.ClientArea.Controls.Add(this.gbxError);
            this.pnlValue.ClientArea.Controls.Add(this.gbxValue);
            this.pnlValue.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlValue.Location = new System.Drawing.Point(0, 0);
            this.pnlValue.Name = "pnlValue";
            this.pnlValue.Size = new System.Drawing.Size(307, 575);
            this.pnlValue.TabIndex = 0;
            this.pnlValue.Text = "ultraPanel1";
            // 
            // gvwValue
            // 
            this.gvwValue.DataSource = this.dsDocumentType;
            this.gvwValue.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
            ultraGridColumn1.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn1.Header.Caption = "Field Name";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 161;
            ultraGridColumn2.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
            ultraGridColumn2.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn2.Header.Caption = "Field Value";
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Width = 144;
            ultraGridColumn3.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Hidden = true;
            ultraGridColumn4.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Hidden = true;
            ultraGridColumn5.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.Hidden = true;
            ultraGridColumn6.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            ultraGridColumn6.Header.VisiblePosition = 5;
            ultraGridColumn6.Hidden = true;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6});
            this.gvwValue.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.gvwValue.DisplayLayout.ColScrollRegions.Add(colScrollRegion1);
            this.gvwValue.DisplayLayout.ColScrollRegions.Add(colScrollRegion2);
            this.gvwValue.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.gvwValue.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.gvwValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvwValue.Location = new System.Drawing.Point(0, 60);
            this.gvwValue.Name = "gvwValue";
            this.gvwValue.Size = new System.Drawing.Size(307, 351);
            this.gvwValue.TabIndex = 3;
            this.gvwValue.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.gvwValue_ClickCell);
            this.gvwValue.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.gvwValue_InitializeRow);
            this.gvwValue.BeforeExitEditMode += new Infragistics.Win.UltraWinGrid.BeforeExitEditModeEventHandler(this.gvwValue_BeforeExitEditMode);
            this.gvwValue.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gvwValue_InitializeLayout);
            this.gvwValue.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.gvwValue_CellChange);
            this.gvwValue.BeforePerformAction += new Infragistics.Win.UltraWinGrid.BeforeUltraGridPerformActionEventHandler(this.gvwValue_BeforePerformAction);
            // 
            // dsDocumentType
            // 
            this.dsDocumentType.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6});
            // 
            // gbxError
            // 
            this.gbxError.Controls.Add(this.tbxError);
            this.gbxError.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbxError.Location = new System.Drawing.Point(0, 411);
            this.gbxError.Name = "gbxError";
            this.gbxError.Size = new System.Drawing.Size(307, 164);
            this.gbxError.TabIndex = 2;
            this.gbxError.Text = "Error Description";
            // 
            // tbxError
            // 
            this.tbxError.Location = new System.Drawing.Point(10, 21);
            this.tbxError.Multiline = true;
            this.tbxError.Name = "tbxError";
            this.tbxError.ReadOnly = true;
            this.tbxError.Size = new System.Drawing.Size(291, 133);
            this.tbxError.TabIndex = 1;
            // 
            // gbxValue
            // 
            this.gbxValue.Controls.Add(this.cbxValue);
            this.gbxValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxValue.Location = new System.Drawing.Point(0, 0);
            this.gbxValue.Name = "gbxValue";
            this.gbxValue.Size = new System.Drawing.Size(307, 60);
            this.gbxValue.TabIndex = 0;
            this.gbxValue.Text = "Table and field values";
            // 
            // cbxValue
            // 
            this.cbxValue.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.cbxValue.Location = new System.Drawing.Point(10, 24);
            this.cbxValue.Name = "cbxValue";
            this.cbxValue.Size = new System.Drawing.Size(291, 21);
            this.cbxValue.TabIndex = 0;
            this.cbxValue.ValueChanged += new System.EventHandler(this.cbxValue_ValueChanged);
            // 
            // _DisplayForm_Toolbars_Dock_Area_Left
            // 
            this._DisplayForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DisplayForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._DisplayForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._DisplayForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DisplayForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 43);
            this._DisplayForm_Toolbars_Dock_Area_Left.Name = "_DisplayForm_Toolbars_Dock_Area_Left";
            this._DisplayForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 575);
            this._DisplayForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.tbm;
            // 
            // tbm
            // 
            this.tbm.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.DesignerFlags = 1;
            this.tbm.DockWithinContainer = this;
            this.tbm.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.tbm.LockToolbars = true;
            this.tbm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.tbm.ShowQuickCustomizeButton = false;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4,
            buttonTool5});
            ultraToolbar1.Text = "MainToolbar";
            this.tbm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.tbm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.ToolbarSettings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            appearance1.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.EditTag;
            buttonTool6.SharedPropsInternal.AppearancesLarge.Appearance = appearance1;
            buttonTool6.SharedPropsInternal.Caption = "Edit Tag";
            appearance2.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Copy24__2_;
            buttonTool7.SharedPropsInternal.AppearancesLarge.Appearance = appearance2;
            buttonTool7.SharedPropsInternal.Caption = "Copy document";
            appearance3.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Move24;
            buttonTool8.SharedPropsInternal.AppearancesLarge.Appearance = appearance3;
            buttonTool8.SharedPropsInternal.Caption = "Move document";
            appearance4.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Save24;
            buttonTool9.SharedPropsInternal.AppearancesLarge.Appearance = appearance4;
            buttonTool9.SharedPropsInternal.Caption = "Save";
            appearance5.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Cancel24;
            buttonTool10.SharedPropsInternal.AppearancesLarge.Appearance = appearance5;
            buttonTool10.SharedPropsInternal.Caption = "Cancel";
            this.tbm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool6,
            buttonTool7,
            buttonTool8,
            buttonTool9,
            buttonTool10});
            this.tbm.UseLargeImagesOnToolbar = true;
            this.tbm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.tbm_ToolClick);
            // 
            // _DisplayForm_Toolbars_Dock_Area_Right
            // 
            this._DisplayForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DisplayForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._DisplayForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._DisplayForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DisplayForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(957, 43);
            this._DisplayForm_Toolbars_Dock_Area_Right.Name = "_DisplayForm_Toolbars_Dock_Area_Right";
            this._DisplayForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 575);
            this._DisplayForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.tbm;
            // 
            // _DisplayForm_Toolbars_Dock_Area_Top
            // 
            this._DisplayForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DisplayForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._DisplayForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._DisplayForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DisplayForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._DisplayForm_Toolbars_Dock_Area_Top.Name = "_DisplayForm_Toolbars_Dock_Area_Top";
            this._DisplayForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(957, 43);
            this._DisplayForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.tbm;
            // 
            // _DisplayForm_Toolbars_Dock_Area_Bottom
            // 
            this._DisplayForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DisplayForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._DisplayForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._DisplayForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DisplayForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 618);
            this._DisplayForm_Toolbars_Dock_Area_Bottom.Name = "_DisplayForm_Toolbars_Dock_Area_Bottom";
            this._DisplayForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(957, 0);
            this._DisplayForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.tbm;
            // 
            // DisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(957, 618);
            this.Controls.Add(this.DisplayForm_Fill_Panel);
            this.Controls.Add(this._DisplayForm_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._DisplayForm_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._DisplayForm_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._DisplayForm_Toolbars_Dock_Area_Bottom);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(962, 651);
            this.Name = "DisplayForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Document Index Manager";
            this.Load += new System.EventHandler(this.DisplayForm_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DisplayForm_KeyUp);
            this.DisplayForm_Fill_Panel.ResumeLayout(false);
            this.pnlImage.ClientArea.ResumeLayout(false);
            this.pnlImage.ClientArea.PerformLayout();
            this.pnlImage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFloatingPoint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDate)).EndInit();
            this.pnlValue.ClientArea.ResumeLayout(false);
            this.pnlValue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvwValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsDocumentType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbxError)).EndInit();
            this.gbxError.ResumeLayout(false);
            this.gbxError.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbxValue)).EndInit();
            this.gbxValue.ResumeLayout(false);
            this.gbxValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbm)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
