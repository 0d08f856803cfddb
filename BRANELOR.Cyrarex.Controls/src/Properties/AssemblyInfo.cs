using System.Windows;

// The default styles of the assembly's controls (SplitterView, Splitter) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

