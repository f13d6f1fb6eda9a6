/*
 * Shows one parcel as a row of read-only fields with Delete and Ship buttons, belonging to a
 * ParcelListForm. The constructor starts a worker thread that waits for the window handle, sizes
 * the order column from Config, then pushes sender, tracking number, order and status into the
 * fields through Invoke. Each button first asks the user to confirm, then opens a modal WaitForm
 * and starts a worker that calls the matching Program API method. On success the worker updates
 * the parcel or the parent's list. In every case it then closes the WaitForm, which unblocks the
 * click handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace Assembly_CSharp
{
    public class ParcelControl : UserControl
    {
        /// <summary>
        /// Owner of this row: DeleteParcel removes the parcel from its m360Prep.parcels, and both
        /// workers call its RefreshParcels after a successful call.
        /// </summary>
        public ParcelListForm parent;
        /// <summary>
        /// The parcel this row shows; ConfirmParcel changes its status, and SendButton_Click stores
        /// the prompt's parcel back here.
        /// </summary>
        public M360Parcel m360Parcel;
        /// <summary>
        /// Set by a click handler just before its worker starts; the worker closes it when the API
        /// call returns, ending the handler's ShowDialog.
        /// </summary>
        public WaitForm waitForm;

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label senderLabel;
        private Label numberLabel;
        private TextBox numberBox;
        private TextBox senderBox;
        private Button sendButton;
        private Button deleteButton;
        private TextBox statusBox;
        private Label statusLabel;
        private Label orderLabel;
        private TextBox orderBox;

        public ParcelControl(ParcelListForm parent, M360Parcel parcel)
        {
            InitializeComponent();

            this.parent = parent;
            m360Parcel = parcel;
            // Init runs on a worker thread because it polls for the handle. Blocking the UI thread
            // here would stop the handle from ever being created.
            Thread t = new Thread(Init);
            t.Start();
        }

        private void Log(string message)
        {
            Program.Log(message, "ParcelControl", null);
        }

        public void Init()
        {
            Log("ParcelControl Init !");

            // The setters below use Invoke, which needs a window handle. This loop checks every
            // 500 ms until the handle exists.
            while (!IsHandleCreated)
            {
                // Handle is not created yet, wait for it to be created asynchronously
                System.Threading.Thread.Sleep(500);
                Log("Waiting for handle...");
            }

            // Column 1 holds the order number. A width of 0 hides it when order numbers are not
            // used.
            // The layout is changed on the UI thread.
            Invoke((MethodInvoker)delegate {
                if (Config.use_order_numbers) {
                    this.tableLayoutPanel1.ColumnStyles[1].Width = 150;
                } else {
                    this.tableLayoutPanel1.ColumnStyles[1].Width = 0;
                }
            });

            // Still on the worker thread; each setter marshals its own field update with Invoke,
            // which blocks until the UI thread has run it.
            LoadParcel();
        }

        /// <summary>
        /// Copies the four parcel values into the row in this order. Each setter checks
        /// IsHandleCreated first and only logs when the handle is missing, so a call made before
        /// the handle exists leaves the fields empty.
        /// </summary>
        public void LoadParcel()
        {
            Log("Loading parcel...");

            SetSender(m360Parcel.sender);
            SetNumber(m360Parcel.number);
            SetOrder(m360Parcel.order);
            SetStatus(m360Parcel.status);
        }


        public void DeleteParcel()
        {
            // Runs on the worker thread started by DeleteButton_Click. The dialog shown there
            // stays open until the close below.
            bool res = Program.DeleteParcelAsync(Config.GetAPIKey(), m360Parcel);

            // On failure the parcel stays in the list and the row is unchanged, but the wait
            // dialog is still closed below.
            if (res)
            {
                // The parcel is removed from the parent's list before the refresh, so its row
                // disappears.
                parent.m360Prep.parcels.Remove(m360Parcel);
                parent.RefreshParcels();
            }

            // Closing the wait dialog on the UI thread ends the modal ShowDialog in the click
            // handler.
            if (waitForm != null)
            {
                Invoke((MethodInvoker)delegate {
                    waitForm.Close();
                });
            }
        }

        public void ConfirmParcel()
        {
            bool res = Program.ConfirmParcelAsync(Config.GetAPIKey(), m360Parcel);

            // A failed call leaves the status as it was; only the wait dialog is closed.
            if (res)
            {
                // A shipped parcel is shown as "Expédié" and disables both buttons.
                m360Parcel.status = (int)ParcelStatus.DEVICE_DELIVERED;
                parent.RefreshParcels();
            }

            if (waitForm != null)
            {
                Invoke((MethodInvoker)delegate {
                    waitForm.Close();
                });
            }
        }

        /// <summary>
        /// Only "delete" and "send" are matched; any other name changes nothing. Unlike the other
        /// setters, it silently does nothing when the handle is missing.
        /// </summary>
        private void SetButton(String button, bool enabled)
        {
            if (IsHandleCreated)
            {
                // When this is called from SetStatus, it is already on the UI thread, so Invoke
                // runs the delegate straight away.
                Invoke((MethodInvoker)delegate
                {
                    switch (button)
                    {
                        case "delete":
                            deleteButton.Enabled = enabled;
                            break;

                        case "send":
                            sendButton.Enabled = enabled;
                            break;
                    }
                });
            }
        }

        private void SetSender(string sender)
        {
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)delegate
                {
                    // The parcel's sender value is used as a key into Config.delivery_services,
                    // and the box shows the looked-up value rather than the key.
                    senderBox.Text = Config.delivery_services[sender];
                });
            }
            else
            {
                Log("Could not set Sender ! ");
            }
        }

        private void SetNumber(string number)
        {
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)delegate
                {
                    numberBox.Text = number;
                });
            }
            else
            {
                Log("Could not set Number ! ");
            }
        }

        private void SetOrder(string order)
        {
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)delegate
                {
                    orderBox.Text = order;
                });
            }
            else
            {
                Log("Could not set Order ! ");
            }
        }

        private void SetStatus(int status)
        {
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)delegate
                {
                    // Any status other than 1 or 2 leaves the text and buttons as they were.
                    switch (status)
                    {
                        case 1:
                            statusBox.Text = "En préparation";
                            SetButton("delete", enabled: true);
                            SetButton("send", enabled: true);
                            break;
                        case 2:
                            statusBox.Text = "Expédié";
                            SetButton("delete", enabled: false);
                            SetButton("send", enabled: false);
                            break;

                    }
                });
            }
            else
            {
                Log("Could not set Status ! ");
            }
        }

        /// <summary>
        /// ShowLabels and HideLabels each set row 0's size and the control height together, so the
        /// 32-pixel value row keeps its space in both forms.
        /// </summary>
        public void ShowLabels()
        {
            // Row 0 holds the captions. At height 44 the 32-pixel value row leaves 12 pixels for
            // them.
            this.tableLayoutPanel1.RowStyles[0].Height = 100;
            this.tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Percent;
            this.Height = 44;
        }

        public void HideLabels()
        {
            // Collapsing row 0 leaves only the value row, giving a compact 24-pixel line.
            this.tableLayoutPanel1.RowStyles[0].Height = 0;
            this.tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
            this.Height = 24;
        }

        private void DeleteButton_Click(object sender, EventArgs e) {
            // Only a Yes answer goes on to DeleteParcel; No returns with the parcel and list
            // untouched.
            DialogResult result = MessageBox.Show(
                "Êtes-vous sûr de vouloir supprimer ce colis ?\n" +
                "Cette action est irréversible.",
                "Supprimer un colis",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            );

            if (result == DialogResult.Yes) {
                // The worker starts before ShowDialog because ShowDialog blocks this thread until
                // the worker closes the dialog, and after the dialog is made so that it finds it.
                waitForm = new WaitForm();
                Thread t = new Thread(DeleteParcel);
                t.Start();
                waitForm.ShowDialog();
            }
        }

        /// <summary>
        /// With order numbers on, the tracking number comes from OrderNumberPromptForm. Otherwise
        /// only a Yes/No confirmation is asked, and ConfirmParcel runs with m360Parcel as it is.
        /// </summary>
        private void SendButton_Click(object sender, EventArgs e) {
            if (Config.use_order_numbers) {
                OrderNumberPromptForm form = new OrderNumberPromptForm(this.m360Parcel);
                form.ShowDialog(this);

                // cancel stays true unless OK was clicked.
                if (!form.cancel && form.parcel.number != "") {
                    // form.parcel is this same object, already carrying the entered tracking
                    // number.
                    this.m360Parcel = form.parcel;

                    waitForm = new WaitForm();
                    Thread t = new Thread(ConfirmParcel);
                    t.Start();
                    waitForm.ShowDialog();
                }
            } else {
                DialogResult result = MessageBox.Show(
                    "Êtes-vous sûr de vouloir valider ce colis ?",
                    "Valider un colis",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question
                );

                if (result == DialogResult.Yes) {
                    waitForm = new WaitForm();
                    Thread t = new Thread(ConfirmParcel);
                    t.Start();
                    waitForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Releases the designer container only on an explicit Dispose, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 3 (status) is the only percent column and takes what the fixed columns leave: 980
        /// − (213 + 149 + 149 + 107 + 107) = 255 pixels, which is statusBox's 247 plus 4-pixel
        /// margins on each side. Init later sets column 1 to 150 or 0, and at 0 the status column
        /// grows by the freed width. Row 1 is fixed at 32 pixels, so at height 54 the caption row
        /// gets the remaining 22.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.senderLabel = new Label();
            this.senderBox = new TextBox();
            this.sendButton = new Button();
            this.deleteButton = new Button();
            this.statusBox = new TextBox();
            this.statusLabel = new Label();
            this.numberLabel = new Label();
            this.numberBox = new TextBox();
            this.orderLabel = new Label();
            this.orderBox = new TextBox();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(980, 54);
            this.panel1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 213F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 149F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 149F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 107F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 107F));
            this.tableLayoutPanel1.Controls.Add(this.senderLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.senderBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.sendButton, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.deleteButton, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.statusBox, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.statusLabel, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.numberLabel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.numberBox, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.orderLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.orderBox, 1, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            this.tableLayoutPanel1.Size = new Size(980, 54);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // senderLabel
            // 
            this.senderLabel.AutoSize = true;
            this.senderLabel.Location = new Point(4, 0);
            this.senderLabel.Margin = new Padding(4, 0, 4, 0);
            this.senderLabel.Name = "senderLabel";
            this.senderLabel.Size = new Size(71, 16);
            this.senderLabel.TabIndex = 0;
            this.senderLabel.Text = "Expéditeur";
            // 
            // senderBox
            // 
            this.senderBox.Dock = DockStyle.Fill;
            this.senderBox.Location = new Point(4, 26);
            this.senderBox.Margin = new Padding(4);
            this.senderBox.Name = "senderBox";
            this.senderBox.ReadOnly = true;
            this.senderBox.Size = new Size(205, 22);
            this.senderBox.TabIndex = 3;
            // 
            // sendButton
            // 
            this.sendButton.Dock = DockStyle.Fill;
            this.sendButton.Location = new Point(877, 26);
            this.sendButton.Margin = new Padding(4);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new Size(99, 24);
            this.sendButton.TabIndex = 4;
            this.sendButton.Text = "Expédié";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new EventHandler(this.SendButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Dock = DockStyle.Fill;
            this.deleteButton.Location = new Point(770, 26);
            this.deleteButton.Margin = new Padding(4);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new Size(99, 24);
            this.deleteButton.TabIndex = 5;
            this.deleteButton.Text = "Supprimer";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new EventHandler(this.DeleteButton_Click);
            // 
            // statusBox
            // 
            this.statusBox.Dock = DockStyle.Fill;
            this.statusBox.Location = new Point(515, 26);
            this.statusBox.Margin = new Padding(4);
            this.statusBox.Name = "statusBox";
            this.statusBox.ReadOnly = true;
            this.statusBox.Size = new Size(247, 22);
            this.statusBox.TabIndex = 6;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(515, 0);
            this.statusLabel.Margin = new Padding(4, 0, 4, 0);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new Size(40, 16);
            this.statusLabel.TabIndex = 7;
            this.statusLabel.Text = "Statut";
            // 
            // numberLabel
            // 
            this.numberLabel.AutoSize = true;
            this.numberLabel.Location = new Point(366, 0);
            this.numberLabel.Margin = new Padding(4, 0, 4, 0);
            this.numberLabel.Name = "numberLabel";
            this.numberLabel.Size = new Size(104, 16);
            this.numberLabel.TabIndex = 1;
            this.numberLabel.Text = "Numéro de suivi";
            // 
            // numberBox
            // 
            this.numberBox.Dock = DockStyle.Fill;
            this.numberBox.Location = new Point(366, 26);
            this.numberBox.Margin = new Padding(4);
            this.numberBox.Name = "numberBox";
            this.numberBox.ReadOnly = true;
            this.numberBox.Size = new Size(141, 22);
            this.numberBox.TabIndex = 2;
            // 
            // orderLabel
            // 
            this.orderLabel.AutoSize = true;
            this.orderLabel.Location = new Point(216, 0);
            this.orderLabel.Name = "orderLabel";
            this.orderLabel.Size = new Size(101, 16);
            this.orderLabel.TabIndex = 8;
            this.orderLabel.Text = "Numéro d'ordre";
            // 
            // orderBox
            // 
            this.orderBox.Dock = DockStyle.Fill;
            this.orderBox.Location = new Point(216, 24);
            this.orderBox.Margin = new Padding(3, 2, 3, 2);
            this.orderBox.Name = "orderBox";
            this.orderBox.ReadOnly = true;
            this.orderBox.Size = new Size(143, 22);
            this.orderBox.TabIndex = 9;
            // 
            // ParcelControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Margin = new Padding(4);
            this.Name = "ParcelControl";
            this.Size = new Size(980, 54);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
