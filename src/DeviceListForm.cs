/*
 * Shows a window of device rows (DeviceControl) and keeps them in step with Android devices as
 * SharpAdbClient's DeviceMonitor reports them connecting and disconnecting. The constructor used
 * sets the mode, which decides which menu items show, whether the order header is shown, and which
 * rows are built up front. Showing the form starts Init on a background thread. Init waits for a
 * window handle, loads devices, then builds the rows on the UI thread and only then starts the
 * monitor on another thread. Monitor callbacks marshal into the UI to refresh, add or drop rows,
 * and closing the form disposes the monitor and cancels every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using SharpAdbClient;

namespace Assembly_CSharp
{
    public class DeviceListForm : Form
    {
        /// <summary>
        /// Set only by the order constructor and null in every other mode. It is read only on the
        /// "order" branches.
        /// </summary>
        private readonly M360Prep order;
        /// <summary>
        /// Used in "order" mode only. Init and RefreshOrder reach through it to parent.parent and
        /// parent.order.
        /// </summary>
        public OrderControl parent;
        /// <summary>
        /// Assigned only in "client" mode and left null in every other mode. Init and
        /// OnDeviceConnected read it only on their "client" branches.
        /// </summary>
        private readonly System.Collections.Generic.List<M360Device> client_devices;
        private readonly string mode;
        /// <summary>
        /// Created only in "client" mode by the Shown handler. Init closes it once the rows are on
        /// screen.
        /// </summary>
        private WaitForm waitForm = null;
        /// <summary>
        /// Stays null until StartMonitor runs on its own thread, so Cancel checks it before
        /// disposing.
        /// </summary>
        private DeviceMonitor monitor;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox devicesBox;
        private System.Windows.Forms.FlowLayoutPanel devicesPanel;
        private System.Windows.Forms.GroupBox orderBox;
        private System.Windows.Forms.FlowLayoutPanel orderPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fichierToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem seDéconnecterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem parcourirLesFichiersLocauxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miseÀJourToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aProposToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem déplacerLesFichiersLocauxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem casqueHSToolStripMenuItem;

        /// <summary>
        /// Order-mode constructor. It keeps the 140 px order row, so the header control Init adds
        /// is visible.
        /// </summary>
        public DeviceListForm(OrderControl parent, M360Prep order)
        {
            InitializeComponent();

            this.parent = parent;
            this.order = order;
            // Mode is one of "order", "client", "admin" or "admin_return". Every branch below
            // compares against these exact strings.
            this.mode = "order";

            // In order mode no menu item is offered at all.
            this.menuStrip1.Hide();

            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Cancel);
            this.Shown += new System.EventHandler(this.DeviceListForm_Shown);
            // Gives the device panel focus so the wheel scrolls the auto-scrolling list, even when
            // the pointer is elsewhere on the form.
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.MouseWheelEvent);
            Program.PingLoaderAsync("open_order");
        }

        /// <summary>
        /// is_return only matters when Config.global_mode is "logistic". In any other global mode
        /// the form opens in "client" mode whatever is passed.
        /// </summary>
        public DeviceListForm(bool is_return = false)
        {
            InitializeComponent();
            this.parent = null;
            this.order = null;

            // These indexes follow the AddRange order in InitializeComponent: 0 Fichier, 1 Mise à
            // jour, 2 A propos, 3 Casque HS. Reordering the menu changes what gets hidden here.
            if (Config.global_mode == "logistic")
            {
                if (is_return)
                {
                    // "admin_return" hides the first three items, leaving only Casque HS.
                    this.menuStrip1.Items[0].Visible = false;
                    this.menuStrip1.Items[1].Visible = false;
                    this.menuStrip1.Items[2].Visible = false;
                    this.mode = "admin_return";
                    this.Text = "Retour de casques";
                }
                else
                {
                    // "admin" hides the whole strip.
                    this.menuStrip1.Hide();
                    this.mode = "admin";
                }
            }
            else
            {
                this.mode = "client";
                // Fetched once here. Connect events match serials only against this snapshot.
                this.client_devices = Program.GetClientDevices(true);
                // Client mode keeps Fichier, Mise à jour and A propos, and hides only Casque HS.
                this.menuStrip1.Items[3].Visible = false;
                this.Text = "Gérer mes casques";
            }

            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Cancel);
            this.Shown += new System.EventHandler(this.DeviceListForm_Shown);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.MouseWheelEvent);
            // Collapses the 140 px order row, so the device list fills the window in every mode
            // except "order".
            this.tableLayoutPanel1.RowStyles[0].Height = 0;
        }

        /// <summary>
        /// Shown fires after the handle exists. Init still polls for it because it is also public
        /// and can be called from elsewhere.
        /// </summary>
        private void DeviceListForm_Shown(object sender, System.EventArgs e)
        {
            if (mode == "client")
            {
                waitForm = new WaitForm();
                waitForm.Show();
            }
            // Init runs off the UI thread. In client mode the wait form stays open until Init
            // closes it.
            new System.Threading.Thread(Init).Start();
        }

        private void MouseWheelEvent(object sender, MouseEventArgs e)
        {
            this.devicesPanel.Focus();
        }

        private void Log(string message)
        {
            Program.Log(message, "DeviceListForm", null);
        }

        /// <summary>
        /// Public and blocking. Callers must not run it on the UI thread, because its wait loop
        /// would then never see a handle created. It runs LoadDevices, builds rows, attaches list
        /// handlers and starts the monitor, in that order.
        /// </summary>
        public void Init()
        {
            Log("Init...");

            // Invoke below needs a window handle, so this background thread polls every 500 ms
            // until one exists.
            while (!IsHandleCreated)
            {
                Thread.Sleep(500);
                Log("Waiting for handle...");
            }

            // Rows are collected first and added to the panel in one pass, inside SuspendLayout
            // and ResumeLayout.
            List<DeviceControl> tmpControls = new List<DeviceControl>();

            Program.LoadDevices();
            Log("Devices loaded.");

            // Controls must be created on the UI thread. LoadDevices above stays on the background
            // thread so the window keeps responding while it runs.
            this.Invoke(new MethodInvoker(() =>
            {
                // Clearing drops any rows from an earlier Init call, and the panel stays hidden
                // until Show below so a half-built list is never drawn.
                this.devicesPanel.Controls.Clear();
                this.devicesPanel.Hide();

                this.SuspendLayout();
                // In "admin" and "admin_return" neither branch matches and no rows are built here.
                // Those modes get rows only from monitor connect events, through the last branch
                // of OnDeviceConnected.
                if (this.mode == "order")
                {
                    // Lets PanelSizeChanged stretch the header control to the order panel's width.
                    this.orderPanel.Layout += new LayoutEventHandler(PanelSizeChanged);

                    // The header control is built from the parent's parent and order, not from
                    // this form's order field.
                    OrderControl orderControl = new OrderControl(this.parent.parent, this.parent.order, "deviceList");
                    this.orderPanel.Controls.Add(orderControl);

                    foreach (var d in order.devices)
                    {
                        DeviceControl device = new DeviceControl(this, order, d);
                        // CreateControl is called before Init so each row's handle exists before
                        // it starts work.
                        device.CreateControl();
                        device.Init(checkSettingApp: false);
                        tmpControls.Add(device);
                    }

                }
                else if (this.mode == "client")
                {
                    foreach (var d in this.client_devices)
                    {
                        DeviceControl device = new DeviceControl(this, d, "client");
                        device.CreateControl();
                        device.Init(checkSettingApp: false);
                        tmpControls.Add(device);
                    }
                }

                Log("Devices Added.");

                // Only the first row keeps its labels and every later row hides them. OnListUpdate
                // reapplies this rule whenever rows are added or removed.
                bool firstIndex = true;
                foreach (var dControl in tmpControls)
                {
                    if (firstIndex)
                    {
                        firstIndex = false;
                    }
                    else
                    {
                        dControl.HideLabels();
                    }
                    this.devicesPanel.Controls.Add(dControl);
                }

                Log("Resume Layout.");
                this.ResumeLayout();
                // These handlers are attached only after the initial batch is added, so filling
                // the panel doesn't re-run OnListUpdate once per control.
                this.devicesPanel.ControlAdded += new ControlEventHandler(this.OnListUpdate);
                this.devicesPanel.ControlRemoved += new ControlEventHandler(this.OnListUpdate);
                this.devicesPanel.Layout += new LayoutEventHandler(PanelSizeChanged);
                Log("Showing panel.");
                this.devicesPanel.Show();

                Log("Starting monitor thread.");
                // The monitor starts only after the panel is filled, so connect and disconnect
                // events always find the initial rows.
                new System.Threading.Thread(StartMonitor).Start();
                // This lambda already runs on the UI thread, so this nested Invoke calls Close
                // directly rather than queueing it.
                if (waitForm != null)
                {
                    this.Invoke(new MethodInvoker(() => { waitForm.Close(); }));
                }
            }));
        }

        /// <summary>
        /// Runs on FormClosing and stops the device monitor and every row's work. It casts each
        /// child of devicesPanel to DeviceControl, so only DeviceControls may be added there.
        /// </summary>
        public void Cancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hooked to FormClosing, so the Quitter and Se déconnecter items, which call Close,
            // also end up here.
            if (this.monitor != null)
            {
                this.monitor.Dispose();
            }
            foreach (DeviceControl dControl in this.devicesPanel.Controls)
            {
                dControl.Cancel();
            }
        }

        /// <summary>
        /// Raised on the monitor thread. Program.addDevice runs there before the UI work is
        /// marshalled. With no handle, the device is recorded but gets no row.
        /// </summary>
        private void OnDeviceConnected(object sender, DeviceDataEventArgs e)
        {
            // Program.addDevice is called before the handle check. The device is recorded even
            // when no row can be made.
            Log("Device " + e.Device.Serial + " connected.");
            Program.addDevice(e.Device);
            if (this.IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    M360Device device;
                    // "order" mode uses the order's own device for the serial. "client" mode uses
                    // the client snapshot, or a new unlinked device. Every other mode always
                    // creates a fresh device.
                    if (this.mode == "order")
                    {
                        // The order device is looked up by serial. An existing row is
                        // re-initialised only when it is not busy, and a busy row is left as it
                        // is.
                        device = order.getDevice(e.Device.Serial);
                        foreach (DeviceControl dControl in this.devicesPanel.Controls)
                        {
                            if (dControl.m360Device.serial == device.serial)
                            {
                                if (!dControl.is_busy)
                                {
                                    dControl.m360Device = device;
                                    dControl.Init(checkSettingApp: false);
                                }
                                // Returning from the lambda ends the handler, so a serial that
                                // already has a row never gets a second one.
                                return;
                            }
                        }

                        // This row skips CreateControl, unlike the rows built in Init. Adding it
                        // raises ControlAdded, so OnListUpdate hides its labels unless it is the
                        // only row.
                        DeviceControl control = new DeviceControl(this, order, device);
                        control.Init(checkSettingApp: false);
                        this.devicesPanel.Controls.Add(control);
                    }
                    else if (this.mode == "client")
                    {
                        // A serial in client_devices marks that device linked and reuses its row.
                        // If it is known but has no row, it falls through and gets a new unlinked
                        // device below.
                        foreach (M360Device client in this.client_devices)
                        {
                            if (client.serial == e.Device.Serial)
                            {
                                foreach (DeviceControl dControl in this.devicesPanel.Controls)
                                {
                                    if (dControl.m360Device.serial == client.serial)
                                    {
                                        if (!dControl.is_busy)
                                        {
                                            client.is_linked = true;
                                            dControl.m360Device = client;
                                            dControl.Init(checkSettingApp: false);
                                            return;
                                        }
                                        else
                                        {
                                            Log("Device is already loading, skipping");
                                            return;
                                        }
                                    }
                                }
                            }
                        }

                        // A serial that is not in client_devices becomes an unlinked device. When
                        // it disconnects, OnDeviceDisconnected removes its row rather than
                        // re-initialising it.
                        M360Device m360Device = new M360Device();
                        m360Device.serial = e.Device.Serial;
                        m360Device.is_linked = false;

                        DeviceControl control = new DeviceControl(this, m360Device, "client");
                        control.Init(checkSettingApp: false);
                        this.devicesPanel.Controls.Add(control);
                    }
                    else
                    {
                        M360Device m360Device = new M360Device();
                        m360Device.serial = e.Device.Serial;
                        // Passes the form's mode so the row knows whether it serves "admin" or
                        // "admin_return".
                        DeviceControl control = new DeviceControl(this, m360Device, this.mode);
                        control.Init(checkSettingApp: false);
                        this.devicesPanel.Controls.Add(control);
                    }
                }));
            }
            else
            {
                Log("Device connected - Handle unavailable !");
            }
        }

        /// <summary>
        /// Program.removeDevice runs even without a handle. In that case no row is touched and
        /// nothing else is logged.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceDataEventArgs e)
        {
            Log("Device " + e.Device.Serial + " disconnected.");
            Program.removeDevice(e.Device);
            if (this.IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    foreach (DeviceControl dControl in this.devicesPanel.Controls)
                    {
                        if (dControl.m360Device.serial == e.Device.Serial)
                        {
                            // The row's work is cancelled before it is either re-initialised or
                            // removed.
                            dControl.Cancel();
                            // A linked device keeps its row and is re-initialised as disconnected.
                            // An unlinked device's row is dropped.
                            if (dControl.m360Device.is_linked)
                            {
                                dControl.Init(checkSettingApp: false);
                            }
                            else
                            {
                                this.devicesPanel.Controls.Remove(dControl);
                            }

                            // Returning right after Remove stops the foreach from going on over a
                            // collection that has just changed. Only the first row with a matching
                            // serial is handled.
                            return;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Runs on every ControlAdded and ControlRemoved of devicesPanel. For example, when the row
        /// at index 0 is removed, the former second row becomes index 0 and gets its labels shown
        /// again.
        /// </summary>
        private void OnListUpdate(object sender, System.EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                foreach (DeviceControl dControl in this.devicesPanel.Controls)
                {
                    if (this.devicesPanel.Controls.IndexOf(dControl) == 0)
                    {
                        dControl.ShowLabels();
                    }
                    else
                    {
                        dControl.HideLabels();
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point that does nothing before the handle exists. In order mode it reloads
        /// the header and the parent from parent.order, then every mode refreshes each row's
        /// buttons with false.
        /// </summary>
        public void RefreshOrder()
        {
            if (this.IsHandleCreated)
            {
                if (this.mode == "order")
                {
                    // This assumes the OrderControl added in Init is the only and first child of
                    // orderPanel.
                    OrderControl control = (OrderControl)this.orderPanel.Controls[0];
                    control.order = this.parent.order;
                    control.LoadOrder();
                    this.parent.LoadOrder();
                }

                foreach (DeviceControl dControl in devicesPanel.Controls)
                {
                    dControl.RefreshButtons(false);
                }
            }
        }

        /// <summary>
        /// Does nothing before the handle exists. Removing a row raises ControlRemoved, and
        /// OnListUpdate then moves the labels onto the new first row.
        /// </summary>
        public void RemoveControl(DeviceControl control)
        {
            if (this.IsHandleCreated)
            {
                this.devicesPanel.Controls.Remove(control);
            }
        }

        /// <summary>
        /// Runs on the thread started at the end of Init. The monitor field is written from this
        /// thread.
        /// </summary>
        private void StartMonitor()
        {
            Log("Starting monitor...");
            // Connect and disconnect handlers run on the monitor's thread, which is why each one
            // marshals to the UI through Invoke.
            monitor = new DeviceMonitor(Program.getAdbSocket(), null);
            monitor.DeviceConnected += new System.EventHandler<SharpAdbClient.DeviceDataEventArgs>(this.OnDeviceConnected);
            monitor.DeviceDisconnected += new System.EventHandler<SharpAdbClient.DeviceDataEventArgs>(this.OnDeviceDisconnected);
            // From here on connect and disconnect events can arrive at any time, including while
            // the form is closing.
            monitor.Start();
            Log("Monitor started");
        }

        /// <summary>
        /// Stretches every child to the panel's inner width minus 8 px. For example, a 1272 px wide
        /// panel gives 1264 px rows.
        /// </summary>
        private void PanelSizeChanged(object sender, EventArgs e)
        {
            // Hooked to the Layout event of both devicesPanel and orderPanel. The cast assumes the
            // sender is always one of those FlowLayoutPanels.
            if (this.IsHandleCreated)
            {
                FlowLayoutPanel panel = (FlowLayoutPanel)sender;
                // Layout is suspended so each width change in the loop does not start its own
                // layout pass.
                panel.SuspendLayout();
                foreach (Control c in panel.Controls)
                {
                    c.Width = panel.ClientSize.Width - 8;
                }
                panel.ResumeLayout();
            }
        }

        private void QuitterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ParcourirLesFichiersLocauxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens Explorer on the folder that Config.GetLocalFolder(true) returns.
            System.Diagnostics.Process.Start("explorer.exe", Config.GetLocalFolder(true));
        }

        /// <summary>
        /// Clears credentials and subscriptions and sets the restart flag before closing, so
        /// whatever reads Config.restart sees it already set.
        /// </summary>
        private void SeDéconnecterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Credentials and subscriptions are cleared before Close. Cancel then stops the
            // monitor and rows as on any other close.
            Config.SetAuthUser(null);
            Config.SetAuthCookie(null);
            Config.subscriptions.Clear();
            Config.restart = true;
            Close();
        }

        private void MiseÀJourToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened modally with this form as owner, so the device list cannot be used until it
            // closes.
            UpdateForm form = new UpdateForm(false);
            form.ShowDialog(this);
        }

        private void AProposToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm form = new AboutForm();
            form.ShowDialog(this);
        }

        private void DéplacerLesFichiersLocauxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveLocalFileForm moveForm = new MoveLocalFileForm();
            moveForm.ShowDialog(this);
        }

        private void casqueHSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The return form is disposed once its modal loop ends. It is shown without an owner,
            // unlike the other dialogs here.
            using (var f = new ReturnDeviceForm(null))
                f.ShowDialog();
        }

        /// <summary>
        /// Only designer components are disposed here. The device monitor is disposed in Cancel on
        /// FormClosing.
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
        /// Designer layout. A two-row table holds the order box in a fixed 140 px row above the
        /// device box, which fills the rest. The order of the menu AddRange calls fixes the item
        /// indexes the constructors hide.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceListForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.devicesBox = new System.Windows.Forms.GroupBox();
            this.devicesPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.orderBox = new System.Windows.Forms.GroupBox();
            this.orderPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fichierToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.seDéconnecterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.parcourirLesFichiersLocauxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.déplacerLesFichiersLocauxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miseÀJourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aProposToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.casqueHSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.devicesBox.SuspendLayout();
            this.orderBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.devicesBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.orderBox, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1284, 422);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // devicesBox
            // 
            this.devicesBox.Controls.Add(this.devicesPanel);
            this.devicesBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesBox.Location = new System.Drawing.Point(3, 143);
            this.devicesBox.Name = "devicesBox";
            this.devicesBox.Size = new System.Drawing.Size(1278, 276);
            this.devicesBox.TabIndex = 0;
            this.devicesBox.TabStop = false;
            this.devicesBox.Text = "Casques";
            // 
            // devicesPanel
            // 
            this.devicesPanel.AutoScroll = true;
            this.devicesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesPanel.Location = new System.Drawing.Point(3, 16);
            this.devicesPanel.Name = "devicesPanel";
            this.devicesPanel.Size = new System.Drawing.Size(1272, 257);
            this.devicesPanel.TabIndex = 0;
            // 
            // orderBox
            // 
            this.orderBox.Controls.Add(this.orderPanel);
            this.orderBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orderBox.Location = new System.Drawing.Point(3, 3);
            this.orderBox.Name = "orderBox";
            this.orderBox.Size = new System.Drawing.Size(1278, 134);
            this.orderBox.TabIndex = 1;
            this.orderBox.TabStop = false;
            this.orderBox.Text = "Bon de préparation";
            // 
            // orderPanel
            // 
            this.orderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orderPanel.Location = new System.Drawing.Point(3, 16);
            this.orderPanel.Name = "orderPanel";
            this.orderPanel.Size = new System.Drawing.Size(1272, 115);
            this.orderPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1284, 422);
            this.panel1.TabIndex = 1;
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fichierToolStripMenuItem,
            this.miseÀJourToolStripMenuItem,
            this.aProposToolStripMenuItem,
            this.casqueHSToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(1284, 28);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fichierToolStripMenuItem
            // 
            this.fichierToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.seDéconnecterToolStripMenuItem,
            this.parcourirLesFichiersLocauxToolStripMenuItem,
            this.déplacerLesFichiersLocauxToolStripMenuItem,
            this.quitterToolStripMenuItem});
            this.fichierToolStripMenuItem.Name = "fichierToolStripMenuItem";
            this.fichierToolStripMenuItem.Size = new System.Drawing.Size(66, 24);
            this.fichierToolStripMenuItem.Text = "&Fichier";
            // 
            // seDéconnecterToolStripMenuItem
            // 
            this.seDéconnecterToolStripMenuItem.Name = "seDéconnecterToolStripMenuItem";
            this.seDéconnecterToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.seDéconnecterToolStripMenuItem.Text = "&Se déconnecter";
            this.seDéconnecterToolStripMenuItem.Click += new System.EventHandler(this.SeDéconnecterToolStripMenuItem_Click);
            // 
            // parcourirLesFichiersLocauxToolStripMenuItem
            // 
            this.parcourirLesFichiersLocauxToolStripMenuItem.Name = "parcourirLesFichiersLocauxToolStripMenuItem";
            this.parcourirLesFichiersLocauxToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.parcourirLesFichiersLocauxToolStripMenuItem.Text = "&Parcourir les fichiers locaux";
            this.parcourirLesFichiersLocauxToolStripMenuItem.Click += new System.EventHandler(this.ParcourirLesFichiersLocauxToolStripMenuItem_Click);
            // 
            // déplacerLesFichiersLocauxToolStripMenuItem
            // 
            this.déplacerLesFichiersLocauxToolStripMenuItem.Name = "déplacerLesFichiersLocauxToolStripMenuItem";
            this.déplacerLesFichiersLocauxToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.déplacerLesFichiersLocauxToolStripMenuItem.Text = "&Déplacer les fichiers locaux";
            this.déplacerLesFichiersLocauxToolStripMenuItem.Click += new System.EventHandler(this.DéplacerLesFichiersLocauxToolStripMenuItem_Click);
            // 
            // quitterToolStripMenuItem
            // 
            this.quitterToolStripMenuItem.Name = "quitterToolStripMenuItem";
            this.quitterToolStripMenuItem.Size = new System.Drawing.Size(272, 26);
            this.quitterToolStripMenuItem.Text = "&Quitter";
            this.quitterToolStripMenuItem.Click += new System.EventHandler(this.QuitterToolStripMenuItem_Click);
            // 
            // miseÀJourToolStripMenuItem
            // 
            this.miseÀJourToolStripMenuItem.Name = "miseÀJourToolStripMenuItem";
            this.miseÀJourToolStripMenuItem.Size = new System.Drawing.Size(96, 24);
            this.miseÀJourToolStripMenuItem.Text = "&Mise à jour";
            this.miseÀJourToolStripMenuItem.Click += new System.EventHandler(this.MiseÀJourToolStripMenuItem_Click);
            // 
            // aProposToolStripMenuItem
            // 
            this.aProposToolStripMenuItem.Name = "aProposToolStripMenuItem";
            this.aProposToolStripMenuItem.Size = new System.Drawing.Size(105, 24);
            this.aProposToolStripMenuItem.Text = "&A propos de";
            this.aProposToolStripMenuItem.Click += new System.EventHandler(this.AProposToolStripMenuItem_Click);
            // 
            // casqueHSToolStripMenuItem
            // 
            this.casqueHSToolStripMenuItem.Name = "casqueHSToolStripMenuItem";
            this.casqueHSToolStripMenuItem.Size = new System.Drawing.Size(94, 24);
            this.casqueHSToolStripMenuItem.Text = "&Casque HS";
            this.casqueHSToolStripMenuItem.Click += new System.EventHandler(this.casqueHSToolStripMenuItem_Click);
            // 
            // DeviceListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1284, 450);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "DeviceListForm";
            this.Text = "Préparer des casques";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.devicesBox.ResumeLayout(false);
            this.orderBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
