namespace PDPairingTool
{
    partial class frm_Main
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
            this.lbl_PenID = new System.Windows.Forms.Label();
            this.nud_PenID = new System.Windows.Forms.NumericUpDown();
            this.btn_Pairing = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_PenID)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_PenID
            // 
            this.lbl_PenID.AutoSize = true;
            this.lbl_PenID.Location = new System.Drawing.Point(12, 17);
            this.lbl_PenID.Name = "lbl_PenID";
            this.lbl_PenID.Size = new System.Drawing.Size(66, 13);
            this.lbl_PenID.TabIndex = 0;
            this.lbl_PenID.Text = "Pen number:";
            // 
            // nud_PenID
            // 
            this.nud_PenID.Location = new System.Drawing.Point(90, 15);
            this.nud_PenID.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.nud_PenID.Name = "nud_PenID";
            this.nud_PenID.Size = new System.Drawing.Size(60, 20);
            this.nud_PenID.TabIndex = 1;
            // 
            // btn_Pairing
            // 
            this.btn_Pairing.Location = new System.Drawing.Point(165, 12);
            this.btn_Pairing.Name = "btn_Pairing";
            this.btn_Pairing.Size = new System.Drawing.Size(90, 25);
            this.btn_Pairing.TabIndex = 2;
            this.btn_Pairing.Text = "Pair";
            this.btn_Pairing.UseVisualStyleBackColor = true;
            this.btn_Pairing.Click += new System.EventHandler(this.btn_Pairing_Click);
            // 
            // frm_Main
            // 
            this.AcceptButton = this.btn_Pairing;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(270, 50);
            this.Controls.Add(this.lbl_PenID);
            this.Controls.Add(this.nud_PenID);
            this.Controls.Add(this.btn_Pairing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frm_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.nud_PenID)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_PenID;
        private System.Windows.Forms.NumericUpDown nud_PenID;
        private System.Windows.Forms.Button btn_Pairing;
    }
}
