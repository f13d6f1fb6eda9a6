using System;
using System.Windows.Forms;

namespace Assembly_CSharp
{
    /// <summary>
    /// The parcels of one preparation order: the order on top ("parcelList" state, which offers
    /// "Nouveau colis" and "Terminer l'envoi"), a ParcelControl row per parcel below.
    /// </summary>
    public class ParcelListForm : Form
    {
        public OrderControl parent;
        public M360Prep m360Prep;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox orderBox;
        private System.Windows.Forms.FlowLayoutPanel orderPanel;
        private System.Windows.Forms.GroupBox parcelsBox;
        private System.Windows.Forms.FlowLayoutPanel parcelsPanel;

        public ParcelListForm(OrderControl parent, M360Prep order)
        {
            InitializeComponent();
            this.parent = parent;
            this.m360Prep = order;
            FillPanels();
        }

        /// <summary>
        /// Rebuilds the order and parcel rows after a parcel was added, deleted or shipped, and
        /// refreshes the order row of the list behind. Called from worker threads too.
        /// </summary>
        public void RefreshParcels()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)RefreshParcels);
                return;
            }
            FillPanels();
            this.parent.LoadOrder();
        }

        private void FillPanels()
        {
            this.SuspendLayout();
            // The old rows are only removed, not disposed: the worker of a ParcelControl calls
            // RefreshParcels and then still closes its wait window through its own Invoke.
            this.orderPanel.Controls.Clear();
            this.parcelsPanel.Controls.Clear();
            OrderControl orderControl = new OrderControl(this, this.m360Prep, "parcelList");
            orderControl.Width = this.orderPanel.ClientSize.Width - 8;
            this.orderPanel.Controls.Add(orderControl);
            foreach (M360Parcel parcel in this.m360Prep.parcels)
            {
                ParcelControl control = new ParcelControl(this, parcel);
                control.Width = this.parcelsPanel.ClientSize.Width - 8;
                if (this.parcelsPanel.Controls.Count > 0)
                {
                    control.HideLabels();
                }
                this.parcelsPanel.Controls.Add(control);
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Stretches every row to its panel's inner width minus 8 px, as DeviceListForm does.
        /// </summary>
        private void PanelSizeChanged(object sender, LayoutEventArgs e)
        {
            if (this.IsHandleCreated)
            {
                FlowLayoutPanel panel = (FlowLayoutPanel)sender;
                foreach (Control c in panel.Controls)
                {
                    c.Width = panel.ClientSize.Width - 8;
                }
            }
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
            this.orderBox = new System.Windows.Forms.GroupBox();
            this.orderPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.parcelsBox = new System.Windows.Forms.GroupBox();
            this.parcelsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.orderBox.SuspendLayout();
            this.parcelsBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // orderBox
            // 
            this.orderBox.Controls.Add(this.orderPanel);
            this.orderBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.orderBox.Location = new System.Drawing.Point(0, 0);
            this.orderBox.Name = "orderBox";
            this.orderBox.Size = new System.Drawing.Size(1384, 140);
            this.orderBox.TabIndex = 0;
            this.orderBox.TabStop = false;
            this.orderBox.Text = "Bon de préparation";
            // 
            // orderPanel
            // 
            this.orderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orderPanel.Location = new System.Drawing.Point(3, 16);
            this.orderPanel.Name = "orderPanel";
            this.orderPanel.Size = new System.Drawing.Size(1378, 121);
            this.orderPanel.TabIndex = 0;
            this.orderPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.PanelSizeChanged);
            // 
            // parcelsBox
            // 
            this.parcelsBox.Controls.Add(this.parcelsPanel);
            this.parcelsBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parcelsBox.Location = new System.Drawing.Point(0, 140);
            this.parcelsBox.Name = "parcelsBox";
            this.parcelsBox.Size = new System.Drawing.Size(1384, 321);
            this.parcelsBox.TabIndex = 1;
            this.parcelsBox.TabStop = false;
            this.parcelsBox.Text = "Colis";
            // 
            // parcelsPanel
            // 
            this.parcelsPanel.AutoScroll = true;
            this.parcelsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parcelsPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.parcelsPanel.Location = new System.Drawing.Point(3, 16);
            this.parcelsPanel.Name = "parcelsPanel";
            this.parcelsPanel.Size = new System.Drawing.Size(1378, 302);
            this.parcelsPanel.TabIndex = 0;
            this.parcelsPanel.WrapContents = false;
            this.parcelsPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.PanelSizeChanged);
            // 
            // ParcelListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1384, 461);
            this.Controls.Add(this.parcelsBox);
            this.Controls.Add(this.orderBox);
            this.Name = "ParcelListForm";
            this.Text = "Préparer l'envoi";
            this.orderBox.ResumeLayout(false);
            this.parcelsBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
