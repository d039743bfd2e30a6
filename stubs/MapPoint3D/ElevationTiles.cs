// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData):
// elevation tiles and their codec. The real compressed .elv format is not reproduced: the stand-in codec
// reads an uncompressed tile of its own, little-endian: int32 width, int32 height, then width*height int16
// altitudes in metres, row by row from the north edge, each row from the west edge.
using System;
using System.IO;

namespace Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData
{
    public class DemTile
    {
        private readonly short[] samples;

        public DemTile(int width, int height, short[] samples)
        {
            Width = width;
            Height = height;
            this.samples = samples;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>Altitude of the sample at row (from north) and column (from west).</summary>
        public double AltitudeInMeters(int row, int column)
        {
            return samples[row * Width + column];
        }
    }
}

namespace Microsoft.MapPoint.Data.VirtualEarthTileDataStore.ElevationData.Compression
{
    public static class DemCodec
    {
        /// <summary>Reads a stand-in tile; null when the data is too short or its size is not positive.</summary>
        public static DemTile Decompress(Stream data)
        {
            var reader = new BinaryReader(data);
            if (data.Length - data.Position < 8)
                return null;
            int width = reader.ReadInt32();
            int height = reader.ReadInt32();
            if (width <= 0 || height <= 0 || data.Length - data.Position < 2L * width * height)
                return null;
            var samples = new short[width * height];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = reader.ReadInt16();
            return new DemTile(width, height, samples);
        }
    }
}
