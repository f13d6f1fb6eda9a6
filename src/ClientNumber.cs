using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Asks the client's inventory number of a headset before it is linked to a client-inventory
    /// order. cancel stays true unless OK stored the number in device.client_number.
    /// </summary>
    public class ClientNumber : Form {
        public bool cancel;
        private readonly M360Device device;
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox numberBox;
        private Button okButton;
        private Button cancelButton;

        public ClientNumber(M360Device device) {
            InitializeComponent();
            this.device = device;
            this.label1.Text = "Numéro d'inventaire client du casque " + device.serial + " :";
            this.numberBox.Text = device.client_number;
            // OK starts disabled when the headset has no stored number, so an empty number is
            // never written back.
            this.okButton.Enabled = this.numberBox.Text.Length > 0;
            // Closing by Annuler, Escape or the title bar leaves this true; only OK clears it.
            this.cancel = true;
        }

        private void okButton_Click(object sender, EventArgs e) {
            // Only OK writes to the device, so a cancel leaves client_number unchanged.
            this.device.client_number = this.numberBox.Text;
            this.cancel = false;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void numberBox_TextChanged(object sender, EventArgs e) {
            // Kept in step with the box, so Enter through AcceptButton cannot submit an empty
            // number.
            this.okButton.Enabled = this.numberBox.Text.Length > 0;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.numberBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(296, 15);
            this.label1.TabIndex = 0;
            // 
            // numberBox
            // 
            this.numberBox.Location = new Point(12, 33);
            this.numberBox.Name = "numberBox";
            this.numberBox.Size = new Size(296, 20);
            this.numberBox.TabIndex = 1;
            this.numberBox.TextChanged += new EventHandler(this.numberBox_TextChanged);
            // 
            // okButton
            // 
            this.okButton.Location = new Point(152, 66);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(233, 66);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // ClientNumber
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(320, 101);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.numberBox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClientNumber";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Numéro d'inventaire";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
