/*
 * Stores the settings of one Pierson-Moskowitz wave and passes them to a native routine under a
 * caller-chosen wave index. Construction fills every field with a default through the setters, and
 * callers adjust the fields through the accessors. MySendWaveDataToFortran reads them at call time
 * and passes the six stored inputs by position. It then sends two flags fixed at true, the
 * tolerance and flags by reference, and the index, and returns the routine's integer status
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.DataModels;

/// <summary>
/// Pierson Moskowitz EA Hs Tp Wave Model
/// </summary>
sealed class PiersonMoskowitzWave : WaveBase
{
    #region kMembers
    Double _SignificantHeight;
    Double _PeakPeriod;
    Double _DampingRatio;
    Double _SpectralWidth;
    Int32 _Segments;
    Int32 _Subdivisions;
    Double _Tolerance;
    Int32 _Flags;
    #endregion kMembers
    #region CTORS

    /// <summary>
    /// Segments start at zero while subdivisions start at one. Height and period also start at
    /// zero, so both need setting before a nonzero wave can be sent.
    /// </summary>
    public PiersonMoskowitzWave()
        : base(WaveTypes.PiersonMoskowitzEAHsTp)
    {
        SetSignificantHeight(0.0);
        SetPeakPeriod(0.0);
        SetDampingRatio(0.05);
        SetSpectralWidth(0.5);
        SetSegments(0);
        SetSubdivisions(1);
        SetTolerance(0.0);
        SetFlags(2);
    }

    #endregion CTORS

    #region Accessors

    public Double GetSignificantHeight()
    {
        return _SignificantHeight;
    }

    public void SetSignificantHeight(Double value)
    {
        _SignificantHeight = value;
    }

    public Double GetPeakPeriod()
    {
        return _PeakPeriod;
    }

    public void SetPeakPeriod(Double value)
    {
        _PeakPeriod = value;
    }

    public Double GetDampingRatio()
    {
        return _DampingRatio;
    }

    public void SetDampingRatio(Double value)
    {
        _DampingRatio = value;
    }

    public Double GetSpectralWidth()
    {
        return _SpectralWidth;
    }

    public void SetSpectralWidth(Double value)
    {
        _SpectralWidth = value;
    }

    public Int32 GetSegments()
    {
        return _Segments;
    }

    public void SetSegments(Int32 value)
    {
        _Segments = value;
    }

    public Int32 GetSubdivisions()
    {
        return _Subdivisions;
    }

    public void SetSubdivisions(Int32 value)
    {
        _Subdivisions = value;
    }

    public Double GetTolerance()
    {
        return _Tolerance;
    }

    public void SetTolerance(Double value)
    {
        _Tolerance = value;
    }

    public Int32 GetFlags()
    {
        return _Flags;
    }

    public void SetFlags(Int32 value)
    {
        _Flags = value;
    }

    #endregion Accessors

    #region ManagedDllInvoke
    /// <summary>
    /// Uses stdcall. Both Boolean parameters marshal as four-byte BOOL values by default, and tol
    /// and seedNum are passed as pointers the routine can write through.
    /// </summary>
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern Int32 wave_pm_ea_hstp
        (double waterDepth, double waveHt, double waveMinT, double waveMaxT,
        int numComponents, int numSeeds,
        Boolean computeToleranceLimit, ref double tol, Boolean computeSeedNum, ref Int32 seedNum, Int32 waveIndex);

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Tolerance and flags go through locals because they are passed by reference. Values the
        // native side writes back are dropped when the method returns and the fields stay as they
        // were. The local cc carries the flags value into the seedNum slot.
        double tol = this.GetTolerance();
        Int32 cc = this.GetFlags();
        return wave_pm_ea_hstp(
            this.GetSignificantHeight(),
            this.GetPeakPeriod(),
            this.GetDampingRatio(),
            this.GetSpectralWidth(),
            this.GetSegments(),
            this.GetSubdivisions(),
            true, ref tol,
            true, ref cc,
            waveIndex
            );
    }
    #endregion
}
