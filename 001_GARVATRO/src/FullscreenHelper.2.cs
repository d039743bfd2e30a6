using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using PELLERIX.Trace;

namespace GARVATRO
{
}
