/*
 * Shows one M360Prep order as a row of read-only fields and action buttons, with a bottom table of
 * contact details, and adapts its layout to the state string given at construction. LoadOrder runs
 * when the window handle is created, or through Init. It fills the boxes, enables buttons, and
 * picks which action columns are visible and whether the bottom table shows. UI writes are
 * marshalled with Invoke behind IsHandleCreated checks. The buttons open modal DeviceListForm,
 * ParcelListForm or parcelForm dialogs; DoneButton_Click runs ConfirmOrder on a worker thread
 * while a modal WaitForm is shown, and ConfirmOrder closes that form when it finishes.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Assembly_CSharp
{
    public partial class OrderControl : UserControl
    {
        public M360Prep order;
        /// <summary>
        /// Selects the layout branch in LoadOrder: "orderList", "deviceList" or "parcelList". Any
        /// other value leaves column widths and the bottom table as the designer set them.
        /// </summary>
        public string state;
        public object order_data;
        /// <summary>
        /// AddParcelButton_Click and ConfirmOrder cast this to ParcelListForm, so in the parcel
        /// list it must be one, and its parent.parent must be an OrderListForm, or the cast throws.
        /// </summary>
        public Form parent;
        /// <summary>
        /// Set by DoneButton_Click before the worker thread starts; ConfirmOrder closes it to end
        /// the modal wait.
        /// </summary>
        public WaitForm waitForm;

        /// <summary>
        /// Hooking HandleCreated makes the fields load once the window exists, because every setter
        /// skips its write while no handle has been created.
        /// </summary>
        public OrderControl(Form parent, M360Prep order, string state)
        {
            InitializeComponent();
            this.parent = parent;
            this.order = order;
            this.state = state;
            this.HandleCreated += OrderHandleCreated;
        }

        private void Log(string message)
        {
            Program.Log(message, "OrderControl", null);
        }

        private void OrderHandleCreated(object sender, EventArgs e)
        {
            LoadOrder();
        }

        public void Init()
        {
            LoadOrder();
        }

        public void LoadOrder()
        {
            // Polls every 500 ms until the handle exists, since the setters below would otherwise
            // silently do nothing.
            while (!this.IsHandleCreated)
            {
                System.Threading.Thread.Sleep(500);
                Log("Waiting for handle...");
            }

            // The capacity comes from nb_max_devices, and the count done is the length of the
            // devices list.
            int devicesTotal = order.nb_max_devices;
            int devicesDone = order.devices.Count;
            SetID(order.dispo_id.ToString());
            SetClient(order.delivery_name);
            SetDeliveryDate(order.delivery_date);
            SetDevicesTotal(devicesTotal);
            SetDevicesDone(devicesDone);
            SetAddress(order.delivery_address);
            SetPhone(order.delivery_phone);
            SetEmail(order.email);
            SetComment(order.comment);

            // All three branches enable send. Devices is disabled only when the total is 0 or less
            // and not above the done count: total 0 and done 0 disables it, while total 5 and done
            // 5 keeps it enabled.
            if (devicesTotal > devicesDone)
            {
                SetButton("devices", true);
                SetButton("send", true);
            }
            else if (devicesTotal > 0)
            {
                SetButton("devices", true);
                SetButton("send", true);
            }
            else
            {
                SetButton("devices", false);
                SetButton("send", true);
            }

            // Columns 5 to 8 of topTable hold the four action buttons. The state decides which of
            // them get width and whether the contact row is shown.
            switch (state)
            {
                case "orderList":
                    SetVisible("devices", true);
                    SetVisible("send", true);
                    SetVisible("addParcel", false);
                    SetVisible("done", false);
                    HideBottom();
                    break;
                case "deviceList":
                    SetVisible("devices", false);
                    SetVisible("send", true);
                    SetVisible("addParcel", false);
                    SetVisible("done", false);
                    ShowBottom();
                    break;
                case "parcelList":
                    // Must run before quantitiesLeft is read, because the add-parcel and done
                    // buttons both depend on it.
                    order.calcQuantities();
                    Log("Order Quantities Left : " + order.quantitiesLeft.ToString());
                    SetVisible("devices", false);
                    SetVisible("send", false);
                    SetVisible("addParcel", true);
                    SetVisible("done", true);
                    ShowBottom();
                    SetButton("addParcel", order.quantitiesLeft > 0);
                    // Done is enabled only when no quantity is left and every parcel has
                    // DEVICE_DELIVERED status. For example, 0 left with one parcel in another
                    // status disables it; 0 left with an empty parcel list enables it.
                    bool delivered = order.quantitiesLeft <= 0;
                    if (delivered)
                    {
                        foreach (M360Parcel parcel in order.parcels)
                        {
                            if (parcel.status != (int)ParcelStatus.DEVICE_DELIVERED)
                            {
                                delivered = false;
                                break;
                            }
                        }
                    }
                    SetButton("done", delivered);
                    break;
            }
        }

        /// <summary>
        /// SetID, SetClient, SetDeliveryDate and SetDevicesTotal do nothing without a handle. The
        /// later setters log the skipped write instead.
        /// </summary>
        private void SetID(string id)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => IdBox.Text = id));
        }

        private void SetClient(string client)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => clientBox.Text = client));
        }

        private void SetDeliveryDate(string deliveryDate)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => dateBox.Text = deliveryDate));
        }

        private void SetDevicesTotal(int devicesTotal)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => devicesTotalBox.Text = devicesTotal.ToString()));
        }

        private void SetDevicesDone(int devicesDone)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => devicesDoneBox.Text = devicesDone.ToString()));
            else
                Log("Could not set DevicesDone (Handle not created)");
        }

        private void SetAddress(string address)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => addressBox.Text = address.Replace("\n",",")));
            else
                Log("Could not set Address (Handle not created)");
        }

        private void SetPhone(string phone)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => phoneBox.Text = phone));
            else
                Log("Could not set Phone (Handle not created)");
        }

        private void SetEmail(string email)
        {
            if (this.IsHandleCreated)
                this.Invoke((MethodInvoker)(() => emailBox.Text = email));
            else
                Log("Could not set Email (Handle not created)");
        }

        private void SetComment(string comment)
        {
            if (this.IsHandleCreated)
            {
                // A null comment leaves whatever text the box already held.
                if (comment != null)
                    this.Invoke((MethodInvoker)(() => commentBox.Text = comment.Replace("\n", ",")));
            } else
                Log("Could not set Comment (Handle not created)");
        }

        /// <summary>
        /// Names other than the four listed are ignored, so a misspelt name changes nothing.
        /// </summary>
        private void SetButton(string button, bool enabled)
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    switch (button)
                    {
                        case "devices":
                            devicesButton.Enabled = enabled;
                            break;
                        case "send":
                            sendButton.Enabled = enabled;
                            break;
                        case "addParcel":
                            addParcelButton.Enabled = enabled;
                            break;
                        case "done":
                            doneButton.Enabled = enabled;
                            break;
                    }
                }));
            }
        }

        /// <summary>
        /// Maps each button name to its topTable column. The indexes 5 to 8 match the cells where
        /// the designer placed the buttons.
        /// </summary>
        private void SetVisible(string button, bool visible)
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    switch (button)
                    {
                        case "devices":
                            SetColumn(5, visible);
                            break;
                        case "send":
                            SetColumn(6, visible);
                            break;
                        case "addParcel":
                            SetColumn(7, visible);
                            break;
                        case "done":
                            SetColumn(8, visible);
                            break;
                    }
                }));
            }
        }

        /// <summary>
        /// Runs only inside SetVisible's Invoke. Shown columns get 140 px and hidden ones 0, so
        /// after the first call the designer's 187 px width is replaced.
        /// </summary>
        private void SetColumn(int id, bool visible)
        {
            if (visible)
            {
                topTable.ColumnStyles[id].Width = 140f;
            }
            else
            {
                topTable.ColumnStyles[id].Width = 0f;
            }
        }

        public void ShowLabels()
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    // The check makes the call idempotent, so repeated calls grow the control by
                    // 18 px only once. This matches the 18 px that HideLabels removes.
                    if (topTable.RowStyles[0].Height == 0f)
                    {
                        topTable.RowStyles[0].Height = 100f;
                        topTable.RowStyles[0].SizeType = SizeType.Percent;
                        topTable.Height = 44;
                        this.Height += 18;
                    }
                }));
            }
            
        }

        public void HideLabels()
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    // Switching the label row to Absolute with height 0 collapses it. The 18 px
                    // taken from the control is restored by ShowLabels.
                    if (topTable.RowStyles[0].Height > 0f)
                    {
                        topTable.RowStyles[0].Height = 0f;
                        topTable.RowStyles[0].SizeType = SizeType.Absolute;
                        topTable.Height = 26;
                        this.Height -= 18;
                    }
                }));
            }
        }

        public void ShowBottom()
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    // The 52 px is added only when the table goes from hidden to shown. This keeps
                    // the control height consistent with HideBottom across repeated calls.
                    if (!bottomTable.Visible)
                    {
                        bottomTable.Visible = true;
                        this.Height += 52;
                    }
                }));
            }
        }

        public void HideBottom()
        {
            if (this.IsHandleCreated)
            {
                this.Invoke((MethodInvoker)(() => {
                    if (bottomTable.Visible)
                    {
                        bottomTable.Visible = false;
                        this.Height -= 52;
                    }
                }));
            }
        }

        /// <summary>
        /// Runs on the worker thread started by DoneButton_Click, so every form access goes through
        /// Invoke.
        /// </summary>
        public void ConfirmOrder()
        {
            // The result is used directly as a bool: only a true result closes the parcel list and
            // reloads the order list.
            if(Program.ConfirmOrderAsync(Config.GetAPIKey(), order))
            {
                this.Invoke((MethodInvoker)(() => {
                    parent.Close();
                    // The order list is reached through the chain parcel list form, then its
                    // parent control, then that control's parent form.
                    OrderListForm orderListForm = (OrderListForm)((ParcelListForm)parent).parent.parent;
                    orderListForm.LoadList();
                }));
            }
            // The wait form is closed whether or not confirmation succeeded, which lets ShowDialog
            // in DoneButton_Click return.
            if (waitForm != null)
            {
                this.Invoke((MethodInvoker)(() => waitForm.Close()));
            }
        }

        private void DevicesButton_Click(object sender, EventArgs e)
        {
            // The button is disabled while the device dialog is open and re-enabled afterwards
            // whatever state the order is in.
            SetButton("devices", false);
            DeviceListForm deviceListForm = new DeviceListForm(this, order);
            deviceListForm.ShowDialog();
            SetButton("devices", true);
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            ParcelListForm parcelListForm = new ParcelListForm(this, order);
            parcelListForm.ShowDialog();
        }

        private void AddParcelButton_Click(object sender, EventArgs e)
        {
            // Starts a parcel form for a new, empty M360Parcel, owned by the parcel list form this
            // control sits in.
            parcelForm parcelForm = new parcelForm((ParcelListForm)parent, new M360Parcel());
            parcelForm.ShowDialog();
        }

        private void DoneButton_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Êtes-vous sûr de vouloir terminer cet envoi ?", "Valider un envoi", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // ConfirmOrder runs off the UI thread so that the modal wait form can show.
                // ShowDialog returns once ConfirmOrder closes that form, and only then are device
                // lists closed.
                // The wait form is made before the worker starts, so ConfirmOrder always finds it.
                waitForm = new WaitForm();
                Thread t = new Thread(ConfirmOrder);
                t.Start();
                waitForm.ShowDialog();
                // Closes each open form named "DeviceListForm" after the wait form has closed.
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Name == "DeviceListForm")
                        f.Close();
                    else
                        continue;
                }
            }
            else
            {
                return;
            }
        }
    }
}
