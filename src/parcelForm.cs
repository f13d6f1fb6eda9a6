using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Assembly_CSharp {
    /// <summary>
    /// Creates a parcel of a preparation order: delivery service, order number (when
    /// Config.use_order_numbers) and the quantity of each product still to send.
    /// </summary>
    public class parcelForm : Form {
        private readonly ParcelListForm parent;
        private readonly M360Parcel parcel;
        private readonly List<Tuple<M360Product, NumericUpDown>> quantities = new List<Tuple<M360Product, NumericUpDown>>();
        private System.ComponentModel.IContainer components = null;
        private Label deliveryLabel;
        private ComboBox deliveryBox;
        private Label orderNumberLabel;
        private TextBox orderNumberBox;
        private GroupBox productsBox;
        private TableLayoutPanel productsTable;
        private Button okButton;
        private Button cancelButton;

        public parcelForm(ParcelListForm parent, M360Parcel parcel) {
            InitializeComponent();
            this.parent = parent;
            this.parcel = parcel;
            this.deliveryBox.DisplayMember = "Value";
            this.deliveryBox.ValueMember = "Key";
            // Items must expose Key and Value: the box shows Value, and SelectedValue later
            // returns Key as the delivery service id.
            this.deliveryBox.DataSource = Config.delivery_services.ToList();
            this.orderNumberLabel.Visible = Config.use_order_numbers;
            this.orderNumberBox.Visible = Config.use_order_numbers;
            // One row per product still to send; the last, empty row takes the remaining height.
            this.productsTable.SuspendLayout();
            this.productsTable.RowStyles.Clear();
            foreach (M360Product product in parent.m360Prep.products) {
                // Products with nothing left to send get no row, so quantities holds only the rows
                // that are shown.
                if (product.quantityLeft <= 0) {
                    continue;
                }
                Label label = new Label();
                label.AutoEllipsis = true;
                label.Dock = DockStyle.Fill;
                label.Text = product.reference;
                label.TextAlign = ContentAlignment.MiddleLeft;
                NumericUpDown quantity = new NumericUpDown();
                quantity.Dock = DockStyle.Fill;
                // The spinner stops at the quantity still to send, and its minimum stays at 0.
                quantity.Maximum = product.quantityLeft;
                // Read before the Add below, so the label, the spinner and the RowStyle share one
                // index; the third shown product goes in row 2.
                int row = this.quantities.Count;
                this.productsTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
                this.productsTable.Controls.Add(label, 0, row);
                this.productsTable.Controls.Add(quantity, 1, row);
                this.quantities.Add(Tuple.Create(product, quantity));
            }
            this.productsTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // One extra row for the filler; with 3 products this gives 4 rows.
            this.productsTable.RowCount = this.quantities.Count + 1;
            this.productsTable.ResumeLayout();
        }

        private void okButton_Click(object sender, EventArgs e) {
            M360Prep prep = this.parent.m360Prep;
            // This is null when no service is selected, for example when the list is empty.
            string deliveryServiceUniqueId = (string)this.deliveryBox.SelectedValue;
            List<object> deliveryLines = new List<object>();
            foreach (Tuple<M360Product, NumericUpDown> line in this.quantities) {
                // Lines at 0 are not sent, and at least one line above 0 is required.
                if (line.Item2.Value > 0) {
                    deliveryLines.Add(new { orderlineUniqueId = line.Item1.id, quantity = (int)line.Item2.Value });
                }
            }
            if (deliveryServiceUniqueId == null || deliveryLines.Count == 0) {
                Program.ShowError("Veuillez choisir un transporteur et saisir au moins une quantité.");
                return;
            }
            string orderNumber = Config.use_order_numbers ? this.orderNumberBox.Text : null;
            string answer = Program.sendJSONRequestAsync(string.Format(Config.api_order_parcels, prep.id), new {
                deliveryServiceUniqueId,
                orderNumber,
                deliveryLines
            }).Result;
            // A null answer counts as failure, and the form stays open with its entries.
            if (answer == null) {
                Program.ShowError("Le colis n'a pas pu être créé.");
                return;
            }
            // The parcel is filled from the answer before it is added and the list is refreshed,
            // so the list shows the data the server returned.
            this.parcel.loadJSON(JsonConvert.DeserializeObject(answer), prep);
            prep.parcels.Add(this.parcel);
            this.parent.RefreshParcels();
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
            this.deliveryLabel = new Label();
            this.deliveryBox = new ComboBox();
            this.orderNumberLabel = new Label();
            this.orderNumberBox = new TextBox();
            this.productsBox = new GroupBox();
            this.productsTable = new TableLayoutPanel();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.productsBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // deliveryLabel
            // 
            this.deliveryLabel.AutoSize = true;
            this.deliveryLabel.Location = new Point(12, 15);
            this.deliveryLabel.Name = "deliveryLabel";
            this.deliveryLabel.Size = new Size(70, 13);
            this.deliveryLabel.TabIndex = 0;
            this.deliveryLabel.Text = "Transporteur :";
            // 
            // deliveryBox
            // 
            this.deliveryBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.deliveryBox.Location = new Point(120, 12);
            this.deliveryBox.Name = "deliveryBox";
            this.deliveryBox.Size = new Size(228, 21);
            this.deliveryBox.TabIndex = 1;
            // 
            // orderNumberLabel
            // 
            this.orderNumberLabel.AutoSize = true;
            this.orderNumberLabel.Location = new Point(12, 45);
            this.orderNumberLabel.Name = "orderNumberLabel";
            this.orderNumberLabel.Size = new Size(85, 13);
            this.orderNumberLabel.TabIndex = 2;
            this.orderNumberLabel.Text = "Numéro d'ordre :";
            // 
            // orderNumberBox
            // 
            this.orderNumberBox.Location = new Point(120, 42);
            this.orderNumberBox.Name = "orderNumberBox";
            this.orderNumberBox.Size = new Size(228, 20);
            this.orderNumberBox.TabIndex = 3;
            // 
            // productsBox
            // 
            this.productsBox.Controls.Add(this.productsTable);
            this.productsBox.Location = new Point(12, 72);
            this.productsBox.Name = "productsBox";
            this.productsBox.Size = new Size(336, 180);
            this.productsBox.TabIndex = 4;
            this.productsBox.TabStop = false;
            this.productsBox.Text = "Produits";
            // 
            // productsTable
            // 
            this.productsTable.AutoScroll = true;
            this.productsTable.ColumnCount = 2;
            this.productsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.productsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.productsTable.Dock = DockStyle.Fill;
            this.productsTable.Location = new Point(3, 16);
            this.productsTable.Name = "productsTable";
            this.productsTable.Size = new Size(330, 161);
            this.productsTable.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(192, 264);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "Valider";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(273, 264);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Annuler";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // parcelForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(360, 299);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.productsBox);
            this.Controls.Add(this.orderNumberBox);
            this.Controls.Add(this.orderNumberLabel);
            this.Controls.Add(this.deliveryBox);
            this.Controls.Add(this.deliveryLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "parcelForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Nouveau colis";
            this.productsBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
