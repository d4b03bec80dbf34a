namespace EthernetTool
{
    partial class frmNetCard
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
            this.lblNetCardSelect = new System.Windows.Forms.Label();
            this.cmbNetCard = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancle = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblNetCardSelect
            // 
            this.lblNetCardSelect.AutoSize = true;
            this.lblNetCardSelect.Location = new System.Drawing.Point(20, 28);
            this.lblNetCardSelect.Name = "lblNetCardSelect";
            this.lblNetCardSelect.TabIndex = 0;
            this.lblNetCardSelect.Text = "选择网卡:";
            // 
            // cmbNetCard
            // 
            this.cmbNetCard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNetCard.Location = new System.Drawing.Point(120, 25);
            this.cmbNetCard.Name = "cmbNetCard";
            this.cmbNetCard.Size = new System.Drawing.Size(260, 20);
            this.cmbNetCard.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(90, 70);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancle
            // 
            this.btnCancle.Location = new System.Drawing.Point(220, 70);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.Size = new System.Drawing.Size(90, 28);
            this.btnCancle.TabIndex = 3;
            this.btnCancle.Text = "取消";
            this.btnCancle.UseVisualStyleBackColor = true;
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // frmNetCard
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancle;
            this.ClientSize = new System.Drawing.Size(400, 120);
            this.Controls.Add(this.lblNetCardSelect);
            this.Controls.Add(this.cmbNetCard);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNetCard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "请选择当前正在使用的网卡";
            this.Load += new System.EventHandler(this.frmNetCard_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblNetCardSelect;
        private System.Windows.Forms.ComboBox cmbNetCard;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancle;
    }
}
