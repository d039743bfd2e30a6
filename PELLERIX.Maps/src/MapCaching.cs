using System;

namespace PELLERIX.Maps
{
    /// <summary>
    /// Store for the map's downloaded tiles and temporary files (the program keeps them in its map
    /// database). A tile is known by its layer, Bing quad key and culture; noTile records that the
    /// server has no tile there, so it is not asked again.
    /// </summary>
    public abstract class MapCaching : IDisposable
    {
        public abstract void Dispose();

        public abstract bool IsOpen();

        /// <summary>The stored tile, or null when none is stored (noTile: the server has none).</summary>
        public abstract byte[] getTile(string layerKey, string quadKey, string culture, out bool noTile);

        public abstract void setTile(string layerKey, string quadKey, string culture, byte[] tile, bool noTile);

        public abstract byte[] getTempFile(string name);

        public abstract void setTempFile(string name, byte[] content);
    }
}
