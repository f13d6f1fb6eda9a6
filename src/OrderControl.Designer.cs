namespace Assembly_CSharp
{
    partial class OrderControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.bottomTable = new System.Windows.Forms.TableLayoutPanel();
            this.addressLabel = new System.Windows.Forms.Label();
            this.addressBox = new System.Windows.Forms.TextBox();
            this.phoneLabel = new System.Windows.Forms.Label();
            this.phoneBox = new System.Windows.Forms.TextBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.commentBox = new System.Windows.Forms.TextBox();
            this.emailLabel = new System.Windows.Forms.Label();
            this.emailBox = new System.Windows.Forms.TextBox();
            this.topTable = new System.Windows.Forms.TableLayoutPanel();
            this.doneButton = new System.Windows.Forms.Button();
            this.addParcelButton = new System.Windows.Forms.Button();
            this.sendButton = new System.Windows.Forms.Button();
            this.devicesButton = new System.Windows.Forms.Button();
            this.devicesDoneLabel = new System.Windows.Forms.Label();
            this.devicesTotalLabel = new System.Windows.Forms.Label();
            this.dateLabel = new System.Windows.Forms.Label();
            this.clientLabel = new System.Windows.Forms.Label();
            this.devicesDoneBox = new System.Windows.Forms.TextBox();
            this.devicesTotalBox = new System.Windows.Forms.TextBox();
            this.dateBox = new System.Windows.Forms.TextBox();
            this.clientBox = new System.Windows.Forms.TextBox();
            this.idLabel = new System.Windows.Forms.Label();
            this.IdBox = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.bottomTable.SuspendLayout();
            this.topTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bottomTable);
            this.panel1.Controls.Add(this.topTable);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1341, 118);
            this.panel1.TabIndex = 0;
            // 
            // bottomTable
            // 
            this.bottomTable.ColumnCount = 4;
            this.bottomTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.bottomTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.bottomTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 267F));
            this.bottomTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.bottomTable.Controls.Add(this.addressLabel, 0, 0);
            this.bottomTable.Controls.Add(this.addressBox, 0, 1);
            this.bottomTable.Controls.Add(this.phoneLabel, 1, 0);
            this.bottomTable.Controls.Add(this.phoneBox, 1, 1);
            this.bottomTable.Controls.Add(this.commentLabel, 3, 0);
            this.bottomTable.Controls.Add(this.commentBox, 3, 1);
            this.bottomTable.Controls.Add(this.emailLabel, 2, 0);
            this.bottomTable.Controls.Add(this.emailBox, 2, 1);
            this.bottomTable.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomTable.Location = new System.Drawing.Point(0, 64);
            this.bottomTable.Margin = new System.Windows.Forms.Padding(4);
            this.bottomTable.Name = "bottomTable";
            this.bottomTable.RowCount = 2;
            this.bottomTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.bottomTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.bottomTable.Size = new System.Drawing.Size(1341, 54);
            this.bottomTable.TabIndex = 1;
            // 
            // addressLabel
            // 
            this.addressLabel.AutoSize = true;
            this.addressLabel.Location = new System.Drawing.Point(4, 0);
            this.addressLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.addressLabel.Name = "addressLabel";
            this.addressLabel.Size = new System.Drawing.Size(58, 16);
            this.addressLabel.TabIndex = 2;
            this.addressLabel.Text = "Adresse";
            // 
            // addressBox
            // 
            this.addressBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addressBox.Location = new System.Drawing.Point(4, 26);
            this.addressBox.Margin = new System.Windows.Forms.Padding(4);
            this.addressBox.Name = "addressBox";
            this.addressBox.ReadOnly = true;
            this.addressBox.Size = new System.Drawing.Size(449, 22);
            this.addressBox.TabIndex = 3;
            // 
            // phoneLabel
            // 
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.Location = new System.Drawing.Point(461, 0);
            this.phoneLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Size = new System.Drawing.Size(73, 16);
            this.phoneLabel.TabIndex = 4;
            this.phoneLabel.Text = "Téléphone";
            // 
            // phoneBox
            // 
            this.phoneBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.phoneBox.Location = new System.Drawing.Point(461, 26);
            this.phoneBox.Margin = new System.Windows.Forms.Padding(4);
            this.phoneBox.Name = "phoneBox";
            this.phoneBox.ReadOnly = true;
            this.phoneBox.Size = new System.Drawing.Size(152, 22);
            this.phoneBox.TabIndex = 5;
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(888, 0);
            this.commentLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(94, 16);
            this.commentLabel.TabIndex = 6;
            this.commentLabel.Text = "Commentaires";
            // 
            // commentBox
            // 
            this.commentBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commentBox.Location = new System.Drawing.Point(888, 26);
            this.commentBox.Margin = new System.Windows.Forms.Padding(4);
            this.commentBox.Name = "commentBox";
            this.commentBox.ReadOnly = true;
            this.commentBox.Size = new System.Drawing.Size(449, 22);
            this.commentBox.TabIndex = 7;
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(621, 0);
            this.emailLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(45, 16);
            this.emailLabel.TabIndex = 8;
            this.emailLabel.Text = "E-mail";
            // 
            // emailBox
            // 
            this.emailBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailBox.Location = new System.Drawing.Point(621, 26);
            this.emailBox.Margin = new System.Windows.Forms.Padding(4);
            this.emailBox.Name = "emailBox";
            this.emailBox.ReadOnly = true;
            this.emailBox.Size = new System.Drawing.Size(259, 22);
            this.emailBox.TabIndex = 9;
            // 
            // topTable
            // 
            this.topTable.ColumnCount = 9;
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 53F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 133F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 133F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 133F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.topTable.Controls.Add(this.doneButton, 8, 1);
            this.topTable.Controls.Add(this.addParcelButton, 7, 1);
            this.topTable.Controls.Add(this.sendButton, 6, 1);
            this.topTable.Controls.Add(this.devicesButton, 5, 1);
            this.topTable.Controls.Add(this.devicesDoneLabel, 4, 0);
            this.topTable.Controls.Add(this.devicesTotalLabel, 3, 0);
            this.topTable.Controls.Add(this.dateLabel, 2, 0);
            this.topTable.Controls.Add(this.clientLabel, 1, 0);
            this.topTable.Controls.Add(this.devicesDoneBox, 4, 1);
            this.topTable.Controls.Add(this.devicesTotalBox, 3, 1);
            this.topTable.Controls.Add(this.dateBox, 2, 1);
            this.topTable.Controls.Add(this.clientBox, 1, 1);
            this.topTable.Controls.Add(this.idLabel, 0, 0);
            this.topTable.Controls.Add(this.IdBox, 0, 1);
            this.topTable.Dock = System.Windows.Forms.DockStyle.Top;
            this.topTable.Location = new System.Drawing.Point(0, 0);
            this.topTable.Margin = new System.Windows.Forms.Padding(4);
            this.topTable.Name = "topTable";
            this.topTable.RowCount = 2;
            this.topTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.topTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.topTable.Size = new System.Drawing.Size(1341, 54);
            this.topTable.TabIndex = 0;
            // 
            // doneButton
            // 
            this.doneButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.doneButton.Location = new System.Drawing.Point(1158, 26);
            this.doneButton.Margin = new System.Windows.Forms.Padding(4);
            this.doneButton.Name = "doneButton";
            this.doneButton.Size = new System.Drawing.Size(179, 24);
            this.doneButton.TabIndex = 11;
            this.doneButton.Text = "Terminer l\'envoi";
            this.doneButton.UseVisualStyleBackColor = true;
            this.doneButton.Click += new System.EventHandler(this.DoneButton_Click);
            // 
            // addParcelButton
            // 
            this.addParcelButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addParcelButton.Location = new System.Drawing.Point(971, 26);
            this.addParcelButton.Margin = new System.Windows.Forms.Padding(4);
            this.addParcelButton.Name = "addParcelButton";
            this.addParcelButton.Size = new System.Drawing.Size(179, 24);
            this.addParcelButton.TabIndex = 10;
            this.addParcelButton.Text = "Nouveau colis";
            this.addParcelButton.UseVisualStyleBackColor = true;
            this.addParcelButton.Click += new System.EventHandler(this.AddParcelButton_Click);
            // 
            // sendButton
            // 
            this.sendButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sendButton.Location = new System.Drawing.Point(784, 26);
            this.sendButton.Margin = new System.Windows.Forms.Padding(4);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(179, 24);
            this.sendButton.TabIndex = 9;
            this.sendButton.Text = "Préparer l\'envoi";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.SendButton_Click);
            // 
            // devicesButton
            // 
            this.devicesButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesButton.Location = new System.Drawing.Point(597, 26);
            this.devicesButton.Margin = new System.Windows.Forms.Padding(4);
            this.devicesButton.Name = "devicesButton";
            this.devicesButton.Size = new System.Drawing.Size(179, 24);
            this.devicesButton.TabIndex = 8;
            this.devicesButton.Text = "Préparer des casques";
            this.devicesButton.UseVisualStyleBackColor = true;
            this.devicesButton.Click += new System.EventHandler(this.DevicesButton_Click);
            // 
            // devicesDoneLabel
            // 
            this.devicesDoneLabel.AutoSize = true;
            this.devicesDoneLabel.Location = new System.Drawing.Point(464, 0);
            this.devicesDoneLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.devicesDoneLabel.Name = "devicesDoneLabel";
            this.devicesDoneLabel.Size = new System.Drawing.Size(88, 16);
            this.devicesDoneLabel.TabIndex = 3;
            this.devicesDoneLabel.Text = "Casques faits";
            // 
            // devicesTotalLabel
            // 
            this.devicesTotalLabel.AutoSize = true;
            this.devicesTotalLabel.Location = new System.Drawing.Point(331, 0);
            this.devicesTotalLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.devicesTotalLabel.Name = "devicesTotalLabel";
            this.devicesTotalLabel.Size = new System.Drawing.Size(95, 16);
            this.devicesTotalLabel.TabIndex = 2;
            this.devicesTotalLabel.Text = "Total Casques";
            // 
            // dateLabel
            // 
            this.dateLabel.AutoSize = true;
            this.dateLabel.Location = new System.Drawing.Point(198, 0);
            this.dateLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dateLabel.Name = "dateLabel";
            this.dateLabel.Size = new System.Drawing.Size(108, 16);
            this.dateLabel.TabIndex = 1;
            this.dateLabel.Text = "Date de livraison";
            // 
            // clientLabel
            // 
            this.clientLabel.AutoSize = true;
            this.clientLabel.Location = new System.Drawing.Point(57, 0);
            this.clientLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.clientLabel.Name = "clientLabel";
            this.clientLabel.Size = new System.Drawing.Size(40, 16);
            this.clientLabel.TabIndex = 0;
            this.clientLabel.Text = "Client";
            // 
            // devicesDoneBox
            // 
            this.devicesDoneBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesDoneBox.Location = new System.Drawing.Point(464, 26);
            this.devicesDoneBox.Margin = new System.Windows.Forms.Padding(4);
            this.devicesDoneBox.Name = "devicesDoneBox";
            this.devicesDoneBox.ReadOnly = true;
            this.devicesDoneBox.Size = new System.Drawing.Size(125, 22);
            this.devicesDoneBox.TabIndex = 7;
            // 
            // devicesTotalBox
            // 
            this.devicesTotalBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesTotalBox.Location = new System.Drawing.Point(331, 26);
            this.devicesTotalBox.Margin = new System.Windows.Forms.Padding(4);
            this.devicesTotalBox.Name = "devicesTotalBox";
            this.devicesTotalBox.ReadOnly = true;
            this.devicesTotalBox.Size = new System.Drawing.Size(125, 22);
            this.devicesTotalBox.TabIndex = 6;
            // 
            // dateBox
            // 
            this.dateBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateBox.Location = new System.Drawing.Point(198, 26);
            this.dateBox.Margin = new System.Windows.Forms.Padding(4);
            this.dateBox.Name = "dateBox";
            this.dateBox.ReadOnly = true;
            this.dateBox.Size = new System.Drawing.Size(125, 22);
            this.dateBox.TabIndex = 5;
            // 
            // clientBox
            // 
            this.clientBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clientBox.Location = new System.Drawing.Point(57, 26);
            this.clientBox.Margin = new System.Windows.Forms.Padding(4);
            this.clientBox.Name = "clientBox";
            this.clientBox.ReadOnly = true;
            this.clientBox.Size = new System.Drawing.Size(133, 22);
            this.clientBox.TabIndex = 4;
            // 
            // idLabel
            // 
            this.idLabel.AutoSize = true;
            this.idLabel.Location = new System.Drawing.Point(4, 0);
            this.idLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.idLabel.Name = "idLabel";
            this.idLabel.Size = new System.Drawing.Size(20, 16);
            this.idLabel.TabIndex = 12;
            this.idLabel.Text = "ID";
            // 
            // IdBox
            // 
            this.IdBox.Location = new System.Drawing.Point(4, 26);
            this.IdBox.Margin = new System.Windows.Forms.Padding(4);
            this.IdBox.Name = "IdBox";
            this.IdBox.ReadOnly = true;
            this.IdBox.Size = new System.Drawing.Size(44, 22);
            this.IdBox.TabIndex = 13;
            // 
            // OrderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "OrderControl";
            this.Size = new System.Drawing.Size(1341, 118);
            this.panel1.ResumeLayout(false);
            this.bottomTable.ResumeLayout(false);
            this.bottomTable.PerformLayout();
            this.topTable.ResumeLayout(false);
            this.topTable.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel topTable;
        private System.Windows.Forms.Label clientLabel;
        private System.Windows.Forms.Label dateLabel;
        private System.Windows.Forms.Label devicesTotalLabel;
        private System.Windows.Forms.Label devicesDoneLabel;
        private System.Windows.Forms.TextBox clientBox;
        private System.Windows.Forms.TextBox dateBox;
        private System.Windows.Forms.TextBox devicesTotalBox;
        private System.Windows.Forms.TextBox devicesDoneBox;
        private System.Windows.Forms.Button devicesButton;
        private System.Windows.Forms.Button sendButton;
        private System.Windows.Forms.Button addParcelButton;
        private System.Windows.Forms.Button doneButton;
        private System.Windows.Forms.TableLayoutPanel bottomTable;
        private System.Windows.Forms.Label addressLabel;
        private System.Windows.Forms.TextBox addressBox;
        private System.Windows.Forms.Label phoneLabel;
        private System.Windows.Forms.TextBox phoneBox;
        private System.Windows.Forms.Label commentLabel;
        private System.Windows.Forms.TextBox commentBox;
        private System.Windows.Forms.Label emailLabel;
        private System.Windows.Forms.TextBox emailBox;
        private System.Windows.Forms.Label idLabel;
        private System.Windows.Forms.TextBox IdBox;
    }
}
