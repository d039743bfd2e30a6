using System.Windows;

// Themes/Generic.xaml of this assembly holds the default styles of ChatControl, BFControl and GearView.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
