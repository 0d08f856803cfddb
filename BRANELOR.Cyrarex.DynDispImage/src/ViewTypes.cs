namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// The camera views the native renderer can switch a viewport to (OnViewChange, SetDefaultView).
    /// </summary>
    /// <remarks>
    /// The view is named two ways: the commands use View3D/ViewPlan/ViewElevation/ViewLeftSide/
    /// ViewRightSide, and the four model view panes use Start/Side/Top/Iso for the same views.
    /// </remarks>
    public enum ViewTypes
    {
        /// <summary>The isometric 3D view.</summary>
        View3D,

        /// <summary>The view from above.</summary>
        ViewPlan,

        /// <summary>The elevation (side) view.</summary>
        ViewElevation,

        /// <summary>The view from the left side.</summary>
        ViewLeftSide,

        /// <summary>The view from the right side.</summary>
        ViewRightSide,

        /// <summary>The starting pane's view: the 3D view.</summary>
        Start = View3D,

        /// <summary>The side pane's view: the elevation view.</summary>
        Side = ViewElevation,

        /// <summary>The top pane's view: the plan view.</summary>
        Top = ViewPlan,

        /// <summary>The isometric pane's view: the 3D view.</summary>
        Iso = View3D
    }
}
