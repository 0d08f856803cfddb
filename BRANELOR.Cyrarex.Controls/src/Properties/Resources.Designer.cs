namespace BRANELOR.Cyrarex.Controls.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. (Resources.resx)
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BRANELOR.Cyrarex.Controls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string referenceCommandNameKey {
            get {
                return ResourceManager.GetString("referenceCommandNameKey", resourceCulture);
            }
        }

        internal static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }

        internal static string markSelectionAsBlockCommandNameKey {
            get {
                return ResourceManager.GetString("markSelectionAsBlockCommandNameKey", resourceCulture);
            }
        }

        internal static string MarkSelectionAsBlock {
            get {
                return ResourceManager.GetString("MarkSelectionAsBlock", resourceCulture);
            }
        }

        internal static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
    }
}
