/*
 * A borderless, taskbar-less Windows Forms overlay that keeps a reference to the DrawingForm it
 * was created for.
 */
using System.Windows.Forms;

namespace WhiteBoard.View
{
    internal partial class SelectionDrawingForm : Form
    {
        private readonly DrawingForm _drawForm;

        public SelectionDrawingForm(DrawingForm drawForm)
        {
            InitializeComponent();

            _drawForm = drawForm;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams prams = base.CreateParams;
                // The TransparencyKey set at design time makes the form layered, and with this
                // style mouse input then passes through to the windows below.
                prams.ExStyle |= 0x00000020; //WS_EX_TRANSPARENT
                return prams;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
