/*
 * Turns a comma-separated string of photo file names into a bindable list of image views, each
 * loaded from a fixed remote product-image folder and scaled with aspect fill. Assigning a new
 * list raises PropertyChanged so bound views refresh. The exposed command does nothing when run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace ralvoria.Model
{
    class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        ObservableCollection<View> _myItemsSource;
        public MainViewModel(String initial_photo)
        {
            MyItemsSource = new ObservableCollection<View>();
            // Empty entries are dropped, so "a.jpg,,b.jpg" yields two images and an empty string
            // yields none.
            foreach (string photo in initial_photo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                MyItemsSource.Add(new Image
                {
                    Source = ImageSource.FromUri(new Uri("http://shop.example/img/product-img/" + photo)),
                    Aspect = Aspect.AspectFill
                });
            }

            MyCommand = new Command(() => { /* do nothing */ });
        }
        public ObservableCollection<View> MyItemsSource
        {
            get
            {
                return _myItemsSource;
            }
            set
            {
                _myItemsSource = value;
                // The string must match the property name or bindings won't refresh.
                OnPropertyChanged("MyItemsSource");
            }
        }

        public Command MyCommand { get; protected set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }


}
