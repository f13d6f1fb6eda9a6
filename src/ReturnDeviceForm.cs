using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Declares a headset returned, with its reason. With no device (the "Casque HS" menu) the
    /// serial is typed; DialogResult is OK once the API accepted the return.
    /// </summary>
    public class ReturnDeviceForm : Form {
        private System.ComponentModel.IContainer components = null;
        private Label serialLabel;
        private TextBox serialBox;
        private Label reasonLabel;
        private TextBox reasonBox;
        private Button okButton;
        private Button cancelButton;

        public ReturnDeviceForm(M360Device device) {
            InitializeComponent();
            // Without a device the serial stays editable; with one it is fixed.
            if (device != null) {
                this.serialBox.Text = device.serial;
                this.serialBox.ReadOnly = true;
            }
        }

        private void okButton_Click(object sender, EventArgs e) {
            string serial = this.serialBox.Text.Trim();
            string reason = this.reasonBox.Text.Trim();
            // Both fields are trimmed first, so whitespace alone counts as empty.
            if (serial == "" || reason == "") {
                Program.ShowError("Veuillez saisir le numéro de série et la raison du retour.");
                return;
            }
            // Blocks the UI until the API answers. On failure the form stays open with its input
            // so the user can retry.
            string answer = Program.sendJSONRequestAsync(Config.api_returns, new { serial, reason }).Result;
            if (answer == null) {
                Program.ShowError("Le retour du casque " + serial + " n'a pas pu être enregistré.");
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.serialLabel = new Label();
            this.serialBox = new TextBox();
            this.reasonLabel = new Label();
            this.reasonBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // serialLabel
            // 
            this.serialLabel.AutoSize = true;
            this.serialLabel.Location = new Point(12, 15);
            this.serialLabel.Name = "serialLabel";
            this.serialLabel.Size = new Size(93, 13);
            this.serialLabel.TabIndex = 0;
            this.serialLabel.Text = "Numéro de série :";
            // 
            // serialBox
            // 
            this.serialBox.Location = new Point(12, 31);
            this.serialBox.Name = "serialBox";
            this.serialBox.Size = new Size(336, 20);
            this.serialBox.TabIndex = 1;
            // 
            // reasonLabel
            // 
            this.reasonLabel.AutoSize = true;
            this.reasonLabel.Location = new Point(12, 62);
            this.reasonLabel.Name = "reasonLabel";
            this.reasonLabel.Size = new Size(96, 13);
            this.reasonLabel.TabIndex = 2;
            this.reasonLabel.Text = "Raison du retour :";
            // 
            // reasonBox
            // 
            this.reasonBox.Location = new Point(12, 78);
            this.reasonBox.Multiline = true;
            this.reasonBox.Name = "reasonBox";
            this.reasonBox.Size = new Size(336, 60);
            this.reasonBox.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(192, 150);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "Valider";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(273, 150);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // ReturnDeviceForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(360, 185);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.reasonBox);
            this.Controls.Add(this.reasonLabel);
            this.Controls.Add(this.serialBox);
            this.Controls.Add(this.serialLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReturnDeviceForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Retour de casque";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
