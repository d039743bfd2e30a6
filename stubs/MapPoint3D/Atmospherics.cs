// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Rendering3D.Atmospherics and .Clouds): the
// environment settings and weather points are held; no sky is drawn.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Rendering3D.Atmospherics.Clouds;

namespace Microsoft.MapPoint.Rendering3D.Atmospherics.Clouds
{
    public enum CloudType { Scattered2, Scattered6, Layers2, WispyHigh3 }

    public enum CloudLayerLevel { Low, High }

    public class CloudLayer
    {
        public CloudLayer(CloudType type, float coverage, float altitude)
        {
            Type = type;
            Coverage = coverage;
            Altitude = altitude;
        }

        public CloudType Type { get; }
        public float Coverage { get; }
        public float Altitude { get; }
    }
}

namespace Microsoft.MapPoint.Rendering3D.Atmospherics
{
    public class WeatherLayer
    {
        public WeatherLayer(CloudLayer cloudLayer, CloudLayerLevel level, DateTime time)
        {
            CloudLayer = cloudLayer;
            Level = level;
            Time = time;
        }

        public CloudLayer CloudLayer { get; }
        public CloudLayerLevel Level { get; }
        public DateTime Time { get; }
    }

    public class WeatherPoint
    {
        public WeatherPoint(LatLon location, WeatherLayer layer)
        {
            Location = location;
            Layer = layer;
        }

        public LatLon Location { get; }
        public WeatherLayer Layer { get; }
    }

    public class WeatherManager
    {
        public List<WeatherPoint> Points { get; } = new List<WeatherPoint>();

        public void Clear() { Points.Clear(); }
        public void AddPoint(WeatherPoint point) { Points.Add(point); }
    }

    public class EnvironmentManager
    {
        public enum AtmosphereStyle { Off, Standard, HighFidelity }

        public enum CelestialStyle { None, Skybox }

        public AtmosphereStyle AtmosphereDisplay { get; set; }
        public CelestialStyle CelestialDisplay { get; set; }
        public bool LocalWeatherEnabled { get; set; }
        public bool ShadowsEnabled { get; set; }
        public WeatherManager Weather { get; } = new WeatherManager();
    }
}
