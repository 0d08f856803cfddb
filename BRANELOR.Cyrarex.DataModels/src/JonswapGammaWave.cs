/*
 * Holds the settings of one wave of type WaveTypes.JonswapEAHsTpGamma and hands them to a native
 * routine in branelor_vw.dll. The constructor sets every field through its setter, and callers can
 * change any of them through the Get/Set pairs. MySendWaveDataToFortran reads the fields back
 * through the getters and forwards them in a single call with the wave index. It returns the
 * native status code unchanged.
 */
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.Util.Extensions;
using BRANELOR.MathsParser.Evaluator;

using System.Runtime.InteropServices;
using System.Windows.Threading;

internal sealed class JonswapGammaWave : WaveBase
{
    #region P/Invoke Method(s)

    /// <summary>
    /// StdCall entry point; waveGamma and gm1N are passed by reference, so the native side may
    /// write values back into them.
    /// </summary>
    [DllImport("branelor_vw.dll", EntryPoint = "wave_jons_ea_hstpgamma", CallingConvention = CallingConvention.StdCall)]
    private static extern int wave_jons_ea_hstpgamma(
        [System.Runtime.InteropServices.In] double waveHs,
        [System.Runtime.InteropServices.In] double peakPeriod,
        [System.Runtime.InteropServices.In] double waveNrexc,
        [System.Runtime.InteropServices.In] double tMin,
        [System.Runtime.InteropServices.In] double tMax,
        [System.Runtime.InteropServices.In] int tSteps,
        [System.Runtime.InteropServices.In] int seed,
        [System.Runtime.InteropServices.In] bool useSeed,
        ref double waveGamma,
        [System.Runtime.InteropServices.In] bool useGamma,
        ref int gm1N,
        [System.Runtime.InteropServices.In] int waveIndex);

    #endregion

    /// <summary>
    /// These backing fields are not validated, so any value a setter receives, zero or negative
    /// included, reaches the native call as it is.
    /// </summary>
    double significantHeight;
    double peakPeriod;
    double direction;
    double gammaLow;
    double gammaHigh;
    int spreadType;
    int spreadCount;
    double phase;
    int seed;

    /// <summary>
    /// Defaults: height, period, direction, spread type and phase start at 0, the gamma bounds at
    /// 0.05 and 0.5, spread count at 1 and seed at 2.
    /// </summary>
    public JonswapGammaWave()
        : base(WaveTypes.JonswapEAHsTpGamma)
    {
        SetSignificantHeight(0);
        SetPeakPeriod(0);
        SetDirection(0);
        SetGammaLow(.05);
        SetGammaHigh(.5);
        SetSpreadType(0);
        SetSpreadCount(1);
        SetPhase(0);
        SetSeed(2);
    }

    public double GetSignificantHeight()
    {
        return significantHeight;
    }
    public void SetSignificantHeight(double value)
    {
        significantHeight = value;
    }
    public double GetPeakPeriod()
    {
        return peakPeriod;
    }
    public void SetPeakPeriod(double value)
    {
        peakPeriod = value;
    }
    public double GetDirection()
    {
        return direction;
    }
    public void SetDirection(double value)
    {
        direction = value;
    }
    public double GetGammaLow()
    {
        return gammaLow;
    }
    public void SetGammaLow(double value)
    {
        gammaLow = value;
    }
    public double GetGammaHigh()
    {
        return gammaHigh;
    }
    public void SetGammaHigh(double value)
    {
        gammaHigh = value;
    }
    public int GetSpreadType()
    {
        return spreadType;
    }
    public void SetSpreadType(int value)
    {
        spreadType = value;
    }

    public int GetSpreadCount()
    {
        return spreadCount;
    }
    public void SetSpreadCount(int value)
    {
        spreadCount = value;
    }
    public double GetPhase()
    {
        return phase;
    }
    public void SetPhase(double value)
    {
        phase = value;
    }
    public int GetSeed()
    {
        return seed;
    }
    public void SetSeed(int value)
    {
        seed = value;
    }

    #region WaveBase Methods

    public override int MySendWaveDataToFortran(int waveIndex)
    {
        // Phase and seed are copied into locals because they go by ref, so anything the native
        // routine writes back lands in these copies and leaves the fields unchanged.
        var tempWaveGamma = GetPhase();
        var tempGM1N = GetSeed();
        // Both boolean flags are always passed as true.
        int retVal =
        wave_jons_ea_hstpgamma(GetSignificantHeight(), GetPeakPeriod(), GetDirection(), GetGammaLow(), GetGammaHigh(), GetSpreadType(), GetSpreadCount()
            , true, ref tempWaveGamma, true, ref tempGM1N, waveIndex);
        return retVal;
    }

    #endregion
}
