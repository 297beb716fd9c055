/*
 * Drives the archive search screen the way the main window opens it: each test picks a document
 * type row in the main grid, clicks Query and runs a job on the screen that appears. OnSearch sets
 * the ProgramHarness.DialogShown hook for each job. The hook marks each new form through its Tag
 * and posts work to it with BeginInvoke. That work records an entry view in _views or runs the job
 * on a search screen, then closes the form either way. Jobs run inside these callbacks, so the
 * first exception is stored in _failure and rethrown once the program run returns. The helpers
 * reach private fields and methods by name to fill panels, press buttons and read result keys,
 * status panels and paging tool states.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DbArchiveIndexMgr.Presentation;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The search screen as the main window's Query opens it, against a copy of the sample
    /// archive: panels, find, results, paging, new search, opening entries, closing.
    /// </summary>
    public class SearchScreenTests
    {
        /// <summary>
        /// The first exception thrown by any job; the ?? in the handler keeps the earliest one and
        /// drops later ones.
        /// </summary>
        private Exception _failure;
        /// <summary>
        /// Entry views seen during the run, in the order they were shown; the handler also closes
        /// each one at once, so tests only read their properties afterwards.
        /// </summary>
        private readonly List<DisplayForm> _views = new List<DisplayForm>();

        /// <summary>
        /// xUnit builds a new instance for every test, so Install runs ahead of each one.
        /// </summary>
        public SearchScreenTests()
        {
            ProgramHarness.Install();
        }

        /// <summary>
        /// Starts the program and runs each job on the search screen of its type, opened by Query
        /// and closed afterwards; entry views the screen opens are kept in _views and closed.
        /// </summary>
        private void OnSearch(params Tuple<string, Action<ArchiveRetrieveForm>>[] jobs)
        {
            // Starts with no command-line arguments; the callback receives the main window, and
            // the jobs are handled in the order given.
            ProgramHarness.Start(new string[0], main =>
            {
                foreach (Tuple<string, Action<ArchiveRetrieveForm>> job in jobs)
                {
                    // Activates the main grid row whose DocumentTypeName equals the job's type, so
                    // Query opens the screen for that type; First throws if no row has that name.
                    ProgramHarness.Field<UltraGrid>(main, "gvDocumentTypes").Rows.Cast<UltraGridRow>()
                        .First(r => ((DocumentType)r.ListObject).DocumentTypeName == job.Item1).Activate();
                    // The handler is replaced for every job, so it closes over the current job.
                    ProgramHarness.DialogShown = form =>
                    {
                        // The Tag marks a form as already handled, so a repeated notification for
                        // the same form does nothing and the job runs only once.
                        if (form.Tag != null)
                            return;
                        form.Tag = "handled";
                        // BeginInvoke posts the work to the form's thread, to run after the
                        // current notification has returned.
                        form.BeginInvoke((MethodInvoker)(() =>
                        {
                            try
                            {
                                // An entry view is only recorded. Any other form is cast to the
                                // search screen, so an unexpected dialog fails with an invalid
                                // cast, which ends up in _failure.
                                if (form is DisplayForm)
                                    _views.Add((DisplayForm)form);
                                else
                                    job.Item2((ArchiveRetrieveForm)form);
                            }
                            catch (Exception ex) { _failure = _failure ?? ex; }
                            finally { form.Close(); }
                        }));
                    };
                    // Clicking Query brings up the screen that the handler above waits for.
                    ProgramHarness.Field<UltraButton>(main, "btnQuery").PerformClick();
                }
            });
            // Rethrown after the run so that a failure inside a posted callback still fails the
            // test; the original exception is kept as InnerException.
            if (_failure != null)
                throw new TargetInvocationException(_failure.Message, _failure);
        }

        /// <summary>
        /// Pairs a type with its job. The type must be the DocumentTypeName shown in the main grid
        /// (such as INVOICES), not the display title.
        /// </summary>
        private static Tuple<string, Action<ArchiveRetrieveForm>> On(string type, Action<ArchiveRetrieveForm> job)
        {
            return Tuple.Create(type, job);
        }

        /// <summary>
        /// Calls a non-public instance method by name, such as a private event handler; the name
        /// must match exactly one method on the runtime type.
        /// </summary>
        private static object Invoke(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// The search field panels in the client area's control order, which the layout test treats
        /// as field order.
        /// </summary>
        private static SearchFieldPanel[] Panels(ArchiveRetrieveForm search)
        {
            return ProgramHarness.Field<UltraPanel>(search, "searchPanel").ClientArea.Controls.OfType<SearchFieldPanel>().ToArray();
        }

        /// <summary>
        /// Types value with the operation into the field's panel.
        /// </summary>
        private static void Set(ArchiveRetrieveForm search, string field, string value, SearchOperations op = SearchOperations.SO_EQ)
        {
            // Single throws if the field has no panel or has more than one.
            SearchFieldPanel panel = Panels(search).Single(p => p.FieldInfo.FieldName == field);
            panel.SearchValue = value;
            // Some panels have no operations control; for those only the value is set and op is
            // ignored. Otherwise (int)op is used as the list index, so the enum values must follow
            // the list order.
            if (panel.SearchOperationsControl != null)
                panel.SearchOperationsControl.SelectedIndex = (int)op;
        }

        /// <summary>
        /// Clicks the named button on the screen; btnFind by default, while tests pass btnNewSearch
        /// to reset it.
        /// </summary>
        private static void Find(ArchiveRetrieveForm search, string button = "btnFind")
        {
            ProgramHarness.Field<UltraButton>(search, button).PerformClick();
        }

        private static UltraGrid Grid(ArchiveRetrieveForm search)
        {
            return ProgramHarness.Field<UltraGrid>(search, "gvQueryResult");
        }

        /// <summary>
        /// The first field of each result row.
        /// </summary>
        private static string Keys(ArchiveRetrieveForm search)
        {
            // Lets queued UI work finish before the rows are read.
            ProgramHarness.DoEvents();
            // Only data rows count. Each row's ListObject is an UltraDataRow whose Tag holds the
            // Document, and the key is that document's first field value; an empty grid gives "".
            return string.Join(" ", Grid(search).Rows.Cast<UltraGridRow>().Where(r => r.IsDataRow)
                .Select(r => ((Document)((Infragistics.Win.UltraWinDataSource.UltraDataRow)r.ListObject).Tag).FieldValues[0].Value));
        }

        private static string Status(ArchiveRetrieveForm search, string key)
        {
            return ProgramHarness.Field<UltraStatusBar>(search, "sbArchive").Panels[key].Text;
        }

        /// <summary>
        /// Which of First, Previous, Next, Last are enabled ("0011"), after clicking key if given.
        /// </summary>
        private static string Paging(ArchiveRetrieveForm search, string key = null)
        {
            // When a key is given, the tool click is raised through the manager's non-public
            // OnToolClick with that tool, as a user click would raise it.
            UltraToolbarsManager tools = ProgramHarness.Field<UltraToolbarsManager>(search, "tbmArchive");
            if (key != null)
                Invoke(tools, "OnToolClick", tools.Tools[key]);
            // The order is fixed as First, Previous, Next, Last. For example, on the first of
            // three pages only Next and Last are enabled, which gives 0011.
            return string.Concat(new[] { "cmdFirst", "cmdPrevious", "cmdNext", "cmdLast" }.Select(k => tools.Tools[k].SharedProps.Enabled ? "1" : "0"));
        }

        [Fact]
        public void OnePanelPerVisibleFieldInColumnsOfFourWithTheFullTextInTheFreeSlot()
        {
            // INVOICES has five visible fields plus the full-text panel FTS. The first four fill
            // column one, and the fifth field shares column two with FTS.
            OnSearch(On("INVOICES", search =>
            {
                ProgramHarness.DoEvents();
                SearchFieldPanel[] panels = Panels(search);
                Assert.Equal(new[] { "INVOICE_NO", "CUSTOMER_NO", "INV_DATE", "AMOUNT", "STATUS", "FTS" }, panels.Select(p => p.FieldInfo.FieldName));
                // All four panels in column one share one Left.
                Assert.Single(panels.Take(4).Select(p => p.Left).Distinct());
                // Column two starts to the right of column one, and its two panels line up on the
                // same Left.
                Assert.True(panels[4].Left > panels[3].Right && panels[5].Left == panels[4].Left);
                // Row tops match across the columns: panel 4 is level with panel 0, and FTS is
                // level with panel 1.
                Assert.Equal(new[] { panels[0].Top, panels[1].Top }, new[] { panels[4].Top, panels[5].Top });
                // The labels in column one all have the same width.
                Assert.Single(panels.Take(4).Select(p => p.FieldLabel.Width).Distinct());
                // Resizing the screen lays the labels out again without widening them.
                int width = panels[0].FieldLabel.Width;
                // Widening and then narrowing by 40 runs the layout twice; the label width must
                // come back unchanged.
                search.Width += 40;
                search.Width -= 40;
                Assert.Equal(width, panels[0].FieldLabel.Width);
                // The taller column has four rows, so the group box is 4 × 33 + 50 = 182 high.
                Assert.Equal(4 * 33 + 50, ProgramHarness.Field<UltraGroupBox>(search, "gbSearchPanel").Height);
            }));
        }

        [Fact]
        public void FindBuildsTheRequestFromThePanels()
        {
            // With AutoDisplayViewer off, the searches below with a single hit (10009, L-002)
            // leave their results in the grid instead of being checked through an entry view.
            SystemUtil.SaveSetting("Display", "AutoDisplayViewer", "False");
            OnSearch(On("INVOICES", search =>
            {
                Set(search, "STATUS", "OPEN");
                SearchFieldPanel status = Panels(search).Single(p => p.FieldInfo.FieldName == "STATUS");
                // Enter in the value box runs the search through the panel's private key handler,
                // not through the Find button.
                Invoke(status, "Value_KeyDown", null, new KeyEventArgs(System.Windows.Forms.Keys.Enter));
                Assert.Equal("10003 10005 10007 10011", Keys(search));

                // Each step clears the previous criteria with an empty value, so only the new
                // criteria apply.
                Set(search, "STATUS", "");
                // The two range bounds are joined by a comma; here the higher number comes first.
                Set(search, "CUSTOMER_NO", "503,502", SearchOperations.SO_INRANGE);
                Set(search, "AMOUNT", "80", SearchOperations.SO_GT);
                Find(search);
                Assert.Equal("10002 10005 10012", Keys(search));

                Set(search, "CUSTOMER_NO", "");
                Set(search, "AMOUNT", "");
                // The bounds are written with the current culture's short date pattern ("d"), as a
                // user of that culture would type them.
                Set(search, "INV_DATE", new DateTime(2024, 3, 1).ToString("d") + "," + new DateTime(2024, 4, 22).ToString("d"), SearchOperations.SO_INRANGE);
                Find(search);
                Assert.Equal("10005 10006 10007 10008", Keys(search));

                // Letters in a number field: warned, the rest of the search still runs.
                Set(search, "INV_DATE", "");
                Set(search, "CUSTOMER_NO", "abc");
                Set(search, "STATUS", "OVERDUE");
                Find(search);
                // Only STATUS = OVERDUE still applies, which leaves a single invoice.
                Assert.Equal("10009", Keys(search));

                Set(search, "CUSTOMER_NO", "");
                Set(search, "STATUS", "NONE");
                Find(search);
                // With no hits the grid is empty, the count is zero and every paging tool is
                // disabled (0000).
                Assert.Equal("", Keys(search));
                Assert.Equal(string.Format(MessageFactory.GetString("Total_document_matched"), 0), Status(search, "status_TotalMatched"));
                Assert.Equal("0000", Paging(search));
            }), On("LETTERS", search =>
            {
                Set(search, "FTS", "delivery");
                Find(search);
                Assert.Equal("L-002", Keys(search));
                // Adding REF = L-001 to the full-text criterion finds nothing, since only L-002
                // matched the text.
                Set(search, "REF", "L-001");
                Find(search);
                Assert.Equal("", Keys(search));
                // SO_NE with FTS cleared returns every letter except L-003.
                Set(search, "REF", "L-003", SearchOperations.SO_NE);
                Set(search, "FTS", "");
                Find(search);
                Assert.Equal("L-001 L-002", Keys(search));
            }));
            // Exactly one message came from both jobs together: the numeric-field warning,
            // formatted with the field's caption "Customer No" rather than its name.
            Assert.Equal(new[] { string.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), "Customer No") }, ProgramHarness.Messages);
        }

        [Fact]
        public void ResultsShowTheFieldsAndTheStatusAndKeepTheColumnLayoutPerType()
        {
            // The per-type column layout file sits under local application data and is named after
            // the screen and the type. It is deleted first so that the first screen starts from
            // its defaults.
            string layout = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DbArchiveIndexManager", "ArchiveRetrieveForm.INVOICES.xml");
            File.Delete(layout);
            OnSearch(On("INVOICES", search =>
            {
                Set(search, "STATUS", "OPEN");
                Find(search);
                ColumnsCollection columns = Grid(search).DisplayLayout.Bands[0].Columns;
                // Headers show captions, and the full-text field gets no column.
                Assert.Equal(new[] { "Invoice No", "Customer No", "Invoice date", "Amount", "Status" }, columns.Cast<UltraGridColumn>().Select(c => c.Header.Caption));
                // Date cells hold DateTime values, not text.
                Assert.Equal(new DateTime(2024, 2, 2), Grid(search).Rows.Cast<UltraGridRow>().First(r => r.IsDataRow).Cells["INV_DATE"].Value);
                // Numeric columns are right-aligned, and the text column STATUS is not.
                Assert.All(new[] { "INVOICE_NO", "CUSTOMER_NO", "AMOUNT" }, k => Assert.Equal(HAlign.Right, columns[k].CellAppearance.TextHAlign));
                Assert.NotEqual(HAlign.Right, columns["STATUS"].CellAppearance.TextHAlign);
                Assert.Equal(string.Format(MessageFactory.GetString("Total_document_matched"), 4), Status(search, "status_TotalMatched"));
                Assert.Equal(string.Format(MessageFactory.GetString("Document_Display_Range"), 1, 4), Status(search, "status_Range"));
                // The environment panel is read only after pending messages have been processed.
                ProgramHarness.DoEvents();
                Assert.Equal("Production", Status(search, "status_CurEnv"));
                // Selecting a row shows its blob id, and New Search empties that panel again.
                Grid(search).Rows.Cast<UltraGridRow>().Last().Selected = true;
                Assert.Equal("BLOBID:1", Status(search, "status_BlobId"));
                // A width set on the first screen must return on the second screen for the same
                // type, through the layout file that exists after the run.
                columns["AMOUNT"].Width = 222;
                Find(search, "btnNewSearch");
                ProgramHarness.DoEvents();
                Assert.Equal("", Status(search, "status_BlobId"));
            }), On("INVOICES", search =>
            {
                Find(search);
                Assert.Equal(222, Grid(search).DisplayLayout.Bands[0].Columns["AMOUNT"].Width);
            }));
            Assert.True(File.Exists(layout));
            File.Delete(layout);
        }

        [Fact]
        public void PagesMoveOverMatchesBeyondMaximumRows()
        {
            // Extended results with five rows per page split twelve invoices into rows 1–5, 6–10
            // and 11–12.
            SystemUtil.SaveSetting("Display", "PermitExtendedResult", "True");
            SystemUtil.SaveSetting("Display", "MaximumRows", "5");
            OnSearch(On("INVOICES", search =>
            {
                Find(search);
                // null reads the first page without clicking; each later entry records the tool
                // states, keys and range after clicking that tool.
                string[] seen = new[] { null, "cmdNext", "cmdLast", "cmdPrevious", "cmdFirst" }
                    .Select(key => Paging(search, key) + "|" + Keys(search) + "|" + Status(search, "status_Range")).ToArray();
                string range = MessageFactory.GetString("Document_Display_Range");
                Assert.Equal(new[]
                {
                    "0011|10001 10002 10003 10004 10005|" + string.Format(range, 1, 5),
                    "1111|10006 10007 10008 10009 10010|" + string.Format(range, 6, 10),
                    "1100|10011 10012|" + string.Format(range, 11, 12),
                    "1111|10006 10007 10008 10009 10010|" + string.Format(range, 6, 10),
                    "0011|10001 10002 10003 10004 10005|" + string.Format(range, 1, 5),
                }, seen);
                // Row filtering is off while the matches span several pages, and on once they fit
                // on one page (four open invoices).
                Assert.Equal(DefaultableBoolean.False, Grid(search).DisplayLayout.Override.AllowRowFiltering);
                Set(search, "STATUS", "OPEN");
                Find(search);
                Assert.Equal(DefaultableBoolean.True, Grid(search).DisplayLayout.Override.AllowRowFiltering);
            }));
        }

        [Fact]
        public void AnEmptyDateStaysEmptyInTheResults()
        {
            // Rewrites the sample archive file so that one letter's RECEIVED element is empty.
            string letters = Path.Combine(ProgramHarness.ArchiveFolder, "LETTERS.xml");
            File.WriteAllText(letters, File.ReadAllText(letters).Replace("<RECEIVED>10/01/2024</RECEIVED>", "<RECEIVED></RECEIVED>"));
            OnSearch(On("LETTERS", search =>
            {
                Find(search);
                Assert.Equal("L-001 L-002 L-003", Keys(search));
            }));
            // All three letters are still listed and no message is shown.
            Assert.Empty(ProgramHarness.Messages);
        }

        [Fact]
        public void NewSearchClearsThePanelsAndTheResults()
        {
            OnSearch(On("INVOICES", search =>
            {
                Set(search, "AMOUNT", "100", SearchOperations.SO_GT);
                // FTS is typed and then cleared; the empty value left behind must not restrict the
                // search.
                Set(search, "FTS", "x");
                Set(search, "FTS", "");
                Find(search);
                Assert.NotEqual("", Keys(search));
                // A row is active before New Search; Enter afterwards must find no row to open.
                Grid(search).Rows[0].Activate();
                Find(search, "btnNewSearch");
                Invoke(search, "gvQueryResult_KeyPress", Grid(search), new KeyPressEventArgs('\r'));
                Assert.All(Panels(search), p => Assert.Equal("", p.SearchValue));
                Assert.All(Panels(search).Where(p => p.SearchOperationsControl != null), p => Assert.Equal(0, p.SearchOperationsControl.SelectedIndex));
                Assert.Equal("", Keys(search));
                Assert.Equal(string.Format(MessageFactory.GetString("Document_Display_Range"), 0, 0), Status(search, "status_Range"));
            }));
            // Nothing was opened in an entry view.
            Assert.Empty(_views);
        }

        [Fact]
        public void EnterOpensTheChosenEntryAndASingleHitOpensAtOnceForThisScreen()
        {
            // Kept so the test can check that views opened from this screen point back to it.
            ArchiveRetrieveForm screen = null;
            OnSearch(On("INVOICES", search =>
            {
                // Enter in the empty grid right after opening opens nothing.
                Invoke(search, "gvQueryResult_KeyPress", Grid(search), new KeyPressEventArgs('\r'));
                Find(search);
                // The third row is invoice 10003, which Enter opens.
                Grid(search).Rows[2].Activate();
                Invoke(search, "gvQueryResult_KeyPress", Grid(search), new KeyPressEventArgs('\r'));
                // A search with a single hit opens its entry view without Enter.
                Set(search, "INVOICE_NO", "10007");
                Find(search);
                screen = search;
            }), On("LETTERS", search =>
            {
                Set(search, "REF", "L-002");
                Find(search);
            }));
            // The text entry opens in the entry view as well.
            Assert.Equal(new[] { "10003", "10007", "L-002" }, _views.Select(v => v.SelectedDocument.FieldValues[0].Value));
            // The first two views belong to the invoice screen; the owner of the letter's view is
            // not checked.
            Assert.All(_views.Take(2), v => Assert.Same(screen, v.RetrieveForm));
        }

        [Fact]
        public void ClosingTheScreenFreesTheSearchHandleAndTheScreenOpensAgain()
        {
            DocumentType searched = null;
            int handle = 0;
            OnSearch(On("INVOICES", search =>
            {
                Find(search);
                searched = search.DocumentType;
                handle = searched.SearchHandle;
                // The finished search leaves a handle on the screen's DocumentType with twelve
                // rows behind it.
                Assert.Equal(12, V1Common.DBCSArchiveLib.GetNumSearchRows(0, handle));
            }), On("INVOICES", search =>
            {
                // Closing the first screen reset the handle to 0, and the old handle now counts no
                // rows; a new screen still searches normally.
                Assert.Equal(0, searched.SearchHandle);
                Assert.Equal(0, V1Common.DBCSArchiveLib.GetNumSearchRows(0, handle));
                Set(search, "STATUS", "OVERDUE");
                Find(search);
                Assert.Equal("10009", Keys(search));
            }));
        }
    }
}
