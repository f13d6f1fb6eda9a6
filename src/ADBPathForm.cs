using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Lets the user point to adb.exe when UpdateForm could not find or install it.
    /// </summary>
    public class ADBPathForm : Form {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox pathBox;
        private Button browseButton;
        private Button okButton;

        public ADBPathForm() {
            InitializeComponent();
            // Get returns "" when no path is stored yet, so the box then starts empty.
            this.pathBox.Text = Config.GetADBPath();
        }

        private void browseButton_Click(object sender, EventArgs e) {
            using (OpenFileDialog dialog = new OpenFileDialog()) {
                // Only files named exactly adb.exe are listed.
                dialog.Filter = "adb.exe|adb.exe";
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    this.pathBox.Text = dialog.FileName;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e) {
            // SetADBPath saves nothing and returns false when no file exists at the path, so the
            // dialog stays open for another try.
            if (!Config.SetADBPath(this.pathBox.Text)) {
                Program.ShowError("Le fichier adb.exe est introuvable à cet emplacement.");
                return;
            }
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
            this.pathBox = new TextBox();
            this.browseButton = new Button();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(128, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Emplacement de adb.exe :";
            // 
            // pathBox
            // 
            this.pathBox.Location = new Point(12, 32);
            this.pathBox.Name = "pathBox";
            this.pathBox.Size = new Size(330, 20);
            this.pathBox.TabIndex = 1;
            // 
            // browseButton
            // 
            this.browseButton.Location = new Point(348, 30);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(80, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "Parcourir...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(353, 66);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Valider";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // ADBPathForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(440, 101);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.pathBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ADBPathForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Emplacement de ADB";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
