namespace BRANELOR.Cyrarex.DataModels
{
    // The plot models a keyword file holds (RAO, vessel response, wave spectrum, water surface).
    // The file model only activates, deactivates and disposes them.

    public sealed class RaoDM : DataModelBase
    {
    }

    public sealed class VesselResponseDM : DataModelBase
    {
    }

    public sealed class WaveSpectrumDM : DataModelBase
    {
    }

    public sealed class WaterSurfaceDM : DataModelBase
    {
    }
}
