namespace EthernetTool
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.sc_main = new System.Windows.Forms.SplitContainer();
            this.pl_left_ctrl = new System.Windows.Forms.Panel();
            this.pl_devs = new System.Windows.Forms.Panel();
            this.dgv_devices = new System.Windows.Forms.DataGridView();
            this.deviceIP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DeviceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MacAddr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WebPage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.User_Web_Addr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.User_Para_Addr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Flag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuDevRight = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.重启ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.外置网页配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.恢复出厂ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.升级ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.网页升级ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.参数升级ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.grpBasicSet = new System.Windows.Forms.GroupBox();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.btnSet = new System.Windows.Forms.Button();
            this.txtGateWay = new System.Windows.Forms.TextBox();
            this.txtMask = new System.Windows.Forms.TextBox();
            this.txtStaticIP = new System.Windows.Forms.TextBox();
            this.lblGateWay = new System.Windows.Forms.Label();
            this.lblMask = new System.Windows.Forms.Label();
            this.lblStaticIP = new System.Windows.Forms.Label();
            this.cmbIpType = new System.Windows.Forms.ComboBox();
            this.lblIPType = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btn_search = new System.Windows.Forms.Button();
            this.pl_left_ad = new System.Windows.Forms.Panel();
            this.img_ad = new System.Windows.Forms.PictureBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStrip1 = new System.Windows.Forms.MenuStrip();
            this.tostripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.用户名和密码设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tolStripMClsIP = new System.Windows.Forms.ToolStripMenuItem();
            this.toStripMChoicNet = new System.Windows.Forms.ToolStripMenuItem();
            this.toStripMExit = new System.Windows.Forms.ToolStripMenuItem();
            this.lang_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.sc_main)).BeginInit();
            this.sc_main.Panel1.SuspendLayout();
            this.sc_main.Panel2.SuspendLayout();
            this.sc_main.SuspendLayout();
            this.pl_left_ctrl.SuspendLayout();
            this.pl_devs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_devices)).BeginInit();
            this.contextMenuDevRight.SuspendLayout();
            this.panel2.SuspendLayout();
            this.grpBasicSet.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pl_left_ad.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.img_ad)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sc_main
            // 
            resources.ApplyResources(this.sc_main, "sc_main");
            this.sc_main.Name = "sc_main";
            // 
            // sc_main.Panel1
            // 
            this.sc_main.Panel1.Controls.Add(this.pl_left_ctrl);
            this.sc_main.Panel1.Controls.Add(this.pl_left_ad);
            // 
            // sc_main.Panel2
            // 
            this.sc_main.Panel2.Controls.Add(this.statusLabel);
            this.sc_main.Panel2.Controls.Add(this.panel3);
            this.sc_main.Panel2.Controls.Add(this.statusStrip1);
            // 
            // pl_left_ctrl
            // 
            this.pl_left_ctrl.Controls.Add(this.pl_devs);
            this.pl_left_ctrl.Controls.Add(this.panel2);
            this.pl_left_ctrl.Controls.Add(this.panel1);
            resources.ApplyResources(this.pl_left_ctrl, "pl_left_ctrl");
            this.pl_left_ctrl.Name = "pl_left_ctrl";
            // 
            // pl_devs
            // 
            this.pl_devs.Controls.Add(this.dgv_devices);
            resources.ApplyResources(this.pl_devs, "pl_devs");
            this.pl_devs.Name = "pl_devs";
            // 
            // dgv_devices
            // 
            this.dgv_devices.AllowUserToAddRows = false;
            this.dgv_devices.AllowUserToDeleteRows = false;
            this.dgv_devices.AllowUserToResizeRows = false;
            this.dgv_devices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv_devices.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv_devices.BackgroundColor = System.Drawing.Color.White;
            this.dgv_devices.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv_devices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv_devices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_devices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.deviceIP,
            this.DeviceName,
            this.MacAddr,
            this.Version,
            this.WebPage,
            this.User_Web_Addr,
            this.User_Para_Addr,
            this.Flag});
            this.dgv_devices.ContextMenuStrip = this.contextMenuDevRight;
            this.dgv_devices.Cursor = System.Windows.Forms.Cursors.Default;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv_devices.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.dgv_devices, "dgv_devices");
            this.dgv_devices.Name = "dgv_devices";
            this.dgv_devices.ReadOnly = true;
            this.dgv_devices.RowHeadersVisible = false;
            this.dgv_devices.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgv_devices.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dgv_devices.RowTemplate.Height = 25;
            this.dgv_devices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_devices.ShowEditingIcon = false;
            this.dgv_devices.VirtualMode = true;
            this.dgv_devices.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_devices_CellMouseUp);
            this.dgv_devices.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgv_devices_MouseDoubleClick);
            // 
            // deviceIP
            // 
            this.deviceIP.DataPropertyName = "deviceIP";
            this.deviceIP.FillWeight = 100.4061F;
            resources.ApplyResources(this.deviceIP, "deviceIP");
            this.deviceIP.Name = "deviceIP";
            this.deviceIP.ReadOnly = true;
            // 
            // DeviceName
            // 
            this.DeviceName.DataPropertyName = "DeviceName";
            this.DeviceName.FillWeight = 100.4061F;
            resources.ApplyResources(this.DeviceName, "DeviceName");
            this.DeviceName.Name = "DeviceName";
            this.DeviceName.ReadOnly = true;
            // 
            // MacAddr
            // 
            this.MacAddr.DataPropertyName = "MacAddr";
            this.MacAddr.FillWeight = 120.4873F;
            resources.ApplyResources(this.MacAddr, "MacAddr");
            this.MacAddr.Name = "MacAddr";
            this.MacAddr.ReadOnly = true;
            // 
            // Version
            // 
            this.Version.DataPropertyName = "Version";
            this.Version.FillWeight = 80.32487F;
            resources.ApplyResources(this.Version, "Version");
            this.Version.Name = "Version";
            this.Version.ReadOnly = true;
            // 
            // WebPage
            // 
            this.WebPage.DataPropertyName = "WebPage";
            this.WebPage.FillWeight = 70F;
            resources.ApplyResources(this.WebPage, "WebPage");
            this.WebPage.Name = "WebPage";
            this.WebPage.ReadOnly = true;
            // 
            // User_Web_Addr
            // 
            this.User_Web_Addr.DataPropertyName = "User_Web_Addr";
            resources.ApplyResources(this.User_Web_Addr, "User_Web_Addr");
            this.User_Web_Addr.Name = "User_Web_Addr";
            this.User_Web_Addr.ReadOnly = true;
            // 
            // User_Para_Addr
            // 
            this.User_Para_Addr.DataPropertyName = "User_Para_Addr";
            resources.ApplyResources(this.User_Para_Addr, "User_Para_Addr");
            this.User_Para_Addr.Name = "User_Para_Addr";
            this.User_Para_Addr.ReadOnly = true;
            // 
            // Flag
            // 
            this.Flag.DataPropertyName = "Flag";
            resources.ApplyResources(this.Flag, "Flag");
            this.Flag.Name = "Flag";
            this.Flag.ReadOnly = true;
            // 
            // contextMenuDevRight
            // 
            this.contextMenuDevRight.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.重启ToolStripMenuItem,
            this.外置网页配置ToolStripMenuItem,
            this.恢复出厂ToolStripMenuItem,
            this.升级ToolStripMenuItem,
            this.网页升级ToolStripMenuItem,
            this.参数升级ToolStripMenuItem});
            this.contextMenuDevRight.Name = "contextMenuDevRight";
            resources.ApplyResources(this.contextMenuDevRight, "contextMenuDevRight");
            // 
            // 重启ToolStripMenuItem
            // 
            this.重启ToolStripMenuItem.Name = "重启ToolStripMenuItem";
            resources.ApplyResources(this.重启ToolStripMenuItem, "重启ToolStripMenuItem");
            this.重启ToolStripMenuItem.Click += new System.EventHandler(this.重启ToolStripMenuItem_Click);
            // 
            // 外置网页配置ToolStripMenuItem
            // 
            this.外置网页配置ToolStripMenuItem.Name = "外置网页配置ToolStripMenuItem";
            resources.ApplyResources(this.外置网页配置ToolStripMenuItem, "外置网页配置ToolStripMenuItem");
            this.外置网页配置ToolStripMenuItem.Click += new System.EventHandler(this.外置网页配置ToolStripMenuItem_Click);
            // 
            // 恢复出厂ToolStripMenuItem
            // 
            this.恢复出厂ToolStripMenuItem.Name = "恢复出厂ToolStripMenuItem";
            resources.ApplyResources(this.恢复出厂ToolStripMenuItem, "恢复出厂ToolStripMenuItem");
            this.恢复出厂ToolStripMenuItem.Click += new System.EventHandler(this.恢复出厂ToolStripMenuItem_Click);
            // 
            // 升级ToolStripMenuItem
            // 
            this.升级ToolStripMenuItem.Name = "升级ToolStripMenuItem";
            resources.ApplyResources(this.升级ToolStripMenuItem, "升级ToolStripMenuItem");
            this.升级ToolStripMenuItem.Click += new System.EventHandler(this.升级ToolStripMenuItem_Click);
            // 
            // 网页升级ToolStripMenuItem
            // 
            this.网页升级ToolStripMenuItem.Name = "网页升级ToolStripMenuItem";
            resources.ApplyResources(this.网页升级ToolStripMenuItem, "网页升级ToolStripMenuItem");
            this.网页升级ToolStripMenuItem.Click += new System.EventHandler(this.网页升级ToolStripMenuItem_Click);
            // 
            // 参数升级ToolStripMenuItem
            // 
            this.参数升级ToolStripMenuItem.Name = "参数升级ToolStripMenuItem";
            resources.ApplyResources(this.参数升级ToolStripMenuItem, "参数升级ToolStripMenuItem");
            this.参数升级ToolStripMenuItem.Click += new System.EventHandler(this.参数升级ToolStripMenuItem_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.grpBasicSet);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // grpBasicSet
            // 
            this.grpBasicSet.Controls.Add(this.txtServerPort);
            this.grpBasicSet.Controls.Add(this.button1);
            this.grpBasicSet.Controls.Add(this.btnSet);
            this.grpBasicSet.Controls.Add(this.txtGateWay);
            this.grpBasicSet.Controls.Add(this.txtMask);
            this.grpBasicSet.Controls.Add(this.txtStaticIP);
            this.grpBasicSet.Controls.Add(this.lblGateWay);
            this.grpBasicSet.Controls.Add(this.lblMask);
            this.grpBasicSet.Controls.Add(this.lblStaticIP);
            this.grpBasicSet.Controls.Add(this.cmbIpType);
            this.grpBasicSet.Controls.Add(this.lblIPType);
            resources.ApplyResources(this.grpBasicSet, "grpBasicSet");
            this.grpBasicSet.Name = "grpBasicSet";
            this.grpBasicSet.TabStop = false;
            // 
            // txtServerPort
            // 
            resources.ApplyResources(this.txtServerPort, "txtServerPort");
            this.txtServerPort.Name = "txtServerPort";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnSet
            // 
            resources.ApplyResources(this.btnSet, "btnSet");
            this.btnSet.Name = "btnSet";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // txtGateWay
            // 
            resources.ApplyResources(this.txtGateWay, "txtGateWay");
            this.txtGateWay.Name = "txtGateWay";
            // 
            // txtMask
            // 
            resources.ApplyResources(this.txtMask, "txtMask");
            this.txtMask.Name = "txtMask";
            // 
            // txtStaticIP
            // 
            resources.ApplyResources(this.txtStaticIP, "txtStaticIP");
            this.txtStaticIP.Name = "txtStaticIP";
            // 
            // lblGateWay
            // 
            resources.ApplyResources(this.lblGateWay, "lblGateWay");
            this.lblGateWay.Name = "lblGateWay";
            // 
            // lblMask
            // 
            resources.ApplyResources(this.lblMask, "lblMask");
            this.lblMask.Name = "lblMask";
            // 
            // lblStaticIP
            // 
            resources.ApplyResources(this.lblStaticIP, "lblStaticIP");
            this.lblStaticIP.Name = "lblStaticIP";
            // 
            // cmbIpType
            // 
            this.cmbIpType.FormattingEnabled = true;
            this.cmbIpType.Items.AddRange(new object[] {
            resources.GetString("cmbIpType.Items"),
            resources.GetString("cmbIpType.Items1")});
            resources.ApplyResources(this.cmbIpType, "cmbIpType");
            this.cmbIpType.Name = "cmbIpType";
            this.cmbIpType.SelectedIndexChanged += new System.EventHandler(this.cmbIpType_SelectedIndexChanged);
            // 
            // lblIPType
            // 
            resources.ApplyResources(this.lblIPType, "lblIPType");
            this.lblIPType.Name = "lblIPType";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_search);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btn_search
            // 
            resources.ApplyResources(this.btn_search, "btn_search");
            this.btn_search.Name = "btn_search";
            this.btn_search.Tag = "0";
            this.btn_search.UseVisualStyleBackColor = true;
            this.btn_search.Click += new System.EventHandler(this.btn_search_Click);
            // 
            // pl_left_ad
            // 
            this.pl_left_ad.Controls.Add(this.img_ad);
            resources.ApplyResources(this.pl_left_ad, "pl_left_ad");
            this.pl_left_ad.Name = "pl_left_ad";
            // 
            // img_ad
            // 
            resources.ApplyResources(this.img_ad, "img_ad");
            this.img_ad.Name = "img_ad";
            this.img_ad.TabStop = false;
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tostripMenu,
            this.lang_ToolStripMenuItem});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tostripMenu
            // 
            this.tostripMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.用户名和密码设置ToolStripMenuItem,
            this.tolStripMClsIP,
            this.toStripMChoicNet,
            this.toStripMExit});
            this.tostripMenu.Name = "tostripMenu";
            resources.ApplyResources(this.tostripMenu, "tostripMenu");
            this.tostripMenu.DropDownOpened += new System.EventHandler(this.tostripMenu_DropDownOpened);
            // 
            // 用户名和密码设置ToolStripMenuItem
            // 
            this.用户名和密码设置ToolStripMenuItem.Name = "用户名和密码设置ToolStripMenuItem";
            resources.ApplyResources(this.用户名和密码设置ToolStripMenuItem, "用户名和密码设置ToolStripMenuItem");
            this.用户名和密码设置ToolStripMenuItem.Click += new System.EventHandler(this.用户名和密码设置ToolStripMenuItem_Click);
            // 
            // tolStripMClsIP
            // 
            this.tolStripMClsIP.Name = "tolStripMClsIP";
            resources.ApplyResources(this.tolStripMClsIP, "tolStripMClsIP");
            this.tolStripMClsIP.Tag = "zh-CN";
            this.tolStripMClsIP.Click += new System.EventHandler(this.tolStripMClsIP_Click);
            // 
            // toStripMChoicNet
            // 
            this.toStripMChoicNet.Name = "toStripMChoicNet";
            resources.ApplyResources(this.toStripMChoicNet, "toStripMChoicNet");
            this.toStripMChoicNet.Tag = "en";
            this.toStripMChoicNet.DropDownOpening += new System.EventHandler(this.toStripMChoicNet_DropDownOpening);
            // 
            // toStripMExit
            // 
            this.toStripMExit.Name = "toStripMExit";
            resources.ApplyResources(this.toStripMExit, "toStripMExit");
            this.toStripMExit.Click += new System.EventHandler(this.toStripMExit_Click);
            // 
            // lang_ToolStripMenuItem
            // 
            this.lang_ToolStripMenuItem.Name = "lang_ToolStripMenuItem";
            resources.ApplyResources(this.lang_ToolStripMenuItem, "lang_ToolStripMenuItem");
            this.lang_ToolStripMenuItem.Click += new System.EventHandler(this.lang_ToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sc_main);
            this.Controls.Add(this.toolStrip1);
            this.MainMenuStrip = this.toolStrip1;
            this.Name = "MainForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.sc_main.Panel1.ResumeLayout(false);
            this.sc_main.Panel2.ResumeLayout(false);
            this.sc_main.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sc_main)).EndInit();
            this.sc_main.ResumeLayout(false);
            this.pl_left_ctrl.ResumeLayout(false);
            this.pl_devs.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_devices)).EndInit();
            this.contextMenuDevRight.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.grpBasicSet.ResumeLayout(false);
            this.grpBasicSet.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.pl_left_ad.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.img_ad)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip toolStrip1;
        private System.Windows.Forms.ToolStripMenuItem lang_ToolStripMenuItem;
        private System.Windows.Forms.SplitContainer sc_main;
        private System.Windows.Forms.Panel pl_left_ctrl;
        private System.Windows.Forms.Panel pl_left_ad;
        private System.Windows.Forms.Panel pl_devs;
        private System.Windows.Forms.DataGridView dgv_devices;
        private System.Windows.Forms.ToolStripMenuItem tostripMenu;
        private System.Windows.Forms.ToolStripMenuItem toStripMChoicNet;
        private System.Windows.Forms.ContextMenuStrip contextMenuDevRight;
        private System.Windows.Forms.ToolStripMenuItem 重启ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 外置网页配置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 恢复出厂ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 升级ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toStripMExit;
        private System.Windows.Forms.PictureBox img_ad;
        private System.Windows.Forms.ToolStripMenuItem 用户名和密码设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tolStripMClsIP;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox grpBasicSet;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.TextBox txtGateWay;
        private System.Windows.Forms.TextBox txtMask;
        private System.Windows.Forms.TextBox txtStaticIP;
        private System.Windows.Forms.Label lblGateWay;
        private System.Windows.Forms.Label lblMask;
        private System.Windows.Forms.Label lblStaticIP;
        private System.Windows.Forms.ComboBox cmbIpType;
        private System.Windows.Forms.Label lblIPType;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btn_search;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox txtServerPort;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem 网页升级ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 参数升级ToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceIP;
        private System.Windows.Forms.DataGridViewTextBoxColumn DeviceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn MacAddr;
        private System.Windows.Forms.DataGridViewTextBoxColumn Version;
        private System.Windows.Forms.DataGridViewTextBoxColumn WebPage;
        private System.Windows.Forms.DataGridViewTextBoxColumn User_Web_Addr;
        private System.Windows.Forms.DataGridViewTextBoxColumn User_Para_Addr;
        private System.Windows.Forms.DataGridViewTextBoxColumn Flag;
    }
}
