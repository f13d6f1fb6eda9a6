/*
 * Modal dialog that asks for a tracking number for one parcel and shows that parcel's order number
 * read-only. The constructor fills the order box and starts with cancel set. Typing enables OK. OK
 * writes the text into the given parcel's number, clears cancel and closes. The caller reads
 * cancel and parcel after ShowDialog returns to learn whether a number was entered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Assembly_CSharp {
	public class OrderNumberPromptForm : Form {
		/// <summary>
		/// The same object the caller passed in; after OK its number holds the typed tracking
		/// number.
		/// </summary>
		public M360Parcel parcel;
		/// <summary>
		/// Read by the caller once ShowDialog returns: still true unless OK closed the dialog.
		/// </summary>
		public bool cancel;
        private System.ComponentModel.IContainer components = null;
        private Label trackingNumberLabel;
        private TextBox trackingNumberBox;
        private TextBox orderNumberBox;
        private Label orderNumberLabel;
        private TableLayoutPanel buttonsTable;
        private Button okButton;
        private Button cancelButton;

        public OrderNumberPromptForm(M360Parcel parcel) {
            InitializeComponent();
            this.parcel = parcel;
            this.orderNumberBox.Text = parcel.order;
            // OK stays disabled until a tracking number is typed, so OK never stores an empty
            // number.
            this.okButton.Enabled = false;
            // Starts as cancelled, so only the OK button reports a confirmed entry. The control
            // box is hidden, so Cancel is the only other way out.
            this.cancel = true;
        }

        private void okButton_Click(object sender, EventArgs e) {
            // This writes into the caller's own parcel object, not a copy.
            this.parcel.number = this.trackingNumberBox.Text;
            this.cancel = false;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Any non-empty text enables OK, so even a single space counts; clearing the box back to
        /// "" disables it again.
        /// </summary>
        private void trackingNumberBox_TextChanged(object sender, EventArgs e) {
            if (this.trackingNumberBox.Text.Length > 0) {
                this.okButton.Enabled = true;
            } else {
                this.okButton.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two 50% columns centre the buttons: 393 − 160 = 233 spare pixels split into about
        /// 116 each, which with OK's margin matches its x of 119.
        /// </summary>
        private void InitializeComponent() {
            this.trackingNumberLabel = new Label();
            this.trackingNumberBox = new TextBox();
            this.orderNumberBox = new TextBox();
            this.orderNumberLabel = new Label();
            this.buttonsTable = new TableLayoutPanel();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.buttonsTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // trackingNumberLabel
            // 
            this.trackingNumberLabel.AutoSize = true;
            this.trackingNumberLabel.Location = new Point(12, 20);
            this.trackingNumberLabel.Name = "trackingNumberLabel";
            this.trackingNumberLabel.Size = new Size(134, 13);
            this.trackingNumberLabel.TabIndex = 0;
            this.trackingNumberLabel.Text = "Entrez le numéro de suivi  :";
            // 
            // trackingNumberBox
            // 
            this.trackingNumberBox.Location = new Point(12, 36);
            this.trackingNumberBox.Name = "trackingNumberBox";
            this.trackingNumberBox.Size = new Size(272, 20);
            this.trackingNumberBox.TabIndex = 1;
            this.trackingNumberBox.TextChanged += new EventHandler(this.trackingNumberBox_TextChanged);
            // 
            // orderNumberBox
            // 
            this.orderNumberBox.Location = new Point(12, 91);
            this.orderNumberBox.Name = "orderNumberBox";
            this.orderNumberBox.ReadOnly = true;
            this.orderNumberBox.Size = new Size(272, 20);
            this.orderNumberBox.TabIndex = 2;
            // 
            // orderNumberLabel
            // 
            this.orderNumberLabel.AutoSize = true;
            this.orderNumberLabel.Location = new Point(12, 75);
            this.orderNumberLabel.Name = "orderNumberLabel";
            this.orderNumberLabel.Size = new Size(79, 13);
            this.orderNumberLabel.TabIndex = 3;
            this.orderNumberLabel.Text = "Numéro d'ordre";
            // 
            // buttonsTable
            // 
            this.buttonsTable.ColumnCount = 4;
            this.buttonsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.buttonsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.buttonsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.buttonsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.buttonsTable.Controls.Add(this.okButton, 1, 0);
            this.buttonsTable.Controls.Add(this.cancelButton, 2, 0);
            this.buttonsTable.Dock = DockStyle.Bottom;
            this.buttonsTable.Location = new Point(0, 148);
            this.buttonsTable.Name = "buttonsTable";
            this.buttonsTable.RowCount = 1;
            this.buttonsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.buttonsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 31F));
            this.buttonsTable.Size = new Size(393, 31);
            this.buttonsTable.TabIndex = 4;
            // 
            // okButton
            // 
            this.okButton.Dock = DockStyle.Top;
            this.okButton.Location = new Point(119, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(74, 23);
            this.okButton.TabIndex = 14;
            this.okButton.Text = "Valider";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Dock = DockStyle.Top;
            this.cancelButton.Location = new Point(199, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(74, 23);
            this.cancelButton.TabIndex = 15;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // OrderNumberPromptForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(393, 179);
            this.ControlBox = false;
            this.Controls.Add(this.buttonsTable);
            this.Controls.Add(this.orderNumberLabel);
            this.Controls.Add(this.orderNumberBox);
            this.Controls.Add(this.trackingNumberBox);
            this.Controls.Add(this.trackingNumberLabel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "OrderNumberPromptForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Expédier un colis";
            this.buttonsTable.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
