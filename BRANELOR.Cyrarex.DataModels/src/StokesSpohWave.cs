/*
 * Keeps the height, period and tolerance of one Stokes wave and passes them, with a caller-chosen
 * wave index, to a native routine. The routine's integer status is returned unchanged.
 */
using System;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.DataModels;

/// <summary>
/// Stokes SPOH Wave Model
/// </summary>
sealed class StokesSpohWave : WaveBase
{
    #region kMembers
    Double _WaveHeight;
    Double _WavePeriod;
    Double _Tolerance;
    #endregion kMembers
    #region CTORS

    /// <summary>
    /// All three values start at zero, so height and period need setting before a nonzero wave is
    /// sent.
    /// </summary>
    public StokesSpohWave()
        : base(WaveTypes.StokesSPOH)
    {
        SetWaveHeight(0.0);
        SetWavePeriod(0.0);
        SetTolerance(0.0);
    }

    #endregion CTORS

    #region Accessors

    public Double GetWaveHeight()
    {
        return _WaveHeight;
    }

    public void SetWaveHeight(Double value)
    {
        _WaveHeight = value;
    }

    public Double GetWavePeriod()
    {
        return _WavePeriod;
    }

    public void SetWavePeriod(Double value)
    {
        _WavePeriod = value;
    }

    public Double GetTolerance()
    {
        return _Tolerance;
    }

    public void SetTolerance(Double value)
    {
        _Tolerance = value;
    }

    #endregion Accessors

    #region ManagedDllInvoke
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern Int32 wave_stokesv_spoh(
        double waveHt, double wavePeriod,
        Boolean computeToleranceLimit, ref double tol, Int32 waveIndex);

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Tolerance travels by reference through a local copy. Anything the native routine writes
        // into it is discarded, so the field keeps its stored value across calls.
        double tol = this.GetTolerance();
        return wave_stokesv_spoh(GetWaveHeight(), GetWavePeriod(), true, ref tol, waveIndex);
    }
    #endregion
}
