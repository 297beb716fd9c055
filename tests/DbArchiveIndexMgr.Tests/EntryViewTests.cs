/*
 * Drives the entry view through the whole program. OnEntry starts it, opens a type's search screen
 * from the main window, runs the search, opens one result row and hands the view to the test's
 * job. Any failure is caught, kept and rethrown once the program has ended. Helpers reach private
 * controls and handlers by reflection: toolbar clicks go through the manager's OnToolClick, and
 * typing goes through the grid's editing control and its Return key. The tests then read the
 * archive's XML files to see what was saved, copied, moved or left alone, and
 * ProgramHarness.Messages to see the message boxes shown.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DbArchiveIndexMgr.Presentation;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The entry view as the search screen opens it: view, edit, copy, move, cancel, Return,
    /// placement, against a copy of the sample archive.
    /// </summary>
    public class EntryViewTests
    {
        /// <summary>
        /// First exception from any job or after callback; later ones are dropped, so the first
        /// cause is reported.
        /// </summary>
        private Exception _failure;

        public EntryViewTests()
        {
            // xUnit builds a new instance for each test, so the harness is installed afresh every
            // time.
            ProgramHarness.Install();
        }

        /// <summary>
        /// Starts the program, opens the search screen of type, finds (turning pages times) and
        /// opens the entry whose first field is key as the results grid does; job runs on the
        /// entry view, then after on the search screen once the view has closed.
        /// </summary>
        private void OnEntry(string type, string key, Action<DisplayForm> job, Action<ArchiveRetrieveForm> after = null, int pages = 0)
        {
            ProgramHarness.Start(new string[0], main =>
            {
                // The type is chosen by activating its row in the main window's type grid before
                // the query button is pressed.
                UltraGrid types = ProgramHarness.Field<UltraGrid>(main, "gvDocumentTypes");
                types.Rows.Cast<UltraGridRow>().First(r => ((DocumentType)r.ListObject).DocumentTypeName == type).Activate();
                ProgramHarness.DialogShown = form =>
                {
                    // Tag marks a form already handled, so a second notification for the same form
                    // does not run it again.
                    if (form.Tag != null)
                        return;
                    form.Tag = "handled";
                    // Run outside the dialog timer's tick so that its message boxes are answered.
                    form.BeginInvoke((MethodInvoker)(() => Guard(form, () =>
                    {
                        ArchiveRetrieveForm search = form as ArchiveRetrieveForm;
                        // Any dialog that is not a search screen is taken to be the entry view
                        // opened from it.
                        if (search == null)
                        {
                            job((DisplayForm)form);
                            return;
                        }
                        ProgramHarness.Field<UltraButton>(search, "btnFind").PerformClick();
                        // Each Next click moves the results one page on; the move test uses one
                        // click to reach 10007.
                        for (int i = 0; i < pages; i++)
                            Click(search, "tbmArchive", "cmdNext");
                        UltraGrid results = ProgramHarness.Field<UltraGrid>(search, "gvQueryResult");
                        results.Rows.Cast<UltraGridRow>().First(r => Doc(r).FieldValues[0].Value == key).Activate();
                        // The entry view and its job run within this call, before after is
                        // invoked.
                        Invoke(search, "gvQueryResult_DoubleClickRow", null, null);
                        after?.Invoke(search);
                    })));
                };
                ProgramHarness.Field<UltraButton>(main, "btnQuery").PerformClick();
            });
            // Rethrown only after Start has returned, with the original exception inside, so the
            // test fails with its first cause.
            if (_failure != null)
                throw new TargetInvocationException(_failure.Message, _failure);
        }

        private void Guard(Form form, Action action)
        {
            // Only the first failure is kept. The form is closed in every case unless already
            // disposed, so the program can end even after a failed assertion.
            try { action(); }
            catch (Exception ex) { _failure = _failure ?? ex; }
            finally { if (!form.IsDisposed) form.Close(); }
        }

        private static object Invoke(object owner, string method, params object[] args)
        {
            // Looks up a private instance method by its exact name.
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        private static Document Doc(UltraGridRow row)
        {
            // Result rows are bound to UltraDataRow objects whose Tag holds the Document.
            return (Document)((Infragistics.Win.UltraWinDataSource.UltraDataRow)row.ListObject).Tag;
        }

        private static ToolBase Tool(Form form, string manager, string key)
        {
            return ProgramHarness.Field<UltraToolbarsManager>(form, manager).Tools[key];
        }

        /// <summary>
        /// Clicks an enabled toolbar button.
        /// </summary>
        private static void Click(Form form, string manager, string key)
        {
            ToolBase tool = Tool(form, manager, key);
            // A disabled tool fails the test with its key instead of silently doing nothing.
            Assert.True(tool.SharedProps.Enabled, key + " is disabled");
            // Goes through the manager's private OnToolClick as a user's click would, so the
            // form's tool handlers run.
            Invoke(ProgramHarness.Field<UltraToolbarsManager>(form, manager), "OnToolClick", tool);
        }

        private static UltraGrid Grid(DisplayForm view)
        {
            return ProgramHarness.Field<UltraGrid>(view, "gvwValue");
        }

        private static string[] Column(DisplayForm view, string column)
        {
            // Cell texts of one column, in row order, as displayed.
            return Grid(view).Rows.Cast<UltraGridRow>().Select(r => r.Cells[column].Text).ToArray();
        }

        private static Control Pane(DisplayForm view)
        {
            // Page pane beside the fields; it is hidden for the CUSTOMERS entry.
            return ProgramHarness.Field<Control>(view, "UctlDbQuery1");
        }

        private static bool Enabled(DisplayForm view, string key)
        {
            return Tool(view, "tbm", key).SharedProps.Enabled;
        }

        /// <summary>
        /// Types text into the Value cell of the row and presses Return.
        /// </summary>
        private static void Type(DisplayForm view, int row, string text)
        {
            UltraGrid grid = Grid(view);
            // The Value cell is made active and put into edit mode before text can be written into
            // the editor.
            grid.ActiveCell = grid.Rows[row].Cells["Value"];
            grid.PerformAction(UltraGridAction.EnterEditMode, false, false);
            ((DataGridView)grid.Controls[0]).EditingControl.Text = text;
            // Return commits the value, which runs its validation, and moves to the next row's
            // Value cell, still in edit mode.
            Invoke(grid, "ProcessGridKey", Keys.Return);
        }

        private static void Choose(DisplayForm view, string type)
        {
            UltraComboEditor combo = ProgramHarness.Field<UltraComboEditor>(view, "cbxValue");
            // Items are matched by DataValue, the type name, not by their display text.
            combo.SelectedItem = combo.Items.Cast<ValueListItem>().First(i => (string)i.DataValue == type);
        }

        /// <summary>
        /// The archive's stored entries of a type (deleted ones flagged).
        /// </summary>
        private static XElement[] Entries(string type)
        {
            // Entries as stored in the type's XML file; a deleted entry keeps its element and
            // carries a deleted attribute.
            return XDocument.Load(Path.Combine(ProgramHarness.ArchiveFolder, type + ".xml")).Root.Elements("Entry").ToArray();
        }

        [Fact]
        public void ViewShowsTheEntryBesideItsPagesAsThePermissionsAllow()
        {
            string[] pages = null;
            OnEntry("LETTERS", "L-001", view =>
            {
                // The title ends with the entry's page count, 3 for L-001.
                Assert.EndsWith(":3", view.Text);
                UltraComboEditor combo = ProgramHarness.Field<UltraComboEditor>(view, "cbxValue");
                // The combo lists every user type by display name; LETTERS shows as
                // Correspondence.
                Assert.Equal(new[] { "Customers", "Invoices", "Correspondence" }, combo.Items.Cast<ValueListItem>().Select(i => i.ToString()));
                Assert.Equal("LETTERS", combo.SelectedItem.DataValue);
                Assert.Equal(new[] { "Reference", "Subject", "Received", "Pages" }, Column(view, "FieldDisplayName"));
                // Dates are shown in the current culture's short date format.
                Assert.Equal(new[] { "L-001", "Contract renewal", new DateTime(2024, 1, 10).ToString("d"), "3" }, Column(view, "Value"));
                Assert.True(Pane(view).Visible);
                Label page = Pane(view).Controls.OfType<Panel>().Single().Controls.OfType<Label>().Single();
                Button next = Pane(view).Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single(b => b.Text == ">");
                pages = new[] { page.Text, null, null };
                next.PerformClick();
                pages[1] = page.Text;
                next.PerformClick();
                // Two more clicks from page 2 stop at page 3, since there is no fourth page.
                next.PerformClick();
                pages[2] = page.Text;
                // In view mode the edit, copy and move tools are on, and save and cancel are off.
                Assert.True(Enabled(view, "btnEditTag") && Enabled(view, "btnCopy") && Enabled(view, "btnMove"));
                Assert.False(Enabled(view, "btnSave") || Enabled(view, "btnCancel"));
            });
            Assert.Equal(new[] { "1 / 3", "2 / 3", "3 / 3" }, pages);
            Assert.Empty(ProgramHarness.Messages);

            OnEntry("CUSTOMERS", "502", view =>
            {
                // CUSTOMERS: no page pane and no edit or move, but copy is still offered.
                Assert.False(Pane(view).Visible);
                Assert.False(Enabled(view, "btnEditTag") || Enabled(view, "btnMove"));
                Assert.True(Enabled(view, "btnCopy"));
            });
        }

        [Fact]
        public void EditedTagsAreSavedAndTheResultsRefreshed()
        {
            string[] refreshed = null;
            OnEntry("INVOICES", "10003", view =>
            {
                Click(view, "tbm", "btnEditTag");
                // Row 2 is the invoice date and row 4 the status.
                Type(view, 2, new DateTime(2024, 2, 20).ToString("d"));
                Type(view, 4, "PAID");
                Click(view, "tbm", "btnSave");
                // A successful save closes the view.
                Assert.True(view.IsDisposed || !view.Visible);
            }, search => refreshed = ProgramHarness.Field<UltraGrid>(search, "gvQueryResult").Rows.Cast<UltraGridRow>()
                .Select(Doc).Where(d => d.FieldValues[0].Value == "10003").Select(d => d.FieldValues[2].Value + " " + d.FieldValues[4].Value).ToArray());
            // The EditTag message confirms the save, and the search screen's rows already show the
            // new values.
            Assert.Equal(new[] { MessageFactory.GetString("EditTag") }, ProgramHarness.Messages);
            Assert.Equal(new[] { "20/02/2024 PAID" }, refreshed);
            XElement entry = Entries("INVOICES").Single(e => (string)e.Element("INVOICE_NO") == "10003");
            // The archive stores dates as dd/MM/yyyy.
            Assert.Equal("20/02/2024 PAID", (string)entry.Element("INV_DATE") + " " + (string)entry.Element("STATUS"));

            // A day/month/year date outside the user's pattern reaches the archive as that day too.
            OnEntry("INVOICES", "10004", view =>
            {
                Click(view, "tbm", "btnEditTag");
                Type(view, 2, "3.2.2024");
                Click(view, "tbm", "btnSave");
            });
            Assert.Equal("03/02/2024", (string)Entries("INVOICES").Single(e => (string)e.Element("INVOICE_NO") == "10004").Element("INV_DATE"));
        }

        [Fact]
        public void BadValuesAreShownOnTheirRowsAndRefusedOnSave()
        {
            string[] errors = null;
            OnEntry("INVOICES", "10001", view =>
            {
                Click(view, "tbm", "btnEditTag");
                // Seven characters in a six-character field: the error shows in the error box as
                // soon as Return is pressed.
                Type(view, 1, "1234567");
                Assert.Equal("Customer No:  the value is longer than 6 characters", ProgramHarness.Field<UltraTextEditor>(view, "tbxError").Text.Trim());
                Type(view, 2, "31/02/2024");
                Type(view, 3, "1.2.3");
                // Each grid row carries its own RowError; valid rows have an empty one.
                errors = Grid(view).Rows.Cast<UltraGridRow>().Select(r => ((DataRowView)r.ListObject).Row.RowError).ToArray();
                Click(view, "tbm", "btnSave");
                // Save is refused while errors remain: the view stays open, and the one message
                // shown includes the date error.
                Assert.True(view.Visible);
            });
            Assert.Equal(new[] { "", "  the value is longer than 6 characters", "  the value is not a date", "  the value is not a number", "" }, errors);
            Assert.Contains("Invoice date:  the value is not a date", Assert.Single(ProgramHarness.Messages));
            // The archive keeps the first invoice's original CUSTOMER_NO, 501.
            Assert.Equal("501", (string)Entries("INVOICES").First().Element("CUSTOMER_NO"));
        }

        [Fact]
        public void CopyAddsAnEntryOfTheChosenTypeOnTheSameBlob()
        {
            OnEntry("INVOICES", "10004", view =>
            {
                Click(view, "tbm", "btnCopy");
                // A copy into CUSTOMERS cannot be saved, so Save stays disabled.
                Choose(view, "CUSTOMERS");
                Assert.False(Enabled(view, "btnSave"));
                Choose(view, "LETTERS");
                // The four LETTERS fields come first, then an Unmatched tags row, then the source
                // invoice's fields.
                Assert.Equal(new[] { "Reference", "Subject", "Received", "Pages", "Unmatched tags", "Invoice No", "Customer No", "Invoice date", "Amount", "Status" }, Column(view, "FieldDisplayName"));
                // That separator row is painted yellow.
                Assert.Equal(System.Drawing.Color.Yellow, Grid(view).Rows[4].Appearance.BackColor);
                Type(view, 0, "L-010");
                Click(view, "tbm", "btnSave");
            });
            Assert.Equal(new[] { MessageFactory.GetString("CopyDocument") }, ProgramHarness.Messages);
            // The copy lands on blob 2, that of invoice 10004, and the source entry is not flagged
            // as deleted.
            Assert.Equal("2", (string)Entries("LETTERS").Single(e => (string)e.Element("REF") == "L-010").Attribute("blob"));
            Assert.Null(Entries("INVOICES").Single(e => (string)e.Element("INVOICE_NO") == "10004").Attribute("deleted"));
        }

        [Fact]
        public void MoveFromALaterPageDeletesThatEntry()
        {
            // Pages of five put 10007 on the second page, reached with one Next click.
            SystemUtil.SaveSetting("Display", "MaximumRows", "5");
            SystemUtil.SaveSetting("Display", ConstantData.PERMIT_EXTENDED_RESULT_KEY, true);
            int matched = 0;
            OnEntry("INVOICES", "10007", view =>
            {
                Click(view, "tbm", "btnMove");
                Choose(view, "LETTERS");
                Type(view, 0, "L-011");
                Click(view, "tbm", "btnSave");
            }, search => matched = search.DocumentType.DocumentsQuery.DocumentMatched, 1);
            Assert.Equal(new[] { MessageFactory.GetString("MoveDocument") }, ProgramHarness.Messages);
            // Twelve matches become eleven after the move.
            Assert.Equal(11, matched);
            // Only the moved invoice is flagged as deleted; its new LETTERS entry keeps blob 1.
            Assert.Equal(new[] { "10007" }, Entries("INVOICES").Where(e => e.Attribute("deleted") != null).Select(e => (string)e.Element("INVOICE_NO")));
            Assert.Equal("1", (string)Entries("LETTERS").Single(e => (string)e.Element("REF") == "L-011").Attribute("blob"));
        }

        [Fact]
        public void CancelAsksBeforeDroppingEdits()
        {
            OnEntry("INVOICES", "10005", view =>
            {
                Click(view, "tbm", "btnEditTag");
                // Cancel without edits asks nothing and returns to view mode.
                Click(view, "tbm", "btnCancel");
                Assert.Empty(ProgramHarness.Messages);
                Assert.True(Enabled(view, "btnEditTag"));
                Click(view, "tbm", "btnEditTag");
                Type(view, 3, "5.00");
                Type(view, 4, "PAID");
                // Answering No keeps the edits and edit mode.
                ProgramHarness.Answer = DialogResult.No;
                Click(view, "tbm", "btnCancel");
                Assert.Equal("5.00 PAID", string.Join(" ", Column(view, "Value").Skip(3)));
                Assert.True(Enabled(view, "btnSave"));
                // Answering Yes restores the stored values, 999.00 and OPEN.
                ProgramHarness.Answer = DialogResult.Yes;
                Click(view, "tbm", "btnCancel");
                Assert.Equal("999.00 OPEN", string.Join(" ", Column(view, "Value").Skip(3)));
                Click(view, "tbm", "btnEditTag");
                Type(view, 3, "5.00");
                // Answer is still Yes, so this third warning also drops the edit and leaves edit
                // mode.
                Click(view, "tbm", "btnCancel");
                Assert.Equal("999.00", Column(view, "Value")[3]);
                Assert.False(Enabled(view, "btnSave") || Enabled(view, "btnCancel"));
            });
            // One warning for each cancel that had edits: three in all.
            Assert.Equal(Enumerable.Repeat(MessageFactory.GetString("WarningCancel"), 3), ProgramHarness.Messages);
            // None of the edits reached the archive.
            Assert.Equal("OPEN", (string)Entries("INVOICES").Single(e => (string)e.Element("INVOICE_NO") == "10005").Element("STATUS"));
        }

        [Fact]
        public void ReturnMovesToTheNextValueInEditMode()
        {
            OnEntry("INVOICES", "10006", view =>
            {
                Click(view, "tbm", "btnEditTag");
                // Return on row 0 leaves row 1's Value cell active and already in edit mode.
                Type(view, 0, "10016");
                UltraGrid grid = Grid(view);
                Assert.Same(grid.Rows[1], grid.ActiveRow);
                Assert.Equal("Value", grid.ActiveCell.Column.Key);
                Assert.True(((DataGridView)grid.Controls[0]).IsCurrentCellInEditMode);
            });
        }

        [Fact]
        public void ThePlacementIsRemembered()
        {
            System.Drawing.Rectangle placed = new System.Drawing.Rectangle(40, 30, 1000, 700);
            // Bounds set during one run of the program are restored when the entry view opens in
            // the next run.
            OnEntry("INVOICES", "10008", view => view.Bounds = placed);
            System.Drawing.Rectangle shown = System.Drawing.Rectangle.Empty;
            OnEntry("INVOICES", "10008", view => shown = view.Bounds);
            Assert.Equal(placed, shown);
        }
    }
}
