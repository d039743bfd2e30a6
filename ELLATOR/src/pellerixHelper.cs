using System.ServiceModel;


using PELLERIX.Maps;

namespace GARVATRO
{
}
