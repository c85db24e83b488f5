/*
 * Menu item whose image, label and details strings are all set by the constructor; the public
 * setters also allow later changes.
 */
namespace ralvoria.Model
{
    class MenuItemModel
    {
        public string menu_image { get; set; }
        public string menu_label { get; set; }
        public string menu_details { get; set; }
        public MenuItemModel(string img, string label, string details)
        {
            menu_image = img;
            menu_label = label;
            menu_details = details;
        }
    }
}
