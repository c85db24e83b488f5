// Stand-in for ImageCircle.Forms.Plugin, which no registry serves: an Image drawn in a circle with a
// border.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }

        public int BorderThickness { get; set; }
    }
}
