/*
 * Category record in which every field, counts and price ranges included, is a string.
 */
namespace ralvoria.Model
{
    class CategoryModel
    {
        public string ID{ get; set; }
        public string product_typ { get; set; }
        public string category_name { get; set; }
        public string description { get; set; }
        public string photo { get; set; }
        public string proce_range { get; set; }
        public string price_range { get; set; }
        /// <summary>
        /// Being a string, productCount needs parsing before any arithmetic.
        /// </summary>
        public string productCount { get; set; }
    }
}
