using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Moves the local data folder's contents to another folder, then saves that folder in the
    /// settings. cancel stays true unless the move was done.
    /// </summary>
    public class MoveLocalFileForm : Form {
        public bool cancel;
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox pathBox;
        private Button browseButton;
        private Button okButton;
        private Button cancelButton;

        public MoveLocalFileForm() {
            InitializeComponent();
            this.pathBox.Text = Config.GetLocalFolder(false);
            this.cancel = true;
        }

        private void browseButton_Click(object sender, EventArgs e) {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog()) {
                dialog.SelectedPath = this.pathBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK) {
                    this.pathBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e) {
            string source = Path.GetFullPath(Config.GetLocalFolder(false));
            string target;
            try {
                target = Path.GetFullPath(this.pathBox.Text.Trim()).TrimEnd('/', '\\');
            } catch (Exception) {
                Program.ShowError("Veuillez choisir un dossier valide.");
                return;
            }
            if (target.StartsWith(source + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) {
                Program.ShowError("Le nouveau dossier ne peut pas être dans le dossier actuel.");
                return;
            }
            if (!string.Equals(source, target, StringComparison.OrdinalIgnoreCase)) {
                // Large video folders can take a while to move across drives: the move runs on a
                // worker while the wait window is shown.
                Exception error = null;
                WaitForm waitForm = new WaitForm();
                Thread t = new Thread(() => {
                    try {
                        Directory.CreateDirectory(target);
                        if (Directory.Exists(source)) {
                            MoveContents(source, target);
                        }
                    } catch (Exception ex) {
                        error = ex;
                    }
                    this.Invoke((MethodInvoker)(() => waitForm.Close()));
                });
                t.Start();
                waitForm.ShowDialog(this);
                if (error != null) {
                    Program.ShowExceptionError(error);
                    return;
                }
            }
            Config.SetLocalFolder(target);
            this.cancel = false;
            this.Close();
        }

        /// <summary>
        /// File.Move also works across drives, so files are moved one by one and the emptied
        /// source folders removed.
        /// </summary>
        private static void MoveContents(string source, string target) {
            foreach (string dir in Directory.GetDirectories(source)) {
                string dest = Path.Combine(target, Path.GetFileName(dir));
                Directory.CreateDirectory(dest);
                MoveContents(dir, dest);
                Directory.Delete(dir);
            }
            foreach (string file in Directory.GetFiles(source)) {
                string dest = Path.Combine(target, Path.GetFileName(file));
                if (File.Exists(dest)) {
                    File.Delete(dest);
                }
                File.Move(file, dest);
            }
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
            this.pathBox = new TextBox();
            this.browseButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(196, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Nouveau dossier des données locales :";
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
            this.okButton.Location = new Point(272, 66);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Déplacer";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(353, 66);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // MoveLocalFileForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(440, 101);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.pathBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveLocalFileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Déplacer les fichiers locaux";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
