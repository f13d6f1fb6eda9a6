using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
    /// <summary>
    /// Shown while a worker thread talks to the API. Callers show it with Show or ShowDialog and
    /// close it from their worker through Invoke; there is no control box to close it earlier.
    /// </summary>
    public class WaitForm : Form {
        private System.ComponentModel.IContainer components = null;
        private Label label1;

        public WaitForm() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(264, 61);
            this.label1.TabIndex = 0;
            this.label1.Text = "Veuillez patienter...";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(264, 61);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "WaitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Veuillez patienter";
            // Set after Text: Mono sizes the window without a caption when the control box
            // goes while the title is still empty.
            this.ControlBox = false;
            this.ResumeLayout(false);
        }
    }
}
