namespace BRANELOR.Cyrarex.DynDispImage.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PolygonsShown {
            get {
                return ((bool)(this["PolygonsShown"]));
            }
            set {
                this["PolygonsShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NodeNumbersShown {
            get {
                return ((bool)(this["NodeNumbersShown"]));
            }
            set {
                this["NodeNumbersShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NodeDataShown {
            get {
                return ((bool)(this["NodeDataShown"]));
            }
            set {
                this["NodeDataShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NodeLabelShown {
            get {
                return ((bool)(this["NodeLabelShown"]));
            }
            set {
                this["NodeLabelShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ElementNumbersShown {
            get {
                return ((bool)(this["ElementNumbersShown"]));
            }
            set {
                this["ElementNumbersShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ElementLabelShown {
            get {
                return ((bool)(this["ElementLabelShown"]));
            }
            set {
                this["ElementLabelShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PanelNumbersShown {
            get {
                return ((bool)(this["PanelNumbersShown"]));
            }
            set {
                this["PanelNumbersShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TexturesShown {
            get {
                return ((bool)(this["TexturesShown"]));
            }
            set {
                this["TexturesShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VesselOrientationShown {
            get {
                return ((bool)(this["VesselOrientationShown"]));
            }
            set {
                this["VesselOrientationShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VesselReferencePointShown {
            get {
                return ((bool)(this["VesselReferencePointShown"]));
            }
            set {
                this["VesselReferencePointShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WaveDirectionShown {
            get {
                return ((bool)(this["WaveDirectionShown"]));
            }
            set {
                this["WaveDirectionShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PointMassesShown {
            get {
                return ((bool)(this["PointMassesShown"]));
            }
            set {
                this["PointMassesShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PointLoadsShown {
            get {
                return ((bool)(this["PointLoadsShown"]));
            }
            set {
                this["PointLoadsShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BoundaryConditionsShown {
            get {
                return ((bool)(this["BoundaryConditionsShown"]));
            }
            set {
                this["BoundaryConditionsShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SeabedShown {
            get {
                return ((bool)(this["SeabedShown"]));
            }
            set {
                this["SeabedShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool WaveSurfaceShown {
            get {
                return ((bool)(this["WaveSurfaceShown"]));
            }
            set {
                this["WaveSurfaceShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CurrentShown {
            get {
                return ((bool)(this["CurrentShown"]));
            }
            set {
                this["CurrentShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PerspectiveShown {
            get {
                return ((bool)(this["PerspectiveShown"]));
            }
            set {
                this["PerspectiveShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HighlightShown {
            get {
                return ((bool)(this["HighlightShown"]));
            }
            set {
                this["HighlightShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SkyBox1")]
        public global::BRANELOR.Cyrarex.DynDispImage.BackgroundTypes Background {
            get {
                return ((global::BRANELOR.Cyrarex.DynDispImage.BackgroundTypes)(this["Background"]));
            }
            set {
                this["Background"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public float RotationAngle {
            get {
                return ((float)(this["RotationAngle"]));
            }
            set {
                this["RotationAngle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PanelsShown {
            get {
                return ((bool)(this["PanelsShown"]));
            }
            set {
                this["PanelsShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EstimatedWaveShown {
            get {
                return ((bool)(this["EstimatedWaveShown"]));
            }
            set {
                this["EstimatedWaveShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AxesShown {
            get {
                return ((bool)(this["AxesShown"]));
            }
            set {
                this["AxesShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GuidesShown {
            get {
                return ((bool)(this["GuidesShown"]));
            }
            set {
                this["GuidesShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float ElementWidthFactor {
            get {
                return ((float)(this["ElementWidthFactor"]));
            }
            set {
                this["ElementWidthFactor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowOverlappedLabels {
            get {
                return ((bool)(this["ShowOverlappedLabels"]));
            }
            set {
                this["ShowOverlappedLabels"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ElementSetsShown {
            get {
                return ((bool)(this["ElementSetsShown"]));
            }
            set {
                this["ElementSetsShown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("standard")]
        public global::BRANELOR.Cyrarex.DynDispImage.ElementColourChoice ElementColourChoice {
            get {
                return ((global::BRANELOR.Cyrarex.DynDispImage.ElementColourChoice)(this["ElementColourChoice"]));
            }
            set {
                this["ElementColourChoice"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoForceRanges {
            get {
                return ((bool)(this["AutoForceRanges"]));
            }
            set {
                this["AutoForceRanges"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public float ForceRangeMin {
            get {
                return ((float)(this["ForceRangeMin"]));
            }
            set {
                this["ForceRangeMin"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float ForceRangeMax {
            get {
                return ((float)(this["ForceRangeMax"]));
            }
            set {
                this["ForceRangeMax"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("standard")]
        public global::BRANELOR.Cyrarex.DynDispImage.HeatmapPalettes HeatmapPalette {
            get {
                return ((global::BRANELOR.Cyrarex.DynDispImage.HeatmapPalettes)(this["HeatmapPalette"]));
            }
            set {
                this["HeatmapPalette"] = value;
            }
        }
    }
}
