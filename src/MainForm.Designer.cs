namespace MySQLGlance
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
            this.sampleTimer = new System.Windows.Forms.Timer(this.components);
            this.loadLabel = new System.Windows.Forms.Label();
            this.timePicker = new System.Windows.Forms.DateTimePicker();
            this.showButton = new System.Windows.Forms.Button();
            this.liveButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.tabs = new System.Windows.Forms.TabControl();
            this.topPage = new System.Windows.Forms.TabPage();
            this.topGrid = new System.Windows.Forms.DataGridView();
            this.waitsPage = new System.Windows.Forms.TabPage();
            this.waitsGrid = new System.Windows.Forms.DataGridView();
            this.locksPage = new System.Windows.Forms.TabPage();
            this.locksGrid = new System.Windows.Forms.DataGridView();
            this.sessionsPage = new System.Windows.Forms.TabPage();
            this.sessionsGrid = new System.Windows.Forms.DataGridView();
            this.ashPage = new System.Windows.Forms.TabPage();
            this.ashGrid = new System.Windows.Forms.DataGridView();
            this.tabs.SuspendLayout();
            this.topPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.topGrid)).BeginInit();
            this.waitsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.waitsGrid)).BeginInit();
            this.locksPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.locksGrid)).BeginInit();
            this.sessionsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sessionsGrid)).BeginInit();
            this.ashPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ashGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // sampleTimer
            // 
            this.sampleTimer.Interval = 10000;
            this.sampleTimer.Tick += new System.EventHandler(this.sampleTimer_Tick);
            // 
            // loadLabel
            // 
            this.loadLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loadLabel.Location = new System.Drawing.Point(12, 9);
            this.loadLabel.Name = "loadLabel";
            this.loadLabel.Size = new System.Drawing.Size(1076, 20);
            this.loadLabel.TabIndex = 0;
            // 
            // timePicker
            // 
            this.timePicker.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.timePicker.Location = new System.Drawing.Point(12, 35);
            this.timePicker.Name = "timePicker";
            this.timePicker.Size = new System.Drawing.Size(180, 23);
            this.timePicker.TabIndex = 1;
            // 
            // showButton
            // 
            this.showButton.Location = new System.Drawing.Point(198, 34);
            this.showButton.Name = "showButton";
            this.showButton.Size = new System.Drawing.Size(75, 25);
            this.showButton.TabIndex = 2;
            this.showButton.Text = "Show";
            this.showButton.Click += new System.EventHandler(this.showButton_Click);
            // 
            // liveButton
            // 
            this.liveButton.Location = new System.Drawing.Point(279, 34);
            this.liveButton.Name = "liveButton";
            this.liveButton.Size = new System.Drawing.Size(75, 25);
            this.liveButton.TabIndex = 3;
            this.liveButton.Text = "Live";
            this.liveButton.Click += new System.EventHandler(this.liveButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.Location = new System.Drawing.Point(360, 38);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(728, 20);
            this.statusLabel.TabIndex = 4;
            this.statusLabel.Text = "Live";
            // 
            // tabs
            // 
            this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabs.Controls.Add(this.topPage);
            this.tabs.Controls.Add(this.waitsPage);
            this.tabs.Controls.Add(this.locksPage);
            this.tabs.Controls.Add(this.sessionsPage);
            this.tabs.Controls.Add(this.ashPage);
            this.tabs.Location = new System.Drawing.Point(12, 66);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(1076, 622);
            this.tabs.TabIndex = 5;
            // 
            // topPage
            // 
            this.topPage.Controls.Add(this.topGrid);
            this.topPage.Name = "topPage";
            this.topPage.TabIndex = 0;
            this.topPage.Text = "Top SQL";
            // 
            // topGrid
            // 
            this.topGrid.AllowUserToAddRows = false;
            this.topGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topGrid.Name = "topGrid";
            this.topGrid.ReadOnly = true;
            this.topGrid.TabIndex = 0;
            this.topGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.topGrid_CellDoubleClick);
            // 
            // waitsPage
            // 
            this.waitsPage.Controls.Add(this.waitsGrid);
            this.waitsPage.Name = "waitsPage";
            this.waitsPage.TabIndex = 1;
            this.waitsPage.Text = "Waits";
            // 
            // waitsGrid
            // 
            this.waitsGrid.AllowUserToAddRows = false;
            this.waitsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waitsGrid.Name = "waitsGrid";
            this.waitsGrid.ReadOnly = true;
            this.waitsGrid.TabIndex = 0;
            // 
            // locksPage
            // 
            this.locksPage.Controls.Add(this.locksGrid);
            this.locksPage.Name = "locksPage";
            this.locksPage.TabIndex = 2;
            this.locksPage.Text = "Locks";
            // 
            // locksGrid
            // 
            this.locksGrid.AllowUserToAddRows = false;
            this.locksGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.locksGrid.Name = "locksGrid";
            this.locksGrid.ReadOnly = true;
            this.locksGrid.TabIndex = 0;
            // 
            // sessionsPage
            // 
            this.sessionsPage.Controls.Add(this.sessionsGrid);
            this.sessionsPage.Name = "sessionsPage";
            this.sessionsPage.TabIndex = 3;
            this.sessionsPage.Text = "Sessions";
            // 
            // sessionsGrid
            // 
            this.sessionsGrid.AllowUserToAddRows = false;
            this.sessionsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sessionsGrid.Name = "sessionsGrid";
            this.sessionsGrid.ReadOnly = true;
            this.sessionsGrid.TabIndex = 0;
            // 
            // ashPage
            // 
            this.ashPage.Controls.Add(this.ashGrid);
            this.ashPage.Name = "ashPage";
            this.ashPage.TabIndex = 4;
            this.ashPage.Text = "ASH";
            // 
            // ashGrid
            // 
            this.ashGrid.AllowUserToAddRows = false;
            this.ashGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ashGrid.Name = "ashGrid";
            this.ashGrid.ReadOnly = true;
            this.ashGrid.TabIndex = 0;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.loadLabel);
            this.Controls.Add(this.timePicker);
            this.Controls.Add(this.showButton);
            this.Controls.Add(this.liveButton);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.tabs);
            this.Name = "MainForm";
            this.Text = "MySQLGlance";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.tabs.ResumeLayout(false);
            this.topPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.topGrid)).EndInit();
            this.waitsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.waitsGrid)).EndInit();
            this.locksPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.locksGrid)).EndInit();
            this.sessionsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sessionsGrid)).EndInit();
            this.ashPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ashGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer sampleTimer;
        internal System.Windows.Forms.Label loadLabel;
        internal System.Windows.Forms.DateTimePicker timePicker;
        internal System.Windows.Forms.Button showButton;
        internal System.Windows.Forms.Button liveButton;
        internal System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage topPage;
        internal System.Windows.Forms.DataGridView topGrid;
        private System.Windows.Forms.TabPage waitsPage;
        internal System.Windows.Forms.DataGridView waitsGrid;
        private System.Windows.Forms.TabPage locksPage;
        internal System.Windows.Forms.DataGridView locksGrid;
        private System.Windows.Forms.TabPage sessionsPage;
        internal System.Windows.Forms.DataGridView sessionsGrid;
        private System.Windows.Forms.TabPage ashPage;
        internal System.Windows.Forms.DataGridView ashGrid;
    }
}
