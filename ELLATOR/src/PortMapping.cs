/*
 * Pairs a key string with a port string, both held as text.
 */
using System.Windows;
using System.Windows.Controls;

using PELLERIX.Maps;

namespace GARVATRO
{
    struct PortMapping
    {
        public string Key;
        public string Port;
    }
}
