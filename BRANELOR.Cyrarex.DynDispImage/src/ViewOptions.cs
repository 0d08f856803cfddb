namespace BRANELOR.Cyrarex.DynDispImage
{
    /// <summary>
    /// The single on/off drawing options of a viewport, as sent to the native SetViewOption.
    /// </summary>
    public enum ViewOptions
    {
        ShowPolygons,
        ShowNodeNumbers,
        ShowNodeData,
        ShowNodeLabels,
        ShowElementLabels,
        ShowElementNumbers,
        ShowPanelNumbers,
        ShowOverlappedLabels,
        ShowPanels,
        ShowEstimatedWave,
        ShowTextures,
        ShowVesselOrientation,
        ShowVesselReferencePoint,
        ShowWaveDirection,
        ShowPointMasses,
        ShowPointLoads,
        ShowBoundaryConditions,
        ShowSeabed,
        ShowWaveSurface,
        ShowCurrent,
        ShowPerspective,
        ShowHighlight,
        ShowAxes,
        ShowGuides,
        ShowElementSets
    }
}
