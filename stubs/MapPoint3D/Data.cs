// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.Data, Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore,
// Microsoft.MapPoint.Utility): data sources, their queries and results, the world memory data source with
// its location-listener processor. The engine never queries in the stand-in; callers may.
using System;
using System.Collections.Generic;
using Microsoft.MapPoint.Geometry;
using Microsoft.MapPoint.Rendering3D.Utility.Types;
using Microsoft.MapPoint.Utility;

namespace Microsoft.MapPoint.Utility
{
    public class ReusableList<T> : List<T>
    {
    }
}

namespace Microsoft.MapPoint.Data
{
    public class Entity { }
    public class EntityId { }
    public class EntityIdCollection : List<EntityId> { }
    public class PrimitiveId { }
    public class PrimitiveIdCollection : List<PrimitiveId> { }
    public class PrimitiveCollection : List<SimplePrimitive> { }

    public class PrimitiveType
    {
        public PrimitiveType(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Primitive types by name; a name not seen before gets a new type.</summary>
    public class PrimitiveTypeCollection
    {
        private readonly Dictionary<string, PrimitiveType> types = new Dictionary<string, PrimitiveType>();

        public PrimitiveType this[string name]
        {
            get
            {
                lock (types)
                {
                    PrimitiveType t;
                    if (!types.TryGetValue(name, out t))
                        types[name] = t = new PrimitiveType(name);
                    return t;
                }
            }
        }
    }

    public class Ontology
    {
        public PrimitiveTypeCollection PrimitiveTypes { get; } = new PrimitiveTypeCollection();
    }

    public class PrimitiveSpecification
    {
        public PrimitiveSpecification(Entity entity, PrimitiveType type, AbstractGeometry geometry)
        {
            Entity = entity;
            Type = type;
            Geometry = geometry;
        }

        public Entity Entity { get; }
        public PrimitiveType Type { get; }
        public AbstractGeometry Geometry { get; }
    }

    public class SimplePrimitive
    {
        public SimplePrimitive(DataSource source, PrimitiveSpecification specification, double minScaleDenominator, double maxScaleDenominator)
        {
            Source = source;
            Specification = specification;
            MinScaleDenominator = minScaleDenominator;
            MaxScaleDenominator = maxScaleDenominator;
        }

        public DataSource Source { get; }
        public PrimitiveSpecification Specification { get; }
        public double MinScaleDenominator { get; }
        public double MaxScaleDenominator { get; }
    }

    public abstract class QueryRegion { }

    public class GeometryQueryRegion : QueryRegion
    {
        public GeometryQueryRegion(AbstractGeometry geometry) { Geometry = geometry; }
        public AbstractGeometry Geometry { get; }
    }

    public class GeometryOptions
    {
        public double Scale { get; set; }
    }

    public class SpatialFilter
    {
        public SpatialFilter(QueryRegion region, double scale)
        {
            Region = region;
            GeometryOptions = new GeometryOptions { Scale = scale };
        }

        public QueryRegion Region { get; }
        public GeometryOptions GeometryOptions { get; }
    }

    public class PrimitiveSpatialQuery
    {
        public PrimitiveSpatialQuery(SpatialFilter filter) { SpatialFilter = filter; }
        public SpatialFilter SpatialFilter { get; }
    }

    public enum ResultStatus { Success, DeniedAccess }

    public class PrimitiveSpatialResult
    {
        public ResultStatus Status { get; private set; }
        public void SetStatus(ResultStatus status) { Status = status; }
    }

    public class SingleImageResult : PrimitiveSpatialResult
    {
        public SingleImageResult(SimplePrimitive primitive) { Primitive = primitive; }
        public SimplePrimitive Primitive { get; }
    }

    public class SpatialExtent
    {
        public SpatialExtent(EntityIdCollection entities, AbstractGeometryCollection geometries, PrimitiveIdCollection primitives)
        {
            Entities = entities;
            Geometries = geometries;
            Primitives = primitives;
        }

        public EntityIdCollection Entities { get; }
        public AbstractGeometryCollection Geometries { get; }
        public PrimitiveIdCollection Primitives { get; }
    }

    public abstract class DataSource : IDisposable
    {
        public delegate void QueryProgress(double percentComplete);

        public Ontology Ontology { get; } = new Ontology();

        /// <summary>Raised when a region's data changed and should be queried again.</summary>
        public event EventHandler<SpatialExtent> DataChanged;

        protected void OnDataChanged(SpatialExtent extent)
        {
            DataChanged?.Invoke(this, extent);
        }

        public PrimitiveSpatialResult QueryPrimitives(PrimitiveSpatialQuery specification)
        {
            return QueryPrimitivesInternal(specification, false, null);
        }

        protected abstract PrimitiveSpatialResult QueryPrimitivesInternal(PrimitiveSpatialQuery specification, bool uniqueEntities, QueryProgress progress);
        protected abstract void DeletePrimitivesByEntityId(EntityId entityId);
        protected abstract PrimitiveCollection AddPrimitivesInternal(PrimitiveSpecification[] primitiveSpecifications, int[] bucketIds, double minScaleDenominator, double maxScaleDenominator);
        protected abstract void DeletePrimitivesInternal(PrimitiveId[] primitiveIds);
        protected abstract bool ContainsEntityId(EntityId entityId);

        public virtual void Dispose() { }
    }

    public abstract class SimplifiedDataSource : DataSource
    {
    }
}

namespace Microsoft.MapPoint.Rendering3D.WorldMemoryDataStore
{
    /// <summary>Holds listeners waiting for an elevation answer.</summary>
    public sealed class LocationListenerProcessor
    {
        private ReusableList<ILocationListener> pendingListeners = new ReusableList<ILocationListener>();
        private Dictionary<ILocationListener, IMultipleLocationListener> pendingListenersLookup = new Dictionary<ILocationListener, IMultipleLocationListener>();

        /// <summary>
        /// Adding a listener that is already pending does nothing. No code in this stub ever
        /// answers or drains the pending list, so a listener stays in it until Remove is called.
        /// </summary>
        internal void Add(ILocationListener listener)
        {
            lock (pendingListeners)
            {
                if (!pendingListeners.Contains(listener))
                    pendingListeners.Add(listener);
            }
        }

        public void Remove(ILocationListener listener)
        {
            lock (pendingListeners)
            {
                pendingListeners.Remove(listener);
                pendingListenersLookup.Remove(listener);
            }
        }
    }

    public class WorldMemoryDataSource
    {
        public LocationListenerProcessor LocationProcessor { get; } = new LocationListenerProcessor();
        public long CacheSizeBytes { get; set; }
        public int PrimaryThreadCount { get; set; }
        public int SecondaryThreadCount { get; set; }

        /// <summary>
        /// Here ReleaseMemory frees nothing, and the cache size and thread counts are only stored,
        /// whereas the engine's data source acts on them.
        /// </summary>
        public void ReleaseMemory() { }
    }
}
