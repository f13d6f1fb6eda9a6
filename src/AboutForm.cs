using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    public class AboutForm : Form {
        private System.ComponentModel.IContainer components = null;
        private Label nameLabel;
        private Label versionLabel;
        private Button okButton;

        public AboutForm() {
            InitializeComponent();
            // Built from two ints, so build 100 and revision 0 read "Version 100.0".
            this.versionLabel.Text = "Version " + Config.loader_build + "." + Config.loader_revision;
        }

        private void okButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.nameLabel = new Label();
            this.versionLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            this.nameLabel.Location = new Point(12, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(236, 22);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Loader 360";
            this.nameLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new Point(12, 44);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new Size(236, 18);
            this.versionLabel.TabIndex = 1;
            this.versionLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(92, 74);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(260, 109);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.nameLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "A propos de";
            this.ResumeLayout(false);
        }
    }
}
