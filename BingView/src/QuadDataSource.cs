/*
 * Supplies map image tiles to the rendering engine, downloading them on background threads from
 * URLs built from a mask. A query box and scale become one tile id in GetTile, and GetPatch then
 * returns a raster patch if that tile's bitmap is cached, or queues a download and returns null,
 * which QueryPrimitivesInternal reports as DeniedAccess. The worker threads take requests from the
 * front of the queue, download and decode the image, store it in the cache and raise OnDataChanged
 * for the tile's box, so the engine queries that area again and now finds the bitmap. The request
 * list and the cache are shared between the engine's calls and the workers, each guarded by its
 * own mutex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using GARVATRO.BingView;
using Microsoft.MapPoint.CoordinateSystems;
using Microsoft.MapPoint.Data;
using Microsoft.MapPoint.Geometry;
using Microsoft.MapPoint.Geometry.Geometry2;
using Microsoft.MapPoint.Geometry.WriteableCollections;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Utility;
using WMGeo;

namespace GARVATRO.BingView
{
  public class QuadDataSource : SimplifiedDataSource, IDisposable
  {
    private Host fhost;

    private Entity entity;

    /// <summary>
    /// Pending downloads, taken oldest-first by the workers and capped at 10 in GetPatch; guarded
    /// by mutexRequests.
    /// </summary>
    private List<TileRequestData> requests;

    /// <summary>
    /// Downloaded bitmaps keyed by full URL; GetPatch removes an entry when it uses it. Guarded by
    /// mutexCache.
    /// </summary>
    private Dictionary<string, Bitmap> cache;

    private Thread[] worker;

    private Mutex mutexRequests;

    private Mutex mutexCache;

    private string fbaseUrlMask;

    private int fmaxSubdomain;

    /// <summary>
    /// Round-robin value for the {1} placeholder, read and advanced only in GetPatch.
    /// </summary>
    private int lastSubdomain;

    /// <summary>
    /// baseUrlMask takes the quad tile name as {0} and the subdomain number as {1}; one download
    /// worker runs per subdomain. The workers are started after the array is filled, since each
    /// looks itself up in it.
    /// </summary>
    public QuadDataSource(Host host, string baseUrlMask, int maxSubdomain)
    {
      this.fhost = host;
      this.fbaseUrlMask = baseUrlMask;
      this.fmaxSubdomain = maxSubdomain;
      this.lastSubdomain = 0;
      this.entity = new Entity();
      this.requests = new List<TileRequestData>();
      this.cache = new Dictionary<string, Bitmap>();
      this.mutexRequests = new Mutex();
      this.mutexCache = new Mutex();
      this.worker = new Thread[maxSubdomain];
      for (int i = 0; i < maxSubdomain; ++i)
        this.worker[i] = new Thread(new ParameterizedThreadStart(this.loader));
      for (int i = 0; i < maxSubdomain; ++i)
        this.worker[i].Start(i);
    }

    /// <summary>
    /// Aborts every worker, then polls every 10 ms until each reports Aborted or Stopped, so no
    /// worker still touches the shared collections when they are released.
    /// </summary>
    private void ReleaseResources()
    {
      int num = 0;
      Thread[] threadArray = this.worker;
      if (0 < threadArray.Length)
      {
        do
        {
          threadArray[num].Abort();
          ++num;
          threadArray = this.worker;
        }
        while (num < threadArray.Length);
      }
      bool flag;
      do
      {
        flag = true;
        num = 0;
        Thread[] threadArray1 = this.worker;
        if (0 < threadArray1.Length)
        {
          do
          {
            if (threadArray1[num].ThreadState != System.Threading.ThreadState.Aborted && this.worker[num].ThreadState != System.Threading.ThreadState.Stopped)
              flag = false;
            ++num;
            threadArray1 = this.worker;
          }
          while (num < threadArray1.Length);
        }
        Thread.Sleep(10);
      }
      while (!flag);
      IDisposable disposable1 = this.cache as IDisposable;
      if (disposable1 != null)
        disposable1.Dispose();
      IDisposable disposable2 = this.requests as IDisposable;
      if (disposable2 != null)
        disposable2.Dispose();
    }

    /// <summary>
    /// Worker loop; data is this worker's index in the worker array, which it uses to check its own
    /// thread state.
    /// </summary>
    protected void loader(object data)
    {
      int num = Convert.ToInt32(data);
      // Runs while this thread's state is Running; an abort request from ReleaseResources changes
      // the state and ends the loop.
      while (this.worker[num].ThreadState == System.Threading.ThreadState.Running)
      {
        // The oldest request is taken under the mutex, and the mutex is released before
        // downloading so GetPatch can keep queueing meanwhile.
        this.mutexRequests.WaitOne();
        TileRequestData tileRequestData = null;
        if (this.requests.Count > 0)
        {
          tileRequestData = this.requests[0];
          this.requests.RemoveAt(0);
        }
        this.mutexRequests.ReleaseMutex();
        if (tileRequestData != null)
        {
          Bitmap bitmap = null;
          try
          {
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(tileRequestData.fname);
            request.Timeout = 5000;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0; Trident/5.0)";
            // Any failure, such as a timeout, an HTTP error or undecodable data, is swallowed
            // below and leaves bitmap null, so the request is dropped until a later query queues
            // it again.
            using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
            {
              long contentLength = response.ContentLength;
              MemoryStream memoryStream = new MemoryStream(new BinaryReader(response.GetResponseStream()).ReadBytes((int) contentLength));
              using (Image image = Image.FromStream(memoryStream))
                bitmap = new Bitmap(image);
              if (memoryStream != null)
                memoryStream.Dispose();
            }
          }
          catch (Exception ex)
          {
          }
          this.mutexCache.WaitOne();
          if (bitmap != null)
            this.cache[tileRequestData.fname] = bitmap;
          this.mutexCache.ReleaseMutex();
          // Announcing the tile's box makes the engine query it again, and that query picks the
          // bitmap up from the cache.
          if (bitmap != null)
          {
            AbstractGeometryWriteableCollection writeableCollection = new AbstractGeometryWriteableCollection();
            writeableCollection.Add((AbstractGeometry) tileRequestData.box);
            this.OnDataChanged(new SpatialExtent((EntityIdCollection) null, writeableCollection.GetReadOnlyCopy(), (PrimitiveIdCollection) null));
          }
        }
        else
          Thread.Sleep(100);
      }
    }

    /// <summary>
    /// Handles only a GeometryQueryRegion whose geometry is a Box2; other regions, and tiles not
    /// yet downloaded, yield a null primitive with DeniedAccess status.
    /// </summary>
    protected override PrimitiveSpatialResult QueryPrimitivesInternal(PrimitiveSpatialQuery specification, [MarshalAs(UnmanagedType.U1)] bool uniqueEntities, DataSource.QueryProgress progress)
    {
      double scale = specification.SpatialFilter.GeometryOptions.Scale;
      SingleImageResult singleImageResult = null;
      GeometryQueryRegion region = specification.SpatialFilter.Region as GeometryQueryRegion;
      if (region != null)
      {
        Box2 geometry = region.Geometry as Box2;
        if (geometry != null)
        {
          TileId tile = this.GetTile(geometry, scale);
          SimplePrimitive patch = this.GetPatch(tile, geometry);
          if (patch != null)
            singleImageResult = new SingleImageResult(patch);
        }
      }
      if (singleImageResult == null)
      {
        singleImageResult = new SingleImageResult((SimplePrimitive) null);
        singleImageResult.SetStatus(ResultStatus.DeniedAccess);
        return singleImageResult;
      }
      return singleImageResult;
    }

    /// <summary>
    /// Maps the scale to a level of detail through the host's scale ranges and returns the first
    /// tile overlapping the box, or TileId.Null if none overlaps; any further overlapping tiles are
    /// ignored.
    /// </summary>
    private TileId GetTile(Box2 queryBox, double scale)
    {
      BoundingBoxTileIdQuery boundingBoxTileIdQuery = new BoundingBoxTileIdQuery((TileLevelOfDetail) this.fhost.WorldEngine.ScaleRanges.ScaleToTileLevelOfDetailValue(scale), queryBox);
      if (boundingBoxTileIdQuery.Count <= 0L)
        return TileId.Null;
      IEnumerator<TileId> enumerator = boundingBoxTileIdQuery.GetEnumerator();
      enumerator.MoveNext();
      return enumerator.Current;
    }

    /// <summary>
    /// Converts the tile's centre to Mercator and finds the QuadTile64 at the same zoom, whose name
    /// fills {0} of the URL mask.
    /// </summary>
    private SimplePrimitive GetPatch(TileId tile, Box2 tileBox)
    {
      LatLon latLong = tile.GetCenterLatLong();
      TileLevelOfDetail lod = tile.Lod;
      byte Z = lod.Value;
      // Point2D takes longitude as x and latitude as y.
      Point2D geoCoord = new Point2D(latLong.LongitudeDegrees, latLong.LatitudeDegrees);
      Point2D merecatorCoord = CoordConvert.GeoToMercator(geoCoord);
      QuadTile64 set = QuadTile64.getSet(MercatorWorld.Bounds, merecatorCoord, (int) Z);
      string str = "";
      // A mask that string.Format rejects throws here, and the catch turns that into a null patch.
      try
      {
        // Cycles the subdomain: with fmaxSubdomain 3, successive calls use 0, 1, 2, 0, 1 and so
        // on.
        if (this.lastSubdomain >= this.fmaxSubdomain)
          this.lastSubdomain = 0;
        str = string.Format(this.fbaseUrlMask, (object) set.getName(), (object) this.lastSubdomain);
        ++this.lastSubdomain;
      }
      catch (Exception ex)
      {
        return null;
      }
      Bitmap bitmap = null;
      this.mutexCache.WaitOne();
      // The entry is removed on use, so a later query for the same tile misses and queues a new
      // download.
      if (this.cache.ContainsKey(str))
      {
        bitmap = this.cache[str];
        this.cache.Remove(str);
      }
      // The download may have used another subdomain, so the same tile is looked up under each.
      for (int sub = 0; bitmap == null && sub < this.fmaxSubdomain; ++sub)
      {
        string key = string.Format(this.fbaseUrlMask, (object) set.getName(), (object) sub);
        if (this.cache.ContainsKey(key))
        {
          bitmap = this.cache[key];
          this.cache.Remove(key);
        }
      }
      this.mutexCache.ReleaseMutex();
      if (bitmap == null)
      {
        // Duplicates are found by exact URL only, so a repeat query that was given a different
        // subdomain queues the tile again.
        this.mutexRequests.WaitOne();
        bool found = false;
        int index = 0;
        while (index < this.requests.Count)
        {
          if (this.requests[index].fname == str)
          {
            found = true;
            break;
          }
          ++index;
        }
        if (!found)
        {
          TileRequestData tileRequestData = new TileRequestData();
          tileRequestData.id = tile;
          tileRequestData.fname = str;
          tileRequestData.box = tileBox;
          this.requests.Add(tileRequestData);
          // Keeps at most 10 requests by dropping from the front: adding an 11th removes the
          // oldest, the one the workers would have taken next.
          if (this.requests.Count > 10)
          {
            do
            {
              this.requests.RemoveAt(0);
            }
            while (this.requests.Count > 10);
          }
        }
        this.mutexRequests.ReleaseMutex();
        // Null here means the tile is pending, not that it is missing.
        return null;
      }
      // The bitmap is placed over the query box in Mercator coordinates.
      RasterPatch2 patch = new RasterPatch2((AbstractGeometry2) tileBox, bitmap, (CoordinateReferenceSystem) MercatorCoordinateReferenceSystem.Instance);
      PrimitiveSpecification specification = new PrimitiveSpecification(this.entity, this.Ontology.PrimitiveTypes["tileData"], (AbstractGeometry) patch);
      return new SimplePrimitive((DataSource) this, specification, 1.0, 4000000000.0);
    }

    protected override void DeletePrimitivesByEntityId(EntityId entityId)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    protected override PrimitiveCollection AddPrimitivesInternal(PrimitiveSpecification[] primitiveSpecifications, int[] bucketIds, double minScaleDenominator, double maxScaleDenominator)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    protected override void DeletePrimitivesInternal(PrimitiveId[] primitiveIds)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected override bool ContainsEntityId(EntityId entityId)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Resources are released only when disposing is true; base.Dispose runs in finally so the
      // base cleanup happens even if ReleaseResources throws.
      if (disposing)
      {
        try
        {
          this.ReleaseResources();
        }
        finally
        {
          base.Dispose();
        }
      }
    }

    /// <summary>
    /// Finalization is suppressed because Dispose(true) has already released everything.
    /// </summary>
    public override sealed void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
