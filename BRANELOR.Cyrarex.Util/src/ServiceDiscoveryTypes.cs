namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// How a service endpoint became known to the ServiceDiscoverer.
    /// </summary>
    public enum ServiceDiscoveryTypes
    {
        Undefined,
        Direct,
        Search,
        Annoucement,
        GhostDetection
    }
}
