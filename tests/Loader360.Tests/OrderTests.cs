using System.Linq;
using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    [Collection("stands")]
    public class OrderTests
    {
        private readonly Stands stands;

        public OrderTests(Stands stands)
        {
            this.stands = stands;
        }

        /// <summary>
        /// The logistic main window, after the update Program.Main runs before it.
        /// </summary>
        private OrderListForm Orders()
        {
            stands.Settings("logistic");
            Steps.Update();
            return Ui.Show(() => new OrderListForm());
        }

        /// <summary>
        /// Panels are filled asynchronously, so this polls until a matching control appears and
        /// keeps the one it found.
        /// </summary>
        private static T Control<T>(Control owner, string panel, System.Func<T, bool> match) where T : Control
        {
            T control = null;
            Stands.WaitFor(() => (control = Ui.Run(() => Ui.Field<FlowLayoutPanel>(owner, panel).Controls.OfType<T>().FirstOrDefault(match))) != null);
            return control;
        }

        // ParcelListForm rebuilds its order row at each refresh.
        private static OrderControl Header(ParcelListForm form) => Control<OrderControl>(form, "orderPanel", o => true);

        /// <summary>
        /// Looked up again on each call rather than kept, since a refresh may replace the control.
        /// </summary>
        private static ParcelControl Parcel(ParcelListForm form, string id) => Control<ParcelControl>(form, "parcelsPanel", p => p.m360Parcel.id == id);

        [Fact]
        public void OrderList_ShowsARowPerOpenOrder_CountingOnlyHeadsets()
        {
            OrderListForm form = Orders();

            OrderControl order = Control<OrderControl>(form, "ordersPanel", o => o.order.dispo_id == 1041);
            Stands.WaitFor(() => Ui.Text(order, "IdBox") == "1041");
            Assert.Equal("Lycée Jean Moulin", Ui.Text(order, "clientBox"));
            Assert.Equal("2", Ui.Text(order, "devicesTotalBox"));
            Steps.Close(form);
        }

        [Fact]
        public void OrderHeadsets_LinkAskingTheInventoryNumber_ThenUnlink()
        {
            OrderListForm form = Orders();
            OrderControl order = Control<OrderControl>(form, "ordersPanel", o => o.order.dispo_id == 1041);
            Steps.Click(order, "devicesButton");
            DeviceListForm list = Steps.Dialog<DeviceListForm>();
            DeviceControl row = Steps.Row(list, Stands.Pacific);
            Steps.WaitStatus(row, "Non lié");

            Steps.Click(row, "linkButton");
            ClientNumber number = Steps.Dialog<ClientNumber>();
            number.Invoke((MethodInvoker)(() =>
            {
                Ui.Field<TextBox>(number, "numberBox").Text = "INV-7";
                Ui.Field<Button>(number, "okButton").PerformClick();
            }));
            Stands.WaitFor(() => stands.ApiLog.Contains("linked " + Stands.Pacific + " (Pacific, client number INV-7) to ord-1041"));
            OrderControl header = Control<OrderControl>(list, "orderPanel", o => true);
            // Both the dialog's header and the row in the main list must count the linked headset.
            Stands.WaitFor(() => Ui.Text(header, "devicesDoneBox") == "1" && Ui.Text(order, "devicesDoneBox") == "1");

            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(row, "unlinkButton").Enabled) && !row.is_busy);
            Steps.Click(row, "unlinkButton");
            Stands.WaitFor(() => stands.ApiLog.Contains("unlinked " + Stands.Pacific + " from ord-1041"));
            Stands.WaitFor(() => Ui.Text(header, "devicesDoneBox") == "0");
            Steps.Close(list);
            Steps.Close(form);
        }

        [Fact]
        public void Parcels_AddDeleteShip_ThenFinishingTheOrderDropsItFromTheList()
        {
            OrderListForm form = Orders();
            OrderControl order = Control<OrderControl>(form, "ordersPanel", o => o.order.dispo_id == 1042);
            Steps.Click(order, "sendButton");
            ParcelListForm parcels = Steps.Dialog<ParcelListForm>();
            Stands.WaitFor(() => Ui.Text(Parcel(parcels, "par-1"), "statusBox") == "En préparation");

            // The Pacific is in par-1: a new parcel takes the Pico left.
            Steps.Click(Header(parcels), "addParcelButton");
            parcelForm add = Steps.Dialog<parcelForm>();
            add.Invoke((MethodInvoker)(() =>
            {
                // Index 1 is the delivery shown as Chronopost below, and the maximum quantity puts
                // every remaining headset in the parcel.
                Ui.Field<ComboBox>(add, "deliveryBox").SelectedIndex = 1;
                NumericUpDown quantity = Ui.Field<TableLayoutPanel>(add, "productsTable").Controls.OfType<NumericUpDown>().Single();
                quantity.Value = quantity.Maximum;
                Ui.Field<Button>(add, "okButton").PerformClick();
            }));
            // Two parcels: par-1 and the one just added.
            Stands.WaitFor(() => Ui.Run(() => parcels.m360Prep.parcels.Count) == 2);
            string added = parcels.m360Prep.parcels[1].id;
            Stands.WaitFor(() => Ui.Text(Parcel(parcels, added), "senderBox") == "Chronopost");
            // With every headset in a parcel, no further parcel can be added.
            Stands.WaitFor(() => !Ui.Run(() => Ui.Field<Button>(Header(parcels), "addParcelButton").Enabled));

            Steps.Click(Parcel(parcels, "par-1"), "deleteButton");
            Steps.Answer("Yes");
            Stands.WaitFor(() => stands.ApiLog.Contains("DELETE /parcels/par-1 200"));
            // Deleting par-1 frees the Pacific again, so adding is allowed once more.
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(Header(parcels), "addParcelButton").Enabled));

            Steps.Click(Parcel(parcels, added), "sendButton");
            Steps.Answer("Yes");
            Stands.WaitFor(() => Ui.Text(Parcel(parcels, added), "statusBox") == "Expédié");
            // The order cannot be finished while a headset is still outside a shipped parcel.
            Stands.WaitFor(() => !Ui.Run(() => Ui.Field<Button>(Header(parcels), "doneButton").Enabled));

            Steps.Click(Header(parcels), "addParcelButton");
            add = Steps.Dialog<parcelForm>();
            add.Invoke((MethodInvoker)(() =>
            {
                Ui.Field<ComboBox>(add, "deliveryBox").SelectedIndex = 0;
                NumericUpDown quantity = Ui.Field<TableLayoutPanel>(add, "productsTable").Controls.OfType<NumericUpDown>().Single();
                quantity.Value = quantity.Maximum;
                Ui.Field<Button>(add, "okButton").PerformClick();
            }));
            // Back to two parcels: the shipped one and the new one holding the Pacific.
            Stands.WaitFor(() => Ui.Run(() => parcels.m360Prep.parcels.Count) == 2);
            Steps.Click(Parcel(parcels, parcels.m360Prep.parcels[1].id), "sendButton");
            Steps.Answer("Yes");
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(Header(parcels), "doneButton").Enabled));

            Steps.Click(Header(parcels), "doneButton");
            Steps.Answer("Yes");
            Stands.WaitFor(() => stands.ApiLog.Contains("confirmed ord-1042"));
            // The confirmed order 1042 leaves the list, and only 1041 remains.
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<FlowLayoutPanel>(form, "ordersPanel").Controls.OfType<OrderControl>().Select(o => o.order.dispo_id).SequenceEqual(new[] { 1041 })));
            Steps.Close(form);
        }
    }
}
