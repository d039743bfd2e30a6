// Stand-in for the Infragistics WPF controls 18.1 (not served): the build attributes the chart
// source of InfragisticsWPF.Controls.Charts.XamDataChart.Parts carries for Infragistics' own code generators. They
// only mark code and do nothing.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("InfragisticsWPF.Controls.Charts.XamDataChart.Parts")]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    internal abstract class WidgetMarkAttribute : Attribute
    {
        protected WidgetMarkAttribute() { }
        protected WidgetMarkAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }

    internal sealed class DontHideAttribute : WidgetMarkAttribute { }
    internal sealed class DontObfuscateAttribute : WidgetMarkAttribute { }
    internal sealed class JSDontObfuscateAttribute : WidgetMarkAttribute { }
    internal sealed class WidgetAttribute : WidgetMarkAttribute { }
    internal sealed class TSWidgetAttribute : WidgetMarkAttribute { }
    internal sealed class XamWidgetAttribute : WidgetMarkAttribute { public XamWidgetAttribute() { } public XamWidgetAttribute(string name) : base(name) { } }
    internal sealed class WpfWidgetAttribute : WidgetMarkAttribute { public WpfWidgetAttribute() { } public WpfWidgetAttribute(string name) : base(name) { } }
    internal sealed class WFWidgetAttribute : WidgetMarkAttribute
    {
        public WFWidgetAttribute() { }
        public WFWidgetAttribute(string name) : base(name) { }
        public bool IsLicensed { get; set; }
    }
    internal sealed class XamWrapperAttribute : WidgetMarkAttribute { }
    internal sealed class XamWrapperWidgetAttribute : WidgetMarkAttribute { public XamWrapperWidgetAttribute() { } public XamWrapperWidgetAttribute(string name) : base(name) { } }
    internal sealed class XamWrapperCreateDefaultValueAttribute : WidgetMarkAttribute { }
    internal sealed class XamSuppressWidgetMemberAttribute : WidgetMarkAttribute { }
    internal sealed class TSSuppressWidgetMemberAttribute : WidgetMarkAttribute { }
    internal sealed class WFSuppressWidgetMemberAttribute : WidgetMarkAttribute { }
    internal sealed class TSSuppressSynthesizedInitializerAttribute : WidgetMarkAttribute { }
    internal sealed class WidgetElementAttribute : WidgetMarkAttribute { }
    internal sealed class WidgetDependencyPropertyAttribute : WidgetMarkAttribute { }
    internal sealed class TreatAsPXAttribute : WidgetMarkAttribute { }
    internal sealed class ClientNameAttribute : WidgetMarkAttribute { public ClientNameAttribute(string name) : base(name) { } }
    internal sealed class TSClientNameAttribute : WidgetMarkAttribute { public TSClientNameAttribute(string name) : base(name) { } }
    internal sealed class ObfuscationPrefixAttribute : WidgetMarkAttribute { public ObfuscationPrefixAttribute(string prefix) : base(prefix) { } }
    internal sealed class WidgetIgnoreDependsAttribute : WidgetMarkAttribute { public WidgetIgnoreDependsAttribute(string name) : base(name) { } }
    internal sealed class TSWidgetIncludeDependsAttribute : WidgetMarkAttribute { public TSWidgetIncludeDependsAttribute(string name) : base(name) { } }
    internal sealed class WidgetModuleAttribute : WidgetMarkAttribute { public WidgetModuleAttribute(string name) : base(name) { } }
    internal sealed class TSImportModuleAttribute : WidgetMarkAttribute { public string Type { get; set; } }
    internal sealed class WidgetDefaultNumberAttribute : WidgetMarkAttribute { public WidgetDefaultNumberAttribute(double value) { Value = value; } public double Value { get; } }
    internal sealed class WidgetDefaultStringAttribute : WidgetMarkAttribute { public WidgetDefaultStringAttribute(string value) : base(value) { } }
    internal sealed class WidgetDefaultBooleanAttribute : WidgetMarkAttribute { public WidgetDefaultBooleanAttribute(bool value) { Value = value; } public bool Value { get; } }
}
