/*
 * Fills the page's labels once, at construction, with a snapshot of device details and battery
 * level, which nothing later refreshes.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralvoria.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPhone : ContentPage
    {
        public MyPhone()
        {
            // Must run first, because it creates the label fields from the XAML.
            InitializeComponent();

            lblDeviceName.Text = "Device Name :: " + DeviceInfo.Name;
            lblDeviceType.Text = "DeviceType :: " + DeviceInfo.DeviceType;
            lblModel.Text = "Model :: " + DeviceInfo.Model;
            lblManufacturer.Text = "Manufacturer :: " + DeviceInfo.Manufacturer;
            lblPlatform.Text = "Platform :: " + DeviceInfo.Platform;
            lblVersion.Text = "Version :: " + DeviceInfo.Version;
            // ChargeLevel is a fraction from 0 to 1, so 0.57 shows as 57%.
            lblBattery.Text = "Battery :: " + Battery.ChargeLevel * 100 + "%";
        }
    }
}
