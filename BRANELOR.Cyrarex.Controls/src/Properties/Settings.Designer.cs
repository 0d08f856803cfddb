namespace BRANELOR.Cyrarex.Controls.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public global::System.Windows.GridLength SplitterView_SecondaryWidth {
            get {
                return ((global::System.Windows.GridLength)(this["SplitterView_SecondaryWidth"]));
            }
            set {
                this["SplitterView_SecondaryWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public global::System.Windows.GridLength SplitterView_PrimaryWidth {
            get {
                return ((global::System.Windows.GridLength)(this["SplitterView_PrimaryWidth"]));
            }
            set {
                this["SplitterView_PrimaryWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public global::System.Windows.GridLength SplitterView_SecondaryHeight {
            get {
                return ((global::System.Windows.GridLength)(this["SplitterView_SecondaryHeight"]));
            }
            set {
                this["SplitterView_SecondaryHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public global::System.Windows.GridLength SplitterView_PrimaryHeight {
            get {
                return ((global::System.Windows.GridLength)(this["SplitterView_PrimaryHeight"]));
            }
            set {
                this["SplitterView_PrimaryHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Horizontal")]
        public global::BRANELOR.Cyrarex.Controls.SplitterOrientations SplitterView_Orientation {
            get {
                return ((global::BRANELOR.Cyrarex.Controls.SplitterOrientations)(this["SplitterView_Orientation"]));
            }
            set {
                this["SplitterView_Orientation"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Advanced")]
        public global::BRANELOR.Cyrarex.Controls.SplitterModes SplitterView_Mode {
            get {
                return ((global::BRANELOR.Cyrarex.Controls.SplitterModes)(this["SplitterView_Mode"]));
            }
            set {
                this["SplitterView_Mode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public int Plotter_PointHalfBoxWidth {
            get {
                return ((int)(this["Plotter_PointHalfBoxWidth"]));
            }
            set {
                this["Plotter_PointHalfBoxWidth"] = value;
            }
        }
    }
}
