using System.ServiceModel;

using MapPoint;

using PELLERIX.Maps;

namespace GARVATRO
{
}
