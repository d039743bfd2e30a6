// Stand-in for the Bing Maps 3D engine (Microsoft.MapPoint.*): namespaces the callers import but take no type from.
namespace Microsoft.MapPoint { internal class __a {} }
namespace Microsoft.MapPoint.CMS { internal class __a {} }
namespace Microsoft.MapPoint.Utilities { internal class __a {} }
namespace Microsoft.MapPoint.Rendering3D.WorldImages { internal class __a {} }
namespace Microsoft.MapPoint.Rendering3D.GraphicsProxy.Voxels { internal class __a {} }
