// The phone stand-in's device build of Xamarin.Essentials: the members the app calls, with the package's
// signatures, answered from this machine. What the device would open (browser, maps) is shown as a line
// through PhoneDevice.Show, which the phone stand-in sets.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What the phone stand-in hands the device layer: where its lines go and the app's version name.
    /// </summary>
    public static class PhoneDevice
    {
        public static Action<string> Show = Console.WriteLine;
        public static string AppVersion = "1.0";
    }

    public static class AppInfo
    {
        public static string VersionString => PhoneDevice.AppVersion;
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? "";
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;

        public static DeviceType DeviceType => File.Exists("/.dockerenv") || ReadDmi("sys_vendor").Contains("QEMU") ? DeviceType.Virtual : DeviceType.Physical;

        public static string Model => ReadDmi("product_name");

        public static string Manufacturer => ReadDmi("sys_vendor");

        public static DevicePlatform Platform => DevicePlatform.Create(RuntimeInformation.OSDescription);

        public static Version Version => Environment.OSVersion.Version;

        static string ReadDmi(string name)
        {
            var path = "/sys/class/dmi/id/" + name;
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "Unknown";
        }
    }

    public static class Battery
    {
        /// <summary>
        /// The first battery's charge from 0 to 1; a machine on mains power without a battery reads as
        /// full.
        /// </summary>
        public static double ChargeLevel
        {
            get
            {
                var capacity = Directory.Exists("/sys/class/power_supply")
                    ? Directory.GetDirectories("/sys/class/power_supply", "BAT*").Select(d => Path.Combine(d, "capacity")).FirstOrDefault(File.Exists)
                    : null;
                return capacity == null ? 1.0 : double.Parse(File.ReadAllText(capacity).Trim()) / 100;
            }
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            PhoneDevice.Show(FormattableString.Invariant($"maps: {location.Latitude},{location.Longitude} ({options?.Name})"));
            return Task.CompletedTask;
        }
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            PhoneDevice.Show("browser: " + uri.AbsoluteUri);
            return Task.FromResult(true);
        }
    }
}
