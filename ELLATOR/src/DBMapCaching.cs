/*
 * Implements MapCaching by forwarding each call directly to the MapDB singleton, so tiles and
 * temporary files live in the map database. The class holds no state of its own, and Dispose
 * releases nothing.
 */
using GARVATRO.Database;
using PELLERIX.Maps;

namespace GARVATRO
{
    /// <summary>
    /// implementation of MapCaching that stores map tiles and temporary files in the map database
    /// </summary>
    internal class DBMapCaching : MapCaching
    {
        public DBMapCaching()
        {
        }

        public override void Dispose()
        {
        }

        public override bool IsOpen()
        {
            return MapDB.Instance.IsOpen;
        }

        public override byte[] getTile(string layerKey, string quadKey, string culture, out bool noTile)
        {
            // The out parameter must be assigned before it can be passed by ref. MapDB can then
            // set it to report the tile lookup result through noTile.
            noTile = false;
            return MapDB.Instance.getTile(layerKey, quadKey, culture, ref noTile);
        }

        public override void setTile(string layerKey, string quadKey, string culture, byte[] tile, bool noTile)
        {
            MapDB.Instance.setTile(layerKey, quadKey, culture, tile, noTile);
        }

        public override byte[] getTempFile(string name)
        {
            return MapDB.Instance.getTempFile(name);
        }

        public override void setTempFile(string name, byte[] content)
        {
            MapDB.Instance.setTempFile(name, content);
        }
    }
}
