/*
 * Holds the inputs for several wave-spectrum models and forwards them to native exports through
 * platform invoke, plus a small string hash helper. Each wave class sets its defaults in its
 * constructor, exposes get/set pairs over private fields, and all of them except the time-history
 * class override the base send method. That override reads the current field values at call time
 * and passes them by position to a StdCall export together with the caller's wave index, returning
 * the native Int32 status. Setters must therefore run before the send call for their values to
 * reach the native side. The time-history class only stores its label, parameters and value list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.DataModels;

#region Wave Definitions
/// <summary>
/// Regular-wave model: two inputs, height and period, plus two values that seed the by-ref
/// arguments of its export.
/// </summary>
internal sealed class RegularWave : WaveBase
{
    /// <summary>
    /// Sent as the first native argument, waveHeight; left at the double default 0.0 because the
    /// constructor does not set it.
    /// </summary>
    private double significantHeight;
    /// <summary>
    /// Sent as the second native argument, wavePeriod; also starts at 0.0 by field default.
    /// </summary>
    private double peakPeriod;
    /// <summary>
    /// Seeds the by-ref waveAmp argument on each send call.
    /// </summary>
    private double firstOutput;
    /// <summary>
    /// Seeds the by-ref numOfTimes argument, which is declared as a double here rather than an int
    /// as in the other imports.
    /// </summary>
    private double secondOutput;

    #region CCall

    /// <summary>
    /// Bound by entry point name with StdCall. Each class imports its own native export under the
    /// export's name.
    /// </summary>
    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_regular", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_regular(double waveHeight, double wavePeriod, bool WaveHeightChanged, ref double waveAmp, bool userWaveAmp, ref double numOfTimes, int waveIndex);

    #endregion

    /// <summary>
    /// Passes WaveTypes.Regular to the base and zeroes both outputs explicitly; height and period
    /// stay at 0.0 until set.
    /// </summary>
    public RegularWave()
        : base(WaveTypes.Regular)
    {
        // Explicit 0.0, the same value the field already holds, so the first send passes 0.0 for
        // waveAmp unless SetFirstOutput runs before it.
        this.SetFirstOutput(0.0);
        this.SetSecondOutput(0.0);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetFirstOutput()
    {
        return this.firstOutput;
    }

    public void SetFirstOutput(double value)
    {
        this.firstOutput = value;
    }

    public double GetSecondOutput()
    {
        return this.secondOutput;
    }

    public void SetSecondOutput(double value)
    {
        this.secondOutput = value;
    }

    /// <summary>
    /// Hands height and period to the native regular-wave routine as wave number waveIndex and
    /// returns the native status.
    /// </summary>
    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Copies the current stored outputs so the native call starts from them, e.g. after
        // SetFirstOutput(1.5) the export receives 1.5 as waveAmp; both bool flags below go out as
        // true, and without MarshalAs each bool is marshalled as a 4-byte Win32 BOOL by default.
        double firstOutput = this.GetFirstOutput();
        double secondOutput = this.GetSecondOutput();

        // FirstOutput and secondOutput are local copies passed by ref, and whatever the native
        // call writes into them is discarded. The stored fields keep their previous values.
        return wave_regular(this.GetSignificantHeight(), this.GetPeakPeriod(), true, ref firstOutput, true, ref secondOutput, waveIndex);
    }
}

/// <summary>
/// Keeps its parameters and data pairs on the managed side. MySendWaveDataToFortran is not overridden
/// here, so the base behaviour applies.
/// </summary>
internal sealed class TimeHistoryWave : WaveBase
{
    /// <summary>
    /// Starts as null from the constructor, so readers of GetProfileLabel must allow for null.
    /// </summary>
    private string profileLabel;
    /// <summary>
    /// Stored only; this class has no send override, so none of these scalar fields reaches a
    /// native call from here.
    /// </summary>
    private double significantHeight;
    private double peakPeriod;
    /// <summary>
    /// Kept alongside duration as plain managed values; nothing here relates the step to the
    /// duration or to the list length.
    /// </summary>
    private double timeStep;
    private double duration;
    /// <summary>
    /// Holds flat values, not pairs. Under the pairs naming, an even count is expected; the
    /// constructor starts it as an empty list, not null.
    /// </summary>
    private List<double> dataPairs;

    /// <summary>
    /// The native signature takes every argument by value and has no array parameters. The native
    /// side can therefore return nothing through these arguments except the Int32 result.
    /// </summary>
    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_timehistory", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 TimeHistoryFunc(double inputTimeInitial, double inputTimeFinal, double outputTimeInitial, double outputTimeFinal, double deltaT, double outXVal, double outYVal, Int32 lastUID);

    /// <summary>
    /// The managed name differs from the export it binds to, time_hist_datapairs; callers use the
    /// managed name and the export resolves by EntryPoint.
    /// </summary>
    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "time_hist_datapairs", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 GetDataPairCount(int fromUID);

    /// <summary>
    /// Arrays are marshalled as pointers to their first element. The count passed must not exceed
    /// the length of either array, or the native side reads past the end.
    /// </summary>
    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "timehistory_spec", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 TimeHistoryXY(double[] xData, double[] yData, Int32 count);

    /// <summary>
    /// Sets every field explicitly, including a null label and a new empty list, so a fresh
    /// instance never hands back a null list.
    /// </summary>
    public TimeHistoryWave()
        : base(WaveTypes.TimeHistory)
    {
        // Null rather than an empty string; code that formats or compares the label has to handle
        // that.
        this.SetProfileLabel(null);
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetTimeStep(0.0);
        this.SetDuration(0.0);
        // Each instance gets its own list, so two waves never share value storage unless
        // SetDataPairs is given the same list.
        this.SetDataPairs(new List<double>());
    }

    public string GetProfileLabel()
    {
        return this.profileLabel;
    }

    public void SetProfileLabel(string value)
    {
        this.profileLabel = value;
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetTimeStep()
    {
        return this.timeStep;
    }

    public void SetTimeStep(double value)
    {
        this.timeStep = value;
    }

    public double GetDuration()
    {
        return this.duration;
    }

    public void SetDuration(double value)
    {
        this.duration = value;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy: adding to the returned list changes this wave's
    /// data directly.
    /// </summary>
    public List<double> GetDataPairs()
    {
        return this.dataPairs;
    }

    /// <summary>
    /// Stores the reference as given, with no copy or null check; later edits by the caller to that
    /// list show up here, and null is accepted.
    /// </summary>
    public void SetDataPairs(List<double> value)
    {
        this.dataPairs = value;
    }
}

/// <summary>
/// Model whose six scalar inputs and two seed values feed an export with two height/period pairs
/// and two direction ints.
/// </summary>
internal sealed class TorsethaugenEAWave : WaveBase
{
    private double significantHeight;
    private double peakPeriod;
    private double lowerCutoff;
    private double upperCutoff;
    /// <summary>
    /// Passed in the MainPeakDirection1 slot, so it must fit Int32 as the native side reads it.
    /// </summary>
    private int directionalSpread;
    /// <summary>
    /// Passed in the MainPeakDirection2 slot; default 1 from the constructor.
    /// </summary>
    private int spectrumType;
    /// <summary>
    /// Seeds the by-ref deltaT argument on each send.
    /// </summary>
    private double outputA;
    /// <summary>
    /// Seeds the by-ref numOfTimes argument; default 2.
    /// </summary>
    private int outputB;
    private double extraParameter;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_torsethaugen_ea", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_torsethaugen_ea(double hs1, double tp1, double hs2, double tp2, Int32 MainPeakDirection1, Int32 MainPeakDirection2, bool WaveHeightChanged, ref double deltaT, bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    /// <summary>
    /// Default cutoffs are 0.05 and 0.5, and the extra parameter defaults to 6.6. ExtraParameter is
    /// stored but never passed to the native call.
    /// </summary>
    public TorsethaugenEAWave()
        : base(WaveTypes.TorsethaugenEA)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetLowerCutoff(0.05);
        this.SetUpperCutoff(0.5);
        this.SetDirectionalSpread(0);
        // Defaults as set here: 0 for spread and 1 for spectrum type, sent as the two direction
        // ints unless changed.
        this.SetSpectrumType(1);
        this.SetOutputA(0.0);
        // OutputA starts at 0.0 and outputB at 2, so an untouched instance sends 0.0 and 2 as its
        // by-ref seeds.
        this.SetOutputB(2);
        this.SetExtraParameter(6.6);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetLowerCutoff()
    {
        return this.lowerCutoff;
    }

    public void SetLowerCutoff(double value)
    {
        this.lowerCutoff = value;
    }

    public double GetUpperCutoff()
    {
        return this.upperCutoff;
    }

    public void SetUpperCutoff(double value)
    {
        this.upperCutoff = value;
    }

    public int GetDirectionalSpread()
    {
        return this.directionalSpread;
    }

    public void SetDirectionalSpread(int value)
    {
        this.directionalSpread = value;
    }

    public int GetSpectrumType()
    {
        return this.spectrumType;
    }

    public void SetSpectrumType(int value)
    {
        this.spectrumType = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public double GetExtraParameter()
    {
        return this.extraParameter;
    }

    public void SetExtraParameter(double value)
    {
        this.extraParameter = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Locals are filled from the getters right before the call, so the values sent are
        // whatever the last setters stored.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // The parameter list matches the native signature position by position. Lower and upper
        // cutoff land in the hs2 and tp2 slots, and directional spread and spectrum type fill the
        // two direction ints. Reordering getters silently changes the inputs. OutputA and outputB
        // are ref locals, and their updates are dropped.
        return wave_torsethaugen_ea(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetLowerCutoff(), this.GetUpperCutoff(), this.GetDirectionalSpread(), this.GetSpectrumType(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model with five inputs (height, period, gamma, spread, mode count) sent to a single-direction
/// export.
/// </summary>
internal sealed class PiersonMoskowitzGPHsTpWave : WaveBase
{
    private double waveHeight;
    private double wavePeriod;
    private double gammaValue;
    private double spreadValue;
    /// <summary>
    /// Sent as MainPeakDirection1; defaults to 1.
    /// </summary>
    private int modeCount;
    /// <summary>
    /// Seeds the by-ref deltaTime argument.
    /// </summary>
    private double outputA;
    /// <summary>
    /// Seeds the by-ref numOfTimes argument; defaults to 2.
    /// </summary>
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_pm_gp_hstp", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_pm_gp_hstp(double hs1, double tp1, double delta, double deltaT, Int32 MainPeakDirection1, bool WaveHeightChanged, ref double deltaTime, bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    public PiersonMoskowitzGPHsTpWave()
        : base(WaveTypes.PiersonMoskowitzGPHsTp)
    {
        this.SetWaveHeight(0.0);
        this.SetWavePeriod(0.0);
        // Defaults 0.5 for gamma and 0.02 for spread; these become the delta and deltaT arguments
        // on an untouched instance.
        this.SetGammaValue(0.5);
        this.SetSpreadValue(0.02);
        this.SetModeCount(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetWaveHeight()
    {
        return this.waveHeight;
    }

    public void SetWaveHeight(double value)
    {
        this.waveHeight = value;
    }

    public double GetWavePeriod()
    {
        return this.wavePeriod;
    }

    public void SetWavePeriod(double value)
    {
        this.wavePeriod = value;
    }

    public double GetGammaValue()
    {
        return this.gammaValue;
    }

    public void SetGammaValue(double value)
    {
        this.gammaValue = value;
    }

    public double GetSpreadValue()
    {
        return this.spreadValue;
    }

    public void SetSpreadValue(double value)
    {
        this.spreadValue = value;
    }

    public int GetModeCount()
    {
        return this.modeCount;
    }

    public void SetModeCount(int value)
    {
        this.modeCount = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Both seeds come from the getters at call time; with no setters called, the export
        // receives 0.0 and 2.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // Gamma and spread fill the native delta and deltaT slots, and mode count fills the
        // direction slot. The positional order must match the native declaration.
        return wave_pm_gp_hstp(this.GetWaveHeight(), this.GetWavePeriod(), this.GetGammaValue(), this.GetSpreadValue(), this.GetModeCount(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model whose export takes two plain doubles, one flag, one by-ref double and two more doubles,
/// one of them with a fallback.
/// </summary>
internal sealed class StokesEAWWave : WaveBase
{
    private double significantHeight;
    private double peakPeriod;
    private double outputA;
    /// <summary>
    /// Sent in the mcserv_waterdepth slot; default 0.0.
    /// </summary>
    private double parameterA;
    /// <summary>
    /// Sent in the realWaveHeight slot, but only when it is not exactly 0.0; otherwise the peak
    /// period takes its place.
    /// </summary>
    private double parameterB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_stokesv_eaw", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_stokesv_eaw(double orderOfDev, double waveHeight, bool WaveHeightChanged,
        ref double realDepth, double mcserv_waterdepth, double realWaveHeight, Int32 waveIndex);

    #endregion

    /// <summary>
    /// Every field starts at 0.0, so by default the sixth native argument falls back to the peak
    /// period.
    /// </summary>
    public StokesEAWWave()
        : base(WaveTypes.StokesEAW)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetOutputA(0.0);
        this.SetParameterA(0.0);
        this.SetParameterB(0.0);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public double GetParameterA()
    {
        return this.parameterA;
    }

    public void SetParameterA(double value)
    {
        this.parameterA = value;
    }

    public double GetParameterB()
    {
        return this.parameterB;
    }

    public void SetParameterB(double value)
    {
        this.parameterB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // The sixth argument uses an exact == 0.0 test: with parameterB 0.0 and peak period 8.0
        // the export gets 8.0, with parameterB 3.2 it gets 3.2; -0.0 also counts as zero, while
        // 1e-12 or NaN is sent unchanged.
        double outputA = this.GetOutputA();

        // Argument order follows the native signature, not the field names. Significant height
        // goes into the first slot and peak period into the second. OutputA is passed by ref, so
        // the native side may write to the local copy. That copy is not stored back into the
        // field.
        return wave_stokesv_eaw(
            this.GetSignificantHeight(), this.GetPeakPeriod(), true, ref outputA,
            this.GetParameterA(),
            this.GetParameterB() == 0.0 ? this.GetPeakPeriod() : this.GetParameterB(), waveIndex);
    }
}

/// <summary>
/// Model with height, period, alpha, gamma and two mode ints, sent to a two-direction export.
/// </summary>
internal sealed class JonswapEAHsTzWave : WaveBase
{
    private double significantHeight;
    private double peakPeriod;
    private double alpha;
    private double gamma;
    /// <summary>
    /// Sent as MainPeakDirection1; defaults to 0.
    /// </summary>
    private int modeA;
    /// <summary>
    /// Sent as MainPeakDirection2; defaults to 1.
    /// </summary>
    private int modeB;
    private double outputA;
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_jons_ea_hstz", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_jons_ea_hstz(double hs1, double tz1, double delta, double deltaT, Int32 MainPeakDirection1, Int32 MainPeakDirection2, bool WaveHeightChanged, ref double deltaTime, bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    public JonswapEAHsTzWave()
        : base(WaveTypes.JonswapEAHsTz)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        // Default alpha 0.05 and gamma 0.5 are what reach the delta and deltaT slots unless set.
        this.SetAlpha(0.05);
        this.SetGamma(0.5);
        this.SetModeA(0);
        this.SetModeB(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetAlpha()
    {
        return this.alpha;
    }

    public void SetAlpha(double value)
    {
        this.alpha = value;
    }

    public double GetGamma()
    {
        return this.gamma;
    }

    public void SetGamma(double value)
    {
        this.gamma = value;
    }

    public int GetModeA()
    {
        return this.modeA;
    }

    public void SetModeA(int value)
    {
        this.modeA = value;
    }

    public int GetModeB()
    {
        return this.modeB;
    }

    public void SetModeB(int value)
    {
        this.modeB = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Seeds read at call time; an untouched instance passes 0.0 for deltaTime and 2 for
        // numOfTimes.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // Alpha and gamma land in the native delta and deltaT slots. ModeA and modeB are sent as
        // the two main peak directions.
        return wave_jons_ea_hstz(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetAlpha(), this.GetGamma(), this.GetModeA(), this.GetModeB(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model with height, period, six further doubles and one mode int, sent to the longest
/// single-direction export here.
/// </summary>
internal sealed class OchiHubbleGPWave : WaveBase
{
    /// <summary>
    /// Goes in the first slot, wave_height; the peak period that follows lands in the slot declared
    /// lambda_smax.
    /// </summary>
    private double significantHeight;
    private double peakPeriod;
    /// <summary>
    /// ParamA through paramD fill wave_period, gamma1, delta and deltaT in that order.
    /// </summary>
    private double paramA;
    private double paramB;
    private double paramC;
    private double paramD;
    /// <summary>
    /// ParamE and paramF fill lambda_swell and wave_power; defaults 0.5 and 0.02.
    /// </summary>
    private double paramE;
    private double paramF;
    /// <summary>
    /// Sent as MainPeakDirection1; defaults to 1.
    /// </summary>
    private int modeCount;
    private double outputA;
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_ochi_gp", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_ochi_gp(double wave_height, double lambda_smax, double wave_period, double gamma1,
        double delta, double deltaT, double lambda_swell, double wave_power, Int32 MainPeakDirection1,
        bool WaveHeightChanged, ref double deltaTime, bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    public OchiHubbleGPWave()
        : base(WaveTypes.OchiHubbleGP)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetParamA(0.0);
        this.SetParamB(0.0);
        this.SetParamC(0.0);
        this.SetParamD(0.0);
        this.SetParamE(0.5);
        this.SetParamF(0.02);
        this.SetModeCount(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetParamA()
    {
        return this.paramA;
    }

    public void SetParamA(double value)
    {
        this.paramA = value;
    }

    public double GetParamB()
    {
        return this.paramB;
    }

    public void SetParamB(double value)
    {
        this.paramB = value;
    }

    public double GetParamC()
    {
        return this.paramC;
    }

    public void SetParamC(double value)
    {
        this.paramC = value;
    }

    public double GetParamD()
    {
        return this.paramD;
    }

    public void SetParamD(double value)
    {
        this.paramD = value;
    }

    public double GetParamE()
    {
        return this.paramE;
    }

    public void SetParamE(double value)
    {
        this.paramE = value;
    }

    public double GetParamF()
    {
        return this.paramF;
    }

    public void SetParamF(double value)
    {
        this.paramF = value;
    }

    public int GetModeCount()
    {
        return this.modeCount;
    }

    public void SetModeCount(int value)
    {
        this.modeCount = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Both seeds copied from fields at call time; an untouched instance sends 0.0 and 2.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // Fourteen positional arguments: the six params follow height and period in order, and
        // mode count is the direction int. Any insertion shifts every later value into the wrong
        // native slot.
        return wave_ochi_gp(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetParamA(), this.GetParamB(), this.GetParamC(),
            this.GetParamD(), this.GetParamE(),
            this.GetParamF(), this.GetModeCount(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model with height, period, three further doubles and one mode int.
/// </summary>
internal sealed class JonswapGPHsTpGammaWave : WaveBase
{
    private double significantHeight;
    private double peakPeriod;
    /// <summary>
    /// Lands in the native gamma slot; default 0.0.
    /// </summary>
    private double alpha;
    /// <summary>
    /// Lands in the lambda_swell slot; default 0.5.
    /// </summary>
    private double gamma;
    /// <summary>
    /// Lands in the deltaT slot; default 0.02.
    /// </summary>
    private double spreadValue;
    /// <summary>
    /// Sent as MainPeakDirection1; defaults to 1.
    /// </summary>
    private int modeCount;
    private double outputA;
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_jons_gp_hstpgamma", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_jons_gp_hstpgamma(double hs, double tp, double gamma, double lambda_swell, double deltaT,
        Int32 MainPeakDirection1, bool WaveHeightChanged, ref double deltaTime, bool userWaveAmp, ref Int32 numOfTimes,
        Int32 waveIndex);

    #endregion

    public JonswapGPHsTpGammaWave()
        : base(WaveTypes.JonswapGPHsTpGamma)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetAlpha(0.0);
        this.SetGamma(0.5);
        this.SetSpreadValue(0.02);
        this.SetModeCount(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetAlpha()
    {
        return this.alpha;
    }

    public void SetAlpha(double value)
    {
        this.alpha = value;
    }

    public double GetGamma()
    {
        return this.gamma;
    }

    public void SetGamma(double value)
    {
        this.gamma = value;
    }

    public double GetSpreadValue()
    {
        return this.spreadValue;
    }

    public void SetSpreadValue(double value)
    {
        this.spreadValue = value;
    }

    public int GetModeCount()
    {
        return this.modeCount;
    }

    public void SetModeCount(int value)
    {
        this.modeCount = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        int outputB = this.GetOutputB();
        // Seeds taken from the fields now; later setter calls do not affect a call already made.
        double outputA = this.GetOutputA();

        // Five doubles, then mode count as the direction int. This matches the native hs, tp,
        // gamma, lambda_swell, deltaT order by position only.
        return wave_jons_gp_hstpgamma(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetAlpha(), this.GetGamma(), this.GetSpreadValue(),
            this.GetModeCount(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model with height, period, two bounds and two mode ints, sent to a two-direction export.
/// </summary>
internal sealed class PiersonMoskowitzEAHsTzWave : WaveBase
{
    private double significantHeight;
    private double peakPeriod;
    /// <summary>
    /// Sent in the delta slot; default 0.05.
    /// </summary>
    private double lowerBound;
    /// <summary>
    /// Sent in the deltaT slot; default 0.5.
    /// </summary>
    private double upperBound;
    /// <summary>
    /// Sent as MainPeakDirection1; default 0.
    /// </summary>
    private int directionalMode;
    /// <summary>
    /// Sent as MainPeakDirection2; default 1.
    /// </summary>
    private int spectrumMode;
    private double outputA;
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_pm_ea_hstz", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_pm_ea_hstz(double hs1, double tz1, double delta, double deltaT,
        Int32 MainPeakDirection1, Int32 MainPeakDirection2,
        bool WaveHeightChanged, ref double deltaTime, bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    public PiersonMoskowitzEAHsTzWave()
        : base(WaveTypes.PiersonMoskowitzEAHsTz)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetLowerBound(0.05);
        this.SetUpperBound(0.5);
        this.SetDirectionalMode(0);
        this.SetSpectrumMode(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetLowerBound()
    {
        return this.lowerBound;
    }

    public void SetLowerBound(double value)
    {
        this.lowerBound = value;
    }

    public double GetUpperBound()
    {
        return this.upperBound;
    }

    public void SetUpperBound(double value)
    {
        this.upperBound = value;
    }

    public int GetDirectionalMode()
    {
        return this.directionalMode;
    }

    public void SetDirectionalMode(int value)
    {
        this.directionalMode = value;
    }

    public int GetSpectrumMode()
    {
        return this.spectrumMode;
    }

    public void SetSpectrumMode(int value)
    {
        this.spectrumMode = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // OutputB seeds numOfTimes and outputA seeds deltaTime, 2 and 0.0 on an untouched
        // instance.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // The bounds go into the delta and deltaT slots, and the two modes into the direction
        // slots. The ref outputs are updated only on the locals.
        return wave_pm_ea_hstz(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetLowerBound(), this.GetUpperBound(), this.GetDirectionalMode(), this.GetSpectrumMode(), true, ref outputA, true, ref outputB, waveIndex);
    }
}

/// <summary>
/// Model with height, period, eight further doubles in total and two mode ints, sent to a
/// two-direction export.
/// </summary>
internal sealed class OchiHubbleEAWave : WaveBase
{
    /// <summary>
    /// Goes in the hs1 slot; the peak period after it fills the slot declared lambda_smax.
    /// </summary>
    private double significantHeight;
    private double peakPeriod;
    /// <summary>
    /// Alpha fills tz1 and gamma fills gamma1; both default to 0.0.
    /// </summary>
    private double alpha;
    private double gamma;
    /// <summary>
    /// ParamD and paramE fill delta and deltaT; paramF and paramG fill lambda_swell and wave_power.
    /// </summary>
    private double paramD;
    private double paramE;
    private double paramF;
    private double paramG;
    /// <summary>
    /// ModeA and modeB are the two direction ints, 0 and 1 by default.
    /// </summary>
    private int modeA;
    private int modeB;
    private double outputA;
    private int outputB;

    #region CCall

    [DllImport(dllName: "branelor_vw.dll", EntryPoint = "wave_ochi_ea", CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.I4)]
    private static extern Int32 wave_ochi_ea(double hs1, double lambda_smax, double tz1,
        double gamma1, double delta, double deltaT,
        double lambda_swell, double wave_power,
        Int32 MainPeakDirection1, Int32 MainPeakDirection2,
        bool WaveHeightChanged, ref double deltaTime,
        bool userWaveAmp, ref Int32 numOfTimes, Int32 waveIndex);

    #endregion

    public OchiHubbleEAWave()
        : base(WaveTypes.OchiHubbleEA)
    {
        this.SetSignificantHeight(0.0);
        this.SetPeakPeriod(0.0);
        this.SetAlpha(0.0);
        this.SetGamma(0.0);
        this.SetParamD(0.0);
        this.SetParamE(0.0);
        this.SetParamF(0.05);
        this.SetParamG(0.5);
        this.SetModeA(0);
        this.SetModeB(1);
        this.SetOutputA(0.0);
        this.SetOutputB(2);
    }

    public double GetSignificantHeight()
    {
        return this.significantHeight;
    }

    public void SetSignificantHeight(double value)
    {
        this.significantHeight = value;
    }

    public double GetPeakPeriod()
    {
        return this.peakPeriod;
    }

    public void SetPeakPeriod(double value)
    {
        this.peakPeriod = value;
    }

    public double GetAlpha()
    {
        return this.alpha;
    }

    public void SetAlpha(double value)
    {
        this.alpha = value;
    }

    public double GetGamma()
    {
        return this.gamma;
    }

    public void SetGamma(double value)
    {
        this.gamma = value;
    }

    public double GetParamD()
    {
        return this.paramD;
    }

    public void SetParamD(double value)
    {
        this.paramD = value;
    }

    public double GetParamE()
    {
        return this.paramE;
    }

    public void SetParamE(double value)
    {
        this.paramE = value;
    }

    public double GetParamF()
    {
        return this.paramF;
    }

    public void SetParamF(double value)
    {
        this.paramF = value;
    }

    public double GetParamG()
    {
        return this.paramG;
    }

    public void SetParamG(double value)
    {
        this.paramG = value;
    }

    public int GetModeA()
    {
        return this.modeA;
    }

    public void SetModeA(int value)
    {
        this.modeA = value;
    }

    public int GetModeB()
    {
        return this.modeB;
    }

    public void SetModeB(int value)
    {
        this.modeB = value;
    }

    public double GetOutputA()
    {
        return this.outputA;
    }

    public void SetOutputA(double value)
    {
        this.outputA = value;
    }

    public int GetOutputB()
    {
        return this.outputB;
    }

    public void SetOutputB(int value)
    {
        this.outputB = value;
    }

    public override Int32 MySendWaveDataToFortran(Int32 waveIndex)
    {
        // Seeds copied from fields before the call, 2 and 0.0 by default, and passed by ref in the
        // deltaTime and numOfTimes slots.
        int outputB = this.GetOutputB();
        double outputA = this.GetOutputA();

        // Eight doubles precede the two ints, and the order must follow the native declaration
        // exactly. ParamF and paramG default to 0.05 and 0.5.
        return wave_ochi_ea(this.GetSignificantHeight(), this.GetPeakPeriod(), this.GetAlpha(), this.GetGamma(), this.GetParamD(), this.GetParamE(),
            this.GetParamF(), this.GetParamG(), this.GetModeA(), this.GetModeB(),
            true, ref outputA, true, ref outputB, waveIndex);
    }
}

#endregion

/// <summary>
/// Computes a 32-bit FNV-1a hash over the characters of a string. Equal strings always give equal
/// hashes, but different strings may collide.
/// </summary>
internal sealed class StringHasher
{
    /// <summary>
    /// Static, with no instance state, so concurrent calls do not interfere; e.g. ComputeHash("a")
    /// XORs 97 into the basis and multiplies once, giving 0xE40C292C.
    /// </summary>
    internal static uint ComputeHash(string s)
    {
        // A null string hashes to 0 and skips the loop. An empty string returns the offset basis
        // 2166136261, so null and empty hash to different values.
        uint result = 0;
        if (s != null)
        {
            // 32-bit FNV offset basis. The hash starts from this value, not from zero, for any
            // non-null input.
            result = 2166136261;	//FNV offset basis
            // Char ^ uint promotes both to uint, so the XOR and the multiply by the int literal
            // stay in 32-bit unsigned arithmetic with no explicit cast.
            unchecked
            {
                // Each char is hashed as one 16-bit value, not as encoded bytes. Non-ASCII text
                // therefore hashes differently from a byte-wise FNV over UTF-8.
                for (int i = 0; i < s.Length; i++)
                {
                    // FNV-1a order: XOR the UTF-16 code unit in first, then multiply by the prime.
                    // Swapping the two steps gives FNV-1, which produces different hashes. The
                    // multiply wraps modulo 2^32 because of the unchecked block, so a long string
                    // never throws OverflowException.
                    result = (s[i] ^ result) * 16777619;	//FNV prime
                }
            }
        }
        // Null gives 0, but a zero result does not by itself show the input was null, since other
        // strings may also hash to 0.
        return result;
    }
}
