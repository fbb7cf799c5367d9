/*
 * A link label whose tooltip is a picture. The owner sets ToolTip_Size, draws onto ToolTipBackground
 * and hands the result back as ToolTipSurface; the picture shows while the pointer is over the link,
 * at the pointer (ToolTipAutoLocation) or below the link, moved by ToolTipOffset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PDPairingTool
{
    public class LinkLabelDx : LinkLabel
    {
        private ToolTip m_ToolTip;
        private Size m_ToolTipSize;
        private Bitmap m_ToolTipBackground;
        private Image m_ToolTipSurface;

        public LinkLabelDx()
        {
            m_ToolTip = new ToolTip();
            m_ToolTip.OwnerDraw = true;
            m_ToolTip.Popup += new PopupEventHandler(ToolTip_Popup);
            m_ToolTip.Draw += new DrawToolTipEventHandler(ToolTip_Draw);
        }

        /// <summary>
        /// True: the tooltip opens at the pointer. False: below the link.
        /// </summary>
        public bool ToolTipAutoLocation { get; set; }

        /// <summary>
        /// Moves the tooltip from the place ToolTipAutoLocation gives it.
        /// </summary>
        public Point ToolTipOffset { get; set; }

        /// <summary>
        /// Size of the tooltip. Setting it makes a new, blank ToolTipBackground of that size.
        /// </summary>
        public Size ToolTip_Size
        {
            get
            {
                return m_ToolTipSize;
            }
            set
            {
                m_ToolTipSize = value;
                if (m_ToolTipBackground != null)
                {
                    m_ToolTipBackground.Dispose();
                }
                m_ToolTipBackground = new Bitmap(value.Width, value.Height);
                using (Graphics g = Graphics.FromImage(m_ToolTipBackground))
                {
                    g.Clear(SystemColors.Info);
                }
            }
        }

        /// <summary>
        /// Blank picture of ToolTip_Size for the owner to draw the tooltip on.
        /// </summary>
        public Bitmap ToolTipBackground
        {
            get
            {
                return m_ToolTipBackground;
            }
        }

        /// <summary>
        /// The picture the tooltip shows.
        /// </summary>
        public Image ToolTipSurface
        {
            get
            {
                return m_ToolTipSurface;
            }
            set
            {
                m_ToolTipSurface = value;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (m_ToolTipSurface == null)
            {
                return;
            }

            Point location;
            if (ToolTipAutoLocation)
            {
                location = PointToClient(Cursor.Position);
            }
            else
            {
                location = new Point(0, Height);
            }
            location.Offset(ToolTipOffset);
            m_ToolTip.Show(Text, this, location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_ToolTip.Hide(this);
        }

        private void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            e.ToolTipSize = m_ToolTipSize;
        }

        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(m_ToolTipSurface, e.Bounds.Location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_ToolTip.Dispose();
                if (m_ToolTipBackground != null)
                {
                    m_ToolTipBackground.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
