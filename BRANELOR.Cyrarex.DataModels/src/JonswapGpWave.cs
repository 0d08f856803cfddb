/*
 * Stores the settings of one Jonswap spectrum wave and hands them to a native routine under a
 * caller-chosen wave index. The constructor seeds every field through the setters, callers change
 * them through the accessors, and MySendWaveDataToFortran reads the values as they stand at call
 * time. Only that method talks to native code, and it passes back the routine's integer status
 * without looking at it.
 */
using System;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.DataModels;

/// <summary>
/// Jonswap GP Hs Tz Wave Model
/// </summary>
sealed class JonswapGpWave : WaveBase
{
    #region kMembers
    Double _SignificantHeight;
    Double _PeakPeriod;
    Double _Gamma;
    Double _Sigma;
    Int32 _Segments;
    Double _Tolerance;
    Int32 _Flags;
    #endregion kMembers
    #region CTORS

    /// <summary>
    /// The base constructor fixes the wave type. Height and period start at zero, so a caller must
    /// set both for any nonzero input.
    /// </summary>
    public JonswapGpWave()
        : base(WaveTypes.JonswapGPHsTz)
    {
        SetSignificantHeight(0.0);
        SetPeakPeriod(0.0);
        SetGamma(0.5);
        SetSigma(0.02);
        SetSegments(1);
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

    public Double GetGamma()
    {
        return _Gamma;
    }

    public void SetGamma(Double value)
    {
        _Gamma = value;
    }

    public Double GetSigma()
    {
        return _Sigma;
    }

    public void SetSigma(Double value)
    {
        _Sigma = value;
    }

    public Int32 GetSegments()
    {
        return _Segments;
    }

    public void SetSegments(Int32 value)
    {
        _Segments = value;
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
    /// Marshalled with stdcall. Each Boolean crosses as a four-byte Win32 BOOL by default, and the
    /// ref double and ref Int32 go as pointers that the routine may write through.
    /// </summary>
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern Int32 wave_jons_gp_hstz(
        double waterDepth, double waveHt, double TZ, double gamma,
        Int32 numComp,
        Boolean lengthWarnings,
        ref double tp, Boolean computeSeedNumber, ref Int32 seedNum, Int32 waveIndex);

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Tolerance and flags are copied into locals because they go by reference. Whatever the
        // native routine writes into them stays in the locals and never reaches the fields, so
        // calling again sends the same stored values.
        double tp = this.GetTolerance();
        Int32 seedNum = this.GetFlags();
        return wave_jons_gp_hstz(GetSignificantHeight(), GetPeakPeriod(), GetGamma(), GetSigma(),
            GetSegments(), true,
            ref tp, true, ref seedNum, waveIndex
            );
    }
    #endregion
}
