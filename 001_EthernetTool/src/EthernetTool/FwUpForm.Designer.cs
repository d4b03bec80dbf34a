namespace EthernetTool
{
    partial class FwUpForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FwUpForm));
            this.gpGoalChoice = new System.Windows.Forms.GroupBox();
            this.cmbLocalIPAddr = new System.Windows.Forms.ComboBox();
            this.lblLocalIPAddr = new System.Windows.Forms.Label();
            this.txtDesMACAddr = new System.Windows.Forms.TextBox();
            this.lblDesMACAddr = new System.Windows.Forms.Label();
            this.txtDesIPAddr = new System.Windows.Forms.TextBox();
            this.lblDesIPAddr = new System.Windows.Forms.Label();
            this.grpFwChoice = new System.Windows.Forms.GroupBox();
            this.btnFwFileSelect = new System.Windows.Forms.Button();
            this.txtFw = new System.Windows.Forms.TextBox();
            this.btnFwUp = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.progressFwUp = new System.Windows.Forms.ProgressBar();
            this.tmr_TmrOut = new System.Windows.Forms.Timer(this.components);
            this.lblFwDescript = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gpGoalChoice.SuspendLayout();
            this.grpFwChoice.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpGoalChoice
            // 
            this.gpGoalChoice.Controls.Add(this.cmbLocalIPAddr);
            this.gpGoalChoice.Controls.Add(this.lblLocalIPAddr);
            this.gpGoalChoice.Controls.Add(this.txtDesMACAddr);
            this.gpGoalChoice.Controls.Add(this.lblDesMACAddr);
            this.gpGoalChoice.Controls.Add(this.txtDesIPAddr);
            this.gpGoalChoice.Controls.Add(this.lblDesIPAddr);
            this.gpGoalChoice.Location = new System.Drawing.Point(12, 61);
            this.gpGoalChoice.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.gpGoalChoice.Name = "gpGoalChoice";
            this.gpGoalChoice.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.gpGoalChoice.Size = new System.Drawing.Size(372, 109);
            this.gpGoalChoice.TabIndex = 0;
            this.gpGoalChoice.TabStop = false;
            this.gpGoalChoice.Text = "目标选择";
            // 
            // cmbLocalIPAddr
            // 
            this.cmbLocalIPAddr.FormattingEnabled = true;
            this.cmbLocalIPAddr.Location = new System.Drawing.Point(142, 73);
            this.cmbLocalIPAddr.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.cmbLocalIPAddr.Name = "cmbLocalIPAddr";
            this.cmbLocalIPAddr.Size = new System.Drawing.Size(196, 20);
            this.cmbLocalIPAddr.TabIndex = 5;
            this.cmbLocalIPAddr.DropDown += new System.EventHandler(this.cmbLocalIPAddr_DropDown);
            // 
            // lblLocalIPAddr
            // 
            this.lblLocalIPAddr.AutoSize = true;
            this.lblLocalIPAddr.Location = new System.Drawing.Point(25, 75);
            this.lblLocalIPAddr.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblLocalIPAddr.Name = "lblLocalIPAddr";
            this.lblLocalIPAddr.Size = new System.Drawing.Size(77, 12);
            this.lblLocalIPAddr.TabIndex = 4;
            this.lblLocalIPAddr.Text = "本地IP地址：";
            // 
            // txtDesMACAddr
            // 
            this.txtDesMACAddr.Location = new System.Drawing.Point(142, 46);
            this.txtDesMACAddr.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtDesMACAddr.Name = "txtDesMACAddr";
            this.txtDesMACAddr.Size = new System.Drawing.Size(196, 21);
            this.txtDesMACAddr.TabIndex = 3;
            // 
            // lblDesMACAddr
            // 
            this.lblDesMACAddr.AutoSize = true;
            this.lblDesMACAddr.Location = new System.Drawing.Point(25, 49);
            this.lblDesMACAddr.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDesMACAddr.Name = "lblDesMACAddr";
            this.lblDesMACAddr.Size = new System.Drawing.Size(83, 12);
            this.lblDesMACAddr.TabIndex = 2;
            this.lblDesMACAddr.Text = "目标MAC地址：";
            // 
            // txtDesIPAddr
            // 
            this.txtDesIPAddr.Location = new System.Drawing.Point(142, 18);
            this.txtDesIPAddr.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtDesIPAddr.Name = "txtDesIPAddr";
            this.txtDesIPAddr.Size = new System.Drawing.Size(196, 21);
            this.txtDesIPAddr.TabIndex = 1;
            // 
            // lblDesIPAddr
            // 
            this.lblDesIPAddr.AutoSize = true;
            this.lblDesIPAddr.Location = new System.Drawing.Point(25, 21);
            this.lblDesIPAddr.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDesIPAddr.Name = "lblDesIPAddr";
            this.lblDesIPAddr.Size = new System.Drawing.Size(77, 12);
            this.lblDesIPAddr.TabIndex = 0;
            this.lblDesIPAddr.Text = "目标IP地址：";
            // 
            // grpFwChoice
            // 
            this.grpFwChoice.Controls.Add(this.btnFwFileSelect);
            this.grpFwChoice.Controls.Add(this.txtFw);
            this.grpFwChoice.Location = new System.Drawing.Point(12, 178);
            this.grpFwChoice.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.grpFwChoice.Name = "grpFwChoice";
            this.grpFwChoice.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.grpFwChoice.Size = new System.Drawing.Size(372, 71);
            this.grpFwChoice.TabIndex = 1;
            this.grpFwChoice.TabStop = false;
            this.grpFwChoice.Text = "固件选择";
            // 
            // btnFwFileSelect
            // 
            this.btnFwFileSelect.Location = new System.Drawing.Point(312, 31);
            this.btnFwFileSelect.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnFwFileSelect.Name = "btnFwFileSelect";
            this.btnFwFileSelect.Size = new System.Drawing.Size(37, 23);
            this.btnFwFileSelect.TabIndex = 1;
            this.btnFwFileSelect.Text = "...";
            this.btnFwFileSelect.UseVisualStyleBackColor = true;
            this.btnFwFileSelect.Click += new System.EventHandler(this.btnFw_Click);
            // 
            // txtFw
            // 
            this.txtFw.Location = new System.Drawing.Point(7, 33);
            this.txtFw.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.txtFw.Name = "txtFw";
            this.txtFw.Size = new System.Drawing.Size(298, 21);
            this.txtFw.TabIndex = 0;
            // 
            // btnFwUp
            // 
            this.btnFwUp.Location = new System.Drawing.Point(12, 263);
            this.btnFwUp.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnFwUp.Name = "btnFwUp";
            this.btnFwUp.Size = new System.Drawing.Size(90, 31);
            this.btnFwUp.TabIndex = 2;
            this.btnFwUp.Text = "升级";
            this.btnFwUp.UseVisualStyleBackColor = true;
            this.btnFwUp.Click += new System.EventHandler(this.btnFwUp_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(294, 263);
            this.btnExit.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(90, 31);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "退出";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // progressFwUp
            // 
            this.progressFwUp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressFwUp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.progressFwUp.Location = new System.Drawing.Point(0, 334);
            this.progressFwUp.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.progressFwUp.Name = "progressFwUp";
            this.progressFwUp.Size = new System.Drawing.Size(395, 23);
            this.progressFwUp.TabIndex = 4;
            // 
            // tmr_TmrOut
            // 
            this.tmr_TmrOut.Interval = 10000;
            this.tmr_TmrOut.Tick += new System.EventHandler(this.tmr_TmrOut_Tick);
            // 
            // lblFwDescript
            // 
            this.lblFwDescript.AutoSize = true;
            this.lblFwDescript.Location = new System.Drawing.Point(12, 316);
            this.lblFwDescript.Name = "lblFwDescript";
            this.lblFwDescript.Size = new System.Drawing.Size(0, 12);
            this.lblFwDescript.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(19, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(233, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "请先关闭杀毒软件和防火墙，再进行升级！";
            // 
            // FwUpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(395, 357);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblFwDescript);
            this.Controls.Add(this.progressFwUp);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnFwUp);
            this.Controls.Add(this.grpFwChoice);
            this.Controls.Add(this.gpGoalChoice);
            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FwUpForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "固件升级";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FwUpForm_FormClosed);
            this.Load += new System.EventHandler(this.FwUpForm_Load);
            this.SizeChanged += new System.EventHandler(this.FwUpForm_SizeChanged);
            this.gpGoalChoice.ResumeLayout(false);
            this.gpGoalChoice.PerformLayout();
            this.grpFwChoice.ResumeLayout(false);
            this.grpFwChoice.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gpGoalChoice;
        private System.Windows.Forms.ComboBox cmbLocalIPAddr;
        private System.Windows.Forms.Label lblLocalIPAddr;
        private System.Windows.Forms.TextBox txtDesMACAddr;
        private System.Windows.Forms.Label lblDesMACAddr;
        private System.Windows.Forms.TextBox txtDesIPAddr;
        private System.Windows.Forms.Label lblDesIPAddr;
        private System.Windows.Forms.GroupBox grpFwChoice;
        private System.Windows.Forms.Button btnFwFileSelect;
        private System.Windows.Forms.TextBox txtFw;
        private System.Windows.Forms.Button btnFwUp;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.ProgressBar progressFwUp;
        private System.Windows.Forms.Timer tmr_TmrOut;
        private System.Windows.Forms.Label lblFwDescript;
        private System.Windows.Forms.Label label1;
    }
}
