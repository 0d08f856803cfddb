using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#pragma warning disable
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode()]
internal sealed class StringResources {

    private static System.Resources.ResourceManager _resMgr;

    private static System.Globalization.CultureInfo _resCulture;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal StringResources() {
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static System.Resources.ResourceManager GetResourceManager() {
        if ((StringResources._resMgr == null)) {
            System.Resources.ResourceManager temp = new System.Resources.ResourceManager("BRANELOR.Cyrarex.Controls.Properties.Resources", typeof(StringResources).Assembly);
            StringResources._resMgr = temp;
        }
        return StringResources._resMgr;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static System.Globalization.CultureInfo GetCulture() {
        return StringResources._resCulture;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static void SetCulture(System.Globalization.CultureInfo culture) {
        StringResources._resCulture = culture;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static string GetPrimaryText() {
        return GetResourceManager().GetString("SingularValueDecompositionToolTip", StringResources._resCulture);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static string GetSecondaryText() {
        return GetResourceManager().GetString("ThreeDimensionalPlottingTitle", StringResources._resCulture);
    }
}

#pragma warning restore
