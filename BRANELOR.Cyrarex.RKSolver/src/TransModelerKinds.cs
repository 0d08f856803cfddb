// The kinds used by the segmented-cable modeller (TransModeler.cs), which stands in the global
// namespace.

/// <summary>What a profile entry is attached to.</summary>
internal enum ProfileOwnerKind
{
    VESSEL,
    BODY
}

/// <summary>How a pipe section lies in its line: PIP is a pipe inside the outer line.</summary>
internal enum PipSectionKind
{
    PIP
}

/// <summary>The kinds of a connection between a pipe and the line it lies within.</summary>
internal sealed partial class PipConnection
{
    public enum ConnectionType
    {
        MERGE,
        LINEAR,
        NONLINEAR
    }
}
