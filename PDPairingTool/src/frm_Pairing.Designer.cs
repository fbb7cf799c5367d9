namespace PDPairingTool
{
    partial class frm_Pairing
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_Pairing));
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.lbl_Pairing = new System.Windows.Forms.Label();
            this.pbr_pairing = new System.Windows.Forms.ProgressBar();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lnk_PairingSet = new LinkLabelDx();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // lbl_Pairing
            // 
            resources.ApplyResources(this.lbl_Pairing, "lbl_Pairing");
            this.lbl_Pairing.Name = "lbl_Pairing";
            // 
            // pbr_pairing
            // 
            resources.ApplyResources(this.pbr_pairing, "pbr_pairing");
            this.pbr_pairing.Name = "pbr_pairing";
            this.pbr_pairing.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lbl_Pairing, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btn_Cancel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.pbr_pairing, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lnk_PairingSet, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lnk_PairingSet
            // 
            resources.ApplyResources(this.lnk_PairingSet, "lnk_PairingSet");
            this.lnk_PairingSet.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnk_PairingSet.ForeColor = System.Drawing.Color.Blue;
            this.lnk_PairingSet.Name = "lnk_PairingSet";
            this.lnk_PairingSet.ToolTipAutoLocation = true;
            this.lnk_PairingSet.ToolTipOffset = new System.Drawing.Point(4, 4);
            // 
            // frm_Pairing
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Pairing";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frm_Pairing_FormClosed);
            this.Load += new System.EventHandler(this.frm_Pairing_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Label lbl_Pairing;
        private System.Windows.Forms.ProgressBar pbr_pairing;
        private LinkLabelDx lnk_PairingSet;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
