/*
 * Builds an order-preparation record from a dynamic JSON-like object by copying header and
 * delivery fields, then turning order lines, headsets and parcels into product, device and parcel
 * objects. Order lines whose reference is a key in Config.packages count as device types: their
 * quantities add to nb_max_devices and to per-reference totals, while each loaded headset adds one
 * to the done count for its type. Parcels are loaded with this order passed in, and calcQuantities
 * runs last because it reads both products and parcels. getDevice hands back a listed device or a
 * new one, refreshing it with load_ADB either way.
 */
using System;
using System.Collections.Generic;

namespace Assembly_CSharp
{
	public class M360Prep
	{
		public M360Prep(dynamic data)
		{
			this.dispo_id = data.id;
			this.id = data.uniqueId;
			this.status = data.statusValue;
			this.devices = new List<M360Device>();
			this.parcels = new List<M360Parcel>();
			this.products = new List<M360Product>();
			this.total_devices_type = new Dictionary<string, int>();
			this.done_devices_type = new Dictionary<string, int>();
			this.delivery_name = data.recipientName;
			// Joins the parts into one line, for example "12 Main St, Floor 2, 75001 Paris,
			// France".
			this.delivery_address = data.recipientAdress1 + ", " + data.recipientAdress2 + ", " + data.postalCode + " " + data.city + ", " + data.country;
			this.delivery_phone = data.phoneRecipient;
			this.delivery_date = data.deliveryDate;
			this.comment = data.comment;
			this.email = data.emailRecipient;
			this.subscription_key = data.subscriptionUniqueId;
			// A null isKiosk or isClientInventory falls back to false.
			if (data.isKiosk != null) 
				this.kiosk_mode = data.isKiosk;
			else
				this.kiosk_mode = false;
			if (data.isClientInventory != null)
				this.client_number = data.isClientInventory;
			else
				this.client_number = false;
			this.quantitiesLeft = 0;
			foreach (dynamic line in data.orderlines)
			{
				M360Product product = new M360Product();
				product.load_JSON(line);
				this.products.Add(product);
				Program.Log("Processing product " + product.reference, "", null);
				if (product.reference != null && Config.packages.ContainsKey(product.reference))
				{
					this.nb_max_devices += product.quantity;
					if (!this.total_devices_type.ContainsKey(product.reference))
					{
						// Both maps get the key at zero, so every ordered device type has a done
						// count even when no headset of that type exists yet.
						total_devices_type.Add(product.reference,0);
						done_devices_type.Add(product.reference, 0);
					}
					this.total_devices_type[product.reference] += product.quantity;
				}
				else
				{
					Program.Log(product.reference+" is not a device type","",null);
				}
			}
			foreach (dynamic device in data.headsets)
			{
				M360Device headset = new M360Device();
				headset.load_JSON(device);
				this.devices.Add(headset);
				if (headset.type != null)
				{
					// Headset types that were never ordered still get an entry, so
					// done_devices_type can hold keys that total_devices_type lacks.
					if (!this.done_devices_type.ContainsKey(headset.type))
						this.done_devices_type.Add(headset.type, 0);
					this.done_devices_type[headset.type] += 1;
				}
			}
			foreach (dynamic parcel in data.parcels)
			{
				M360Parcel m360Parcel = new M360Parcel();
				m360Parcel.loadJSON(parcel, this);
				this.parcels.Add(m360Parcel);
			}
			this.calcQuantities();

		}
		public M360Device getDevice(String serial)
		{
			foreach (M360Device dev in this.devices)
			{
				if (dev.serial == serial)
				{
					dev.load_ADB();
					return dev;
				}
			}
			// An unknown serial gives a new device that is not added to devices.
			M360Device device = new M360Device
			{
				serial = serial
			};
			device.load_ADB();
			return device;
		}
		/**
		 * Récupère les quantité restante à préparer pour chaque produit d'une commandes 360
		 * à partir des produits contenu dans les colis 360
		 */
		public void calcQuantities()
		{
			int orderProducts = 0, preparedProducts=0;
			foreach (M360Product product in this.products)
			{
				// Matching is by order line across every parcel, so two lines of one product each
				// lose only what was packed for them, and quantityLeft goes negative when parcels
				// hold more than ordered.
				product.quantityLeft = product.quantity;
				orderProducts+=product.quantity;
				foreach (M360Parcel parcel in this.parcels)
				{
					foreach (M360Product parcelProduct in parcel.products)
					{
						if (parcelProduct.id == product.id)
						{
							product.quantityLeft -= parcelProduct.quantity;
							preparedProducts += parcelProduct.quantity;
						}
					}
				}
			}
			// Ordering 5 and 3 units with parcels holding 4 of the first gives 8 - 4 = 4;
			// over-packed lines lower this too.
			this.quantitiesLeft = orderProducts - preparedProducts;
		}
		public string id;
		public int dispo_id;
		public string status;
		public int nb_max_devices;
		public int quantitiesLeft;
		public string delivery_date;
		public string delivery_name;
		public string delivery_address;
		public string delivery_phone;
		public string email;
		public string comment;
		public string subscription_key;
		public bool kiosk_mode;
		public bool client_number;
		public List<M360Device> devices;
		public List<M360Parcel> parcels;
		public List<M360Product> products;
		public Dictionary<string, int> total_devices_type;
		public Dictionary<string, int> done_devices_type;
	}
}
