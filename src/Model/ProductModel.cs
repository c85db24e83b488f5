/*
 * Product record keyed by ID and categoryID, with price and available_qty held as strings that
 * need parsing before arithmetic.
 */
namespace ralvoria.Model
{
    class ProductModel
    {
        public string ID { get; set; }
        public string categoryID { get; set; }
        public string product_name { get; set; }
        public string price { get; set; }
        public string description { get; set; }
        public string available_qty { get; set; }
        public string photo { get; set; }
        public string owner { get; set; }
        public string photo_aray { get; set; }
    }
}
