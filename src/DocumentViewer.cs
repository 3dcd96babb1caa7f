/*
 * Shows a PDF document as a vertical stack of page images in a scrolling panel, with zoom and
 * drag-to-pan. LoadDocument renders each page once to a bitmap at 300 dpi and gives it its own
 * PictureBox. After that only LayoutPictures sets sizes and positions, dividing each bitmap's size
 * by zoomDivisor. Zoom comes from the buttons, from Ctrl plus mouse wheel or from ZoomFit, and
 * always goes through the clamp in SetZoom; a left-button drag on a page moves the panel's scroll
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PdfiumViewer;
using Screen = System.Windows.Forms.Screen;

namespace RalnoBex
{
    public partial class DocumentViewer : UserControl
    {
        /// <summary>
        /// Mirrors the Control modifier of the last key event the panel received; the panel gets
        /// these events because entering a page gives it focus.
        /// </summary>
        private bool ctrlPressed = false;

        /// <summary>
        /// Displayed size is bitmap size divided by zoomDivisor, so 2 is the largest view and 16
        /// the smallest; the start value 1 lies outside this range until the first SetZoom replaces
        /// it.
        /// </summary>
        private static readonly float MIN_ZOOM_DIVISOR = 2f;
        private static readonly float MAX_ZOOM_DIVISOR = 16f;
        /// <summary>
        /// Zooming out from 2 gives 3, 4.5, 6.75, 10.125, about 15.19, and then 16 through the
        /// clamp.
        /// </summary>
        private static readonly float ZOOM_STEP = 1.5f;
        private float zoomDivisor = 1f;

        private Image[] images;
        private List<PictureBox> pagePics = new List<PictureBox>();

        private bool dragMode = false;
        private Point basePoint;
        private int baseH;
        private int baseV;

        public DocumentViewer()
        {
            InitializeComponent();
            panelDocument.MouseWheel += panelDocument_MouseWheel;
            panelDocument.KeyDown += panelDocument_KeyUpDown;
            panelDocument.KeyUp += panelDocument_KeyUpDown;
        }

        private void panelDocument_KeyUpDown(object sender, KeyEventArgs e)
        {
            ctrlPressed = e.Control;
        }

        private void panelDocument_MouseWheel(object sender, MouseEventArgs e)
        {
            if (ctrlPressed)
            {
                if (e.Delta > 0)
                    this.ZoomIn();
                else if (e.Delta < 0)
                    this.ZoomOut();
            }
        }

        public void ZoomOut()
        {
            SetZoom(zoomDivisor * ZOOM_STEP);
        }

        public void ZoomIn()
        {
            SetZoom(zoomDivisor / ZOOM_STEP);
        }

        /// <summary>
        /// Takes the larger of the height and width ratios of the first page to the panel minus
        /// twice the scroll margin, so that page fits both ways. Example: a 2480x3508 bitmap in a
        /// 693x490 panel with margin 10 gives 3508/470 ≈ 7.46 and 2480/673 ≈ 3.69, so the result is
        /// 7.46.
        /// </summary>
        public void ZoomFit()
        {
            if (currentDocument == null || images == null || images.Length == 0)
            {
                return;
            }

            var image = images.First();
            SetZoom(Math.Max(image.Height / (float) (panelDocument.Height - panelDocument.AutoScrollMargin.Height * 2),
                image.Width / (float) (panelDocument.Width - panelDocument.AutoScrollMargin.Width * 2)));
        }

        /// <summary>
        /// The button states are refreshed on every call, but the pictures are laid out again only
        /// when the clamped value changed; the exact comparisons work because the clamp stores the
        /// constants themselves.
        /// </summary>
        private void SetZoom(float zoomDivisor)
        {
            var oldZoomDivisor = this.zoomDivisor;
            this.zoomDivisor = Math.Max(MIN_ZOOM_DIVISOR, Math.Min(zoomDivisor, MAX_ZOOM_DIVISOR));
            btnZoomIn.Enabled = this.zoomDivisor != MIN_ZOOM_DIVISOR;
            btnZoomOut.Enabled = this.zoomDivisor != MAX_ZOOM_DIVISOR;
            if (oldZoomDivisor != this.zoomDivisor)
            {
                LayoutPictures();
            }
        }

        private AntragDokument currentDocument;

        /// <summary>
        /// Old page boxes are detached and disposed first, so repeated loads don't pile up
        /// controls. A document without a PdfDocument leaves the viewer empty. All pages are
        /// rendered up front, so memory use and load time grow with the page count.
        /// </summary>
        public void LoadDocument(AntragDokument dokument)
        {
            currentDocument = dokument;
            foreach (PictureBox pic in pagePics)
            {
                if (pic.Parent != null)
                {
                    pic.Parent.Controls.Remove(pic);
                }
                pic.Dispose();
            }
            pagePics.Clear();
            // The old pages' bitmaps go with them, so fit never measures a previous document.
            foreach (var image in images ?? new Image[0])
            {
                image.Dispose();
            }
            images = null;
            if (currentDocument.PdfDocument == null)
            {
                return;
            }
            var document = currentDocument.PdfDocument;
            images = new Image[document.PageCount];
            for (int i = 0; i < document.PageCount; i++)
            {
                images[i] = document.Render(i, 300f, 300f,
                    PdfRenderFlags.Annotations | PdfRenderFlags.CorrectFromDpi);
            }
            foreach (var i in images)
            {
                var pb = new PictureBox();
                pb.SizeMode = PictureBoxSizeMode.StretchImage;
                pb.Image = i;
                pb.MouseEnter += new EventHandler(this.panelDocument_MouseEnter);
                pb.MouseDown += new MouseEventHandler(this.pb_MouseDown);
                pb.MouseUp += new MouseEventHandler(this.pb_MouseUp);
                pb.MouseMove += new MouseEventHandler(this.pb_MouseMove);
                pb.Cursor = Cursors.NoMove2D;
                pb.BorderStyle = BorderStyle.FixedSingle;
                panelDocument.Controls.Add(pb);
                pagePics.Add(pb);
            }
            // SetZoom skips the layout when the fitted divisor equals the current one.
            ZoomFit();
        }

        /// <summary>
        /// Uses screen coordinates because the page box itself moves as the panel scrolls, so its
        /// own coordinates would shift under the cursor. Dragging 30 pixels to the right sets the
        /// horizontal scroll to baseH - 30, so the content follows the cursor.
        /// </summary>
        private void pb_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.dragMode)
            {
                var p = ((PictureBox)sender).PointToScreen(new Point(e.X, e.Y));
                var dx = p.X - this.basePoint.X;
                var dy = p.Y - this.basePoint.Y;
                this.MoveScroll(panelDocument.HorizontalScroll, this.baseH - dx);
                this.MoveScroll(panelDocument.VerticalScroll, this.baseV - dy);
            }
        }

        /// <summary>
        /// Clamps target into Minimum..Maximum, so -5 with a Minimum of 0 becomes 0, and assigns
        /// only when the value changes.
        /// </summary>
        private void MoveScroll(ScrollProperties prop, int target)
        {
            int uLimit = Math.Max(Math.Min(target, prop.Maximum), prop.Minimum);
            if (uLimit != prop.Value)
            {
                prop.Value = uLimit;
            }
        }

        private void pb_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.dragMode = false;
        }


        private void pb_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.basePoint = ((PictureBox)sender).PointToScreen(new Point(e.X, e.Y));
                this.baseH = panelDocument.HorizontalScroll.Value;
                this.baseV = panelDocument.VerticalScroll.Value;
                this.dragMode = true;
            }
        }
        
        /// <summary>
        /// Example with margin 10, no scroll, a 693-pixel-wide panel and 400x500 pages: the tops
        /// are 10, 520 and 1030, and left is (693-400)/2 = 146; a page 800 pixels wide gets left
        /// 10.
        /// </summary>
        private void LayoutPictures()
        {
            var margin = panelDocument.AutoScrollMargin.Height;
            // Pages are stacked top to bottom with one margin above each, centred horizontally but
            // never closer than 10 pixels to the left edge, all shifted by the current scroll offset.
            var y = margin - panelDocument.VerticalScroll.Value;
            foreach (var pb in pagePics)
            {
                //This is need to prevent the PictureBox to render the image wrong upon resizing
                pb.Top = y;
                pb.Visible = false;
                pb.Width = (int)(pb.Image.Width / zoomDivisor);
                pb.Height = (int)(pb.Image.Height / zoomDivisor);
                pb.Margin = new Padding(10);
                pb.Left = Math.Max((panelDocument.Width - pb.Width) / 2, 10) - panelDocument.HorizontalScroll.Value;
                pb.Visible = true;
                y += pb.Height + margin;
            }
            panelDocument.AutoScroll = true;
        }

        private void panelDocument_Resize(object sender, EventArgs e)
        {
            LayoutPictures();
        }

        private void panelDocument_Layout(object sender, LayoutEventArgs e)
        {
            LayoutPictures();
        }

        private void panelDocument_MouseEnter(object sender, EventArgs e)
        {
            panelDocument.Focus();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            this.ZoomOut();
        }

        private void btnZoomFit_Click(object sender, EventArgs e)
        {
            this.ZoomFit();
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            this.ZoomIn();
        }
    }
}
