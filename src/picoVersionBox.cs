using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Asked before loading a Pico headset whose OS is older than 4.0. isOk is true only when
    /// "Continuer" was clicked.
    /// </summary>
    public class picoVersionBox : Form {
        public bool isOk;
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Button okButton;
        private Button cancelButton;

        public picoVersionBox() {
            InitializeComponent();
            // Closing the window without clicking "Continuer", by Escape or the close box, leaves
            // this false and counts as a refusal.
            this.isOk = false;
        }

        private void okButton_Click(object sender, EventArgs e) {
            this.isOk = true;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(336, 60);
            this.label1.TabIndex = 0;
            this.label1.Text = "La version du système de ce casque est antérieure à 4.0.\nL'application risque de ne pas fonctionner correctement.\n\nSouhaitez-vous continuer ?";
            // 
            // okButton
            // 
            this.okButton.Location = new Point(192, 80);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "Continuer";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(273, 80);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // picoVersionBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(360, 115);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "picoVersionBox";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Version du système";
            this.ResumeLayout(false);
        }
    }
}
