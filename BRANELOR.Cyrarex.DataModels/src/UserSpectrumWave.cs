/*
 * Holds the settings and frequency/power pairs of one WaveTypes.UserEA wave and declares three
 * entry points of the native library branelor_vw.dll. The constructor gives every field a default
 * through its setter. The Get/Set pairs and AddDataPair let callers change the fields afterwards.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;

using BRANELOR.Cyrarex.DataModels;

internal sealed class UserSpectrumWave : WaveBase
{
    #region P/Invoke Method(s)

    /// <summary>
    /// env_cumulative and cummul_counter are passed by reference, so the native side may write
    /// values back into them.
    /// </summary>
    [DllImport("branelor_vw.dll", EntryPoint = "wave_userspec_ea", CallingConvention = CallingConvention.StdCall)]
    private static extern int wave_userspec_ea([System.Runtime.InteropServices.In] double waveHs,
                                               [System.Runtime.InteropServices.In] int waveDir,
                                               [System.Runtime.InteropServices.In] int seed,
                                               [System.Runtime.InteropServices.In] bool useSeed,
                                               [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Out] ref double env_cumulative,
                                               [System.Runtime.InteropServices.In] bool useCumulative,
                                               ref int cummul_counter,
                                               [System.Runtime.InteropServices.In] int minCycleConstraint);

    [DllImport("branelor_vw.dll", EntryPoint = "user_spec_datapairs", CallingConvention = CallingConvention.StdCall)]
    private static extern int user_spec_datapairs([System.Runtime.InteropServices.In] int count,
                                                  [System.Runtime.InteropServices.In] int clear);

    [DllImport("branelor_vw.dll", EntryPoint = "userspec1", CallingConvention = CallingConvention.StdCall)]
    private static extern int userspec1([System.Runtime.InteropServices.In] double frequency,
                                        [System.Runtime.InteropServices.In] double power,
                                        [System.Runtime.InteropServices.In] int wdir,
                                        [System.Runtime.InteropServices.In] int set);

    #endregion

    /// <summary>
    /// Nothing ties pairCount to dataPairs: adding a pair leaves pairCount as it is, and setting
    /// pairCount neither adds nor removes pairs.
    /// </summary>
    double sampleInterval;
    int pairCount;
    int startIndex;
    double offset;
    int mode;
    List<Tuple<double, double>> dataPairs;

    /// <summary>
    /// Defaults: sample interval 0.05, pair count 0, start index 1, offset 0, mode 2, and an empty
    /// pair list.
    /// </summary>
    public UserSpectrumWave()
        : base(WaveTypes.UserEA)
    {
        SetSampleInterval(0.05);
        SetPairCount(0);
        SetStartIndex(1);
        SetOffset(0);
        SetMode(2);

        SetDataPairs(new List<Tuple<double, double>>());
    }

    public double GetSampleInterval()
    {
        return sampleInterval;
    }
    public void SetSampleInterval(double value)
    {
        sampleInterval = value;
    }
    public int GetPairCount()
    {
        return pairCount;
    }
    public void SetPairCount(int value)
    {
        pairCount = value;
    }
    public int GetStartIndex()
    {
        return startIndex;
    }
    public void SetStartIndex(int value)
    {
        startIndex = value;
    }
    public double GetOffset()
    {
        return offset;
    }
    public void SetOffset(double value)
    {
        offset = value;
    }
    public int GetMode()
    {
        return mode;
    }
    public void SetMode(int value)
    {
        mode = value;
    }
    /// <summary>
    /// Returns the list itself, not a copy, so a caller that adds to or clears it changes this
    /// wave's pairs.
    /// </summary>
    public List<Tuple<double, double>> GetDataPairs()
    {
        return dataPairs;
    }
    /// <summary>
    /// The given list is stored by reference; after passing null, AddDataPair throws
    /// NullReferenceException.
    /// </summary>
    public void SetDataPairs(List<Tuple<double, double>> value)
    {
        dataPairs = value;
    }

    /// <summary>
    /// Appends the pair at the end, with frequency as Item1 and power as Item2; duplicates and any
    /// ordering are accepted.
    /// </summary>
    public void AddDataPair(double frequency, double power)
    {
        GetDataPairs().Add(new Tuple<double, double>(frequency, power));
    }
}
