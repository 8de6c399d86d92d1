namespace MySQLGlance
{
    partial class StatementForm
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
            this.dbLabel = new System.Windows.Forms.Label();
            this.sqlTextBox = new System.Windows.Forms.TextBox();
            this.explainButton = new System.Windows.Forms.Button();
            this.planTextBox = new System.Windows.Forms.TextBox();
            this.summaryGrid = new System.Windows.Forms.DataGridView();
            this.sampleTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // dbLabel
            // 
            this.dbLabel.Location = new System.Drawing.Point(12, 9);
            this.dbLabel.Name = "dbLabel";
            this.dbLabel.Size = new System.Drawing.Size(776, 20);
            this.dbLabel.TabIndex = 0;
            // 
            // sqlTextBox
            // 
            this.sqlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sqlTextBox.Location = new System.Drawing.Point(12, 32);
            this.sqlTextBox.Multiline = true;
            this.sqlTextBox.Name = "sqlTextBox";
            this.sqlTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.sqlTextBox.Size = new System.Drawing.Size(776, 100);
            this.sqlTextBox.TabIndex = 1;
            // 
            // explainButton
            // 
            this.explainButton.Location = new System.Drawing.Point(12, 138);
            this.explainButton.Name = "explainButton";
            this.explainButton.Size = new System.Drawing.Size(100, 26);
            this.explainButton.TabIndex = 2;
            this.explainButton.Text = "Explain";
            this.explainButton.Click += new System.EventHandler(this.explainButton_Click);
            // 
            // planTextBox
            // 
            this.planTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.planTextBox.Location = new System.Drawing.Point(12, 170);
            this.planTextBox.Multiline = true;
            this.planTextBox.Name = "planTextBox";
            this.planTextBox.ReadOnly = true;
            this.planTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.planTextBox.Size = new System.Drawing.Size(776, 140);
            this.planTextBox.TabIndex = 3;
            // 
            // summaryGrid
            // 
            this.summaryGrid.AllowUserToAddRows = false;
            this.summaryGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.summaryGrid.Location = new System.Drawing.Point(12, 316);
            this.summaryGrid.Name = "summaryGrid";
            this.summaryGrid.ReadOnly = true;
            this.summaryGrid.Size = new System.Drawing.Size(380, 372);
            this.summaryGrid.TabIndex = 4;
            // 
            // sampleTextBox
            // 
            this.sampleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sampleTextBox.Location = new System.Drawing.Point(398, 316);
            this.sampleTextBox.Multiline = true;
            this.sampleTextBox.Name = "sampleTextBox";
            this.sampleTextBox.ReadOnly = true;
            this.sampleTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.sampleTextBox.Size = new System.Drawing.Size(390, 372);
            this.sampleTextBox.TabIndex = 5;
            // 
            // StatementForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 700);
            this.Controls.Add(this.dbLabel);
            this.Controls.Add(this.sqlTextBox);
            this.Controls.Add(this.explainButton);
            this.Controls.Add(this.planTextBox);
            this.Controls.Add(this.summaryGrid);
            this.Controls.Add(this.sampleTextBox);
            this.Name = "StatementForm";
            ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Label dbLabel;
        internal System.Windows.Forms.TextBox sqlTextBox;
        internal System.Windows.Forms.Button explainButton;
        internal System.Windows.Forms.TextBox planTextBox;
        internal System.Windows.Forms.DataGridView summaryGrid;
        private System.Windows.Forms.TextBox sampleTextBox;
    }
}
