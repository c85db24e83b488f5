// Stand-in for DLToolkit.Forms.Controls.FlowListView, which no registry serves: a ListView that lays
// FlowItemsSource out in rows of FlowColumnCount cells made from FlowColumnTemplate. A tap on a cell
// raises FlowItemTapped with that cell's item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public enum FlowColumnExpand { None, First, Last, Proportional, ProportionalFirst, ProportionalLast, Both }

    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null, propertyChanged: Relayout);

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1, propertyChanged: Relayout);

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new ViewCell { View = new FlowRow(this) });
        }

        public static void Init()
        {
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate { get; set; }

        /// <summary>
        /// This property, FlowRowBackgroundColor and FlowColumnExpand are stored but unused here.
        /// In the library they pick the row layout, the row colour and how cells widen.
        /// </summary>
        public bool FlowUseAbsoluteLayoutInternally { get; set; }

        public Color FlowRowBackgroundColor { get; set; }

        public FlowColumnExpand FlowColumnExpand { get; set; }

        static void Relayout(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (FlowListView)bindable;
            // Rows are rebuilt only when FlowItemsSource or FlowColumnCount is set. The library
            // also follows changes inside an observable collection.
            var items = list.FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var columns = Math.Max(1, list.FlowColumnCount);
            list.ItemsSource = Enumerable.Range(0, (items.Count + columns - 1) / columns)
                .Select(row => items.Skip(row * columns).Take(columns).ToList())
                .ToList();
        }

        class FlowRow : StackLayout
        {
            readonly FlowListView owner;

            public FlowRow(FlowListView owner)
            {
                this.owner = owner;
                Orientation = StackOrientation.Horizontal;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                Children.Clear();
                foreach (var item in (IEnumerable<object>)BindingContext ?? Enumerable.Empty<object>())
                {
                    var cell = (View)owner.FlowColumnTemplate.CreateContent();
                    cell.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => owner.FlowItemTapped?.Invoke(owner, new ItemTappedEventArgs(BindingContext, item));
                    cell.GestureRecognizers.Add(tap);
                    Children.Add(cell);
                }
            }
        }
    }
}
