// Stand-in for CarouselView.FormsPlugin, which no registry serves: a view that shows one of the views in
// ItemsSource at a time, at Position.
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal, Vertical }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public double NewValue { get; set; }
    }

    public class CarouselViewControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl));

        public static readonly BindableProperty PositionSelectedCommandProperty =
            BindableProperty.Create(nameof(PositionSelectedCommand), typeof(ICommand), typeof(CarouselViewControl));

        /// <summary>
        /// Nothing in this stub raises PositionSelected or Scrolled, unlike the plugin, which
        /// raises them as the user moves between views.
        /// </summary>
        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand PositionSelectedCommand
        {
            get => (ICommand)GetValue(PositionSelectedCommandProperty);
            set => SetValue(PositionSelectedCommandProperty, value);
        }

        public bool ShowArrows { get; set; }

        public bool ShowIndicators { get; set; }

        public CarouselViewOrientation Orientation { get; set; }
    }
}
