using System;
using System.Windows.Forms;

namespace Assembly_CSharp
{
    public partial class UpdateForm : Form
    {
        /// <summary>
        /// Stops the update through the flags the worker loops check, cancels the running
        /// downloads, then closes. The queue is copied because worker threads may still add to it.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            cancel = true;
            if (updateWorkerHandler != null)
            {
                updateWorkerHandler.CancelAsync();
            }
            if (downloadQueue != null)
            {
                foreach (M360Download download in downloadQueue.ToArray())
                {
                    if (download != null)
                    {
                        download.Cancel();
                    }
                }
            }
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.sizeLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(12, 12);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(210, 16);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Recherche de mises à jour...";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoEllipsis = true;
            this.statusLabel.Location = new System.Drawing.Point(12, 38);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(396, 16);
            this.statusLabel.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 60);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(396, 23);
            this.progressBar1.TabIndex = 2;
            // 
            // sizeLabel
            // 
            this.sizeLabel.Location = new System.Drawing.Point(12, 89);
            this.sizeLabel.Name = "sizeLabel";
            this.sizeLabel.Size = new System.Drawing.Size(396, 16);
            this.sizeLabel.TabIndex = 3;
            this.sizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(333, 114);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 149);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sizeLabel);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "UpdateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mise à jour";
            // Set after Text: Mono sizes the window without a caption when the control box
            // goes while the title is still empty.
            this.ControlBox = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
