// Stand-in for Xam.Plugin.Geolocator (not served): the phone's GPS. Its fix is read from
// standard input as "latitude,longitude".
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        /// <summary>
        /// Stored but never read here; the plugin uses it to choose the fix's accuracy.
        /// </summary>
        public double DesiredAccuracy { get; set; }

        public Task<Position> GetPositionAsync()
        {
            Console.WriteLine("[gps] latitude,longitude?");
            var parts = (Console.ReadLine() ?? "").Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}
