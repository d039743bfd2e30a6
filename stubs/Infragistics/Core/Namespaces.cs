// Stand-in for the Infragistics WPF controls 18.1 (not served): namespaces of the library that
// the program's files and the chart source name in using directives without using a type from
// them. Each needs one type to exist; these hold nothing.
namespace Infragistics.Collections { internal static class NamespaceMarker { } }
namespace Infragistics.Shared { internal static class NamespaceMarker { } }
namespace Infragistics.Controls.Primitives { internal static class NamespaceMarker { } }
namespace Infragistics.Windows { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Charts { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Controls { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Controls.Events { internal static class NamespaceMarker { } }
namespace Infragistics.Windows.Helpers { internal static class NamespaceMarker { } }
