using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbImageViewer.Example
{
    /// <summary>
    /// Shows the file given as the first argument in a uctlImageViewer.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Without an argument, the file name passed on is empty.
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : ""));
        }
    }

    /// <summary>
    /// Buttons for pages, zoom, rotation and annotation mode; the viewer's events are listed on the right.
    /// </summary>
    public class ExampleForm : Form
    {
        private readonly uctlImageViewer viewer = new uctlImageViewer();
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();
        private readonly ListBox events = new ListBox();
        private readonly Label page = new Label();
        private readonly ComboBox mode = new ComboBox();
        private readonly string fileName;

        public ExampleForm(string fileName)
        {
            this.fileName = fileName;
            Text = "DbImageViewer example - " + fileName;
            ClientSize = new Size(1200, 860);

            buttons.Dock = DockStyle.Top;
            buttons.Height = 34;
            // No bounds check here. The page label reads PageIdx back after setting it, so it
            // shows the page the viewer actually kept.
            AddButton("< Page", delegate { ShowPage(viewer.PageIdx - 1); });
            AddButton("Page >", delegate { ShowPage(viewer.PageIdx + 1); });
            page.AutoSize = true;
            page.Margin = new Padding(3, 8, 3, 3);
            buttons.Controls.Add(page);
            // 1.25 and 0.8 are reciprocals (1.25 × 0.8 = 1), so zooming in once and out once
            // returns to the same scale.
            AddButton("Zoom +", delegate { viewer.ZoomBy(1.25F); });
            AddButton("Zoom -", delegate { viewer.ZoomBy(0.8F); });
            AddButton("Actual", delegate { viewer.ActualSize(); });
            AddButton("Fit width", delegate { viewer.FitToWidth(); });
            AddButton("Fit page", delegate { viewer.FitPage = true; viewer.RefreshImage(); });
            AddButton("Rotate", delegate { viewer.Rotate(true); });
            mode.DropDownStyle = ComboBoxStyle.DropDownList;
            // The item order must match the kinds array in SetMode, which is indexed by
            // SelectedIndex.
            mode.Items.AddRange(new object[] { "Zoom region", "Note", "Highlight", "Rectangle" });
            mode.SelectedIndexChanged += delegate { SetMode(); };
            buttons.Controls.Add(mode);
            AddButton("Delete", delegate { viewer.Delete(); });
            AddButton("Clear", delegate { viewer.ClearAnnotations(); viewer.RefreshImage(); });
            AddCheck("Show", true, delegate(bool on) { viewer.DisplayAnnotations = on; });
            AddCheck("Hot track", true, delegate(bool on) { viewer.HighlightAnnotations = on; });

            events.Dock = DockStyle.Right;
            events.Width = 280;
            events.IntegralHeight = false;
            viewer.Dock = DockStyle.Fill;
            viewer.MultiPage = true;
            // Highlight lets "Hot track" light up a new annotation under the mouse.
            viewer.AnnotationCreated += delegate(Annotation a, int i) { a.Highlight = true; Log("Created", a, i); };
            viewer.AnnotationEdited += delegate(Annotation a, int i) { Log("Edited", a, i); };
            viewer.AnnotationDeleted += delegate(Annotation a, int i) { Log("Deleted", a, i); };
            viewer.AnnotationSelected += delegate(object s, MouseEventArgs e, Annotation a, int i) { Log("Selected", a, i); };
            viewer.AnnotationDoubleClicked += delegate(object s, EventArgs e, Annotation a, int i) { Log("DoubleClicked", a, i); };
            viewer.ZoomRegionDrawn += delegate { events.Items.Add("ZoomRegionDrawn"); };

            // WinForms docks the last-added control first. So the buttons take the full top width,
            // the list takes the right side below them, and the viewer fills the rest.
            Controls.Add(viewer);
            Controls.Add(events);
            Controls.Add(buttons);
            // This is set after SelectedIndexChanged is hooked, so SetMode runs once and starts
            // the viewer in zoom-region mode.
            mode.SelectedIndex = 0;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string err = "";
            viewer.OpenImage(fileName, ref err);
            ShowPage(0);
        }

        private void ShowPage(int idx)
        {
            viewer.PageIdx = idx;
            viewer.RefreshImage();
            page.Text = "Page " + (viewer.PageIdx + 1) + "/" + viewer.PagesCount;
        }

        private void SetMode()
        {
            // One entry per mode item, in the same order. Index 0 uses the ZOOM banding mode, and
            // its NOTE entry only keeps the indices aligned.
            uctlImageViewer.AnnotationEnum[] kinds = { uctlImageViewer.AnnotationEnum.NOTE, uctlImageViewer.AnnotationEnum.NOTE,
                uctlImageViewer.AnnotationEnum.HIGHLIGHT, uctlImageViewer.AnnotationEnum.RECTOPAQUE };
            viewer.BandingMode = mode.SelectedIndex == 0 ? uctlImageViewer.BandingEnums.ZOOM : uctlImageViewer.BandingEnums.ADDEDIT;
            viewer.NewAnnotationMode = kinds[mode.SelectedIndex];
        }

        private void Log(string what, Annotation a, int idx)
        {
            events.Items.Add(what + " #" + idx + " '" + a.Name + "' type " + a.Type + " " + a.Text);
            // Scrolls the list so the newest event stays visible.
            events.TopIndex = events.Items.Count - 1;
        }

        private void AddButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            buttons.Controls.Add(b);
        }

        private void AddCheck(string text, bool on, Action<bool> changed)
        {
            CheckBox c = new CheckBox();
            c.Text = text;
            c.AutoSize = true;
            // The handler is attached before Checked is set, so an initial true raises
            // CheckedChanged and reaches the viewer. An initial false raises nothing, because a
            // new CheckBox is already unchecked.
            c.CheckedChanged += delegate { changed(c.Checked); viewer.RefreshImage(); };
            buttons.Controls.Add(c);
            c.Checked = on;
        }
    }
}
