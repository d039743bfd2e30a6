using System;
using System.Runtime.InteropServices;
using Microsoft.MapPoint.Data;
using Microsoft.MapPoint.Rendering3D;

namespace GARVATRO.BingView
{
  /// <summary>
  /// Terrain layer of a custom elevation server: url with the tile's quad key, tiles up to level,
  /// fetched by threadCount workers. It keeps these settings; it delivers no terrain primitive, so
  /// every query is answered DeniedAccess, as QuadDataSource answers a tile not yet loaded.
  /// </summary>
  public class DEMDataSource : SimplifiedDataSource
  {
    private Host fhost;
    private string furl;
    private int flevel;
    private int fthreadCount;

    public DEMDataSource(Host host, string url, int level, int threadCount)
    {
      this.fhost = host;
      this.furl = url;
      this.flevel = level;
      this.fthreadCount = threadCount;
    }

    protected override PrimitiveSpatialResult QueryPrimitivesInternal(PrimitiveSpatialQuery specification, [MarshalAs(UnmanagedType.U1)] bool uniqueEntities, DataSource.QueryProgress progress)
    {
      SingleImageResult result = new SingleImageResult((SimplePrimitive) null);
      result.SetStatus(ResultStatus.DeniedAccess);
      return result;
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

    protected override bool ContainsEntityId(EntityId entityId)
    {
      throw new Exception("The method or operation is not implemented.");
    }
  }
}
