/*
 * Fills a parcel from dynamic JSON delivery data and its preparation. It copies the identifiers,
 * sets the status and collects the products.
 */
using System;
using System.Collections.Generic;

namespace Assembly_CSharp
{
	public class M360Parcel
	{
		public string id;
		public string sender;
		public string number;
		public string order;
		public int status;

		public List<M360Product> products;

		public M360Parcel()
		{
			products = new List<M360Product>();
		}

		public void loadJSON(dynamic data, M360Prep prep)
		{
			id = data.uniqueId;
			sender = data.deliveryServiceUniqueId;
			number = data.trackingNumber;
			order = data.orderNumber;

			Console.WriteLine(prep.email);

			Console.WriteLine(data);
			// Any status other than "preparation", including a missing one, maps to DEVICE_DELIVERED.
			if (data.statusValue == "preparation")
			{
				status = 1;
			}
			else {
				status = (int)ParcelStatus.DEVICE_DELIVERED;
			}
			if (data.deliveryLines != null) {
				// Each delivery line adds every preparation product whose id matches its
				// orderlineUniqueId, using the line's quantity. A line with no match adds nothing.
				foreach (dynamic item in data.deliveryLines)
				{
					foreach (M360Product product in prep.products)
					{
						if (product.id == (string)item.orderlineUniqueId)
						{
							products.Add(new M360Product() { 
								id = product.id,
								product_id = product.product_id,
								quantity = item.quantity
							});
						}
					}
				}
			}
			else {
				// With no deliveryLines, products stays empty.
				Program.ShowError("Un colis du bon de préparation"+prep.dispo_id.ToString()+" est vide !");
			}
			
		}

	}
}
