/*
 * Shows a single- or multi-page image in a PictureBox with zoom, scrolling, quarter-turn rotation,
 * and rectangle or note annotations drawn over it. An image is loaded through OpenImage, or
 * through the FileName and PageIdx setters followed by RefreshImage; both rebuild m_bitmap1, and
 * RefreshImage also recomputes the scale m_fscale and the visible region m_printervprt*, which is
 * measured in pixels of the rotated image. Paint, hit testing and mouse editing all read these
 * fields; ActualToScreen and ScreenToActual convert between bitmap pixels and picture-box pixels
 * by rotating and then applying the viewport offset and scale. During a drag the mouse handlers
 * keep a reversible rubber band in screen pixels from MouseDown through MouseMove to MouseUp,
 * where it becomes a zoom, a new annotation or an edit, and client events report each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace DbImageViewer
{

    /// <summary>
    /// Holds one decoded page at a time in m_bitmap1; m_image stays open only in multi-page mode,
    /// so other frames can be selected from it later without reopening the file.
    /// </summary>
    public class uctlImageViewer : UserControl
    {
        #region properties

        /// <summary>
        /// Every event is invoked directly inside a try/catch, so a throwing handler, or an event
        /// with no subscribers (calling a null delegate throws NullReferenceException), is
        /// swallowed and does not break the mouse or menu flow.
        /// </summary>
        public event AnnotationCreated AnnotationCreated = null;
        public event AnnotationDeleted AnnotationDeleted = null;
        public event AnnotationEdited AnnotationEdited = null; // a client event delegate to pass to clients of the uctlimageviewer class
        public event AnnotationSelected AnnotationSelected = null;
        public event AnnotationDoubleClicked AnnotationDoubleClicked = null;
        /// <summary>
        /// Raised with no arguments after a left-button drag outside ADDEDIT and EDITONLY has been
        /// applied as a zoom by ZoomToRegion.
        /// </summary>
        public event ZoomRegionDrawn ZoomRegionDrawn = null;

        /// <summary>
        /// The values are stored as int in Annotation.Type. This control itself creates only NOTE
        /// and RECTTRANSPARENT; DrawAnnotations paints NOTE through DrawNote and every other value
        /// through DrawRectangle.
        /// </summary>
        public enum AnnotationEnum
        {
            LINE = 0,
            STAMP = 1,
            TEXT = 2,
            NOTE = 3,
            RECTOPAQUE = 4,
            RECTTRANSPARENT = 5,
            HIGHLIGHT = 6,
        }
        /// <summary>
        /// Chooses what a left-button drag does. With ADDEDIT and EDITONLY the drag works on
        /// annotations, and ADDEDIT can also start a new one on empty space. Every other value,
        /// SELECTONLY included, makes MouseMove and MouseUp treat the drag as a zoom rectangle;
        /// SELECTONLY differs from ZOOM only in keeping the default cursor.
        /// </summary>
        public enum BandingEnums
        {
            ZOOM = 0,
            ADDEDIT = 1,
            SELECTONLY= 2,
            EDITONLY=3,
        }
        /// <summary>
        /// The numeric values equal the clockwise quarter turns held in m_rotation; 1 and 3 swap
        /// the displayed width and height (see printerbitmapextents).
        /// </summary>
        public enum RotationEnums
        {
            ROTATE_NO = 0,
            ROTATE_RIGHT = 1,
            ROTATE_DOWN = 2,
            ROTATE_LEFT = 3
        }
        /// <summary>
        /// Alpha from 0 to 255 passed to Color.FromArgb in DrawHighlight; a value outside that
        /// range makes FromArgb throw while painting.
        /// </summary>
        public int HighlightAlpha
        {
            get { return m_highlightalpha; }
            set { m_highlightalpha= value; }
        }
        /// <summary>
        /// Turns on hover highlighting in ADDEDIT and EDITONLY. An annotation is marked only when
        /// its own Highlight flag is also true.
        /// </summary>
        public bool HighlightAnnotations
        {
            get { return m_highlightannotations; }
            set { m_highlightannotations = value; }
        }
        /// <summary>
        /// Read only when loading, in OpenImage and RefreshImage. True loads through the frame API
        /// (TryCreateImage plus page selection); false decodes the file straight into a Bitmap and
        /// reports one page. Set it before loading.
        /// </summary>
        public bool MultiPage
        {
            get { return m_multipage; }
            set { m_multipage = value; }
        }
        /// <summary>
        /// Filled in by loading; a value set here is overwritten by the next file load.
        /// </summary>
        public int PagesCount
        {
            get { return m_pagescount; }
            set { m_pagescount = value; }
        }
        /// <summary>
        /// Clamps to the range 0..PagesCount-1 and raises the image reload flag; the page is
        /// decoded only on the next RefreshImage. Example: with 5 pages, 7 becomes 4 and -2 becomes
        /// 0; with PagesCount 0 the upper clamp gives -1.
        /// </summary>
        public int PageIdx
        {
            get { return m_pageidx; }
            set { m_updateimagerequest = true; m_pageidx = value; if (m_pageidx < 0) m_pageidx = 0; if (m_pageidx > m_pagescount - 1) m_pageidx = m_pagescount - 1; }
        }
        /// <summary>
        /// Copied onto each new note by CreateNoteAnnotation; existing notes keep their own colors.
        /// </summary>
        public Color NoteForeColor
        {
            get { return m_noteforecolor; }
            set { m_noteforecolor = value; }
        }
        public Color NoteBackColor
        {
            get { return m_notebackcolor; }
            set { m_notebackcolor = value; }
        }
        /// <summary>
        /// Point size that NoteEntryActivate stores on a note being added; DrawNote multiplies it
        /// by 3 in image pixels, so text grows and shrinks with the zoom.
        /// </summary>
        public int FontSize
        {
            get { return m_fontsize; }
            set { m_fontsize = value; }
        }
        /// <summary>
        /// An empty name makes NoteEntryActivate fall back to the control's own Font.Name.
        /// </summary>
        public string FontName
        {
            get { return m_fontname; }
            set { m_fontname = value; }
        }
        /// <summary>
        /// When true, DrawNote prints UserData, date and time on a first line above the note text.
        /// </summary>
        public bool DisplayHeader
        {
            get { return m_displayheader; }
            set { m_displayheader = value; }
        }
        /// <summary>
        /// When false, a right-click still selects the annotation, but ShowAnnotationContextMenu
        /// returns without showing the menu.
        /// </summary>
        public bool AnnotationContextMenu
        {
            get { return m_annotationcontextmenu; }
            set { m_annotationcontextmenu = value; }
        }

        /// <summary>
        /// The setter only records the name and raises both reload flags; nothing is read from disk
        /// until RefreshImage. OpenImage loads at once and reports errors.
        /// </summary>
        public string FileName
        {
            get { return m_filename; }
            set { m_filename = value; m_updatefilerequest = true;  m_updateimagerequest = true; }
        }
        /// <summary>
        /// Applied to the Graphics at the start of every paint.
        /// </summary>
        public InterpolationMode InterpolationMode
        {
            get { return m_interpolationmode; }
            set { m_interpolationmode = value; }
        }
        /// <summary>
        /// The live collection shared by the hit tests and painting; changes show on the next
        /// repaint.
        /// </summary>
        public Annotations Annotations
        {
            get { return m_annotations; }
        }
       
        /// <summary>
        /// Starts false, so annotations and selection handles are not painted until it is set. The
        /// mouse-handler hit tests do not read this flag.
        /// </summary>
        public bool DisplayAnnotations
        {
            get { return m_displayannotations; }
            set { m_displayannotations = value; }
        }
        public BandingEnums BandingMode
        {
            get { return m_bandingmode; }
            set { m_bandingmode= value; }
        }
        /// <summary>
        /// NOTE creates a note and prompts for its text; any other value creates a RECTTRANSPARENT
        /// filled rectangle (see CreateAnnotation).
        /// </summary>
        public AnnotationEnum NewAnnotationMode
        {
            get { return m_newannotationmode; }
            set { m_newannotationmode = value; }
        }

        /// <summary>
        /// While true, Paint and RefreshImage recompute the scale each time so the whole image
        /// fits; ActualSize, ZoomBy, FitToWidth and ZoomToRegion set it to false.
        /// </summary>
        public bool FitPage
        {
            get { return m_fitpage; }
            set { m_fitpage = value; }
        }
        /// <summary>
        /// Maps directly onto m_rotation. Unlike Rotate(bool), setting it neither rescales nor
        /// repaints; Paint and the coordinate conversions pick up the new value on their next use.
        /// </summary>
        public RotationEnums Rotation
        {
            get { return (RotationEnums)m_rotation; }
            set { m_rotation = m_rotation % 4; m_rotation = (int)value; }
        }
        // properties

        public int ImageWidth
        {
            // Width of the unrotated bitmap, or -1 when no image is loaded.
            get
            {
                if (m_bitmap1 == null)
                    return -1;

                else
                    return m_bitmap1.Width;
            }
        }
        public int ImageHeight
        {
            get
            {
                if (m_bitmap1 == null)
                    return -1;

                else
                    return m_bitmap1.Height;
            }
        }

        #endregion

        #region private members

        private string m_filename = "";

        private bool m_fitpage = true;

        /// <summary>
        /// Half-size, in screen pixels, of the zone around an edge, corner or midpoint that counts
        /// as a grab handle in EntityOnPoint and CursorDisplay; divided by the scale, it is also
        /// the half-size of the handle squares drawn by DrawSelectionStatus.
        /// </summary>
        private int m_grabberoffset = 4;
        /// <summary>
        /// Screen pixels per image pixel: at 0.5 a 2000-pixel-wide image spans 1000 screen pixels.
        /// Zoom code accepts a new value only within 0.01..1000.
        /// </summary>
        private float m_fscale = 1.0F;

        private AnnotationEnum m_newannotationmode = AnnotationEnum.NOTE;

        /// <summary>
        /// When false, SetScrollbarsVisibility keeps both bars hidden whatever the image state.
        /// </summary>
        private bool m_scrollbarsvisible = true;

        /// <summary>
        /// Tells NoteEntryDeActivate whether to raise AnnotationCreated (NOTE_ADD) or
        /// AnnotationEdited (NOTE_EDIT).
        /// </summary>
        private NoteOpEnum m_noteoperation = NoteOpEnum.NOTE_EDIT;

        private bool m_annotationcontextmenu = true;
        private bool m_displayheader = true;
        private int m_fontsize = 20;
        private string m_fontname = "Arial";
        private Color m_noteforecolor = Color.Black;
        private Color m_notebackcolor = Color.Yellow;
        private int m_highlightalpha = 100;

        /// <summary>
        /// The decoded current page. Null means no image, and most handlers return at once on null.
        /// </summary>
        private Bitmap m_bitmap1 = null;
        /// <summary>
        /// Clockwise quarter turns, 0..3; Rotate wraps it with % 4.
        /// </summary>
        private int m_rotation = 0;

        /// <summary>
        /// Rubber band rectangle in picViewer1 client pixels. While dragging, right may be less
        /// than left and bottom less than top; DrawRubberBand and ZoomToRegion normalise it.
        /// </summary>
        private int m_rubberbandleft = 0;
        private int m_rubberbandtop = 0;
        private int m_rubberbandright = 0;
        private int m_rubberbandbottom = 0;
        /// <summary>
        /// Set only by ZoomToRegion, from the clipped band.
        /// </summary>
        private int m_rubberbandwidth = 0;
        private int m_rubberbandheight = 0;

        /// <summary>
        /// Mouse position at the previous event of a drag; each move shifts the band by the
        /// difference from it.
        /// </summary>
        private int m_prevmousex = 0;
        private int m_prevmousey = 0;

        /// <summary>
        /// Visible region in pixels of the rotated image: left/top is the image point shown at the
        /// picture-box origin. Width and height are kept next to right and bottom, and zoom code
        /// must update all of them together.
        /// </summary>
        private int m_printervprtleft = 0;
        private int m_printervprttop = 0;
        private int m_printervprtright = 0;
        private int m_printervprtbottom = 0;
        private int m_printervprtwidth = 0;
        private int m_printervprtheight = 0;
        #endregion
       
        /// <summary>
        /// Creates the annotation collection and designer controls, then hides the picture box and
        /// scroll bars until an image has loaded.
        /// </summary>
        public uctlImageViewer()
        {
            m_annotations = new Annotations();
            InitializeComponent();
            SizeControls();
 
            SetControlsVisibility(false);
        }
        /// <summary>
        /// Layout is redone after each toggle because the picture box size depends on which scroll
        /// bars are visible.
        /// </summary>
        private void SetControlsVisibility(bool bvisible)
        {
            this.picViewer1.Visible = bvisible;
            SetScrollbarsVisibility(bvisible);
            SizeControls();
            
        }
        private void SetScrollbarsVisibility(bool bvisible)
        {
            if (m_scrollbarsvisible)
            {
                this.vScrollBar1.Visible = bvisible;
                this.hScrollBar1.Visible = bvisible;
            }
            else
            {
                this.vScrollBar1.Visible = false;
                this.hScrollBar1.Visible = false;
            }
        }
        /// <summary>
        /// Puts the picture box at the client origin, sized to the client area minus any visible
        /// scroll bar, and pins the bars to the right and bottom edges. Example: a 637x446 client
        /// with both 16-pixel bars shown gives a 621x430 picture box. The size is left alone when
        /// either dimension would be zero or less.
        /// </summary>
        private void SizeControls()
        {
            this.picViewer1.Left = this.ClientRectangle.Left;
            this.picViewer1.Top = this.ClientRectangle.Top;

            // The bars are positioned even while hidden, so they are already in place when
            // SetScrollbarsVisibility shows them.
            this.vScrollBar1.Top = this.picViewer1.Top;
            this.hScrollBar1.Left = this.picViewer1.Left;

            this.vScrollBar1.Left = this.ClientRectangle.Width - this.vScrollBar1.Width;
            this.hScrollBar1.Top = this.ClientRectangle.Height - this.hScrollBar1.Height;

            this.vScrollBar1.Height = this.ClientRectangle.Height - this.hScrollBar1.Height;
            this.hScrollBar1.Width = this.ClientRectangle.Width - this.vScrollBar1.Width;

            int height=0;
            if ((this.hScrollBar1.Visible) && (m_scrollbarsvisible))
                height = this.ClientRectangle.Height - this.hScrollBar1.Height;
            else
                height = this.ClientRectangle.Height;


            int width=0;
            if ((this.vScrollBar1.Visible) && (m_scrollbarsvisible))
                width = this.ClientRectangle.Width - this.vScrollBar1.Width;
            else
                width = this.ClientRectangle.Width;

            if (width > 0 && height > 0)
                this.picViewer1.Size = new Size(width, height);
  
        }
        /// <summary>
        /// Decodes the first page of filename into locals and replaces the current bitmap and image
        /// only after decoding succeeds, so a failed open keeps the previous picture. Every failure
        /// shows a warning box and returns false; strerrmsg gets the decoder message on load
        /// failures but is untouched for an empty or missing name. OpenImage computes no scale,
        /// viewport or scroll range itself.
        /// </summary>
        public bool OpenImage(string filename,ref string strerrmsg)
        {
            bool bok = false;
            Bitmap bitmap = null;
            Image image = null;
            FrameDimension framedimensions = null;
            int pagescount = 0;
            int pagecurridx = 0;

            if (string.IsNullOrEmpty(filename))
            {
                MessageBox.Show("Illegal file name has been supplied", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!File.Exists(filename))
            {
                MessageBox.Show("File does not exist", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // In multi-page mode the file stays open as an Image, so RefreshImage can later select
            // other frames from it.
            if (m_multipage)
            {
                if (!TryCreateImage(filename, ref image, ref framedimensions, ref pagescount, ref strerrmsg))
                {
                    MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            if (m_multipage)
                bok = TryCreateBitmap(image, ref bitmap, framedimensions, pagecurridx, ref strerrmsg);
            else
                bok = TryCreateBitmap(filename, ref bitmap, ref strerrmsg);

            // A single-page load always reports exactly one page.
            if (m_multipage == false)
                pagescount = 1;

            if (bok == false)
            {
                // A multi-page image opened here is released, because it will not be stored.
                if (image != null)
                    image.Dispose();
                MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }


            // The fields are set directly rather than through PageIdx, so no reload flag is
            // raised.
            m_pageidx = pagecurridx;
            m_pagescount = pagescount;
            if (m_bitmap1 != null)
            {
                m_bitmap1.Dispose();
                m_bitmap1 = null;
            }
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }


            m_bitmap1 = bitmap;
            m_image = image;
            m_framedimensions = framedimensions;

            m_filename = filename;
            // Clearing both flags stops a following RefreshImage from decoding the same file
            // again.
            m_updatefilerequest = false;
            m_updateimagerequest = false;
            SetControlsVisibility(true);

         
            
            return true;
        }
        /// <summary>
        /// Applies pending FileName and PageIdx changes, recomputes the fit-to-page scale and
        /// viewport while FitPage is on, resyncs the scroll bars and repaints. Returns false only
        /// when a pending load fails, after hiding the picture; otherwise returns true, including
        /// when no file is set.
        /// </summary>
        public bool RefreshImage()
        {
            string strerrmsg = "";
            bool bok = false;
            
            // Any open in-place note editor is committed first, because the picture under it may
            // move or change.
            if (m_bitmap1 != null)
                NoteEntryDeActivate();

            if (m_filename != "")
            {
                // Decoding happens only when FileName or PageIdx raised a flag; otherwise the
                // current bitmap is reused and only scale, scroll bars and paint are refreshed.
                if ((m_updatefilerequest == true) || (m_updateimagerequest == true))
                {
                    if (m_image != null)
                    {
                        m_image.Dispose();
                        m_image = null;
                    }
                    // A new file restarts at its first page. The count is refilled by
                    // TryCreateImage in multi-page mode, or set to 1 below.
                    if (m_updatefilerequest == true)
                    {
                        m_pageidx = 0;
                        m_pagescount = 0;
                    }
                    // A new file or page replaces the bitmap, so the old one is released first.
                    if (m_bitmap1 != null)
                    {
                        m_bitmap1.Dispose();
                        m_bitmap1 = null;
                    }
                    // The existence check is made only on a file change; a page change on the same
                    // file goes straight to the decoder, which reports its own error.
                    if ((m_updatefilerequest == true) && (File.Exists(m_filename) == false))
                    {
                        MessageBox.Show("File does not exist", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        SetControlsVisibility(false);
                        m_bitmap1 = null;
                        return false;
                    }
                    if (m_multipage)
                    {
                        if (!TryCreateImage(m_filename, ref m_image, ref m_framedimensions, ref m_pagescount, ref strerrmsg))
                        {
                            MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            SetControlsVisibility(false);
                            m_bitmap1 = null;
                             
                            return false;
                        }
                    }
                    // In multi-page mode page m_pageidx is decoded from the open image into a new
                    // bitmap.
                    if (m_multipage)
                        bok = TryCreateBitmap(m_image, ref m_bitmap1, m_framedimensions, m_pageidx, ref strerrmsg);
                    else
                        bok = TryCreateBitmap(m_filename, ref m_bitmap1, ref strerrmsg);

                        if (!m_multipage)
                    {
                        m_pageidx = 0;
                        m_pagescount = 1;
                    }

                    if (bok == false)
                    {
                        MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        SetControlsVisibility(false);
                        m_bitmap1=null;
                        return false;
                    }
                    // If the current viewport reaches outside the new page's displayed extent, the
                    // view falls back to fit-to-page so it is not left beyond the image. Example:
                    // a viewport ending at x 3000 on a new page 2000 pixels wide forces a fit.
                    int width = 0;
                    int height = 0;
                    printerbitmapextents(ref width, ref height);
                    if (m_printervprtleft < 0)
                        m_fitpage=true;
                    if (m_printervprtright > width)
                        m_fitpage=true;
                    if (m_printervprttop < 0)
                        m_fitpage = true;
                    if (m_printervprtbottom > height)
                        m_fitpage = true;

                    
                    SetControlsVisibility(true);
                    m_updateimagerequest = false;
                    m_updatefilerequest = false;
                }


                // While fitting, the scale comes from the client size, the viewport is reset to
                // the whole bitmap, and printerfittopage then widens it to cover the whole client
                // area at that scale.
                if (m_fitpage)
                {

                    SetFitToPageScale();
                    SetViewportPrinterMaximise();
                    printerfittopage();

                }

                ScrollBarsConfigure();
                   

            }
            // An empty name releases the image and bitmap and hides the viewer.
            if (m_filename=="")
            {
                m_pageidx = 0;
                m_pagescount = 0;
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
                if (m_bitmap1 != null)
                {
                    m_bitmap1.Dispose();
                    m_bitmap1 = null;
                    SetControlsVisibility(false);

                }

            }

   
            
            picViewer1.Invalidate();

            return true;

        }
        /// <summary>
        /// Releases the bitmap and any open multi-page image, committing pending note text first.
        /// The file name is cleared and the viewer hidden only when a bitmap was loaded.
        /// </summary>
        public void CloseImage()
        {
            if (m_bitmap1 != null)
            {
                NoteEntryDeActivate();
                m_bitmap1.Dispose();
                m_bitmap1 = null;
                SetControlsVisibility(false);
                m_filename = "";

            }
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }

        }

        #region mouse operations
        /// <summary>
        /// Set by FileName and cleared by a successful load; makes RefreshImage reopen the file and
        /// return to page 0.
        /// </summary>
        private bool m_updatefilerequest=false;
        /// <summary>
        /// True only between a MouseDown that landed on the bitmap and the matching MouseUp;
        /// MouseMove and MouseUp ignore drags while it is false.
        /// </summary>
        private bool m_picmousedown = false;

        private BandingEnums m_bandingmode = BandingEnums.ZOOM;
        Annotations m_annotations;

        private bool m_displayannotations = false;

        // track selected annotation 

        private bool m_AnnotationEdited = false;

        /// <summary>
        /// Tells which part of the rubber band a drag moves. EntityOnPoint sets it on a hit, and
        /// MouseDown sets ANNOT_ADD for a new band; the hit tests in MouseUp overwrite it as well.
        /// </summary>
        private AnnotationOpEnum m_annotoperation = AnnotationOpEnum.ANNOT_MOVE;

        private InterpolationMode m_interpolationmode = InterpolationMode.Default;
        /// <summary>
        /// Position of the last press. DoubleClick hit-tests here because its EventArgs has no
        /// coordinates.
        /// </summary>
        int m_mousedownx = 0;
        int m_mousedowny = 0;

        /// <summary>
        /// Set when a note has just been created, so the MouseUp that created it skips
        /// NoteEntryDeActivate; MouseUp then clears it.
        /// </summary>
        private bool m_notelockedforedit = false;

        /// <summary>
        /// Annotation bound to the txtEntry in-place editor, or null when none is bound; the index
        /// is passed on to the events.
        /// </summary>
        private Annotation m_noteannot=null;
        private int m_noteannotidx = 0;

        /// <summary>
        /// Open multi-page source image together with its frame dimension; null in single-page mode
        /// or after a release.
        /// </summary>
        private Image m_image = null;
        private FrameDimension m_framedimensions = null;
        /// <summary>
        /// Set by FileName and PageIdx; makes RefreshImage decode the current page again.
        /// </summary>
        private bool m_updateimagerequest = false;
        private int m_pageidx = 0;
        private int m_pagescount = 0;
        private bool m_multipage = false;

        private bool m_highlightannotations = false;

        /// <summary>
        /// True when the press hit an annotation. In EDITONLY a drag does something only when it is
        /// set.
        /// </summary>
        private bool m_mousedownannotation = false;

        /// <summary>
        /// Starts an interaction. A press that maps outside the bitmap is ignored and leaves
        /// m_picmousedown false, so the following move and release do nothing. A right press
        /// selects the annotation under the cursor and returns; the menu appears on release. In
        /// edit modes a left press on an annotation selects it and loads its screen rectangle into
        /// the rubber band. On empty space, ADDEDIT starts a zero-size band at the cursor. Every
        /// other mode starts a zoom band.
        /// </summary>
        private void picViewer1_MouseDown(object sender, MouseEventArgs e)
        {
            int idx = 0;
            bool bfound = false;

            m_mousedownannotation = false;

            Console.WriteLine("dbimageviewer picViewer1_mousedown started");
            if (m_bitmap1 == null)
                return;
            m_AnnotationEdited = false;
            m_mousedownx = e.X;
            m_mousedowny = e.Y;

            int actualx = e.X;
            int actualy = e.Y;
            ScreenToActual(ref actualx, ref actualy);

            // The bounds check is made in image pixels. Example: at scale 0.5 with the viewport at
            // the origin and a 1000-pixel-wide bitmap, screen x 500 maps to 1000 and is accepted,
            // while x 502 maps to 1004 and is ignored.
            if (actualx < 0)
                return;
            if (actualy < 0)
                return;
            if (actualx > m_bitmap1.Width)
                return;
            if (actualy > m_bitmap1.Height)
                return;

            m_picmousedown = true;

            if (e.Button == MouseButtons.Right)
            {
                // Only enabled annotations are hit-tested. The selection is repainted at once, so
                // the menu shown on release belongs to a visible selection.
                bfound = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation,true);
                if (bfound)
                {
                    m_annotations.DeselectAnnotations();

                    Annotation objannot = m_annotations[idx];

                    int left = objannot.Left;
                    int top = objannot.Top;
                    int right = objannot.Left + objannot.Width;
                    int bottom = objannot.Top + objannot.Height;

                    // The band starts as the annotation's screen rectangle, so later drags resize
                    // or move it from there.
                    this.ActualToScreen(ref left, ref top, ref right, ref bottom);

                    m_rubberbandleft = left;
                    m_rubberbandtop = top;
                    m_rubberbandright = right;
                    m_rubberbandbottom = bottom;
                    m_annotations[idx].Selected = true;

                    picViewer1.Invalidate();
                }
                return;
            }
            if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
            {
                bfound = EntityOnPoint(e.X, e.Y,ref idx, ref m_annotoperation,true);
                if (bfound)
                {

                    m_mousedownannotation = true;
                    
                    m_annotations.DeselectAnnotations();

                    Annotation objannot=m_annotations[idx];
                    m_annotations[idx].Selected = true;

                    int left = objannot.Left;
                    int top = objannot.Top;
                    int right = objannot.Left + objannot.Width;
                    int bottom = objannot.Top + objannot.Height;

                    this.ActualToScreen(ref left, ref top, ref right, ref bottom);


                    m_rubberbandleft = left;
                    m_rubberbandtop = top;
                    m_rubberbandright = right;
                    m_rubberbandbottom = bottom;

                    picViewer1.Invalidate();
                }
                else
                {
                    // In EDITONLY, a press on empty space only clears the selection;
                    // m_mousedownannotation stays false, so the drag that follows does nothing.
                    m_annotations.DeselectAnnotations();
                    if (m_bandingmode == BandingEnums.ADDEDIT)
                    {
                        m_annotoperation = AnnotationOpEnum.ANNOT_ADD;
                        m_rubberbandleft = e.X;
                        m_rubberbandtop = e.Y;
                        m_rubberbandright = e.X;
                        m_rubberbandbottom = e.Y;
                    }
                }
            }
            else
            {
                m_rubberbandleft = e.X;
                m_rubberbandtop = e.Y;
                m_rubberbandright = e.X;
                m_rubberbandbottom = e.Y;


            }
            
              // The previous position is reset to the press, so the first MouseMove delta is
              // measured from here.
              m_prevmousex = e.X;
                m_prevmousey = e.Y;
            
                Console.WriteLine("dbimageviewer picViewer1_mousedown ended");
        }
        /// <summary>
        /// Finds the topmost annotation whose screen rectangle contains (x,y), with no grab margin,
        /// skipping deleted, hidden and selected ones, so the selected annotation never gets a
        /// hover highlight. Returns false at once when highlighting is off or the list is empty; on
        /// a miss idx ends at -1.
        /// </summary>
        private bool EntityHighlightOnPoint(int x, int y, ref int idx)
        {
            idx = 0;

            if (m_highlightannotations == false)
                return false;

            if (m_annotations.Count == 0)
                return false;

            Annotation objannot;

            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;

            // based on hit test return annotation and also the operaton expected
            // need to test in reverse order as topmost annotations are on top of the list

            for (idx = m_annotations.Count - 1; idx >= 0; idx--)
            {
                objannot = m_annotations[idx];

                if (objannot.Deleted==false)
                {
                    if (objannot.Visible)
                    {
                        if (objannot.Selected == false)
                        {

                            left = objannot.Left;
                            top = objannot.Top;
                            right = objannot.Left + objannot.Width;
                            bottom = objannot.Top + objannot.Height;


                            this.ActualToScreen(ref left, ref top, ref right, ref bottom);

                            int middlev = left + (right - left) / 2;
                            int middleh = top + (bottom - top) / 2;


                            if ((x >= left) && (x <= right))
                            {
                                if ((y >= top) && (y <= bottom))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Hit-tests from the end of the list, so annotations added later (painted on top) win.
        /// Deleted and hidden annotations are skipped, and disabled ones too when bonlyenabled is
        /// set. On a hit it reports the grab operation. Example: a screen rectangle 100..200 x
        /// 100..160 (middles 150 and 130) with an offset of 4: (102,131) gives RESIZE_LEFT,
        /// (150,98) gives RESIZE_TOP and (120,98) gives MOVE. On a miss idx ends at -1 and
        /// annotoperation is unchanged.
        /// </summary>
        private bool EntityOnPoint(int x, int y, ref int idx, ref AnnotationOpEnum annotoperation, bool bonlyenabled)
        {
            idx = 0;

            if (m_annotations.Count == 0)
                return false;

            Annotation objannot;

            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;

            // based on hit test return annotation and also the operaton expected
            // need to test in reverse order as topmost annotations are on top of the list

            for (idx = m_annotations.Count - 1; idx >= 0; idx--)
            {
                objannot = m_annotations[idx];
                bool bok = true;
                if (bonlyenabled)
                    bok = objannot.Enabled;

                if (objannot.Deleted==false)
                {
                    if (objannot.Visible)
                    {
                        if (bok)
                        {
       

                            left = objannot.Left;
                            top = objannot.Top;
                            right = objannot.Left + objannot.Width;
                            bottom = objannot.Top + objannot.Height;


                            // Annotation coordinates are unrotated bitmap pixels, so they are
                            // converted to picture-box pixels before the test.
                            ActualToScreen(ref left, ref top, ref right, ref bottom);

                            int middlev = top + (bottom-top)/2;
                            int middleh = left + (right-left)/2;

                            // The grab margin widens the test box by m_grabberoffset on every
                            // side, so handles just outside the rectangle still count.
                            if ((x >= left - m_grabberoffset) && (x <= right + m_grabberoffset))
                            {
                                if ((y >= top - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                                {

                                    // The bands are checked in order: left edge, right edge, top
                                    // edge, bottom edge. The first band that matches decides; a
                                    // point in a band but away from its handles becomes a move.
                                    if ((x >= left - m_grabberoffset) && (x <= left + m_grabberoffset))
                                    {

                                        if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOPLEFT;
                                        else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOMLEFT;
                                        else if ((y >= middlev - m_grabberoffset) && (y <= middlev + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_LEFT;
                                        else
                                            annotoperation = AnnotationOpEnum.ANNOT_MOVE;

                                        Console.WriteLine("Entity found on point!!!!!!!!");
                                        return true;

                                    }
                                    else if ((x >= right - m_grabberoffset) && (x <= right + m_grabberoffset))
                                    {

                                        if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOPRIGHT;
                                        else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOMRIGHT;

                                        else if ((y >= middlev - m_grabberoffset) && (y <= middlev + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_RIGHT;
                                        else
                                            annotoperation = AnnotationOpEnum.ANNOT_MOVE;

                                        Console.WriteLine("Entity found on point!!!!!!!!");
                                        return true;
                                    }
                                    else if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                                    {
                                      
                                        if ((x >= middleh - m_grabberoffset) && (x <= middleh + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOP;
                                        else
                                            annotoperation = AnnotationOpEnum.ANNOT_MOVE;

                                        Console.WriteLine("Entity found on point!!!!!!!!");
                                        return true;
                                 
                                    }
                                    else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                                    {
                                    
                                        if ((x >= middleh - m_grabberoffset) && (x <= middleh + m_grabberoffset))
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOM;
                                        else
                                            annotoperation = AnnotationOpEnum.ANNOT_MOVE;

                                        Console.WriteLine("Entity found on point!!!!!!!!");
                                        return true;

                                    }
                                    
                                    // Inside the box but on no edge band: the whole annotation is
                                    // moved.
                                    annotoperation = AnnotationOpEnum.ANNOT_MOVE;
                                    Console.WriteLine("Entity found on point!!!!!!!!");
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A zoom band keeps its start corner fixed; the opposite corner follows the mouse by the
        /// movement since the previous event.
        /// </summary>
        private void RubberbandZoomSave(MouseEventArgs e)
        {
            m_rubberbandright = m_rubberbandright + (e.X - m_prevmousex);
            m_rubberbandbottom = m_rubberbandbottom + (e.Y - m_prevmousey);
        }
        /// <summary>
        /// Shifts only the band edges that the current operation owns, by the mouse movement since
        /// the previous event. Example: with MOVE, a move from (50,50) to (60,45) adds 10 to left
        /// and right and subtracts 5 from top and bottom; with RESIZE_LEFT only left gains 10.
        /// </summary>
        private void RubberbandAnnotSave(MouseEventArgs e)
        {


            if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_TOPLEFT)
            {
                m_rubberbandleft = m_rubberbandleft + (e.X - m_prevmousex);
                m_rubberbandtop = m_rubberbandtop + (e.Y - m_prevmousey);
            }
            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_TOPRIGHT)
            {
                m_rubberbandright = m_rubberbandright + (e.X - m_prevmousex);
                m_rubberbandtop = m_rubberbandtop + (e.Y - m_prevmousey);
            }
            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_BOTTOMLEFT)
            {

                m_rubberbandleft = m_rubberbandleft + (e.X - m_prevmousex);
                m_rubberbandbottom = m_rubberbandbottom + (e.Y - m_prevmousey);
            }

            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_LEFT)
            {
                m_rubberbandleft= m_rubberbandleft + (e.X - m_prevmousex);
            }
            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_TOP)
            {
                m_rubberbandtop= m_rubberbandtop + (e.Y - m_prevmousey);
            }
            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_RIGHT)
            {
                m_rubberbandright = m_rubberbandright + (e.X - m_prevmousex);
            }
            else if (m_annotoperation == AnnotationOpEnum.ANNOT_RESIZE_BOTTOM)
            {
                m_rubberbandbottom = m_rubberbandbottom + (e.Y - m_prevmousey);
            }


            else if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
            {
                m_rubberbandleft = m_rubberbandleft + (e.X - m_prevmousex);
                m_rubberbandtop = m_rubberbandtop + (e.Y - m_prevmousey);
                m_rubberbandright = m_rubberbandright + (e.X - m_prevmousex);
                m_rubberbandbottom = m_rubberbandbottom + (e.Y - m_prevmousey);
            }
            else

            {
                // Any other operation, which is ANNOT_ADD in practice, grows the band from its
                // fixed start corner like a zoom band.
                m_rubberbandright = m_rubberbandright + (e.X - m_prevmousex);
                m_rubberbandbottom = m_rubberbandbottom + (e.Y - m_prevmousey);
            }


        }
        /// <summary>
        /// DrawReversibleFrame inverts the screen pixels, so drawing the same rectangle twice
        /// erases it. Callers therefore redraw the old band, then draw the new one on each move,
        /// and redraw the last band once more on release. The rectangle is normalised, clipped to
        /// the picture box and converted to desktop coordinates, which DrawReversibleFrame
        /// requires.
        /// </summary>
        private void DrawRubberBand(int rubberbandleft, int rubberbandtop, int rubberbandright, int rubberbandbottom)
        {
            Rectangle rect = new Rectangle();

            var target = this.picViewer1;
                    
            NormaliseRect(ref rubberbandleft, ref rubberbandtop, ref rubberbandright, ref rubberbandbottom);

            // Clamping left and top to 0 matches the client rectangle, whose origin is 0,0.
            if (rubberbandleft < this.picViewer1.ClientRectangle.Left)
                rubberbandleft = 0;
            if (rubberbandtop < this.picViewer1.ClientRectangle.Top)
                rubberbandtop = 0;
            if (rubberbandright > this.picViewer1.ClientRectangle.Width)
                rubberbandright = this.picViewer1.ClientRectangle.Width;
            if (rubberbandbottom > this.picViewer1.ClientRectangle.Height)
                rubberbandbottom = this.picViewer1.ClientRectangle.Height;

            var topLeft = target.PointToScreen(new Point(rubberbandleft, rubberbandtop));
            var bottomRight = target.PointToScreen(new Point(rubberbandright, rubberbandbottom));


            rect.X = topLeft.X;
            rect.Y = topLeft.Y;
            rect.Width = bottomRight.X - topLeft.X;
            rect.Height = bottomRight.Y - topLeft.Y;

            ControlPaint.DrawReversibleFrame(rect, Color.Black, FrameStyle.Dashed);
    
        }
        /// <summary>
        /// Sets the hover cursor. ZOOM shows the zoom cursor from LoadZoomIcon, or the default
        /// cursor when it failed to load; SELECTONLY always shows the default. In edit modes only
        /// the selected annotation's handles give resize cursors; any other position gives the
        /// default.
        /// </summary>
        private void CursorDisplay(int x, int y)
        {
            int idx=0;

            if (m_bitmap1 == null)
                return;

            Annotation objannot=m_annotations.GetSelected(ref idx);

            if (m_bandingmode == BandingEnums.ZOOM)
            {
                if (m_cursorzoom != null)
                    this.picViewer1.Cursor = m_cursorzoom;
                else
                    this.picViewer1.Cursor = Cursors.Default;
                return;
            }
            else if (m_bandingmode == BandingEnums.SELECTONLY)
            {
                    this.picViewer1.Cursor = Cursors.Default;
                    return;
            }

            if (objannot == null)
            {
                this.picViewer1.Cursor = Cursors.Default;
                return;
            }



            int left =objannot.Left;
            int top = objannot.Top;
            int right = objannot.Left + objannot.Width;
            int bottom = objannot.Top + objannot.Height;

            ActualToScreen(ref left, ref top, ref right, ref bottom);

            int middlev = top + (bottom - top) / 2;
            int middleh = left + (right - left) / 2;

            if ((x >= left - m_grabberoffset) && (x <= right + m_grabberoffset))
            {
                if ((y >= top - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                {

                    // Corners give diagonal cursors (top-left and bottom-right SizeNWSE, the other
                    // two SizeNESW), middles of left and right edges give SizeWE, middles of top
                    // and bottom give SizeNS. A point on an edge band away from these handles
                    // falls through to the default cursor.
                    if ((x >= left - m_grabberoffset) && (x <= left + m_grabberoffset))
                    {

                        if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeNWSE;
                            return;
                        }
                        else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeNESW;
                            return;
                        }
                        else if ((y >= middlev - m_grabberoffset) && (y <= middlev + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeWE;
                            return;
                        }

                    }
                    else if ((x >= right - m_grabberoffset) && (x <= right + m_grabberoffset))
                    {

                        if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeNESW;
                            return;
                        }
                        else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeNWSE;
                            return;
                        }
                        else if ((y >= middlev - m_grabberoffset) && (y <= middlev + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeWE;
                            return;
                        }
                    }
                    else if ((y >= top - m_grabberoffset) && (y <= top + m_grabberoffset))
                    {

                        if ((x >= middleh - m_grabberoffset) && (x <= middleh + m_grabberoffset))
                        {
                         this.picViewer1.Cursor = Cursors.SizeNS;
                         return;
                        }

                    }
                    else if ((y >= bottom - m_grabberoffset) && (y <= bottom + m_grabberoffset))
                    {

                        if ((x >= middleh - m_grabberoffset) && (x <= middleh + m_grabberoffset))
                        {
                            this.picViewer1.Cursor = Cursors.SizeNS;
                            return;
                          
                        }

                    }

                    this.picViewer1.Cursor = Cursors.Default;

                    return;
                }
            }
            this.picViewer1.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Gives hover feedback while no edit drag is in progress, then, if a left drag was
        /// accepted by MouseDown, updates the rubber band and redraws it.
        /// </summary>
        private void picViewer1_MouseMove(object sender, MouseEventArgs e)
        {
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            bool highlightchanged = false;
            if (m_bitmap1 == null)
                return;

           Console.WriteLine("mouse move");


            // create 'hot tracking' of entity on mouse
            // when over an entity change the cursor to the appropriate cursor 
                if (m_AnnotationEdited == false)
                {
                CursorDisplay(e.X, e.Y);

                if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
                {

                    if (m_highlightannotations == true)
                    {

                         bool bfound = false;
                        // need to save status of last highlighted annotation, if it has changed we need to redraw appropriately

                        int lasthighlightedidx = 0;
                        // The previous highlight is remembered, all highlights are cleared, and
                        // the annotation under the cursor is found again. The picture is repainted
                        // only when the highlighted annotation changed, for example from none to A
                        // or from A to B, not on every move.
                        Annotation lasthighlighted = m_annotations.GetHighlighted(ref lasthighlightedidx);
                        m_annotations.UnHighlightAnnotations();
    
                            bfound = EntityHighlightOnPoint(e.X, e.Y,ref lasthighlightedidx);
                        
                            if (bfound == true)
                            {
                                Annotation currenthighlighted = m_annotations[lasthighlightedidx];
                                if (currenthighlighted.Highlight == true)
                                {
                                    if (lasthighlighted == null)
                                        highlightchanged = true;
                                    else if (lasthighlighted != currenthighlighted)
                                        highlightchanged = true;

                                    currenthighlighted.IsHighlighted = true;
                                }
                            }
                            else
                            {
                                if (lasthighlighted!=null)
                                    highlightchanged = true;
                            }


                            if (highlightchanged == true)
                            {
                                Console.WriteLine("Refresh drawing as highlight state has changed");
                                picViewer1.Invalidate();
                            }
                    }
                }
                }
            // Nothing more is done unless MouseDown accepted the press.
            if (m_picmousedown == false)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // The old band is kept so it can be erased after the update.
                left = m_rubberbandleft;
                top = m_rubberbandtop;
                right = m_rubberbandright;
                bottom = m_rubberbandbottom;


                if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
                {
                    // EDITONLY drags only after a press on an annotation; ADDEDIT always drags,
                    // editing the annotation that was hit or growing a new band.
                    if (m_bandingmode == BandingEnums.EDITONLY)
                    {
                        if (m_mousedownannotation == true)
                        {
                            // Marks that the drag changed the band; MouseUp commits only then, so
                            // a plain click neither creates nor moves anything.
                            m_AnnotationEdited = true;
                            RubberbandAnnotSave(e);
                            // The first call erases the previous frame, the second draws the
                            // updated one.
                            DrawRubberBand(left, top, right, bottom);   
                                DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);
                        }
                    }
                    else
                    {
                        m_AnnotationEdited = true;
                        RubberbandAnnotSave(e);
                        DrawRubberBand(left, top, right, bottom);   
                            DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);       
                    }

                }
                else
                {
                    RubberbandZoomSave(e);
                    DrawRubberBand(left, top, right, bottom);   
                        DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);
                }

                    

            }
            
            // Stored for the delta of the next move.
            m_prevmousex = e.X;
            m_prevmousey = e.Y;
        }
        /// <summary>
        /// Ends an interaction. After a left drag in edit modes, the band becomes a new annotation
        /// (ANNOT_ADD) or an edit of the selected one; in other modes it becomes a zoom. A right
        /// release in edit modes shows the annotation menu. Edit modes then report the annotation
        /// under the release point through AnnotationSelected.
        /// </summary>
        private void picViewer1_MouseUp(object sender, MouseEventArgs e)
        {
            bool bfound = false;
            int idx = 0;

            Console.WriteLine("dbimageviewer picViewer1_mouseup started");
            if (m_bitmap1 == null)
                return;

            if (m_picmousedown == false)
                return;

            if (e.Button == MouseButtons.Left)
            {

                if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
                {
                    if (m_AnnotationEdited == true)
                    {
                        // Erases the band MouseMove left on screen, then applies any movement
                        // since the last move.
                        DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);   
                        RubberbandAnnotSave(e);
                        // if new EDIT else ADD

                        if (m_annotoperation == AnnotationOpEnum.ANNOT_ADD)
                            CreateAnnotation(sender, e);
                        else
                            EditAnnotation(sender, e);


                    }
                }
                else
                {
                    // Erases the band, then turns it into the new viewport and scale through
                    // ZoomToRegion.
                    DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);     
                    RubberbandZoomSave(e);
                    ZoomToRegion();
                    // invoke
                    try
                    {
                        ZoomRegionDrawn();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
                {

                    // Hit-tests enabled annotations at the release point; this also overwrites
                    // m_annotoperation.
                    bfound = EntityOnPoint(e.X, e.Y,ref idx, ref m_annotoperation,true);
                    if (bfound)
                    {
                        Annotation objannot = m_annotations[idx];

                    // invoke
                        try
                        {
                            AnnotationSelected(sender, e, objannot,idx);
                        }
                        catch
                        {
                        }
                    }
                }
                // The edit state is reset and the picture repainted, so committed changes and the
                // new selection become visible.
                m_AnnotationEdited = false;
                picViewer1.Invalidate();
                // The note editor is closed on release, unless this release has just created a
                // note.
                if (m_notelockedforedit == false)
                    NoteEntryDeActivate();

                m_notelockedforedit=false;
                Console.WriteLine("dbimageviewer picViewer1_mouseup ended");
            }
            // The right-button selection was made in MouseDown; here the menu is shown and
            // AnnotationSelected raised, in edit modes only.
            if (e.Button == MouseButtons.Right)
            {
                if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
                {
                    bfound = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation, true);
                    if (bfound)
                    {
                        Annotation objannot = m_annotations[idx];

                        this.ShowAnnotationContextMenu(objannot, e.X, e.Y);
                        
                        // invoke
                        try
                        {
                            AnnotationSelected(sender, e, objannot, idx);
                        }
                        catch
                        {
                        }
                    }


                }
                picViewer1.Invalidate();
            }

            // Ends the drag whichever button was released.
            m_picmousedown = false;
        }
        /// <summary>
        /// X and Y are picViewer1 coordinates converted with this control's PointToScreen; the two
        /// agree because SizeControls places picViewer1 at the client origin. The Edit item and its
        /// separator are shown only for notes.
        /// </summary>
        private void ShowAnnotationContextMenu(Annotation objannot, int X, int Y)
        {
            if (m_annotationcontextmenu == false)
                return;

            Point p = this.PointToScreen(new Point(X, Y));


            if (objannot.Type != (int)AnnotationEnum.NOTE)
            {
                this.mnuEditAnnot.Visible = false;
                this.mnuAnnotSep1.Visible = false;
            }
            else
            {
                this.mnuEditAnnot.Visible = true;
                this.mnuAnnotSep1.Visible = true;
            }


            this.rcmnuAnnotation.Show(p);
        }
        /// <summary>
        /// Commits the rubber band to the selected annotation: screen pixels are converted to
        /// unrotated bitmap pixels, clipped to the bitmap, then stored, and AnnotationEdited is
        /// raised with the annotation's index. Does nothing when no annotation is selected.
        /// </summary>
        private void EditAnnotation(object sender, MouseEventArgs e)
        {
            int idx = 0;

            Annotation objannot = m_annotations.GetSelected(ref idx);
            if (objannot == null)
                return;

            int actualleft = m_rubberbandleft;
            int actualtop = m_rubberbandtop;
            int actualright = m_rubberbandright;
            int actualbottom = m_rubberbandbottom;

            ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);


            AnnotationAdjustToImage(ref actualleft, ref actualtop, ref actualright, ref actualbottom);

            objannot.Left = actualleft;
            objannot.Top = actualtop;
            objannot.Width = actualright - actualleft;
            objannot.Height = actualbottom - actualtop;
            // invoke
            try
            {
                AnnotationEdited(objannot, idx);
            }
            catch
            {
            }
            
        }
        /// <summary>
        /// Clips a rectangle in bitmap pixels to the bitmap. For MOVE the width and height are kept
        /// by shifting the opposite edge as well; resizes only clip the edge that overflows.
        /// Example with a bitmap 1000 wide: a move to left -30, right 170 becomes 0..200; a move to
        /// 900..1100 becomes 800..1000. A rectangle wider than the bitmap ends with left at 0.
        /// </summary>
        private void AnnotationAdjustToImage(ref int actualleft, ref int actualtop,ref int actualright,ref int actualbottom)
        {
            int objwidth = actualright - actualleft;
            int objheight = actualbottom - actualtop;

            if (actualleft < 0)
            {
                actualleft = 0;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    actualright = actualleft + objwidth;
                    objwidth = actualright - actualleft;
                }
            }
            if (actualtop < 0)
            {
                actualtop = 0;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    actualbottom = actualtop + objheight;
                    objheight = actualbottom - actualtop;
                }
            }
            if (actualright > m_bitmap1.Width)
            {
                actualright = m_bitmap1.Width;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    if (actualright - objwidth < 0)
                        actualleft = 0;
                    else
                        actualleft = actualright - objwidth;

                }
            }
            if (actualbottom > m_bitmap1.Height)
            {
                actualbottom = m_bitmap1.Height;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    if (actualbottom - objheight < 0)
                        actualtop = 0;
                    else
                        actualtop = actualbottom - objheight;
                }
            }

        }

        /// <summary>
        /// NOTE mode creates a note; every other mode creates a RECTTRANSPARENT filled rectangle.
        /// </summary>
        private void CreateAnnotation(object sender, MouseEventArgs e)
        {
            if (m_newannotationmode == AnnotationEnum.NOTE)
                CreateNoteAnnotation(sender, e);
            else
                CreateFilledRectangleAnnotation(sender, e);
        }
        /// <summary>
        /// Turns the rubber band into a note. The band is converted to bitmap pixels and must be at
        /// least 100 pixels each way; the user must then enter non-empty text in InputBox. Only
        /// then is the note added at the end of the list, and AnnotationCreated raised with its
        /// index.
        /// </summary>
        private void CreateNoteAnnotation(object sender, MouseEventArgs e)
        {

            int left = m_rubberbandleft;
            int top = m_rubberbandtop;
            int right = m_rubberbandright;
            int bottom = m_rubberbandbottom;

            int idx = 0;

            NoteEntryDeActivate();

            Annotation objannot = new Annotation();

            ScreenToActual(ref left, ref top, ref right, ref bottom);

            // The 100-pixel minimum is in image pixels and is checked before clipping. Example: at
            // scale 2 the band must span at least 200 screen pixels each way; at scale 0.25, only
            // 25.
            if ((right - left) < 100)
                return;
            if ((bottom - top) < 100)
                return;


            AnnotationAdjustToImage(ref left, ref top, ref right, ref bottom);


            objannot.Left = left;
            objannot.Top = top;
            objannot.Width = right - left;
            objannot.Height = bottom - top;

            // Type is set from the mode and then to NOTE; both give NOTE here, because
            // CreateAnnotation calls this method only in NOTE mode.
            objannot.Type = (int)m_newannotationmode;

        

            objannot.BorderColor = Color.Black;
            objannot.BorderVisible = true;
            objannot.BackColor = this.m_notebackcolor;
            objannot.ForeColor = this.m_noteforecolor;
            objannot.Type = (int)AnnotationEnum.NOTE;
            objannot.Transparency = 100;
            objannot.Visible = true;
            objannot.Enabled = true;
            objannot.Selected = true;

            // Date and time text are formatted with the current culture.
            DateTime dt = DateTime.Now;
            objannot.Date = dt.ToShortDateString();
            objannot.Time = dt.ToLongTimeString();

            var target = this.picViewer1;
            // The dialog opens at the band's top-left corner, converted to desktop coordinates.
            Point p = target.PointToScreen(new Point(m_rubberbandleft, m_rubberbandtop));
            Point po = target.PointToScreen(new Point(m_rubberbandright, m_rubberbandbottom));

            string v = objannot.Text;
            DialogResult result = InputBox("Note", "Enter Text", p.X, p.Y, ref v);
            // Cancel or empty text discards the note: it is never added, and no event is raised.
            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            if (v == "")
                return;
      
            // new annotation so 

            m_annotations.Add(objannot);
            // The new note is last in the list, so it is painted on top and found first by the
            // reverse hit tests.
            idx = m_annotations.Count-1;
            // The lock stops the current MouseUp from closing the note editor; NOTE_ADD makes a
            // later NoteEntryDeActivate report a creation.
            m_notelockedforedit = true;
            m_noteoperation = NoteOpEnum.NOTE_ADD;
            objannot.Text = v;
            try
            {
                AnnotationCreated(objannot, idx);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Prompts for new note text at the rubber band's top-left; MouseDown set the band to this
        /// annotation's rectangle. Cancel or empty text leaves the note unchanged and raises
        /// nothing.
        /// </summary>
        private void EditNoteAnnotation(Annotation objannot, int annotidx)
        {

            var target = this.picViewer1;
            Point p = target.PointToScreen(new Point(m_rubberbandleft, m_rubberbandtop));
            Point po = target.PointToScreen(new Point(m_rubberbandright, m_rubberbandbottom));

            string v = objannot.Text;
            DialogResult result = InputBox("Note", "Enter Text", p.X, p.Y, ref v);
            if (result != System.Windows.Forms.DialogResult.OK)
                return;

            if (v == "")
                return;


            objannot.Text = v;
            picViewer1.Invalidate();
            // invoke
            try
            {
                AnnotationEdited(objannot,annotidx);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a modal text prompt at the given desktop position and returns its DialogResult.
        /// Enter and Escape act on OK and Cancel through AcceptButton and CancelButton.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, int left,int top, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;

            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The width is at least 300 pixels, or the label's right edge plus 10 if that is more.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;

            form.Left = left;
            form.Top = top;


            form.StartPosition = FormStartPosition.Manual;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // value receives the text even on Cancel; callers check the returned result.
            value = textBox.Text;
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
            // disposed here.
            form.Dispose();
            return dialogResult;
        }
        /// <summary>
        /// Committing on focus loss stores typed text as soon as the user clicks elsewhere.
        /// </summary>
        private void txtEntry_LostFocus(object sender, EventArgs e)
        {
            NoteEntryDeActivate();
        }
        /// <summary>
        /// Shows txtEntry over the rubber band as an in-place note editor bound to objannot. The
        /// font size is FontSize x scale x 3, matching DrawNote's FontSize x 3 in image pixels
        /// under the scale transform. Example: FontSize 20 at scale 0.5 gives a 30-point editor
        /// font.
        /// </summary>
        private void NoteEntryActivate(Annotation objannot, int annotidx)
        {
            m_noteannot = objannot;
            m_noteannotidx = annotidx;

            var target = this.picViewer1;
            Point p = target.PointToScreen(new Point(m_rubberbandleft, m_rubberbandtop));
            Point po = target.PointToScreen(new Point(m_rubberbandright, m_rubberbandbottom));

            int fact = 3;

            if (m_noteoperation == NoteOpEnum.NOTE_EDIT)
            {
                float fsize = m_noteannot.FontSize * m_fscale * fact;
                Font newf = new Font(m_noteannot.FontName, fsize, FontStyle.Regular);
                this.txtEntry.Font = newf;
                

            }
            else
            {
                string lfontname;
                float fsize = m_fontsize * m_fscale * fact;
                if (m_fontname == "")
                    lfontname = this.Font.Name;
                else
                    lfontname = m_fontname;

                Font newf = new Font(lfontname, fsize, FontStyle.Regular);
                this.txtEntry.Font = newf;
                // A note being added takes the editor's font name and size, so DrawNote later
                // renders it the same way.
                m_noteannot.FontName = txtEntry.Font.Name;
                m_noteannot.FontSize= m_fontsize;
            }
            txtEntry.ForeColor = objannot.ForeColor;
            txtEntry.BackColor = objannot.BackColor;

            // The box is placed at band coordinates in picViewer1 space on this control; both
            // share the same origin. Its size is the difference between the converted corners,
            // which equals the band size.
            txtEntry.Left = m_rubberbandleft;
            txtEntry.Top = m_rubberbandtop;
            txtEntry.Width = po.X - p.X;
            txtEntry.Height = po.Y - p.Y;

            txtEntry.Visible = true;
            try
            {
                this.ActiveControl = this.txtEntry;
            }
            catch
            {
            }
            this.txtEntry.Text = objannot.Text;
            
        }
        /// <summary>
        /// Commits the in-place editor. It does nothing unless a note is bound and txtEntry is
        /// visible; otherwise it hides the box, stores its text (blank becomes the literal
        /// "EMPTY"), raises AnnotationCreated or AnnotationEdited according to m_noteoperation, and
        /// unbinds.
        /// </summary>
        private void NoteEntryDeActivate()
        {
            if (m_noteannot == null)
                return;

            if (this.txtEntry.Visible == false)
                return;

            this.txtEntry.Visible = false;
            
           
            if ((txtEntry.Text == null) || (txtEntry.Text == ""))
                m_noteannot.Text = "EMPTY";
            else
                m_noteannot.Text = txtEntry.Text;

            if (m_noteoperation == NoteOpEnum.NOTE_ADD)
            {
                //invoke
                try
                {
                    AnnotationCreated(m_noteannot, m_noteannotidx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

            }
            if (m_noteoperation == NoteOpEnum.NOTE_EDIT)
            {
                // invoke
                try
                {
                    AnnotationEdited(m_noteannot,m_noteannotidx);
                }
                catch
                {
                }


            }
            // Unbinding makes repeated calls from LostFocus, Leave, MouseUp, scrolling or zooming
            // do nothing.
            m_noteannot = null;
           
        }
        /// <summary>
        /// Turns the rubber band into a lime-green rectangle at fill alpha 100 of 255 with a black
        /// border, typed RECTTRANSPARENT. There is no minimum size. The rectangle is added last and
        /// reported with AnnotationCreated at its index.
        /// </summary>
        private void CreateFilledRectangleAnnotation(object sender, MouseEventArgs e)
        {
            int left = m_rubberbandleft;
            int top = m_rubberbandtop;
            int right = m_rubberbandright;
            int bottom = m_rubberbandbottom;

            Annotation objannot = new Annotation();

            ScreenToActual(ref left, ref top, ref right, ref bottom);

            AnnotationAdjustToImage(ref left, ref top, ref right, ref bottom);


            objannot.Left = left;
            objannot.Top = top;
            objannot.Width = right -left;
            objannot.Height = bottom - top; 
            objannot.BorderColor = Color.Black;
            objannot.BorderVisible = true;
            objannot.BackColor = Color.LimeGreen; 
            objannot.Type = (int)AnnotationEnum.RECTTRANSPARENT;
            
       
            objannot.BackAlpha = 100;
            objannot.Transparency = 100;
            objannot.Visible = true;
            objannot.Enabled = true;
            objannot.Selected = true;
            
            DateTime dt = DateTime.Now;
            objannot.Date = dt.ToShortDateString();
            objannot.Time = dt.ToLongTimeString();
            // invoke
            m_annotations.Add(objannot);
            try
            {
                AnnotationCreated(objannot, m_annotations.Count-1);
            }
            catch
            {
            }

     
        }
        /// <summary>
        /// Empties the collection without raising events or repainting.
        /// </summary>
        public void ClearAnnotations()
        {
            m_annotations.Clear();
        }
        /// <summary>
        /// Turns the dragged band into a new viewport and scale. Example: at scale 0.5 with a
        /// 2000-pixel viewport, a band across screen x 200..600 covers image x 400..1200 from the
        /// viewport origin. The new viewport is 800 wide, the factor 2000/800 = 2.5, and the new
        /// scale 1.25, so 800 image pixels fill the same 1000 screen pixels.
        /// </summary>
        private void ZoomToRegion()
        {
            
            const float fzoommaxfact=1000F;
            const float fzoomminfact=0.01F;

            float fzoomdifffact = 1F;

            int screenwidth;
            int screenheight;

            int vprtleft = 0;
            int vprttop = 0;
            int vprtright = 0;
            int vprtbottom = 0;

            int newvprtwidth=0;
            int newvprtheight=0;


            int deltavrtleft=1;
            int deltavrttop=1;
            int deltavrtright=1;
            int deltavrtbottom=1;

            int deltavrtwidth=1;
            int deltavrtheight=1;
            
            // normalise rectangle
            NormaliseRect(ref this.m_rubberbandleft, ref this.m_rubberbandtop, ref this.m_rubberbandright, ref this.m_rubberbandbottom);

            int actualleft = m_rubberbandleft;
            int actualtop = m_rubberbandtop;
            int actualright = m_rubberbandright;
            int actualbottom = m_rubberbandbottom;


            // The band is clipped to the image by a round trip through bitmap pixels, so the zoom
            // never reaches past the picture.
            ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);

            if (actualleft < 0)
                actualleft = 0;
            if (actualtop < 0)
                actualtop = 0;

            if (actualright > m_bitmap1.Width)
                actualright = m_bitmap1.Width;
            if (actualbottom > m_bitmap1.Height)
                actualbottom = m_bitmap1.Height;


            m_rubberbandleft = actualleft;
            m_rubberbandtop = actualtop;
            m_rubberbandright = actualright;
            m_rubberbandbottom = actualbottom;

            ActualToScreen(ref m_rubberbandleft, ref m_rubberbandtop, ref m_rubberbandright, ref m_rubberbandbottom);


            m_rubberbandwidth = m_rubberbandright - m_rubberbandleft;
            m_rubberbandheight = m_rubberbandbottom - m_rubberbandtop;



            vprtleft = m_printervprtleft;
            vprttop = m_printervprttop;
            vprtright = m_printervprtright;
            vprtbottom = m_printervprtbottom;

            screenwidth = vprtright - vprtleft;
            screenheight = vprtbottom - vprttop;

            // Dividing the band's screen coordinates by the scale gives offsets, in image pixels,
            // from the current viewport origin.
            deltavrtleft = System.Convert.ToInt32(m_rubberbandleft / m_fscale);
            deltavrttop = System.Convert.ToInt32(m_rubberbandtop / m_fscale);
            deltavrtright = System.Convert.ToInt32(m_rubberbandright / m_fscale);
            deltavrtbottom = System.Convert.ToInt32(m_rubberbandbottom / m_fscale);

            deltavrtwidth = deltavrtright - deltavrtleft;
            deltavrtheight = deltavrtbottom - deltavrttop;


            // calculate the new viewport extents!!!

            vprtleft = vprtleft + deltavrtleft;
            vprttop = vprttop + deltavrttop;
            vprtright = vprtleft + deltavrtwidth;
            vprtbottom = vprttop + deltavrtheight;


            newvprtwidth = vprtright - vprtleft;
            newvprtheight = vprtbottom - vprttop;

            // A region smaller than 100 image pixels either way leaves the view unchanged.
            if (newvprtwidth < 100)
                return;
            if (newvprtheight < 100)
                return;

            m_printervprtleft = vprtleft;
            m_printervprttop = vprttop;
            m_printervprtright = vprtright;
            m_printervprtbottom = vprtbottom;

            Console.WriteLine("ZoomToRegion m_printervprtwidth=" + m_printervprtwidth);
            m_printervprtwidth = m_printervprtright - m_printervprtleft;
            m_printervprtheight = m_printervprtbottom - m_printervprttop;


            // Negative left and top are clamped to 0; right and bottom are not moved.
            if (m_printervprtleft < 0)
                m_printervprtleft = 0;
            if (m_printervprttop < 0)
                m_printervprttop = 0;


            // The factor is taken from the longer side of the new region.
            if (newvprtwidth > newvprtheight)
                fzoomdifffact = (float)screenwidth / (float)newvprtwidth;
            else
                fzoomdifffact = (float)screenheight / (float)newvprtheight;


            float fxzoomnew = m_fscale * fzoomdifffact;


            // The new scale is kept only within 0.01..1000; the viewport has already moved either
            // way.
            if (fxzoomnew >= fzoomminfact)
            {
                if (fxzoomnew <= fzoommaxfact)
                {
                    m_fscale = fxzoomnew;
                }
            }

            // Fit mode is switched off so Paint uses the new viewport instead of refitting.
            this.m_fitpage = false;
            Console.WriteLine("ZoomToRegion m_fscale changed to " + m_fscale);
            ScrollBarsConfigure();

            Console.WriteLine("mouse up m_fscale=" + m_fscale + " m_printervprtleft=" + m_printervprtleft + " m_printervprttop=" + m_printervprttop + " m_printervprtright=" + m_printervprtright + " m_printervprtbottom=" + m_printervprtbottom);
        }
        /// <summary>
        /// Converts a rectangle from unrotated bitmap pixels to picture-box pixels: first rotates
        /// it into the displayed orientation, then subtracts the viewport origin and multiplies by
        /// the scale. The rotations match Paint. Example for rotation 1 on a bitmap 100 high: (x,y)
        /// becomes (100-y, x), so (10,20) goes to (80,10).
        /// </summary>
        private void ActualToScreen(ref int left, ref int top, ref int right, ref int bottom)
        {
            if (this.m_rotation == 1) // rotate 90
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };

                    m.Rotate(90);
                    m.Translate(0, -this.m_bitmap1.Height);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;



                }
            }
            else if (this.m_rotation == 2) // rotate 180
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };

                    m.Rotate(180);
                    // 180 degrees maps (x,y) to (Width-x, Height-y).
                    m.Translate(-this.m_bitmap1.Width, -this.m_bitmap1.Height);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;



                }
            }
            else if (this.m_rotation == 3) // rotate 270
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };

                    m.Rotate(270);
                    // 270 degrees maps (x,y) to (y, Width-x).
                    m.Translate(-this.m_bitmap1.Width, 0);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;



                }
            }



            // Example: at scale 0.5 with viewport left 100, image x 300 becomes screen x 200.
            // Convert.ToInt32 rounds to the nearest integer.
            left = Convert.ToInt32((left - m_printervprtleft) * m_fscale);
            top = Convert.ToInt32((top - m_printervprttop) * m_fscale);
            right = Convert.ToInt32((right - m_printervprtleft) * m_fscale);
            bottom = Convert.ToInt32((bottom - m_printervprttop) * m_fscale);

            // Rotation can swap the corners, so the result is normalised.
            NormaliseRect(ref left, ref top, ref right, ref bottom);



        }
        /// <summary>
        /// Converts a single point by passing it as a zero-size rectangle.
        /// </summary>
        private void ScreenToActual(ref int x, ref int y)
        {
            int right = x;
            int bottom = y;
            ScreenToActual(ref x, ref y, ref right, ref bottom);
        }
        /// <summary>
        /// Inverse of ActualToScreen: divides by the scale, adds the viewport origin, then undoes
        /// the rotation. Example: at scale 0.5 with viewport left 100, screen x 200 gives 200/0.5 +
        /// 100 = 300.
        /// </summary>
        private void ScreenToActual(ref int left, ref int top, ref int right, ref int bottom)
        {

            Console.WriteLine("ScreenToActual m_fscale=" + m_fscale);

            left = Convert.ToInt32((left / m_fscale) + m_printervprtleft);
            top = Convert.ToInt32((top / m_fscale) + m_printervprttop);
            right = Convert.ToInt32((right / m_fscale) + m_printervprtleft);
            bottom = Convert.ToInt32((bottom / m_fscale) + m_printervprttop);

            // For rotation 1 the displayed point (X,Y) maps back to (Y, Height-X), which undoes
            // (Height-y, x).
            if (this.m_rotation == 1) // rotate 90
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };



                    m.Rotate(270);
                    m.Translate(-this.m_bitmap1.Height, 0);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;


                }
            }
            else if (this.m_rotation == 2) // rotate 180
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };

                    m.Rotate(180);
                    m.Translate(-this.m_bitmap1.Width, -this.m_bitmap1.Height);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;



                }
            }
            else if (this.m_rotation == 3) // rotate 270
            {
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {

                    System.Drawing.Point[] pts = new System.Drawing.Point[]
			        {
				       new System.Drawing.Point(left,top), 
                       new System.Drawing.Point(right,bottom)
			        };

                    // For rotation 3 the displayed point (X,Y) maps back to (Width-Y, X), which
                    // undoes (y, Width-x).
                    m.Rotate(90);
                    m.Translate(0, -this.m_bitmap1.Width);
                    m.TransformPoints(pts);

                    left = pts[0].X;
                    top = pts[0].Y;
                    right = pts[1].X;
                    bottom = pts[1].Y;



                }
            }
            NormaliseRect(ref left, ref top, ref right, ref bottom);
        }
        /// <summary>
        /// Paints the current page. Transforms are prepended, so a bitmap point is rotated first,
        /// then shifted by the viewport, then scaled, in the same order as ActualToScreen. The
        /// bitmap and all annotations are then drawn in plain bitmap pixels.
        /// </summary>
        private void picViewer1_Paint(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics graph = e.Graphics;
            if (m_bitmap1 == null)
                return;

            graph.InterpolationMode = m_interpolationmode;


            if (m_fitpage)
            {
                // In fit mode the scale is recomputed on every paint, and printerfittopage puts
                // the viewport at the origin, so no translation is needed.
                SetFitToPageScale();
                graph.ScaleTransform(m_fscale, m_fscale);
                printerfittopage();
                
                
            }
            else
            {
                graph.ScaleTransform(m_fscale, m_fscale);

                // Shifts the image so that the viewport's left/top point lands at the picture-box
                // origin.
                graph.TranslateTransform(-m_printervprtleft, -m_printervprttop);
            }

            if (this.m_rotation > 0)
            {
                if (this.m_rotation == 1)
                {
                    // A 90-degree turn sends the image into negative x, so it is shifted right by
                    // the bitmap height, which is now the displayed width.
                    graph.TranslateTransform(this.m_bitmap1.Height, 0);
                    graph.RotateTransform(90);
                }
                else if (this.m_rotation == 2)
                {
                    graph.TranslateTransform(this.m_bitmap1.Width, this.m_bitmap1.Height);
                    // Two 90-degree turns make 180 degrees; the shift by width and height brings
                    // the image back into view.
                    graph.RotateTransform(90);
                    graph.RotateTransform(90);
                }
                else if (this.m_rotation == 3)
                {
                    graph.TranslateTransform(0, this.m_bitmap1.Width);
                    graph.RotateTransform(270);
                }
            }


            // The bitmap is drawn at its own pixel size; any enlargement or reduction comes from
            // the transform alone.
            RectangleF rectf = new RectangleF(0, 0, m_bitmap1.Width, m_bitmap1.Height);

            graph.DrawImage(m_bitmap1, rectf);


            // Annotations and selection handles share the transform, so their unrotated bitmap
            // coordinates line up with the image.
            if (m_displayannotations == true)
            {
                DrawAnnotations(graph);
                DrawSelectionStatus(graph);
            }


        }
        /// <summary>
        /// Draws in list order, so later annotations cover earlier ones, matching the reverse order
        /// of the hit tests. Deleted and hidden annotations are skipped, and so is any annotation
        /// lying entirely outside the bitmap, checked as left or top beyond the size, or right or
        /// bottom below 0.
        /// </summary>
        private void DrawAnnotations(System.Drawing.Graphics g)
        {
            int maxx = 0;
            int maxy = 0;
            maxx = m_bitmap1.Width;
            maxy = m_bitmap1.Height;

            foreach (Annotation objannot in m_annotations)
            {
                if (objannot.Deleted == false)
                {
                    if (objannot.Visible)
                    {
                        if (objannot.Type == (int)AnnotationEnum.NOTE)
                        {
                            if (objannot.Left <= maxx)
                            {
                                if (objannot.Top <= maxy)
                                {
                                    if ((objannot.Top + objannot.Height) >= 0)
                                    {
                                        if ((objannot.Left + objannot.Width) >= 0)
                                        {

                                            DrawNote(g, objannot);

                                            if (objannot.IsHighlighted)
                                            {
                                                // The highlight tint is drawn over the annotation
                                                // after its body.
                                                DrawHighlight(g, objannot.Left, objannot.Top, objannot.Width, objannot.Height,objannot.BackColor);
                                                Console.WriteLine("draw highlight");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (objannot.Left <= maxx)
                            {
                                if (objannot.Top <= maxy)
                                {
                                    if ((objannot.Top + objannot.Height) >= 0)
                                    {
                                        if ((objannot.Left + objannot.Width) >= 0)
                                        {
                                            DrawRectangle(g, objannot);

                                            if (objannot.IsHighlighted)
                                            {
                                                DrawHighlight(g,objannot.Left, objannot.Top, objannot.Width, objannot.Height,objannot.BackColor);
                                                Console.WriteLine("draw highlight");
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        
                    }
                }
            }

        }
        /// <summary>
        /// An index outside 0..Count-1 is ignored.
        /// </summary>
        public void Delete(int idx)
        {
            if (idx < 0)
                return;
            if (idx > (m_annotations.Count - 1))
                return;

            Annotation objannot = m_annotations[idx];

            this.Delete(objannot,idx);

        }
        /// <summary>
        /// Looks the annotation up by name; an unknown name is ignored.
        /// </summary>
        public void Delete(string name)
        {
            int idx = 0;
            Annotation objannot = m_annotations.FindAnnotation(name,ref idx);

            if (objannot == null)
                return;

            this.Delete(objannot,idx);

        }
        /// <summary>
        /// Deletes the selected annotation, if any; the context menu's Delete item uses this
        /// overload.
        /// </summary>
        public void Delete()
        {
            int idx = 0;
            Annotation objannot = m_annotations.GetSelected(ref idx);

            if (objannot == null)
                return;

            this.Delete(objannot, idx);
        }
        /// <summary>
        /// Calls MarkForDelete on the annotation, clears its selection, raises AnnotationDeleted
        /// with the index and repaints. The annotation is not removed from the collection here.
        /// </summary>
        private void Delete(Annotation objannot,int annotidx)
        {
            if (objannot == null)
                return;

                objannot.MarkForDelete();
                objannot.Selected = false;
                try
                {
                   AnnotationDeleted(objannot, annotidx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                picViewer1.Invalidate();
        }
        /// <summary>
        /// Draws the outline and eight grab handles (four corners, four edge middles) of the
        /// selected annotation in bitmap pixels. Both are divided by the scale so they keep a fixed
        /// size on screen. Example: at scale 0.5 the pen is 4 image pixels and gw is 8, i.e. 2 and
        /// 4 screen pixels, so the 8-pixel squares match EntityOnPoint's zone of plus or minus 4
        /// pixels.
        /// </summary>
        private void DrawSelectionStatus(Graphics g)
        {
            int idx = 0;
            Color lcolor = Color.Black;


            Annotation objannot = m_annotations.GetSelected(ref idx);
            if (objannot == null)
                return;


            int right = objannot.Left + objannot.Width;
            int bottom = objannot.Top + objannot.Height;

            int width = System.Convert.ToInt32(2F / m_fscale);
            int gw = System.Convert.ToInt32(m_grabberoffset / m_fscale);

            using (Pen pen = new Pen(lcolor, width))
                g.DrawRectangle(pen, objannot.Left, objannot.Top, objannot.Width, objannot.Height);


            SolidBrush grabber = new SolidBrush(Color.Black);
            g.FillRectangle(grabber, objannot.Left - gw, objannot.Top - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, objannot.Left - gw, bottom - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, right - gw, objannot.Top - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, right - gw, bottom - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, objannot.Left + (objannot.Width / 2) - gw, objannot.Top - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, objannot.Left - gw, objannot.Top + (objannot.Height / 2) - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, right - gw, objannot.Top + (objannot.Height / 2) - gw, 2 * gw, 2 * gw);
            g.FillRectangle(grabber, objannot.Left + (objannot.Width / 2) - gw, bottom - gw, 2 * gw, 2 * gw);
            grabber.Dispose();
        }
        /// <summary>
        /// Tints the annotation area with its own back color at HighlightAlpha.
        /// </summary>
        private void DrawHighlight(Graphics g, int left, int top, int width, int height, Color color)
        {
             Color lcolor = Color.FromArgb(m_highlightalpha, color);

             g.FillRectangle(new SolidBrush(lcolor), left, top, width, height);
           
            
        }
        /// <summary>
        /// Fills with BackColor at the annotation's BackAlpha; the optional border is drawn fully
        /// opaque at BorderThickness.
        /// </summary>
        private void DrawRectangle(Graphics g, Annotation objannot)
        {
            int lborderthickness = objannot.BorderThickness;

            Color fillcolor = Color.FromArgb(objannot.BackAlpha, objannot.BackColor);


            g.FillRectangle(new SolidBrush(fillcolor), objannot.Left, objannot.Top, objannot.Width, objannot.Height);

            if (objannot.BorderVisible)
            {
                Color lbordercolor = Color.FromArgb(255, objannot.BorderColor);
                g.DrawRectangle(new Pen(lbordercolor, lborderthickness), objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            }

        }
        /// <summary>
        /// Fills the note opaquely and prints its text inside it, with an optional header line and
        /// border. The font is FontSize x 3 points in bitmap units, so text scales with the zoom.
        /// When the image is rotated, an extra rotation cancels Paint's so that the text reads
        /// upright on screen.
        /// </summary>
        private void DrawNote(Graphics g, Annotation objannot)
        {
            int lborderthickness = objannot.BorderThickness;
            Rectangle rc = new Rectangle(objannot.Left, objannot.Top, objannot.Width, objannot.Height);

            Color ncolor = objannot.BackColor;

            g.FillRectangle(new SolidBrush(ncolor), objannot.Left, objannot.Top, objannot.Width, objannot.Height);

            GraphicsState gstate = null;
            // The graphics state is saved only when rotated, because the extra rotation is applied
            // only then.
            if (m_rotation > 0)
                gstate = g.Save();

            int fact = 3;

            Font fi;
            Single flabelpt = objannot.FontSize * fact;
            string fontname = "";
            if (objannot.FontName == "")
                fontname = this.Font.Name;
            else
                fontname = objannot.FontName;

            fi = new Font(fontname, flabelpt, FontStyle.Regular);

            Console.WriteLine(fi.SizeInPoints);

            int d;
         
            // For rotation 1, Paint turned 90 degrees and 270 more makes a full turn. The
            // rectangle is rewritten so that, under the new rotation, it covers the same area: X'
            // = -(Y+H), Y' = X, with width and height swapped.
            if (m_rotation == 1) // rotate 270
            {

                d = rc.X;
                rc.X = -(rc.Y + rc.Height);
                rc.Y = d;
                d = rc.Width;
                rc.Width = rc.Height;
                rc.Height = d;
                g.RotateTransform(270);

            }
            else if (m_rotation == 2) // rotate 180
            {
                d = rc.X;
                rc.X = -(rc.X + rc.Width);
                rc.Y = -(rc.Y+rc.Height);

                g.RotateTransform(180);

            }
            else if (m_rotation == 3)
            {
                d = rc.Y;
                rc.Y = -(rc.X+rc.Width);
                rc.X = d;
                d = rc.Width;
                rc.Width = rc.Height;
                rc.Height = d;
                

                g.RotateTransform(90);


            }


            string mnotetext="";

            mnotetext = objannot.Text;

            string mdetailstext = "";
            mdetailstext = objannot.UserData;
            if (!string.IsNullOrEmpty(objannot.Date))
            {
                if (mdetailstext!="")
                    mdetailstext = mdetailstext + " ";
                mdetailstext = mdetailstext + objannot.Date;
            }

            if (!string.IsNullOrEmpty(objannot.Time))
            {
                if (mdetailstext != "")
                    mdetailstext = mdetailstext + " ";
                mdetailstext = mdetailstext + objannot.Time;

            }

            // The header joins UserData, date and time with spaces and becomes the first line when
            // DisplayHeader is on and the header is not empty.
            if (this.m_displayheader && !string.IsNullOrEmpty(mdetailstext))
                mnotetext = mdetailstext + "\r\n" + objannot.Text;


            g.DrawString(mnotetext, fi, new SolidBrush(objannot.ForeColor), rc);



            // The state is restored before the border is drawn, so the border uses plain bitmap
            // coordinates.
            if (this.m_rotation > 0)
                g.Restore(gstate);

            if (objannot.BorderVisible)
            {
                Color lbordercolor = Color.FromArgb(255, objannot.BorderColor);
                g.DrawRectangle(new Pen(lbordercolor, lborderthickness), objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            }

        }

        /// <summary>
        /// A resize ends in RefreshImage, which refits the image while FitPage is on and resyncs
        /// the scroll bars to the new client size.
        /// </summary>
        private void picViewer1_Resize(object sender, EventArgs e)
        {
           
            if (m_fitpage)
            {
                if (m_bitmap1 != null)
                    m_fitpage=true;
            }

            if (m_fitpage == false)
            {
                int actualwidth = 0;
                int actualheight = 0;

                int left = this.picViewer1.ClientRectangle.Left;
                int top = this.picViewer1.ClientRectangle.Top;
                int right = this.picViewer1.ClientRectangle.Left +this.picViewer1.ClientRectangle.Width;
                int bottom = this.picViewer1.ClientRectangle.Top +this.picViewer1.ClientRectangle.Height;

                ScreenToActual(ref left, ref top, ref right, ref bottom);

                printerbitmapextents(ref actualwidth, ref actualheight);

            }

            RefreshImage();
        }
        /// <summary>
        /// Sets both scroll bars in pixels of the rotated image. The range is 0..displayed extent,
        /// a page (LargeChange) is the visible span (client size divided by the scale), and a small
        /// step is a third of a page. Example: client height 500 at scale 0.5 gives a LargeChange
        /// of 1000 and a SmallChange of 333. ScrollBar.Value throws if the viewport origin lies
        /// outside Minimum..Maximum.
        /// </summary>
        private void ScrollBarsConfigure()
        {
            int vrtwidth = 0;
            int vrtheight = 0;

            Console.WriteLine("picViewer1.ClientRectangle.Height=" + this.picViewer1.ClientRectangle.Height + " m_fscale=" + m_fscale);


            printerbitmapextents(ref vrtwidth, ref vrtheight);

            this.vScrollBar1.Minimum = 0;
            this.vScrollBar1.Maximum = vrtheight;
            this.vScrollBar1.LargeChange = (int)(this.picViewer1.ClientRectangle.Height / m_fscale);
            this.vScrollBar1.SmallChange = this.vScrollBar1.LargeChange / 3;
            this.vScrollBar1.Value = this.m_printervprttop;

            this.hScrollBar1.Minimum = 0;
            this.hScrollBar1.Maximum = vrtwidth;
            this.hScrollBar1.LargeChange = (int)(this.picViewer1.ClientRectangle.Width / m_fscale);
            this.hScrollBar1.SmallChange = this.hScrollBar1.LargeChange / 3;
            this.hScrollBar1.Value = this.m_printervprtleft;


        
        }
        /// <summary>
        /// Returns the image size as displayed: width and height are swapped for quarter turns 1
        /// and 3.
        /// </summary>
        private void printerbitmapextents(ref int nwidth, ref int nheight)
        {

            if ((m_rotation == 1) || (m_rotation == 3))
            {

                nheight = m_bitmap1.Width;
                nwidth = m_bitmap1.Height;

            }
            else
            {
                nwidth =m_bitmap1.Width;
                nheight = m_bitmap1.Height;
            }
        }
        /// <summary>
        /// Widens the viewport so that it covers the whole client area at the fitted scale, with
        /// its origin at 0,0. ddd is the smaller of client/viewport for width and height, and the
        /// client size divided by it gives the new extent. Example: client 600x400 and viewport
        /// 1200x1600 give ddd 0.25, so the viewport becomes 2400x1600 (plus the previous left/top,
        /// which is 0 after SetViewportPrinterMaximise).
        /// </summary>
        private void printerfittopage()
        {
            System.Drawing.Drawing2D.Matrix m1 = new System.Drawing.Drawing2D.Matrix();
            System.Drawing.Drawing2D.Matrix mptrans1 = new System.Drawing.Drawing2D.Matrix();
            System.Drawing.Drawing2D.Matrix mptrans2 = new System.Drawing.Drawing2D.Matrix();



            float dd1 = 1;
            float dd2 = 1;
            float ddd = 1;
            int ww = 0;
            int hh = 0;


            ww = this.picViewer1.ClientRectangle.Width;
            hh = this.picViewer1.ClientRectangle.Height;

            Console.WriteLine("printerfittopage screenheight=" + hh);

            if ((ww <= 0) || (hh <= 0))
                return;

            dd1 = (float)ww / (float)m_printervprtwidth;
            dd2 = (float)hh / (float)m_printervprtheight;

            if (dd1 < dd2)
                ddd = dd1;
            else
                ddd = dd2;

            mptrans2.Scale(1 / ddd, 1 / ddd);
           
            m1.Multiply(mptrans2, MatrixOrder.Append);
            m1.Multiply(mptrans1, MatrixOrder.Append);

            System.Drawing.Point[] ppp = new System.Drawing.Point[] { new System.Drawing.Point(ww, hh) };
            m1.TransformPoints(ppp);



            ww = m_printervprtleft + ppp[0].X;
            hh = m_printervprttop + ppp[0].Y;

            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = ww;
            m_printervprtbottom = hh;

            m_printervprtwidth = m_printervprtright;
            m_printervprtheight = m_printervprtbottom;
            
            Console.WriteLine("###### printerfittopage m_printervprtwidth=" + m_printervprtwidth);
        }
        /// <summary>
        /// Resets the viewport to the whole unrotated bitmap at the origin; printerfittopage relies
        /// on this.
        /// </summary>
        private void SetViewportPrinterMaximise()
        {
            this.m_printervprtleft = 0;
            this.m_printervprttop = 0;
            m_printervprtwidth = m_bitmap1.Width;
            m_printervprtheight = m_bitmap1.Height;

            this.m_printervprtright = this.m_printervprtleft + m_printervprtwidth;
            this.m_printervprtbottom = this.m_printervprttop + m_printervprtheight;

        }
        /// <summary>
        /// The scale is set so the displayed width fills the client width; a value outside
        /// 0.01..1000 leaves the old scale in place.
        /// </summary>
        private void SetFitToWidthScale()
        {
            float dd1 = 1;

            if ((m_rotation == 1) || (m_rotation == 3))
                dd1 = (float)this.picViewer1.ClientRectangle.Width / (float)m_bitmap1.Height;
            else
                dd1 = (float)this.picViewer1.ClientRectangle.Width / (float)m_bitmap1.Width;

            if (dd1 >= 0.01)
            {
                if (dd1 <= 1000)
                {
                    m_fscale = dd1;
                    
                }
            }
            Console.WriteLine("SetFitToWidthScale m_fscale=" + m_fscale);
            
        }
        /// <summary>
        /// Takes the smaller of the width and height ratios, so the whole displayed image fits.
        /// Example: client 600x400 and bitmap 1200x1600 give 0.5 and 0.25, so 0.25; rotated 90
        /// degrees they give 0.375 and 0.333, so 0.333. A value outside 0.01..1000 is not applied.
        /// </summary>
        private void SetFitToPageScale()
        {
            float dd1 = 1;
            float dd2 = 1;
            float dd = 1;
            if ((m_rotation == 1) || (m_rotation == 3))
            {
                dd1 = (float)this.picViewer1.ClientRectangle.Width / (float)m_bitmap1.Height;
                dd2 = (float)this.picViewer1.ClientRectangle.Height / (float)m_bitmap1.Width;
            }
            else
            {
                dd1 = (float)this.picViewer1.ClientRectangle.Width / (float)m_bitmap1.Width;
                dd2 = (float)this.picViewer1.ClientRectangle.Height / (float)m_bitmap1.Height;
            }



            if (dd1 < dd2)
                dd = dd1;
            else
                dd = dd2;

            if (dd >= 0.01)
            {
                if (dd <= 1000)
                {
                    m_fscale = dd;
                    
                }
            }
            Console.WriteLine("SetFitToPageScale m_fscale=" + m_fscale);
          
        }
        /// <summary>
        /// Swaps coordinates so that left &lt;= right and top &lt;= bottom; rotations and backward
        /// drags need this.
        /// </summary>
        private void NormaliseRect(ref int left, ref int top, ref int right, ref int bottom)
        {
            int ldelta;

            if (left > right)
            {
                ldelta = right;
                right = left;
                left = ldelta;
            }

            if (top > bottom)
            {
                ldelta = bottom;
                bottom = top;
                top = ldelta;
            }
        }

        /// <summary>
        /// Decodes a whole file into a Bitmap; any exception becomes false, with its message in
        /// strerrmsg.
        /// </summary>
        private bool TryCreateBitmap(string filename, ref Bitmap bitmap, ref string strerrmsg)
        {
            try
            {
                bitmap = new Bitmap(filename);

                return true;
            }
            catch (Exception ex)
            {
                strerrmsg = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Selects frame pageidx of the open image and builds a new Bitmap from it, so m_bitmap1
        /// holds that page. Each failure returns false with a prefixed message.
        /// </summary>
        private bool TryCreateBitmap(Image image, ref Bitmap bitmap, FrameDimension framedimensions, int pageidx, ref string strerrmsg)
        {
            try
            {
                image.SelectActiveFrame(framedimensions, pageidx);
            }
            catch (Exception ex)
            {
                strerrmsg = "Select page index " + ex.Message;
                return false;
            }

            try
            {
                bitmap = new Bitmap(image);

            }
            catch (Exception ex)
            {
                strerrmsg = "Open image page error " + ex.Message;
                return false;
            }


            return true;
        }
        /// <summary>
        /// Opens the file as an Image and counts its frames along the first frame dimension. A
        /// failure to read that dimension is only recorded; the GetFrameCount call that follows
        /// decides success. A count of zero or less is rejected.
        /// </summary>
        private bool TryCreateImage(string filename, ref Image image, ref FrameDimension framedimensions, ref int pagescount, ref string strerrmsg)
        {
            try
            {
                image = System.Drawing.Image.FromFile(filename);
            }
            catch (Exception ex)
            {
                strerrmsg = "Open image error, " + ex.Message;
                return false;
            }


            framedimensions = null;
            try
            {
                framedimensions = new FrameDimension(image.FrameDimensionsList[0]);
            }
            catch (Exception ex)
            {
                strerrmsg = "Error accessing image details " + ex.Message;
            }

            int pages = 0;
            try
            {
                pages = image.GetFrameCount(framedimensions);
            }
            catch (Exception ex)
            {
                strerrmsg = "Page count error " + ex.Message;
                return false;
            }


            if (pages <= 0)
            {
                strerrmsg = "Unable to deduce number of image pages";
                return false;
            }

            pagescount=pages;
            return true;
        }


        #endregion

        #region zoom and scroll

        /// <summary>
        /// Zoom-mode cursor built from imageList1; null makes CursorDisplay use the default cursor.
        /// </summary>
        private Cursor m_cursorzoom;
         
        /// <summary>
        /// Builds the cursor from the first image in imageList1; any failure, such as an empty
        /// list, leaves it null.
        /// </summary>
        private void LoadZoomIcon()
        {
            try
            {
                // loads image for the zoom cursor
                IntPtr ptr = ((System.Drawing.Bitmap)this.imageList1.Images[0]).GetHicon();
                m_cursorzoom = new System.Windows.Forms.Cursor(ptr);
            }
            catch
            {
                m_cursorzoom = null;
            }
        }

        /// <summary>
        /// The zoom cursor is built on Load, after the designer has filled imageList1.
        /// </summary>
        private void uctlImageViewer_Load(object sender, EventArgs e)
        {
            LoadZoomIcon();
        }
        private void picViewer1_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Moves the viewport by the change in the bar's value and keeps its height. Example: top
        /// 200 and new value 350 move the viewport down 150 image pixels. The note editor is
        /// committed first, because the picture under it moves.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            NoteEntryDeActivate();

            int delta = e.NewValue - m_printervprttop;
            m_printervprttop = m_printervprttop + delta;
            m_printervprtbottom = m_printervprtbottom + delta;

            picViewer1.Invalidate();
        }
        /// <summary>
        /// Horizontal counterpart of the vertical scroll: shifts left and right by the change in
        /// the bar's value.
        /// </summary>
        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {

            NoteEntryDeActivate();

            int delta = e.NewValue - m_printervprtleft;
            m_printervprtleft = m_printervprtleft + delta;
            m_printervprtright = m_printervprtright + delta;

            picViewer1.Invalidate();
        }

        /// <summary>
        /// Shows the image at one screen pixel per image pixel from the origin; the viewport
        /// becomes the client size in image pixels. Fit mode is switched off.
        /// </summary>
        public void ActualSize()
        {
            if (m_bitmap1 == null)
                return;

            NoteEntryDeActivate();

            m_fitpage = false;
            m_fscale = 1; // actual size!

            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = this.picViewer1.ClientRectangle.Width;
            m_printervprtbottom = this.picViewer1.ClientRectangle.Height;


            m_printervprtwidth = m_printervprtright - m_printervprtleft;
            m_printervprtheight = m_printervprtbottom - m_printervprttop;

            Console.WriteLine("zoom actual m_printervprtleft=" + m_printervprtleft + " m_printervprttop=" + m_printervprttop + " m_printervprtwidth=" + m_printervprtwidth + " m_printervprtheight=" + m_printervprtheight);
            ScrollBarsConfigure();
            this.picViewer1.Invalidate();
        }

        /// <summary>
        /// Multiplies the scale by ffact and keeps the viewport centre; a result outside 0.01..1000
        /// leaves everything unchanged. Example: viewport 0..1000 x 0..800 with ffact 2 keeps
        /// centre (500,400) and becomes 250..750 x 200..600.
        /// </summary>
        public void ZoomBy(float ffact)
        {
            int vrtwidth = 0;
            int vrtheight = 0;

            if (m_bitmap1 == null)
                return;

            NoteEntryDeActivate();

            printerbitmapextents(ref vrtwidth, ref vrtheight);

            m_fitpage = false;
            float fxzoomnew = m_fscale * ffact;

            if (fxzoomnew < 0.01)
                return;
            if (fxzoomnew > 1000)
                return;


            m_fscale = fxzoomnew;

            Console.WriteLine("ZoomBy m_fscale changed to " + m_fscale);

            // adjust vprt

            int middlevprtwidth = m_printervprtleft + System.Convert.ToInt32(m_printervprtwidth / 2);
            int middlevprtheight = m_printervprttop + System.Convert.ToInt32(m_printervprtheight / 2);

            m_printervprtwidth = System.Convert.ToInt32(m_printervprtwidth / ffact);
            m_printervprtheight = System.Convert.ToInt32(m_printervprtheight / ffact);

            m_printervprtleft = middlevprtwidth - m_printervprtwidth / 2;
            m_printervprttop = middlevprtheight - m_printervprtheight / 2;

            m_printervprtright = m_printervprtleft + m_printervprtwidth;
            m_printervprtbottom = m_printervprttop + m_printervprtheight;

            NormaliseRect(ref m_printervprtleft, ref m_printervprttop, ref m_printervprtright, ref m_printervprtbottom);


            if (m_printervprtleft < 0)
                m_printervprtleft = 0;

            if (m_printervprttop < 0)
                m_printervprttop = 0;

            // If the viewport would run past 1.25 times the displayed extent, its origin goes back
            // to 0 on that axis.
            if ((m_printervprtleft + m_printervprtwidth) > vrtwidth*1.25)
                m_printervprtleft = 0;

            if ((m_printervprttop + m_printervprtheight) > vrtheight*1.25)
                m_printervprttop = 0;

            m_printervprtright = m_printervprtleft + m_printervprtwidth;
            m_printervprtbottom = m_printervprttop + m_printervprtheight;



            ScrollBarsConfigure();
            this.picViewer1.Invalidate();

            Console.WriteLine("zoom by m_printervprtleft=" + m_printervprtleft + " m_printervprttop=" + m_printervprttop + " m_printervprtwidth=" + m_printervprtwidth + " m_printervprtheight=" + m_printervprtheight);
        }


        /// <summary>
        /// Fits the displayed width to the client width and starts the view at the top-left.
        /// Example: client width 800 and displayed width 1600 give scale 0.5; with the picture box
        /// 400 high, the viewport is 1600x800.
        /// </summary>
        public void FitToWidth()
        {
            int vrtwidth = 0;
            int vrtheight = 0;

            if (m_bitmap1 == null)
                return;

            NoteEntryDeActivate();

            this.m_fitpage = false;
            printerbitmapextents(ref vrtwidth, ref vrtheight);
            SetFitToWidthScale();

            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = vrtwidth;
            // The viewport height is computed from picViewer1.Height, the outer height, divided by
            // the new scale.
            m_printervprtbottom = (int)(this.picViewer1.Height / m_fscale);

            m_printervprtwidth = m_printervprtright;
            m_printervprtheight = m_printervprtbottom;
      

            ScrollBarsConfigure();
            picViewer1.Invalidate();

            Console.WriteLine("FitToWidth m_printervprtleft=" + m_printervprtleft + " m_printervprttop=" + m_printervprttop + " m_printervprtwidth=" + m_printervprtwidth + " m_printervprtheight=" + m_printervprtheight);
        }

        /// <summary>
        /// Turns the view a quarter clockwise or anticlockwise, wrapping through 0..3. In fit mode
        /// RefreshImage refits the rotated image; otherwise ActualSize resets the view to 1:1 at
        /// the origin.
        /// </summary>
        public void Rotate(bool bclockwise)
        {
            if (m_bitmap1 == null)
                return;

            if (bclockwise)
                m_rotation = m_rotation + 1;
            else
            {
                m_rotation = m_rotation - 1;
                if (m_rotation < 0)
                    m_rotation = 3;
            }

            m_rotation = m_rotation %4;



            if (m_fitpage)
            {
                m_fitpage = true;
                RefreshImage();
                return;
            }

            this.ActualSize();

        }

        /// <summary>
        /// In edit modes, double-clicking a note opens its text prompt, and any other annotation
        /// raises AnnotationDoubleClicked. The hit test uses the last press position and includes
        /// disabled annotations. A local operation variable keeps m_annotoperation untouched.
        /// </summary>
        private void picViewer1_DoubleClick(object sender, EventArgs e)
        {
            bool bfound = false;
            int idx = 0;
            AnnotationOpEnum annotoperation = AnnotationOpEnum.ANNOT_MOVE;

            Console.WriteLine("dbimageviewer picViewer1_DoubleClick started");

            if ((m_bandingmode == BandingEnums.ADDEDIT) || (m_bandingmode == BandingEnums.EDITONLY))
            {
                bfound = EntityOnPoint(m_mousedownx, m_mousedowny, ref idx, ref annotoperation,false);
                if (bfound)
                {
                    this.m_AnnotationEdited = false;

                    Annotation objannot = m_annotations[idx];

                    
                    if (objannot.Type == (int)AnnotationEnum.NOTE)
                    {
                        this.m_noteoperation = NoteOpEnum.NOTE_EDIT;
                        EditNoteAnnotation(objannot, idx);
                        
                        Console.WriteLine("About to edit annotation " + objannot.Name);
                    }
                    else
                    {
                        try
                        {
                            AnnotationDoubleClicked(sender, e, objannot, idx);
                        }
                        catch
                        {
                        }
                    }
                }
                
                
            }

            Console.WriteLine("dbimageviewer picViewer1_DoubleClick ended");
        }

        private void txtEntry_Leave(object sender, EventArgs e)
        {
        }

        private void txtEntry_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Commits the note editor when focus leaves the whole control.
        /// </summary>
        private void uctlImageViewer_Leave(object sender, EventArgs e)
        {
            NoteEntryDeActivate();
        }

        /// <summary>
        /// Deletes the selected annotation, which the right-button press selected.
        /// </summary>
        private void mnuDeleteAnnot_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Commits any open note editor, then prompts for new text for the selected note; does
        /// nothing when nothing is selected.
        /// </summary>
        private void mnuEditAnnot_Click(object sender, EventArgs e)
        {
            int idx = 0;

            if (m_noteannot != null)
                this.NoteEntryDeActivate();

            Annotation objannot = m_annotations.GetSelected(ref idx);

            if (objannot == null)
                return;

            m_noteoperation = NoteOpEnum.NOTE_EDIT;
            EditNoteAnnotation(objannot, idx);
            Console.WriteLine("About to edit annotation " + objannot.Name);
        }

        private void rcmnuAnnotation_Opened(object sender, EventArgs e)
        {
            Console.WriteLine("rcmnuAnnotation_Opened");
        }

        private void rcmnuAnnotation_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            Console.WriteLine("rcmnuAnnotation_Closed");
        }

        #endregion

        #region designer

        /// <summary>
        /// Container for the designer components; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.PictureBox picViewer1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox txtEntry;
        private System.Windows.Forms.ContextMenuStrip rcmnuAnnotation;
        private System.Windows.Forms.ToolStripMenuItem mnuEditAnnot;
        private System.Windows.Forms.ToolStripSeparator mnuAnnotSep1;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteAnnot;

        /// <summary>
        /// Disposes only the designer container; m_bitmap1 and m_image are released by CloseImage
        /// or RefreshImage.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. SizeControls, called from the constructor and on
        /// visibility changes, replaces the positions and sizes set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(uctlImageViewer));
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.picViewer1 = new System.Windows.Forms.PictureBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txtEntry = new System.Windows.Forms.TextBox();
            this.rcmnuAnnotation = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuEditAnnot = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteAnnot = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnnotSep1 = new System.Windows.Forms.ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.picViewer1)).BeginInit();
            this.rcmnuAnnotation.SuspendLayout();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.hScrollBar1.Location = new System.Drawing.Point(261, 293);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(87, 16);
            this.hScrollBar1.TabIndex = 8;
            this.hScrollBar1.Tag = "IC";
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar1.Location = new System.Drawing.Point(561, 180);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(16, 81);
            this.vScrollBar1.TabIndex = 7;
            this.vScrollBar1.Tag = "IC";
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // picViewer1
            // 
            this.picViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.picViewer1.BackColor = System.Drawing.Color.White;
            this.picViewer1.Location = new System.Drawing.Point(23, 99);
            this.picViewer1.Name = "picViewer1";
            this.picViewer1.Size = new System.Drawing.Size(591, 247);
            this.picViewer1.TabIndex = 6;
            this.picViewer1.TabStop = false;
            this.picViewer1.Tag = "XC";
            this.picViewer1.DoubleClick += new System.EventHandler(this.picViewer1_DoubleClick);
            this.picViewer1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseMove);
            this.picViewer1.Click += new System.EventHandler(this.picViewer1_Click);
            this.picViewer1.Resize += new System.EventHandler(this.picViewer1_Resize);
            this.picViewer1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseDown);
            this.picViewer1.Paint += new System.Windows.Forms.PaintEventHandler(this.picViewer1_Paint);
            this.picViewer1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseUp);
            // 
            // imageList1
            // 
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // txtEntry
            // 
            this.txtEntry.Location = new System.Drawing.Point(74, 47);
            this.txtEntry.Multiline = true;
            this.txtEntry.Name = "txtEntry";
            this.txtEntry.Size = new System.Drawing.Size(100, 20);
            this.txtEntry.TabIndex = 9;
            this.txtEntry.Visible = false;
            this.txtEntry.Validated += new System.EventHandler(this.txtEntry_Validated);
            this.txtEntry.Leave += new System.EventHandler(this.txtEntry_Leave);
            this.txtEntry.LostFocus += new System.EventHandler(this.txtEntry_LostFocus);
            // 
            // rcmnuAnnotation
            // 
            this.rcmnuAnnotation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditAnnot,
            this.mnuAnnotSep1,
            this.mnuDeleteAnnot});
            this.rcmnuAnnotation.Name = "rcmnuAnnotation";
            this.rcmnuAnnotation.Size = new System.Drawing.Size(153, 76);
            this.rcmnuAnnotation.Opened += new System.EventHandler(this.rcmnuAnnotation_Opened);
            this.rcmnuAnnotation.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.rcmnuAnnotation_Closed);
            // 
            // mnuEditAnnot
            // 
            this.mnuEditAnnot.Name = "mnuEditAnnot";
            this.mnuEditAnnot.Size = new System.Drawing.Size(152, 22);
            this.mnuEditAnnot.Text = "Edit";
            this.mnuEditAnnot.Click += new System.EventHandler(this.mnuEditAnnot_Click);
            // 
            // mnuDeleteAnnot
            // 
            this.mnuDeleteAnnot.Name = "mnuDeleteAnnot";
            this.mnuDeleteAnnot.Size = new System.Drawing.Size(152, 22);
            this.mnuDeleteAnnot.Text = "Delete";
            this.mnuDeleteAnnot.Click += new System.EventHandler(this.mnuDeleteAnnot_Click);
            // 
            // mnuAnnotSep1
            // 
            this.mnuAnnotSep1.Name = "mnuAnnotSep1";
            this.mnuAnnotSep1.Size = new System.Drawing.Size(149, 6);
            // 
            // uctlImageViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtEntry);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.picViewer1);
            this.Name = "uctlImageViewer";
            this.Size = new System.Drawing.Size(637, 446);
            this.Load += new System.EventHandler(this.uctlImageViewer_Load);
            this.Leave += new System.EventHandler(this.uctlImageViewer_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.picViewer1)).EndInit();
            this.rcmnuAnnotation.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region redim

        #region editannotation

        /// <summary>
        /// Tells which rubber-band edges RubberbandAnnotSave moves during a drag, and whether
        /// MouseUp creates (ANNOT_ADD) or edits.
        /// </summary>
        private enum AnnotationOpEnum
        {
            ANNOT_ADD,
            ANNOT_MOVE,
            ANNOT_RESIZE_LEFT,
            ANNOT_RESIZE_TOP,
            ANNOT_RESIZE_BOTTOM,
            ANNOT_RESIZE_RIGHT,
            ANNOT_RESIZE_TOPLEFT,
            ANNOT_RESIZE_TOPRIGHT,
            ANNOT_RESIZE_BOTTOMLEFT,
            ANNOT_RESIZE_BOTTOMRIGHT

        };

        /// <summary>
        /// Tells whether the note editor's commit is reported as a creation or as an edit.
        /// </summary>
        private enum NoteOpEnum
        {
            NOTE_ADD,
            NOTE_EDIT
        };

        #endregion


        #endregion redim
    }
}
