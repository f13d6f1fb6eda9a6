namespace Assembly_CSharp
{
	partial class DeviceControl
	{
		/// <summary>
		/// Row 0 holds the captions (collapsed by HideLabels), row 1 the values and buttons.
		/// Columns 8 to 16 hold the buttons; SetColumn shows one with width 100 or hides it with 0.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.serialLabel = new System.Windows.Forms.Label();
			this.modelLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.nameLabel = new System.Windows.Forms.Label();
			this.batteryLabel = new System.Windows.Forms.Label();
			this.storageLabel = new System.Windows.Forms.Label();
			this.statusLabel = new System.Windows.Forms.Label();
			this.progressLabel = new System.Windows.Forms.Label();
			this.SerialBox = new System.Windows.Forms.TextBox();
			this.modelBox = new System.Windows.Forms.TextBox();
			this.versionBox = new System.Windows.Forms.TextBox();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.batteryBar = new System.Windows.Forms.ProgressBar();
			this.storageBar = new System.Windows.Forms.ProgressBar();
			this.statusText = new System.Windows.Forms.TextBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.linkButton = new System.Windows.Forms.Button();
			this.unlinkButton = new System.Windows.Forms.Button();
			this.loadButton = new System.Windows.Forms.Button();
			this.uninstallButton = new System.Windows.Forms.Button();
			this.updateButton = new System.Windows.Forms.Button();
			this.resetButton = new System.Windows.Forms.Button();
			this.kioskButton = new System.Windows.Forms.Button();
			this.unKioskButton = new System.Windows.Forms.Button();
			this.returnButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tableLayoutPanel1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1250, 44);
			this.panel1.TabIndex = 0;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 17;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel1.Controls.Add(this.serialLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.modelLabel, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.versionLabel, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.nameLabel, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.batteryLabel, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.storageLabel, 5, 0);
			this.tableLayoutPanel1.Controls.Add(this.statusLabel, 6, 0);
			this.tableLayoutPanel1.Controls.Add(this.progressLabel, 7, 0);
			this.tableLayoutPanel1.Controls.Add(this.SerialBox, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.modelBox, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.versionBox, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.nameBox, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.batteryBar, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.storageBar, 5, 1);
			this.tableLayoutPanel1.Controls.Add(this.statusText, 6, 1);
			this.tableLayoutPanel1.Controls.Add(this.progressBar1, 7, 1);
			this.tableLayoutPanel1.Controls.Add(this.linkButton, 8, 1);
			this.tableLayoutPanel1.Controls.Add(this.unlinkButton, 9, 1);
			this.tableLayoutPanel1.Controls.Add(this.loadButton, 10, 1);
			this.tableLayoutPanel1.Controls.Add(this.uninstallButton, 11, 1);
			this.tableLayoutPanel1.Controls.Add(this.updateButton, 12, 1);
			this.tableLayoutPanel1.Controls.Add(this.resetButton, 13, 1);
			this.tableLayoutPanel1.Controls.Add(this.kioskButton, 14, 1);
			this.tableLayoutPanel1.Controls.Add(this.unKioskButton, 15, 1);
			this.tableLayoutPanel1.Controls.Add(this.returnButton, 16, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(1250, 44);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// serialLabel
			// 
			this.serialLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.serialLabel.AutoSize = true;
			this.serialLabel.Location = new System.Drawing.Point(3, 4);
			this.serialLabel.Name = "serialLabel";
			this.serialLabel.Size = new System.Drawing.Size(90, 13);
			this.serialLabel.TabIndex = 0;
			this.serialLabel.Text = "Numéro de série";
			// 
			// modelLabel
			// 
			this.modelLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.modelLabel.AutoSize = true;
			this.modelLabel.Location = new System.Drawing.Point(133, 4);
			this.modelLabel.Name = "modelLabel";
			this.modelLabel.Size = new System.Drawing.Size(90, 13);
			this.modelLabel.TabIndex = 1;
			this.modelLabel.Text = "Modèle";
			// 
			// versionLabel
			// 
			this.versionLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new System.Drawing.Point(243, 4);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(64, 13);
			this.versionLabel.TabIndex = 2;
			this.versionLabel.Text = "Version";
			// 
			// nameLabel
			// 
			this.nameLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.nameLabel.AutoSize = true;
			this.nameLabel.Location = new System.Drawing.Point(313, 4);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(90, 13);
			this.nameLabel.TabIndex = 3;
			this.nameLabel.Text = "Nom";
			// 
			// batteryLabel
			// 
			this.batteryLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.batteryLabel.AutoSize = true;
			this.batteryLabel.Location = new System.Drawing.Point(413, 4);
			this.batteryLabel.Name = "batteryLabel";
			this.batteryLabel.Size = new System.Drawing.Size(64, 13);
			this.batteryLabel.TabIndex = 4;
			this.batteryLabel.Text = "Batterie";
			// 
			// storageLabel
			// 
			this.storageLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.storageLabel.AutoSize = true;
			this.storageLabel.Location = new System.Drawing.Point(483, 4);
			this.storageLabel.Name = "storageLabel";
			this.storageLabel.Size = new System.Drawing.Size(64, 13);
			this.storageLabel.TabIndex = 5;
			this.storageLabel.Text = "Stockage";
			// 
			// statusLabel
			// 
			this.statusLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.statusLabel.AutoSize = true;
			this.statusLabel.Location = new System.Drawing.Point(553, 4);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(-326, 13);
			this.statusLabel.TabIndex = 6;
			this.statusLabel.Text = "Statut";
			// 
			// progressLabel
			// 
			this.progressLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.progressLabel.AutoSize = true;
			this.progressLabel.Location = new System.Drawing.Point(233, 4);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(90, 13);
			this.progressLabel.TabIndex = 7;
			this.progressLabel.Text = "Progression";
			// 
			// SerialBox
			// 
			this.SerialBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SerialBox.Location = new System.Drawing.Point(2, 22);
			this.SerialBox.Margin = new System.Windows.Forms.Padding(2);
			this.SerialBox.Name = "SerialBox";
			this.SerialBox.ReadOnly = true;
			this.SerialBox.Size = new System.Drawing.Size(126, 20);
			this.SerialBox.TabIndex = 8;
			// 
			// modelBox
			// 
			this.modelBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.modelBox.Location = new System.Drawing.Point(132, 22);
			this.modelBox.Margin = new System.Windows.Forms.Padding(2);
			this.modelBox.Name = "modelBox";
			this.modelBox.ReadOnly = true;
			this.modelBox.Size = new System.Drawing.Size(106, 20);
			this.modelBox.TabIndex = 9;
			this.modelBox.Click += new System.EventHandler(this.modelBox_Click);
			// 
			// versionBox
			// 
			this.versionBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.versionBox.Location = new System.Drawing.Point(242, 22);
			this.versionBox.Margin = new System.Windows.Forms.Padding(2);
			this.versionBox.Name = "versionBox";
			this.versionBox.ReadOnly = true;
			this.versionBox.Size = new System.Drawing.Size(66, 20);
			this.versionBox.TabIndex = 10;
			// 
			// nameBox
			// 
			this.nameBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.nameBox.Location = new System.Drawing.Point(312, 22);
			this.nameBox.Margin = new System.Windows.Forms.Padding(2);
			this.nameBox.Name = "nameBox";
			this.nameBox.ReadOnly = true;
			this.nameBox.Size = new System.Drawing.Size(96, 20);
			this.nameBox.TabIndex = 11;
			// 
			// batteryBar
			// 
			this.batteryBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.batteryBar.Location = new System.Drawing.Point(412, 22);
			this.batteryBar.Margin = new System.Windows.Forms.Padding(2);
			this.batteryBar.Name = "batteryBar";
			this.batteryBar.Size = new System.Drawing.Size(66, 20);
			this.batteryBar.TabIndex = 12;
			// 
			// storageBar
			// 
			this.storageBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.storageBar.Location = new System.Drawing.Point(482, 22);
			this.storageBar.Margin = new System.Windows.Forms.Padding(2);
			this.storageBar.Name = "storageBar";
			this.storageBar.Size = new System.Drawing.Size(66, 20);
			this.storageBar.TabIndex = 13;
			// 
			// statusText
			// 
			this.statusText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusText.Location = new System.Drawing.Point(552, 22);
			this.statusText.Margin = new System.Windows.Forms.Padding(2);
			this.statusText.Name = "statusText";
			this.statusText.ReadOnly = true;
			this.statusText.Size = new System.Drawing.Size(-324, 20);
			this.statusText.TabIndex = 14;
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBar1.Location = new System.Drawing.Point(232, 22);
			this.progressBar1.Margin = new System.Windows.Forms.Padding(2);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(116, 20);
			this.progressBar1.TabIndex = 15;
			// 
			// linkButton
			// 
			this.linkButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.linkButton.Location = new System.Drawing.Point(351, 21);
			this.linkButton.Margin = new System.Windows.Forms.Padding(1);
			this.linkButton.Name = "linkButton";
			this.linkButton.Size = new System.Drawing.Size(98, 22);
			this.linkButton.TabIndex = 16;
			this.linkButton.Text = "Lier";
			this.linkButton.UseVisualStyleBackColor = true;
			this.linkButton.Click += new System.EventHandler(this.LinkButton_Click);
			// 
			// unlinkButton
			// 
			this.unlinkButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.unlinkButton.Location = new System.Drawing.Point(451, 21);
			this.unlinkButton.Margin = new System.Windows.Forms.Padding(1);
			this.unlinkButton.Name = "unlinkButton";
			this.unlinkButton.Size = new System.Drawing.Size(98, 22);
			this.unlinkButton.TabIndex = 17;
			this.unlinkButton.Text = "Délier";
			this.unlinkButton.UseVisualStyleBackColor = true;
			this.unlinkButton.Click += new System.EventHandler(this.UnlinkButton_Click);
			// 
			// loadButton
			// 
			this.loadButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.loadButton.Location = new System.Drawing.Point(551, 21);
			this.loadButton.Margin = new System.Windows.Forms.Padding(1);
			this.loadButton.Name = "loadButton";
			this.loadButton.Size = new System.Drawing.Size(98, 22);
			this.loadButton.TabIndex = 18;
			this.loadButton.Text = "Installer";
			this.loadButton.UseVisualStyleBackColor = true;
			this.loadButton.Click += new System.EventHandler(this.LoadButton_Click);
			// 
			// uninstallButton
			// 
			this.uninstallButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uninstallButton.Location = new System.Drawing.Point(651, 21);
			this.uninstallButton.Margin = new System.Windows.Forms.Padding(1);
			this.uninstallButton.Name = "uninstallButton";
			this.uninstallButton.Size = new System.Drawing.Size(98, 22);
			this.uninstallButton.TabIndex = 19;
			this.uninstallButton.Text = "Désinstaller";
			this.uninstallButton.UseVisualStyleBackColor = true;
			this.uninstallButton.Click += new System.EventHandler(this.UninstallButton_Click);
			// 
			// updateButton
			// 
			this.updateButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.updateButton.Location = new System.Drawing.Point(751, 21);
			this.updateButton.Margin = new System.Windows.Forms.Padding(1);
			this.updateButton.Name = "updateButton";
			this.updateButton.Size = new System.Drawing.Size(98, 22);
			this.updateButton.TabIndex = 20;
			this.updateButton.Text = "Mettre à jour";
			this.updateButton.UseVisualStyleBackColor = true;
			this.updateButton.Click += new System.EventHandler(this.UpdateButton_Click);
			// 
			// resetButton
			// 
			this.resetButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.resetButton.Location = new System.Drawing.Point(851, 21);
			this.resetButton.Margin = new System.Windows.Forms.Padding(1);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new System.Drawing.Size(98, 22);
			this.resetButton.TabIndex = 21;
			this.resetButton.Text = "Réinitialiser";
			this.resetButton.UseVisualStyleBackColor = true;
			this.resetButton.Click += new System.EventHandler(this.ResetButton_Click);
			// 
			// kioskButton
			// 
			this.kioskButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.kioskButton.Location = new System.Drawing.Point(951, 21);
			this.kioskButton.Margin = new System.Windows.Forms.Padding(1);
			this.kioskButton.Name = "kioskButton";
			this.kioskButton.Size = new System.Drawing.Size(98, 22);
			this.kioskButton.TabIndex = 22;
			this.kioskButton.Text = "Mode kiosque";
			this.kioskButton.UseVisualStyleBackColor = true;
			this.kioskButton.Click += new System.EventHandler(this.KioskButton_Click);
			// 
			// unKioskButton
			// 
			this.unKioskButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.unKioskButton.Location = new System.Drawing.Point(1051, 21);
			this.unKioskButton.Margin = new System.Windows.Forms.Padding(1);
			this.unKioskButton.Name = "unKioskButton";
			this.unKioskButton.Size = new System.Drawing.Size(98, 22);
			this.unKioskButton.TabIndex = 23;
			this.unKioskButton.Text = "Quitter kiosque";
			this.unKioskButton.UseVisualStyleBackColor = true;
			this.unKioskButton.Click += new System.EventHandler(this.UnKioskButton_Click);
			// 
			// returnButton
			// 
			this.returnButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.returnButton.Location = new System.Drawing.Point(1151, 21);
			this.returnButton.Margin = new System.Windows.Forms.Padding(1);
			this.returnButton.Name = "returnButton";
			this.returnButton.Size = new System.Drawing.Size(98, 22);
			this.returnButton.TabIndex = 24;
			this.returnButton.Text = "Retour";
			this.returnButton.UseVisualStyleBackColor = true;
			this.returnButton.Click += new System.EventHandler(this.returnButton_Click);
			// 
			// DeviceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "DeviceControl";
			this.Size = new System.Drawing.Size(1250, 44);
			this.panel1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
