namespace Assembly_CSharp
{
    /// <summary>
    /// A line of an order, or of a parcel (quantity only).
    /// </summary>
    public class M360Product
    {
        public string id;
        public string product_id;
        public string reference;
        public int quantity;
        public int quantityLeft;

        public void load_JSON(dynamic data)
        {
            id = data.uniqueId;
            product_id = data.productUniqueId;
            reference = data.productReference;
            quantity = data.quantity;
        }
    }
}
