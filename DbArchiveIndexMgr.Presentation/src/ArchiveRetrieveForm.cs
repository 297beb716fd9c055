/*
 * Provides a search window over one document type: on load it builds one search panel per field of
 * the working DocumentType, and a Find (button or Enter in a panel) copies the entries back into
 * those fields, runs the search through DbQueryViewHelper and fills an unbound data source behind
 * the result grid, one row per Document with the Document kept in the row Tag. The paging tools
 * call DocumentBC range searches that move the same DocumentType's DocumentsQuery, after which
 * SetDisplayInitialSearch redraws rows, status text and toolbar state. The DocumentType, with its
 * Fields and DocumentsQuery, is the state every step reads and writes, so it must be set before
 * the form loads, and its search handle is freed when the form closes. Row selection and
 * activation track a current document, which a double-click or Enter opens in a modal DisplayForm.
 * Grid layout and window bounds are saved per user between sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DBQuery.BusinessLogic;
using DBQuery.BusinessEntity;
using ZALBEREN.Globalization;
using ZALBEREN.Infrastructure.Common.MessageBoxEx;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using DBQuery.Common;

namespace DbArchiveIndexMgr.Presentation
{
	/// <summary>
	/// Summary description for ArchiveRetrieveForm.
	/// </summary>
	public class ArchiveRetrieveForm : BaseForm
	{
		/// <summary>
		/// Container that owns the designer components created with it (data source, grid, layout
		/// manager, styler, toolbars manager); Dispose releases them through it.
		/// </summary>
		private System.ComponentModel.IContainer components;        
		
		private Infragistics.Win.Misc.UltraPanel searchPanel;
		/// <summary>
		/// Unbound data source behind the grid. MakeColumns builds its band columns and
		/// PopulateViewData its rows. An empty column set is what tells MakeColumns to rebuild.
		/// </summary>
		private Infragistics.Win.UltraWinDataSource.UltraDataSource dsArchive;
		private ZALBEREN.CustomControls.UltraGridCustom gvQueryResult;
		private Infragistics.Win.Misc.UltraButton btnNewSearch;
		private Infragistics.Win.Misc.UltraButton btnFind;

        /// <summary>
        /// When true, LoadQueryControls pre-fills each queried field's panel from the stored query;
        /// it is read nowhere else, so it must be set before the form loads.
        /// </summary>
        private bool _isLinkSearch = false;
        /// <summary>
        /// The document type being searched: its Fields hold the entered query values and its
        /// DocumentsQuery holds the current result page. It is passed by ref to the search and
        /// paging calls, which may replace the reference.
        /// </summary>
        private DocumentType _workingDocumentType = null;
        /// <summary>
        /// Created in OnLoad with the current server handle; the four paging actions call through
        /// it.
        /// </summary>
        private DocumentBC docBC = null;
        /// <summary>
        /// Used here only to free the search handle in OnClosed.
        /// </summary>
        private DocumentTypeBC _docTypeBC = new DocumentTypeBC();
        /// <summary>
        /// Read for the AutoDisplayViewer setting after a search; LoadQueryControls creates its own
        /// ServerBC for the row count.
        /// </summary>
        private ServerBC _serverBC = new ServerBC();

        /// <summary>
        /// Document of the last selected or activated row, or null after a reset.
        /// ViewSelectedDocument and SetActiveRowInfo both read it.
        /// </summary>
        private Document _selectedDocument;
        /// <summary>
        /// Rows per layout column, kept so a resize can regroup label widths the same way
        /// LoadQueryControls placed the panels.
        /// </summary>
        private int _rowcount = 0;
        /// <summary>
        /// True only while SetDisplayInitialSearch rebuilds the grid.
        /// </summary>
        private bool m_isLoadingData = false;

        /// <summary>
        /// Field type codes compared with Field.FieldType in MakeColumns to pick a cell editor; any
        /// code not listed here gets the text editor.
        /// </summary>
        private const int FIELD_TYPE_LONG = 1;
        private const int FIELD_TYPE_FLOAT = 2;
        private const int FIELD_TYPE_DOUBLE = 3;
        private const int FIELD_TYPE_BIG_INT = 4;
        private const int FIELD_TYPE_NUMBER = 8;
        private const int FIELD_TYPE_DATE = 10;
        private const int FIELD_TYPE_TIME = 11;
        private const int FIELD_TYPE_DECIMAL = 13;

        /// <summary>
        /// Registry path under the current user where SaveFormState and LoadFormState keep the
        /// window bounds and state.
        /// </summary>
        private const string REG_KEY = "HKEY_CURRENT_USER\\Software\\Example Vendor\\DbArchiveIndexManager\\ArchiveRetrieveForm";
        
		/// <summary>
		/// Grid-bag layout manager bound to the search panel's client area; each field panel gets a
		/// constraint whose OriginX is its column and OriginY its row.
		/// </summary>
		private Infragistics.Win.Misc.UltraGridBagLayoutManager gblSearchLayout;
		private System.Windows.Forms.Panel ArchiveRetrieveForm_Fill_Panel;
        private Infragistics.Win.Misc.UltraGroupBox gbSearchPanel;
		/// <summary>
		/// Status bar with four keyed panels (environment, total matched, range, blob id); the code
		/// looks them up by these keys, so the keys set in InitializeComponent must match.
		/// </summary>
		private Infragistics.Win.UltraWinStatusBar.UltraStatusBar sbArchive;
        private Infragistics.Win.AppStyling.Runtime.InboxControlStyler inboxControlStyler1;
        /// <summary>
        /// These hidden editors are never shown themselves; MakeColumns assigns them as the
        /// EditorControl of grid columns so cells take their formatting from the field type.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtString;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor cboTime;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor txtFloatingPoint;
        private Infragistics.Win.UltraWinEditors.UltraCurrencyEditor txtCurrency;
        private Infragistics.Win.UltraWinSchedule.UltraCalendarCombo cboDate;
        /// <summary>
        /// Holds the four paging tools keyed cmdFirst, cmdPrevious, cmdNext and cmdLast; ToolClick
        /// routes on these keys, and UpdateToolbar and NavigationBarEnable enable them by the same
        /// keys.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager tbmArchive;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ArchiveRetrieveForm_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ArchiveRetrieveForm_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ArchiveRetrieveForm_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom;

        #region Constructor + Construction and Finalization

        /// <summary>
        /// Only the designer controls are built here; the search panels depend on DocumentType and
        /// are built in OnLoad.
        /// </summary>
        public ArchiveRetrieveForm()
        {
			InitializeComponent();
		}

        /// <summary>
        /// Releases the container's components when disposing, then lets the base form finish.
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
        /// Everything before base.OnLoad depends on DocumentType, so the form cannot load without
        /// it set; the first line reads its name.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The grid layout file is named per document type, so each type keeps its own column
            // layout. For a type named "Invoice" this gives "ArchiveRetrieveForm.Invoice.xml".
            // DocumentType must therefore be set before the form loads.
            gvQueryResult.LayoutFile = "ArchiveRetrieveForm." + DocumentType.DocumentTypeName + ".xml";
            
            // The document component is bound to the current server handle here at load, not in
            // the constructor. The paging actions use it.
            docBC = new DocumentBC(DbQueryViewHelper._hServer);

            // Paging stays off until a search finds matches; ProcessSearchFoundResults enables it.
            NavigationBarEnable(false);

            // This has to run before the title is set and before base.OnLoad. It reads the working
            // document type's fields and builds the search panels that later steps size and read.
            LoadQueryControls();

            UIFactory.Instance.AddForm(this);

            // The title is a localized format string filled in with the type's display name.
            this.Text = string.Format(MessageFactory.GetString("Find_From_Document_Type"), _workingDocumentType.DocumentTypeDisplay);

            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Releases the search handle held for the working document type when the window
            // closes.
            _docTypeBC.FreeSearchHandle(DbQueryViewHelper._hServer, _workingDocumentType);

            base.OnClosed(e);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates and wires the controls: a read-only grid that selects whole rows, a search group
        /// box docked on top, the hidden column editors, the keyed status panels and the paging
        /// toolbar. The tool keys and status panel keys set here are the strings the rest of the
        /// form looks up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton dateButton1 = new Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("tbmArchive");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdFirst");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdPrevious");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdNext");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdLast");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdNext");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdPrevious");
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdFirst");
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cmdLast");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            this.searchPanel = new Infragistics.Win.Misc.UltraPanel();
            this.dsArchive = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.gvQueryResult = new ZALBEREN.CustomControls.UltraGridCustom(this.components);
            this.btnNewSearch = new Infragistics.Win.Misc.UltraButton();
            this.btnFind = new Infragistics.Win.Misc.UltraButton();
            this.gblSearchLayout = new Infragistics.Win.Misc.UltraGridBagLayoutManager(this.components);
            this.gbSearchPanel = new Infragistics.Win.Misc.UltraGroupBox();
            this.txtString = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.cboTime = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            this.txtFloatingPoint = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            this.txtCurrency = new Infragistics.Win.UltraWinEditors.UltraCurrencyEditor();
            this.cboDate = new Infragistics.Win.UltraWinSchedule.UltraCalendarCombo();
            this.sbArchive = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.ArchiveRetrieveForm_Fill_Panel = new System.Windows.Forms.Panel();
            this.inboxControlStyler1 = new Infragistics.Win.AppStyling.Runtime.InboxControlStyler(this.components);
            this.tbmArchive = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.searchPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsArchive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvQueryResult)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gblSearchLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbSearchPanel)).BeginInit();
            this.gbSearchPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFloatingPoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDate)).BeginInit();
            this.ArchiveRetrieveForm_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.inboxControlStyler1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbmArchive)).BeginInit();
            this.SuspendLayout();
            // 
            // searchPanel
            // 
            this.searchPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchPanel.AutoScroll = true;
            this.searchPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.Inset;
            this.searchPanel.Location = new System.Drawing.Point(3, 19);
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.Size = new System.Drawing.Size(818, 168);
            this.searchPanel.TabIndex = 0;
            // 
            // gvQueryResult
            // 
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.gvQueryResult.DisplayLayout.Appearance = appearance1;
            this.gvQueryResult.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridBand1.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            ultraGridBand1.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridBand1.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            this.gvQueryResult.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.gvQueryResult.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.gvQueryResult.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gvQueryResult.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.gvQueryResult.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gvQueryResult.DisplayLayout.GroupByBox.Hidden = true;
            appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance4.BackColor2 = System.Drawing.SystemColors.Control;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gvQueryResult.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
            this.gvQueryResult.DisplayLayout.MaxColScrollRegions = 1;
            this.gvQueryResult.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gvQueryResult.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gvQueryResult.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.gvQueryResult.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.gvQueryResult.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.gvQueryResult.DisplayLayout.Override.AllowMultiCellOperations = Infragistics.Win.UltraWinGrid.AllowMultiCellOperation.None;
            this.gvQueryResult.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.gvQueryResult.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
            this.gvQueryResult.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.gvQueryResult.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.gvQueryResult.DisplayLayout.Override.CellAppearance = appearance8;
            this.gvQueryResult.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.gvQueryResult.DisplayLayout.Override.CellPadding = 0;
            this.gvQueryResult.DisplayLayout.Override.ColumnAutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.VisibleRows;
            this.gvQueryResult.DisplayLayout.Override.FilterUIType = Infragistics.Win.UltraWinGrid.FilterUIType.FilterRow;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.gvQueryResult.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance10.TextHAlignAsString = "Left";
            this.gvQueryResult.DisplayLayout.Override.HeaderAppearance = appearance10;
            this.gvQueryResult.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            appearance11.BorderColor = System.Drawing.Color.Silver;
            this.gvQueryResult.DisplayLayout.Override.RowAppearance = appearance11;
            this.gvQueryResult.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
            this.gvQueryResult.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            this.gvQueryResult.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.gvQueryResult.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gvQueryResult.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
            this.gvQueryResult.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.gvQueryResult.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.gvQueryResult.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.gvQueryResult.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.gvQueryResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvQueryResult.LayoutFile = "";
            this.gvQueryResult.Location = new System.Drawing.Point(0, 194);
            this.gvQueryResult.Name = "gvQueryResult";
            this.gvQueryResult.Size = new System.Drawing.Size(942, 221);
            this.gvQueryResult.TabIndex = 0;
            this.gvQueryResult.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvQueryResult_MouseDown);
            this.gvQueryResult.AfterColPosChanged += new Infragistics.Win.UltraWinGrid.AfterColPosChangedEventHandler(this.gvQueryResult_AfterColPosChanged);
            this.gvQueryResult.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.gvQueryResult_DoubleClickRow);
            this.gvQueryResult.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.gvQueryResult_InitializeRow);
            this.gvQueryResult.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gvQueryResult_KeyPress);
            this.gvQueryResult.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gvQueryResult_InitializeLayout);
            this.gvQueryResult.AfterRowActivate += new System.EventHandler(this.gvQueryResult_AfterRowActivate);
            this.gvQueryResult.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.gvQueryResult_AfterSelectChange);
            // 
            // btnNewSearch
            // 
            this.btnNewSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNewSearch.Location = new System.Drawing.Point(831, 48);
            this.btnNewSearch.Name = "btnNewSearch";
            this.btnNewSearch.Size = new System.Drawing.Size(99, 23);
            this.btnNewSearch.TabIndex = 1;
            this.btnNewSearch.Text = "New Search";
            this.btnNewSearch.Click += new System.EventHandler(this.btnNewSearch_Click);
            // 
            // btnFind
            // 
            this.btnFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFind.Location = new System.Drawing.Point(831, 19);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(99, 23);
            this.btnFind.TabIndex = 0;
            this.btnFind.Text = "Find Now";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // gblSearchLayout
            // 
            this.gblSearchLayout.ContainerControl = this.searchPanel.ClientArea;
            this.gblSearchLayout.ExpandToFitWidth = true;
            this.gblSearchLayout.Margins.Left = 6;
            // 
            // gbSearchPanel
            // 
            this.gbSearchPanel.Controls.Add(this.txtString);
            this.gbSearchPanel.Controls.Add(this.cboTime);
            this.gbSearchPanel.Controls.Add(this.txtFloatingPoint);
            this.gbSearchPanel.Controls.Add(this.txtCurrency);
            this.gbSearchPanel.Controls.Add(this.cboDate);
            this.gbSearchPanel.Controls.Add(this.searchPanel);
            this.gbSearchPanel.Controls.Add(this.btnNewSearch);
            this.gbSearchPanel.Controls.Add(this.btnFind);
            this.gbSearchPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSearchPanel.Location = new System.Drawing.Point(0, 0);
            this.gbSearchPanel.Name = "gbSearchPanel";
            this.gbSearchPanel.Size = new System.Drawing.Size(942, 194);
            this.gbSearchPanel.TabIndex = 3;
            this.gbSearchPanel.Text = "Search Criteria";
            // 
            // txtString
            // 
            this.txtString.Location = new System.Drawing.Point(636, 86);
            this.txtString.Name = "txtString";
            this.txtString.Size = new System.Drawing.Size(100, 21);
            this.txtString.TabIndex = 25;
            this.txtString.Text = "ultraTextEditor1";
            this.txtString.Visible = false;
            // 
            // cboTime
            // 
            this.cboTime.CausesValidation = false;
            this.cboTime.DateTime = new System.DateTime(0L);
            this.cboTime.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
            this.cboTime.Location = new System.Drawing.Point(333, 86);
            this.cboTime.MaskInput = "";
            this.cboTime.Name = "cboTime";
            this.cboTime.PromptChar = ' ';
            this.cboTime.Size = new System.Drawing.Size(83, 21);
            this.cboTime.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            this.cboTime.SpinWrap = true;
            this.cboTime.TabIndex = 24;
            this.cboTime.Value = null;
            this.cboTime.Visible = false;
            // 
            // txtFloatingPoint
            // 
            this.txtFloatingPoint.Location = new System.Drawing.Point(528, 86);
            this.txtFloatingPoint.Name = "txtFloatingPoint";
            this.txtFloatingPoint.Size = new System.Drawing.Size(100, 21);
            this.txtFloatingPoint.TabIndex = 23;
            this.txtFloatingPoint.Visible = false;
            // 
            // txtCurrency
            // 
            this.txtCurrency.AlwaysInEditMode = true;
            this.txtCurrency.Location = new System.Drawing.Point(422, 86);
            this.txtCurrency.MaskInput = "";
            this.txtCurrency.MaxValue = 9999999999999m;
            this.txtCurrency.MinValue = -9999999999999m;
            this.txtCurrency.Name = "txtCurrency";
            this.txtCurrency.Size = new System.Drawing.Size(100, 21);
            this.txtCurrency.TabIndex = 21;
            this.txtCurrency.Visible = false;
            // 
            // cboDate
            // 
            this.cboDate.AllowMonthPopup = false;
            this.cboDate.AutoSelect = false;
            this.cboDate.BackColor = System.Drawing.SystemColors.Window;
            this.cboDate.DateButtons.Add(dateButton1);
            this.cboDate.Location = new System.Drawing.Point(206, 87);
            this.cboDate.Name = "cboDate";
            this.cboDate.NonAutoSizeHeight = 21;
            this.cboDate.NullDateLabel = "";
            this.cboDate.Size = new System.Drawing.Size(121, 21);
            this.cboDate.TabIndex = 22;
            this.cboDate.Visible = false;
            // 
            // sbArchive
            // 
            this.sbArchive.Location = new System.Drawing.Point(0, 415);
            this.sbArchive.Name = "sbArchive";
            ultraStatusPanel1.Key = "status_CurEnv";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel2.Key = "status_TotalMatched";
            ultraStatusPanel2.MinWidth = 100;
            ultraStatusPanel2.Width = 300;
            ultraStatusPanel3.Key = "status_Range";
            ultraStatusPanel3.Width = 300;
            ultraStatusPanel4.Key = "status_BlobId";
            ultraStatusPanel4.Width = 150;
            this.sbArchive.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3,
            ultraStatusPanel4});
            this.sbArchive.Size = new System.Drawing.Size(942, 23);
            this.sbArchive.SizeGripVisible = Infragistics.Win.DefaultableBoolean.False;
            this.sbArchive.TabIndex = 2;
            // 
            // ArchiveRetrieveForm_Fill_Panel
            // 
            this.ArchiveRetrieveForm_Fill_Panel.BackColor = System.Drawing.SystemColors.Control;
            this.ArchiveRetrieveForm_Fill_Panel.Controls.Add(this.gvQueryResult);
            this.ArchiveRetrieveForm_Fill_Panel.Controls.Add(this.gbSearchPanel);
            this.ArchiveRetrieveForm_Fill_Panel.Controls.Add(this.sbArchive);
            this.ArchiveRetrieveForm_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.ArchiveRetrieveForm_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ArchiveRetrieveForm_Fill_Panel.Location = new System.Drawing.Point(0, 43);
            this.ArchiveRetrieveForm_Fill_Panel.Name = "ArchiveRetrieveForm_Fill_Panel";
            this.ArchiveRetrieveForm_Fill_Panel.Size = new System.Drawing.Size(942, 438);
            this.inboxControlStyler1.SetStyleSettings(this.ArchiveRetrieveForm_Fill_Panel, new Infragistics.Win.AppStyling.Runtime.InboxControlStyleSettings("", Infragistics.Win.DefaultableBoolean.Default));
            this.ArchiveRetrieveForm_Fill_Panel.TabIndex = 1;
            // 
            // tbmArchive
            // 
            this.tbmArchive.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.False;
            this.tbmArchive.DesignerFlags = 1;
            this.tbmArchive.DockWithinContainer = this;
            this.tbmArchive.DockWithinContainerBaseType = typeof(BaseForm);
            this.tbmArchive.LockToolbars = true;
            this.tbmArchive.Office2007UICompatibility = false;
            this.tbmArchive.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.tbmArchive.ShowFullMenusDelay = 500;
            this.tbmArchive.ShowQuickCustomizeButton = false;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4});
            ultraToolbar1.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar1.Text = "tbmArchive";
            this.tbmArchive.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            appearance13.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Move_Next__Arrow__Blue24;
            buttonTool5.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
            buttonTool5.SharedPropsInternal.Caption = "&Next Page";
            appearance14.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Move_Previous__Arrow__Blue24;
            buttonTool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
            buttonTool6.SharedPropsInternal.Caption = "cmdPrevious";
            appearance15.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.first24;
            buttonTool7.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
            buttonTool7.SharedPropsInternal.Caption = "First";
            appearance16.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.last24;
            buttonTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance16;
            buttonTool8.SharedPropsInternal.Caption = "Last";
            this.tbmArchive.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool5,
            buttonTool6,
            buttonTool7,
            buttonTool8});
            this.tbmArchive.UseLargeImagesOnToolbar = true;
            this.tbmArchive.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.tbmArchive_ToolClick);
            // 
            // _ArchiveRetrieveForm_Toolbars_Dock_Area_Left
            // 
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 43);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.Name = "_ArchiveRetrieveForm_Toolbars_Dock_Area_Left";
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 438);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.tbmArchive;
            // 
            // _ArchiveRetrieveForm_Toolbars_Dock_Area_Right
            // 
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(942, 43);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.Name = "_ArchiveRetrieveForm_Toolbars_Dock_Area_Right";
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 438);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.tbmArchive;
            // 
            // _ArchiveRetrieveForm_Toolbars_Dock_Area_Top
            // 
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.Name = "_ArchiveRetrieveForm_Toolbars_Dock_Area_Top";
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(942, 43);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.tbmArchive;
            // 
            // _ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom
            // 
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 481);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.Name = "_ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom";
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(942, 0);
            this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.tbmArchive;
            // 
            // ArchiveRetrieveForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(942, 481);
            this.Controls.Add(this.ArchiveRetrieveForm_Fill_Panel);
            this.Controls.Add(this._ArchiveRetrieveForm_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._ArchiveRetrieveForm_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._ArchiveRetrieveForm_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._ArchiveRetrieveForm_Toolbars_Dock_Area_Bottom);
            this.KeyPreview = true;
            this.Name = "ArchiveRetrieveForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.inboxControlStyler1.SetStyleSettings(this, new Infragistics.Win.AppStyling.Runtime.InboxControlStyleSettings("", Infragistics.Win.DefaultableBoolean.Default));
            this.Text = "Archive Retrieve";
            this.SizeChanged += new System.EventHandler(this.ArchiveRetrieveForm_SizeChanged);
            this.Shown += new System.EventHandler(this.ArchiveRetrieveForm_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ArchiveRetrieveForm_KeyUp);
            this.searchPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dsArchive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvQueryResult)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gblSearchLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbSearchPanel)).EndInit();
            this.gbSearchPanel.ResumeLayout(false);
            this.gbSearchPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFloatingPoint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDate)).EndInit();
            this.ArchiveRetrieveForm_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.inboxControlStyler1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbmArchive)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Current document; row selection and activation also set it. Setting it directly does not
        /// update the status bar.
        /// </summary>
        public Document SelectedDocument
        {
            get { return _selectedDocument; }
            set { _selectedDocument = value; }
        }

        /// <summary>
        /// Must be set before the form loads. The form changes it in place and through the ref
        /// search and paging calls.
        /// </summary>
        public DocumentType DocumentType
        {
            get { return _workingDocumentType; }
            set { _workingDocumentType = value; }
        }

        /// <summary>
        /// Only read while the search panels are built during load.
        /// </summary>
        public bool SearchForLink
        {
            get { return _isLinkSearch; }
            set { _isLinkSearch = value; }
        }

        #endregion

        #region Setup Search Area

        /// <summary>
        /// Redraws the grid, status bar and paging tools from the current DocumentsQuery. It is
        /// called after a search, after each paging action and after a reset.
        /// </summary>
        public void SetDisplayInitialSearch()
        {
            // While this flag is set, AfterColPosChanged does not save the grid layout. Rebuilding
            // columns and rows can move columns, and those moves should not be stored as user
            // choices.
            m_isLoadingData = true;
 
            // Rows are emptied first, so a result with no matches leaves no rows from the previous
            // page.
            dsArchive.Rows.SetCount(0);

            if (_workingDocumentType.DocumentsQuery.DocumentMatched > 0)
            {
                // MakeColumns returns at once when columns already exist, so only the first page
                // after a reset builds them.
                MakeColumns();
                PopulateViewData();

                sbArchive.Panels["status_TotalMatched"].Text = string.Format(MessageFactory.GetString("Total_document_matched"), _workingDocumentType.DocumentsQuery.DocumentMatched);
                // CurrentRangeStart is zero-based but shown one-based. Start 0 with end 50
                // displays as 1 to 50.
                sbArchive.Panels["status_Range"].Text = string.Format(MessageFactory.GetString("Document_Display_Range"), (_workingDocumentType.DocumentsQuery.CurrentRangeStart + 1), _workingDocumentType.DocumentsQuery.CurrentRangeEnd);
            }
            else
            {
                // Clearing the columns makes the next successful search rebuild them from the
                // field list.
                dsArchive.Band.Columns.Clear();

                sbArchive.Panels["status_TotalMatched"].Text = string.Format(MessageFactory.GetString("Total_document_matched"), _workingDocumentType.DocumentsQuery.DocumentMatched);
                // With no matches the range is shown unshifted, so a reset query displays 0 to 0.
                sbArchive.Panels["status_Range"].Text = string.Format(MessageFactory.GetString("Document_Display_Range"), _workingDocumentType.DocumentsQuery.CurrentRangeStart, _workingDocumentType.DocumentsQuery.CurrentRangeEnd);
            }

            m_isLoadingData = false;
            // Runs last so the tools reflect the range just displayed.
            UpdateToolbar();
        }

        /// <summary>
        /// Enables each paging tool from where the current page sits within the matched set.
        /// </summary>
        private void UpdateToolbar()
        {
            // Update Toolbar
            this.tbmArchive.Tools["cmdFirst"].SharedProps.Enabled = !(_workingDocumentType.DocumentsQuery.CurrentRangeStart == 0);
            // First and Previous are both disabled on the first page (start 0).
            this.tbmArchive.Tools["cmdPrevious"].SharedProps.Enabled = !(_workingDocumentType.DocumentsQuery.CurrentRangeStart == 0);
            // Next stays enabled while another full page can begin. With 120 matched and a range
            // of 50, it is enabled at start 0 and 50. At start 100 it is disabled.
            this.tbmArchive.Tools["cmdNext"].SharedProps.Enabled = (_workingDocumentType.DocumentsQuery.CurrentRangeStart < _workingDocumentType.DocumentsQuery.DocumentMatched-_workingDocumentType.DocumentsQuery.DocumentRange);
            // Last is disabled only when the current page already ends at the final match.
            this.tbmArchive.Tools["cmdLast"].SharedProps.Enabled = !(_workingDocumentType.DocumentsQuery.CurrentRangeEnd == _workingDocumentType.DocumentsQuery.DocumentMatched );
        }

        /// <summary>
        /// Builds one search panel per field and lays the panels out column by column, rowCount
        /// panels per column, where rowCount comes from a server setting. With rowCount 3, fields 0
        /// to 2 fill column 0 and field 3 starts column 1. Hidden fields get a panel but are not
        /// placed.
        /// </summary>
        private void LoadQueryControls()
        {
            int fieldCount = _workingDocumentType.Fields.Count;
            // Rows per layout column come from a server-side setting.
            int rowCount = new ServerBC().ArchiveRetrieveMaxRows();

            // Kept so ArchiveRetrieveForm_SizeChanged can redo the label grouping.
            _rowcount = rowCount;

            // Column and row of the next free layout slot, filled column by column.
            int index_x = 0;
            int index_y = 0;

            for (int i = 0; i < fieldCount; i++)
            {
                // Every field gets a panel and an Enter handler, but hidden non-FTS panels are
                // never added to the search panel, so they are never read back.
                SearchFieldPanel panel = new SearchFieldPanel(_workingDocumentType.Fields[i]);
                panel.EnterKeyPressed += new OnEnterKeyPressed(panel_EnterKeyPressed);

                Infragistics.Win.Layout.GridBagConstraint gbc = new Infragistics.Win.Layout.GridBagConstraint();
                // The 25-pixel right padding keeps neighbouring layout columns apart.
                panel.Padding = new Padding(2, 0, 25, 0);

                if (i < fieldCount)
                {
                    // FTS is skipped here and placed by the separate branch below, which does not
                    // advance the slot.
                    if (!_workingDocumentType.Fields[i].IsHidden && _workingDocumentType.Fields[i].FieldName != "FTS")
                    {
                        panel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        gbc.OriginX = index_x;
                        gbc.OriginY = index_y;
                        
                        // Reaching the last row wraps to the top of the next column.
                        if (index_y == rowCount - 1)
                        {
                            index_y = 0;
                            index_x++;
                        }
                        else
                        {
                            index_y++;
                        }

                        // The constraint is set before the panel is added, so the layout manager
                        // places it straight into its slot.
                        this.gblSearchLayout.SetGridBagConstraint(panel, gbc);

                        searchPanel.ClientArea.Controls.Add(panel);
                    }
                }

                // The FTS panel goes into the current free slot without advancing the position, so
                // the next visible field shares that slot.
                if (_workingDocumentType.Fields[i].FieldName == "FTS")
                {
                    panel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    gbc.OriginX = index_x;
                    gbc.OriginY = index_y;

                    this.gblSearchLayout.SetGridBagConstraint(panel, gbc);
                    searchPanel.ClientArea.Controls.Add(panel);
                }

                // For a link search, the panel is pre-filled with the field's stored query value
                // and operation. The operation is found by the data value matching QueryType.
                if (_workingDocumentType.Fields[i].ToQuery && SearchForLink)
                {
                    // Pre-fills the value stored on the field before any user input.
                    panel.SearchValue = _workingDocumentType.Fields[i].Query;
                    UltraComboEditor ucb = panel.SearchOperationsControl;
                    Infragistics.Win.ValueListItem vli = ucb.Items.ValueList.FindByDataValue(_workingDocumentType.Fields[i].QueryType);
                    ucb.SelectedIndex = ucb.Items.IndexOf(vli);
                }
            }

            // Runs after all panels are added, because it groups labels by their position in the
            // Controls collection.
            PerformSearchPanelAutoLabelResize(rowCount);
            // The group box grows by 33 pixels per row plus 50 for the frame and buttons. With
            // rowCount 4 this is 182. The minimum form height keeps 250 more for the grid, which
            // gives 432.
            gbSearchPanel.Height = rowCount * 33 + 50;
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, gbSearchPanel.Height+250);
        }

        /// <summary>
        /// Enter in any search field runs the same steps as Find Now.
        /// </summary>
        private void panel_EnterKeyPressed()
        {
            RetrieveDialogSearchData();
            ProcessSearchFoundResults(DbQueryViewHelper._hServer);
        }

        /// <summary>
        /// Gives every label in one layout column the width of the widest label in that column,
        /// plus 5. Groups are taken as consecutive runs of rowCount controls, so this relies on the
        /// panels being added in the same column-major order LoadQueryControls uses.
        /// </summary>
        private void PerformSearchPanelAutoLabelResize(int rowCount)
        {
            // Holds one maximum label width per layout column, indexed by labelCounter.
            ArrayList labelWidth = new ArrayList();
            int labelCounter = 0;

            for (int i = 0; i < searchPanel.ClientArea.Controls.Count; i++)
            {
                SearchFieldPanel panel = searchPanel.ClientArea.Controls[i] as SearchFieldPanel;
                if (panel != null)
                {
                    UltraLabel ul = panel.FieldLabel;
                    // The first control starts group 0 with its own width.
                    if (i == 0)
                    {
                        labelWidth.Add(ul.PreferredSize.Width);
                    }
                    // Every rowCount-th control opens a new group. With rowCount 3, controls 0 to
                    // 2 form group 0 and 3 to 5 form group 1.
                    if (i != 0 && i % rowCount == 0)
                    {
                        labelCounter++;
                        labelWidth.Add(ul.PreferredSize.Width);
                    }
                    // Keeps the largest preferred width seen in the current group.
                    if (ul.PreferredSize.Width > Convert.ToInt32(labelWidth[labelCounter]))
                    {
                        labelWidth[labelCounter] = ul.PreferredSize.Width;
                    }
                    // Natural (preferred) widths are measured, so a later pass does not grow the
                    // fixed widths set in the second pass. With AutoSize off those widths stick.
                    ul.AutoSize = false;
                }
            }

            // The second pass rebuilds the group index the same way and applies the group maximum
            // plus 5. Widths 60, 80 and 70 in one column all become 85.
            labelCounter = 0;
            for (int i = 0; i < searchPanel.ClientArea.Controls.Count; i++)
            {
                SearchFieldPanel panel = searchPanel.ClientArea.Controls[i] as SearchFieldPanel;
                if (panel != null)
                {
                    if (i != 0 && i % rowCount == 0)
                    {
                        labelCounter++;
                    }
                    panel.FieldLabel.Width = Convert.ToInt32(labelWidth[labelCounter]) + 5;
                }
            }
        }

        /// <summary>
        /// Copies each panel's entry back into the working document type's fields. A non-empty
        /// value marks the field for querying. An empty value clears the query and resets QueryType
        /// to 0.
        /// </summary>
        public void RetrieveDialogSearchData()
        {
            Field fieldDisplay = null;

            // Only panels placed in the search panel are read, so hidden fields keep whatever
            // query state they already had.
            for (int i = 0; i < searchPanel.ClientArea.Controls.Count; i++)
            {
                SearchFieldPanel panel = searchPanel.ClientArea.Controls[i] as SearchFieldPanel;
                if (panel != null)
                {
                    // The field is looked up by name in the working type's Fields, so the entry is
                    // written to the working type rather than to the panel's own field object.
                    fieldDisplay = panel.FieldInfo;
                    if (!string.IsNullOrEmpty(panel.SearchValue))
                    {
                        if (fieldDisplay.FieldName == "FTS")
                        {
                            // Full-text search has no operation choice, so its QueryType is always
                            // 0.
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].ToQuery = true;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].QueryType = 0;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].Query = panel.SearchValue;
                            this._workingDocumentType.FTSField = this._workingDocumentType.Fields[fieldDisplay.FieldName];
                        }
                        else
                        {
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].ToQuery = true;
                            // The operation is the integer key of the selected operations item.
                            // This assumes an item is selected.
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].QueryType = ((KeyValuePair<int, string>)panel.SearchOperationsControl.SelectedItem.ListObject).Key;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].Query = panel.SearchValue;
                        }
                    }
                    else
                    {
                        if (fieldDisplay.FieldName == "FTS")
                        {
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].ToQuery = false;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].QueryType = 0;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].Query = string.Empty;
                            // Clearing the FTS entry also drops the document type's FTS field
                            // reference.
                            this._workingDocumentType.FTSField = null;
                        }
                        else
                        {
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].ToQuery = false;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].QueryType = 0;
                            this._workingDocumentType.Fields[fieldDisplay.FieldName].Query = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the search. If it fails or matches nothing, the query state and grid are reset and
        /// paging is disabled. If exactly one document comes back, the viewer opens at once, unless
        /// the AutoDisplayViewer setting turns this off (its default is true). Errors are shown as
        /// a warning, and the saved grid layout is reloaded in every case.
        /// </summary>
        public void ProcessSearchFoundResults(int server)
        {
            // Becomes false if the search call reports failure or if it matches nothing; both
            // cases take the same reset path.
            bool processSuccess = true;
            
            try
            {
                // The search may replace _workingDocumentType through the ref parameter, so later
                // lines read the returned instance.
                if (!DbQueryViewHelper.ProcessSearch(server, ref _workingDocumentType))
                {
                    processSuccess = false;
                }

                if (_workingDocumentType.DocumentsQuery.DocumentMatched <= 0)
                {
                    processSuccess = false;
                }

                if (processSuccess)
                {
                    // Enabling all tools comes first; SetDisplayInitialSearch then calls
                    // UpdateToolbar, which narrows each tool to the current range.
                    NavigationBarEnable(true);
                    SetDisplayInitialSearch();

                    // Count is the number of documents on the current page, so this opens the
                    // viewer when that page holds exactly one document.
                    if (_workingDocumentType.DocumentsQuery.Count == 1)
                    {
                        // This result is read from the custom setting with a default of true.
                        bool AutoDisplay = Convert.ToBoolean(_serverBC.GetCustomSetting(null, "Display", "AutoDisplayViewer", true));

                        if (AutoDisplay)
                        {
                            // The viewer refreshes this screen after a save.
                            DbQueryViewHelper.retrieveForm = this;
                            DbQueryViewHelper.ViewSelectedDocument(DbQueryViewHelper._hServer, _workingDocumentType, _workingDocumentType.DocumentsQuery[0]); 
                        }
                    }
                }
                else
                {
                    // ResetDocumentQuery zeroes the range and match count. SetDisplayInitialSearch
                    // then shows 0 to 0. NavigationBarEnable(false) runs after UpdateToolbar, so
                    // all four tools end up disabled.
                    ResetDocumentQuery();
                    SetDisplayInitialSearch();
                    NavigationBarEnable(false);
                }

                // Filtering is re-decided after every search, because it depends on the new match
                // count.
                ConfigureFiltering();
            }
            catch (Exception ex)
            {
                // Exceptions raised while searching or filling the grid, such as a date that fails
                // to parse, are shown as a warning instead of propagating.
                MessageBoxEx.ShowWarningMessage(ex.Message);
            }

            // Reloading after the rebuild applies the saved column order and widths to the freshly
            // created columns; this runs even after an exception.
            gvQueryResult.LoadLayout();
        }

        /// <summary>
        /// Sets all four paging tools to the same state, unlike UpdateToolbar, which decides each
        /// one separately.
        /// </summary>
        private void NavigationBarEnable(bool bValue)
        {
            // Update Toolbar
            this.tbmArchive.Tools["cmdPrevious"].SharedProps.Enabled = bValue;
            this.tbmArchive.Tools["cmdNext"].SharedProps.Enabled = bValue;
            this.tbmArchive.Tools["cmdFirst"].SharedProps.Enabled = bValue;
            this.tbmArchive.Tools["cmdLast"].SharedProps.Enabled = bValue;
        }

        /// <summary>
        /// Grid row filtering is offered only when there are matches, extended results are
        /// permitted, a row limit is set (not -1) and the match count does not exceed that limit.
        /// </summary>
        private void ConfigureFiltering()
        {
            // With MaximumRows 500, 300 matches allow filtering and 800 matches do not. A
            // MaximumRows of -1 or no extended-result permission always turns filtering off.
            if (_workingDocumentType.DocumentsQuery.DocumentMatched > 0 && ConstantData.PermitExtendedResult && 
                                ConstantData.MaximumRows != -1)
            {
                if (_workingDocumentType.DocumentsQuery.DocumentMatched > ConstantData.MaximumRows)
                {
                    gvQueryResult.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
                }
                else
                {
                    gvQueryResult.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
                }
            }
            else
            {
                gvQueryResult.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            }
        }

        /// <summary>
        /// Clearing the data source columns makes the next MakeColumns call rebuild them from the
        /// field list.
        /// </summary>
        private void ResetDocumentQuery()
        {
            // Empties the document list. Zeroing the range then makes UpdateToolbar disable First
            // and Previous.
            _workingDocumentType.DocumentsQuery.Clear();

            _workingDocumentType.DocumentsQuery.CurrentRangeStart = 0;
            _workingDocumentType.DocumentsQuery.CurrentRangeEnd = 0;
            _workingDocumentType.DocumentsQuery.DocumentMatched = 0;
            _selectedDocument = null;
            // _selectedDocument is cleared first, so this blanks the blob id panel.
            SetActiveRowInfo();

            dsArchive.Band.Columns.Clear();
        }

        /// <summary>
        /// Builds the data-source columns, typed by MapFieldToType, and the matching grid columns,
        /// with an editor and style chosen by field type code. Both are keyed by FieldName, which
        /// is how PopulateViewData finds a value's column.
        /// </summary>
        private void MakeColumns()
        {          
            UltraGridColumn newColumn = null;

            // Columns are built only once until ResetDocumentQuery clears them. Paging reuses the
            // existing set.
            if (dsArchive.Band.Columns.Count > 0)
            {
                return;
            }

            foreach (Field field in _workingDocumentType.Fields)
            {
                if (!field.IsHidden && field.FieldName != "FTS")
                {
                    // The data type set here is what PopulateViewData checks to decide whether a
                    // value must be parsed as a date.
                    dsArchive.Band.Columns.Add(field.FieldName).DataType = DbQueryViewHelper.MapFieldToType(field.FieldType);

                    // A grid column can already exist, for example from a loaded layout. In that
                    // case only its caption is refreshed, so the saved layout is kept.
                    if (!gvQueryResult.DisplayLayout.Bands[0].Columns.Exists(field.FieldName))
                    {
                        newColumn = gvQueryResult.DisplayLayout.Bands[0].Columns.Add(field.FieldName, field.FieldDisplayName);
                        // This editor is used only for the decimal column type.
                        Infragistics.Win.EditorWithMask maskedDecimal = new Infragistics.Win.EditorWithMask();

                        // Editor choice: the date code gets cboDate, the time code cboTime,
                        // decimal the currency editor with a decimal mask editor, number a Double
                        // numeric style, the long, float, double and big-int codes an Integer
                        // numeric style, and anything else a plain text edit.
                        if (field.FieldType.Equals(FIELD_TYPE_DATE))
                        {
                            newColumn.EditorControl = this.cboDate;
                        }
                        else if (field.FieldType.Equals(FIELD_TYPE_TIME))
                        {
                            newColumn.EditorControl = this.cboTime;
                        }
                        else if (field.FieldType.Equals(FIELD_TYPE_DECIMAL))
                        {
                            newColumn.EditorControl = this.txtCurrency;
                            newColumn.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
                            maskedDecimal.ExpectedType = typeof(decimal);
                            newColumn.Editor = maskedDecimal;
                        }
                        else if (field.FieldType.Equals(FIELD_TYPE_NUMBER))
                        {
                            newColumn.EditorControl = this.txtFloatingPoint;
                            newColumn.Style = ColumnStyle.Double;
                            newColumn.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
                        }
                        else if (field.FieldType.Equals(FIELD_TYPE_LONG) || 
                                    field.FieldType.Equals(FIELD_TYPE_FLOAT) ||
                                    field.FieldType.Equals(FIELD_TYPE_DOUBLE) ||
                                    field.FieldType.Equals(FIELD_TYPE_BIG_INT))
                        {
                            newColumn.EditorControl = this.txtFloatingPoint;
                            newColumn.Style = ColumnStyle.Integer;
                            newColumn.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.IncludeLiterals;
                        }
                        else
                        {
                            newColumn.EditorControl = this.txtString;
                            newColumn.Style = ColumnStyle.Edit;
                        }
                        
                        // A space prompt character leaves empty mask positions blank in the cells.
                        newColumn.PromptChar = ' ';
                    }
                    else
                    {
                        gvQueryResult.DisplayLayout.Bands[0].Columns[field.FieldName].Header.Caption = field.FieldDisplayName;
                    }

                    // Numeric field types are right-aligned whether the column was just created or
                    // already existed.
                    if (DbQueryViewHelper.IsNumericType(field.FieldType))
                    {
                        gvQueryResult.DisplayLayout.Bands[0].Columns[field.FieldName].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    }
                }
            }
        }

        /// <summary>
        /// Fills one data-source row per document on the current page, then binds the grid to the
        /// data source.
        /// </summary>
        private void PopulateViewData()
        {
            // Removes the previous page's rows before the new ones are added.
            dsArchive.Rows.Clear();
            Infragistics.Win.UltraWinDataSource.UltraDataRow row;

            foreach (Document document in _workingDocumentType.DocumentsQuery)
            {
                row = dsArchive.Rows.Add();
                // The row's Tag carries the source document. Selection, activation and the viewer
                // read it from there.
                row.Tag = document;
                
                foreach (FieldValue fieldvalue in document.FieldValues)
                {
                    // BLOB and FTS values are never shown. Values for fields without a column,
                    // such as hidden fields, are skipped.
                    if (fieldvalue.FieldName != "BLOB" && fieldvalue.FieldName != "FTS" && row.Band.Columns.Exists(fieldvalue.FieldName))
                    {
                        if (row.Band.Columns[fieldvalue.FieldName].DataType == typeof(System.DateTime) && fieldvalue.Value != string.Empty)
                        {
                            // Date text is parsed with en-GB rules, day first. "03/04/2020"
                            // becomes 3 April 2020. Text that does not parse throws; an empty
                            // date stays empty.
                            DateTime cellDateTime = DateTime.Parse(fieldvalue.Value, new System.Globalization.CultureInfo("en-GB"));
                            row.SetCellValue(fieldvalue.FieldName, cellDateTime);
                        }
                        else
                        {
                            row.SetCellValue(fieldvalue.FieldName, fieldvalue.Value);   
                        }
                    }
                }
            }

            // Binding happens only after every row is filled.
            gvQueryResult.DataSource = dsArchive;
        }

        /// <summary>
        /// Returns the documents of the selected rows. When nothing is selected, it falls back to
        /// the active row.
        /// </summary>
        private List<Document> GetSelectedDocuments()
        {
            // Collects the documents of the selected rows; rows whose Tag is not a Document are
            // skipped.
            List<Document> documentItems = new List<Document>();
            Document document = null;

            foreach (UltraGridRow row in this.gvQueryResult.Selected.Rows)
            {
                document = (row.ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow).Tag as Document;
                if (document != null)
                {
                    documentItems.Add(document);
                }
            }

            // Falls back to the active row only when it exists and is not itself selected.
            if (documentItems.Count == 0 && gvQueryResult.ActiveRow != null && !gvQueryResult.ActiveRow.Selected)
            {
                document = (gvQueryResult.ActiveRow.ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow).Tag as Document;
                documentItems.Add(document);
            }

            return documentItems;
        }

        #region UI Events
        
        /// <summary>
        /// The entries must be copied into the fields before the search runs, because the search
        /// reads the query from those fields.
        /// </summary>
        private void btnFind_Click(object sender, System.EventArgs e)
        {
            RetrieveDialogSearchData();
            ProcessSearchFoundResults(DbQueryViewHelper._hServer);
        }

        /// <summary>
        /// Saves the layout first, so the current column arrangement survives the column clear in
        /// ResetDocumentQuery. The fields in the working type keep their old queries until the next
        /// Find copies the cleared entries back.
        /// </summary>
        private void btnNewSearch_Click(object sender, System.EventArgs e)
        {
            gvQueryResult.SaveLayout();

            for (int i = 0; i < searchPanel.ClientArea.Controls.Count; i++)
            {
                SearchFieldPanel panel = searchPanel.ClientArea.Controls[i] as SearchFieldPanel;
                panel.SearchValue = string.Empty;

                if (panel.SearchOperationsControl != null)
                {
                    // Each operation list goes back to its first item.
                    panel.SearchOperationsControl.SelectedIndex = 0;
                }
            }

            ResetDocumentQuery();
            SetDisplayInitialSearch();
            ConfigureFiltering();
        }

        /// <summary>
        /// A right-click on a data row replaces a single selection with the clicked row, or selects
        /// the row when nothing is selected. A multi-row selection is left as it is.
        /// </summary>
        private void gvQueryResult_MouseDown(object sender, MouseEventArgs e)
        {
            // Stays null unless the right button was pressed, so every other button does nothing
            // here.
            Infragistics.Win.UIElement ele = null;

            if (e.Button == MouseButtons.Right)
            {
                ele = (gvQueryResult.DisplayLayout.UIElement).ElementFromPoint(new Point(e.X, e.Y));
            }

            if (ele != null)
            {
                // Resolves the element under the pointer to its row. Headers and empty space give
                // no data row and are ignored.
                UltraGridRow row = ele.GetContext(typeof(UltraGridRow)) as UltraGridRow;

                if (row != null && row.IsDataRow)
                {
                    // One selected row is replaced by the clicked row. No selection means the
                    // clicked row is added.
                    if (gvQueryResult.Selected.Rows.Count == 1)
                    {
                        gvQueryResult.Selected.Rows.Clear();
                        row.Selected = true;
                        row.Activate();
                    }
                    else if (gvQueryResult.Selected.Rows.Count == 0)
                    {
                        gvQueryResult.Selected.Rows.Add(row);
                        row.Selected = true;
                        row.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Opens whatever _selectedDocument the selection and activation events last set.
        /// </summary>
        private void gvQueryResult_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
        {
            ViewSelectedDocument();
        }

        /// <summary>
        /// With several rows selected, the first selected row becomes the current document.
        /// </summary>
        private void gvQueryResult_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            // Cleared first, so a selection with no rows leaves no current document.
            _selectedDocument = null;

            if (gvQueryResult.Selected.Rows.Count > 0)
            {
               _selectedDocument = (gvQueryResult.Selected.Rows[0].ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow).Tag as Document;
                SetActiveRowInfo();
            }
        }

        /// <summary>
        /// Activation also sets the current document, so moving with the keyboard updates it as
        /// well as clicking does.
        /// </summary>
        private void gvQueryResult_AfterRowActivate(object sender, EventArgs e)
        {
            // Rows with no bound data object are ignored.
            if (gvQueryResult.ActiveRow.ListObject == null)
            {
                return;
            }

            _selectedDocument = (gvQueryResult.ActiveRow.ListObject as Infragistics.Win.UltraWinDataSource.UltraDataRow).Tag as Document;
            SetActiveRowInfo();
        }

        /// <summary>
        /// Opens the current document in a modal DisplayForm and passes this form along as
        /// RetrieveForm. The form is disposed explicitly, because a form shown with ShowDialog is
        /// not disposed when it closes.
        /// </summary>
        private void ViewSelectedDocument()
        {
            // Nothing opens when no document is current.
            if (_selectedDocument == null)
            {
                return;
            }
            DisplayForm displayForm = new DisplayForm();

            displayForm.SelectedDocument = _selectedDocument;
            displayForm.SelectedDocumentType = _workingDocumentType;
            displayForm.RetrieveForm = this; 

            displayForm.LoadDocumentSelected();
            displayForm.ShowDialog();
            displayForm.Dispose();
        }

        /// <summary>
        /// Shows the current document's HBlob, or clears the panel when there is none.
        /// </summary>
        private void SetActiveRowInfo()
        {
            if (_selectedDocument != null)
            {
                sbArchive.Panels["status_BlobId"].Text = "BLOBID:" + _selectedDocument.HBlob;
            }
            else
            {
                sbArchive.Panels["status_BlobId"].Text = string.Empty;
            }
        }

        /// <summary>
        /// Enter opens the viewer for the current document. Escape (27) closes the window.
        /// </summary>
        private void gvQueryResult_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A carriage return is the Enter key.
            if (e.KeyChar == '\r')
            {
                ViewSelectedDocument();
            }
            else if (e.KeyChar == (char)Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Resizing re-lays out the search panels, so label widths are re-applied.
        /// </summary>
        private void ArchiveRetrieveForm_SizeChanged(object sender, EventArgs e)
        {
            // Uses the row count saved at load, so the label groups match the panel placement.
            PerformSearchPanelAutoLabelResize(_rowcount);
        }

        #endregion

        #region UltraGrid Event

        /// <summary>
        /// Each column of the first band gets a minimum width of 50 when the grid layout is
        /// initialized.
        /// </summary>
        private void gvQueryResult_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            foreach (UltraGridColumn col in e.Layout.Bands[0].Columns)
                col.MinWidth = 50;
        }

        private void gvQueryResult_InitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
        {

        }

        #endregion

        #endregion

        #region override Load/Save Form State
        /// <summary>
        /// Position and size are stored only in the Normal state, so maximized or minimized bounds
        /// never overwrite the restored ones. The window state itself is always stored.
        /// </summary>
        protected override void SaveFormState()
        {
            // The grid layout is saved together with the window state.
            this.gvQueryResult.SaveLayout();
            if (this.WindowState == FormWindowState.Normal)
            {
                V1Common.RegEdit.SaveSetting(REG_KEY, "Left", this.Left);
                V1Common.RegEdit.SaveSetting(REG_KEY, "Top", this.Top);
                V1Common.RegEdit.SaveSetting(REG_KEY, "Width", this.Width);
                V1Common.RegEdit.SaveSetting(REG_KEY, "Height", this.Height);
            }
            // Stored as an integer, and LoadFormState casts it back to FormWindowState.
            V1Common.RegEdit.SaveSetting(REG_KEY, "State", (int)this.WindowState);
        }

        /// <summary>
        /// Each value falls back to its default when no stored setting exists. The default size is
        /// 958 by 517 at 200, 150.
        /// </summary>
        protected override void LoadFormState()
        {
            // The bounds are set before the state, so a window saved as maximized still restores
            // to its last Normal bounds.
            this.Left = V1Common.RegEdit.GetSetting(REG_KEY, "Left", 200);
            this.Top = V1Common.RegEdit.GetSetting(REG_KEY, "Top", 150);
            this.Width = V1Common.RegEdit.GetSetting(REG_KEY, "Width", 958);
            this.Height = V1Common.RegEdit.GetSetting(REG_KEY, "Height", 517);
            this.WindowState = (FormWindowState)(V1Common.RegEdit.GetSetting(REG_KEY, "State", (int)FormWindowState.Normal));
        }
        #endregion

        /// <summary>
        /// Saves the layout as soon as the user changes a column's position, except while
        /// SetDisplayInitialSearch rebuilds the grid.
        /// </summary>
        private void gvQueryResult_AfterColPosChanged(object sender, Infragistics.Win.UltraWinGrid.AfterColPosChangedEventArgs e)
        {
            // BUG13168- layout does not save in archive retrieve...
            if (!m_isLoadingData)
            {
                this.gvQueryResult.SaveLayout();
            }
        }

        #region Navigation Actions
        private void tbmArchive_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // Routes by tool key; any other key is ignored.
            switch (e.Tool.Key)
            {
                case "cmdNext":
                    this.NextRangeSearch();
                    break;

                case "cmdPrevious":
                    this.PreviousRangeSearch();
                    break;

                case "cmdFirst":
                    this.FirstRangeSearch();
                    break;

                case "cmdLast":
                    this.LastRangeSearch();
                    break;
            }
        }

        /// <summary>
        /// Each paging action moves the query range. The display is refreshed only when the new
        /// page holds documents.
        /// </summary>
        private void LastRangeSearch()
        {
            // docBC exists only after OnLoad, and these tools stay disabled until a search finds
            // matches.
            this.docBC.LastRangeSearch(ref this._workingDocumentType);

            if (this._workingDocumentType.DocumentsQuery.Count > 0)
            {
                this.SetDisplayInitialSearch();
            }
        }

        private void FirstRangeSearch()
        {
            this.docBC.FirstRangeSearch(ref this._workingDocumentType);

            if (this._workingDocumentType.DocumentsQuery.Count > 0)
            {
                this.SetDisplayInitialSearch();
            }
        }

        private void PreviousRangeSearch()
        {
            this.docBC.PreviousRangeSearch(ref this._workingDocumentType);

            if (this._workingDocumentType.DocumentsQuery.Count > 0)
            {
                this.SetDisplayInitialSearch();
            }	
        }

        private void NextRangeSearch()
        {
            this.docBC.NextRangeSearch(ref this._workingDocumentType);

            if (this._workingDocumentType.DocumentsQuery.Count > 0)
            {
                this.SetDisplayInitialSearch();
            }
        }
        #endregion

        /// <summary>
        /// KeyPreview is on, so F1 reaches the form whichever child control has focus.
        /// </summary>
        private void ArchiveRetrieveForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                // Opens help topic "12", passing the key name "F1".
                V1Common.HelpFile.GetHelp(this, "12", "", e.KeyCode.ToString());
                // Marks the key as handled so it is not processed further.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Environment text for the status bar. It is shown once, when the form is first displayed,
        /// so it must be set before the form is shown.
        /// </summary>
        public string m_runningEvn;
        private void ArchiveRetrieveForm_Shown(object sender, EventArgs e)
        {
            this.sbArchive.Panels["status_CurEnv"].Text = this.m_runningEvn;
        }
    }
}
