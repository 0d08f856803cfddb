/*
 * Wraps native wave routines from branelor_vw.dll in small parameter-holder classes, one per wave
 * model, each derived from WaveBase and tagged with its own WaveTypes value. Callers set
 * parameters through setters that store values unchecked into private fields, and getters read
 * them back. Where a class overrides MySendWaveDataToFortran, the override reads the fields
 * through the getters and copies the by-reference arguments into locals. It passes every boolean
 * flag as true, hands ind_wave through unchanged, and returns the native routine's integer result
 * directly. No state is shared between instances, and no call order is enforced beyond setting
 * parameters before sending them.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using BRANELOR.Cyrarex.DataModels;

//
//  Summary:
//      Object wrapper of wave_stokesv_fo rutine. 

sealed class StokesFOWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_stokesv_fo(double hsig, double tp, bool ifq, ref double data, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// m_hsig, m_tp and m_a0 are passed, in that order, as the hsig, tp and by-reference data
    /// arguments of wave_stokesv_fo.
    /// </summary>
    private double m_tp;
    private double m_a0;

    // Constructor
    public StokesFOWave() : base(WaveTypes.StokesFO)
    {
        // The fields already start at 0 as C# defaults, so these calls only make the zero starting
        // state explicit; a fresh object sends height 0, period 0 and data 0.
        SetHeight(0);
        SetPeriod(0);
        SetDepth(0);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    public double GetDepth() { return m_a0; }
    
    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetDepth(double val) { m_a0 = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // The depth is copied into a local because the native routine takes it by reference;
        // anything the routine writes back goes into dTemp and is discarded, so m_a0 keeps its
        // value after the call.
        double dTemp = GetDepth();
        // The ifq flag is always true here, and the native return code goes straight back to the
        // caller without being checked.
        return wave_stokesv_fo(GetHeight(), GetPeriod(), true, ref dTemp, ind_wave);
    }
    
}

//
//  Summary:
//      Object wrapper of wave_regular function.

sealed class RegularManyWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_regular(double hsig, double tp, bool ifd, ref double depth, bool ifc, ref double cf, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// All five fields keep the C# default of 0 unless a setter is called; only the period is set
    /// in the constructor.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_cf;
    private int m_numwaves;

    // Constructor
    public RegularManyWave() : base(WaveTypes.RegularMany)
    {
        // Height, depth, m_cf and m_numwaves are left at their default 0, so a fresh object holds
        // all zeros.
        SetPeriod(0);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    public double GetDepth() { return m_depth; }
    /// <summary>
    /// GetDirection returns m_cf, and SetDirection writes the same field.
    /// </summary>
    public double GetDirection() { return m_cf; } 
    /// <summary>
    /// GetIterations returns m_numwaves, and SetIterations writes it; the value is an int with no
    /// range check.
    /// </summary>
    public int GetIterations() { return m_numwaves; }

    /// <summary>
    /// The setters store values as given, so negative or zero heights and depths are accepted
    /// without complaint.
    /// </summary>
    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetDepth(double val) { m_depth = val; }
    public void SetDirection(double val) { m_cf = val; }
    public void SetIterations(int val) { m_numwaves = val; }

}

//
//  Summary:
//      Object wrapper of wave_jons_ea_hstp function.

sealed class JonswapEaHsTpWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_jons_ea_hstp(double hsig, double tp, double depth, double g2, int ispec_jonh, int ifilt, bool ifq, ref double data_jonh, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// Field order matches the native argument order: hsig, tp, depth, g2, ispec_jonh, ifilt, then
    /// the by-reference data_jonh and ind_user_rand values.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_g2;
    private int m_ispecjonh;
    private int m_jonhfilt;
    private double m_scalejonh;
    private int m_randphase;

    // Constructor
    public JonswapEaHsTpWave() : base(WaveTypes.JonswapEAHsTp)
    {
        SetHeight(0);
        SetPeriod(0);
        // The defaults put 0.05 in m_depth, 0.5 in m_g2, 0 in m_ispecjonh, 1 in m_jonhfilt, 0 in
        // m_scalejonh and 2 in m_randphase.
        SetShapeFactor(0.05);
        SetSteepness(0.5);
        SetIterations(0);
        SetMethod(1);
        SetTolerance(0);
        SetPrecision(2);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetShapeFactor returns m_depth, and MySendWaveDataToFortran passes this value in the depth
    /// argument position.
    /// </summary>
    public double GetShapeFactor() { return m_depth; }
    public double GetSteepness() { return m_g2; }
    /// <summary>
    /// GetIterations, GetMethod, GetTolerance and GetPrecision read m_ispecjonh, m_jonhfilt,
    /// m_scalejonh and m_randphase. These go to ispec_jonh, ifilt, data_jonh and ind_user_rand
    /// respectively.
    /// </summary>
    public int GetIterations() { return m_ispecjonh; }
    public int GetMethod() { return m_jonhfilt; }
    public double GetTolerance() { return m_scalejonh; }
    public int GetPrecision() { return m_randphase; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetShapeFactor(double val) { m_depth = val; }
    public void SetSteepness(double val) { m_g2 = val; }
    public void SetIterations(int val) { m_ispecjonh = val; }
    public void SetMethod(int val) { m_jonhfilt = val; }
    public void SetTolerance(double val) { m_scalejonh = val; }
    public void SetPrecision(int val) { m_randphase = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // The tolerance and precision are copied into locals because the native routine takes them
        // by reference; values it writes back stay in the locals and never reach the fields.
        double dDataJonh = GetTolerance();
        int iUserRand = GetPrecision();
        // For a freshly constructed object, this call is wave_jons_ea_hstp(0, 0, 0.05, 0.5, 0, 1,
        // true, 0, true, 2, ind_wave), and the result code is returned unchanged.
        return wave_jons_ea_hstp(GetHeight(), GetPeriod(), GetShapeFactor(), GetSteepness(), GetIterations(),
                                 GetMethod(), true, ref dDataJonh, true, ref iUserRand, ind_wave);
    }
}

//
//  Summary:
//      Object wrapper of wave_jons_ea_norm function.

sealed class JonswapEaNormalWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_jons_ea_norm(double hsig, double tp, double depth, double yjonalpha, double g2, int ispec_jonh, int ifilt, bool ifq, ref double data_jonh, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// These fields follow the EA HsTp layout, with m_alpha added; m_alpha is sent as yjonalpha
    /// between depth and g2.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_alpha;
    private double m_g2;
    private int m_ispecjonh;
    private int m_jonhfilt;
    private double m_scalejonh;
    private int m_randphase;

    // Constructor
    public JonswapEaNormalWave() : base(WaveTypes.JonswapEANormal)
    {
        SetHeight(0);
        SetPeriod(0);
        SetShapeFactor(0.05);
        // The Phillips coefficient defaults to 0.0081. The other defaults match JonswapEaHsTpWave:
        // 0.05 in m_depth, 0.5 in m_g2, 0 in m_ispecjonh, 1 in m_jonhfilt, 0 in m_scalejonh and 2
        // in m_randphase.
        SetPhillipsCoefficient(0.0081);
        SetSteepness(0.5);
        SetIterations(0);
        SetMethod(1);
        SetTolerance(0);
        SetPrecision(2);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetShapeFactor returns m_depth, which is passed in the depth slot of wave_jons_ea_norm.
    /// </summary>
    public double GetShapeFactor() { return m_depth; }
    public double GetPhillipsCoefficient() { return m_alpha; }
    public double GetSteepness() { return m_g2; }
    public int GetIterations() { return m_ispecjonh; }
    public int GetMethod() { return m_jonhfilt; }
    public double GetTolerance() { return m_scalejonh; }
    public int GetPrecision() { return m_randphase; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetShapeFactor(double val) { m_depth = val; }
    public void SetPhillipsCoefficient(double val) { m_alpha = val; }
    public void SetSteepness(double val) { m_g2 = val; }
    public void SetIterations(int val) { m_ispecjonh = val; }
    public void SetMethod(int val) { m_jonhfilt = val; }
    public void SetTolerance(double val) { m_scalejonh = val; }
    public void SetPrecision(int val) { m_randphase = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // Tolerance and precision go through locals because data_jonh and ind_user_rand are
        // by-reference parameters; native writes to them are dropped after the call.
        double dDataJonh = GetTolerance();
        int iUserRand = GetPrecision();
        // A fresh object sends (0, 0, 0.05, 0.0081, 0.5, 0, 1, true, 0, true, 2, ind_wave); the
        // integer the routine returns is passed back as is.
        return wave_jons_ea_norm(GetHeight(), GetPeriod(), GetShapeFactor(), GetPhillipsCoefficient(), GetSteepness(), GetIterations(),
                                 GetMethod(), true, ref dDataJonh, true, ref iUserRand, ind_wave);
    }
}

//
//  Summary:
//      Object wrapper of wave_userspec_gp function
sealed class UserSpectrumWave2 : WaveBase
{
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_userspec_gp(double depth, int wavefilt, bool enable_depth_filt, ref double data_jonh, bool enable_randphase_userspec, ref int randphase, int ind_wave);

    /// <summary>
    /// user_spec_datapairs takes a type code and a count of user wave inputs.
    /// </summary>
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int user_spec_datapairs(int itype, int num_user_waveinput);

    /// <summary>
    /// userspec1 receives the frequency and value arrays as double[] with the count n_user and a
    /// type code passed as separate arguments.
    /// </summary>
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int userspec1(double[] inptfq, double[] spectalue, int n_user, int itype);

    // Private Members
    private double m_waterdepth;
    /// <summary>
    /// m_waterdepth, m_wavefilt, m_scalejonh and m_randphase line up by name with the depth,
    /// wavefilt, data_jonh and randphase arguments of wave_userspec_gp.
    /// </summary>
    private int m_wavefilt;
    private double m_scalejonh;
    private int m_randphase;
    private List<Tuple<double, double>> m_userdata;

    // Constructor
    public UserSpectrumWave2() : base(WaveTypes.UserGP) 
    {
        // The defaults put 0.02 in m_waterdepth, 1 in m_wavefilt, 0 in m_scalejonh and 2 in
        // m_randphase.
        SetThreshold(0.02);
        SetMode(1);
        SetOffset(0);
        SetPrecision(2);
        // The list is created here so that AddDataPair works on a new object. If SetDataPairs
        // later stores null, AddDataPair will throw a NullReferenceException.
        m_userdata = new List<Tuple<double, double>>();
    }
    
    // Public Interface
    public double GetThreshold() { return m_waterdepth; }
    public int GetMode() { return m_wavefilt; }
    public double GetOffset() { return m_scalejonh; }
    public int GetPrecision() { return m_randphase; }
    /// <summary>
    /// The stored list itself is returned, not a copy, so changes a caller makes to it change this
    /// object's data pairs.
    /// </summary>
    public List<Tuple<double, double>> GetDataPairs() { return m_userdata; }

    public void SetThreshold(double val) { m_waterdepth = val; }
    public void SetMode(int val) { m_wavefilt = val; }
    public void SetOffset(double val) { m_scalejonh = val; }
    public void SetPrecision(int val) { m_randphase = val; }
    /// <summary>
    /// Only the reference is stored, so later edits by the caller to the passed list are visible
    /// through GetDataPairs and AddDataPair.
    /// </summary>
    public void SetDataPairs(List<Tuple<double, double>> val) { m_userdata = val; }

    public void AddDataPair(double freq, double amp) 
    {
        // Each pair is appended at the end. Pairs are neither sorted nor checked, so duplicate
        // frequencies and any order are kept as added.
        GetDataPairs().Add(new Tuple<double, double>(freq, amp));
    }
}



//
//  Summary:
//      Object wrapper of wave_deanstream_eaw routine.

sealed class DeanStreamEawWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_deanstream_eaw(double hsig, double tp, bool ifq, ref double depth, bool depth_limit, ref double fac_shorestab, bool ifq3, ref int nwav1, bool ifq4, ref int nwav2, bool ifq5, ref int dirinc, double freqdiscr, double sfreq, int ind_wave);

    // Private members
    private double m_hsig;
    /// <summary>
    /// The fields feed wave_deanstream_eaw in the order hsig, tp, depth, fac_shorestab, nwav1,
    /// nwav2, dirinc, freqdiscr (m_wavinc) and sfreq (derived from m_surfelev).
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_facshorestab;
    private int m_nwav1;
    private int m_nwav2;
    private int m_dirinc;
    private double m_wavinc;
    private double m_surfelev;


    // Constructor
    public DeanStreamEawWave() : base(WaveTypes.DeanStreamEAW)
    {
        // The defaults leave height, period, depth, direction, spreading and cutoff at 0. They set
        // m_nwav1 to 15, m_nwav2 to 100 and m_dirinc to 5.
        SetHeight(0);
        SetPeriod(0);
        SetDepth(0);
        SetDirection(0);
        SetDirectionalBins(15);
        SetSamples(100);
        SetHarmonics(5);
        SetSpreading(0);
        SetCutoff(0);  
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    public double GetDepth() { return m_depth; }
    /// <summary>
    /// GetDirection returns m_facshorestab, which is sent as the by-reference fac_shorestab
    /// argument.
    /// </summary>
    public double GetDirection() { return m_facshorestab; }
    /// <summary>
    /// GetDirectionalBins, GetSamples and GetHarmonics read m_nwav1, m_nwav2 and m_dirinc. These
    /// become nwav1, nwav2 and dirinc.
    /// </summary>
    public int GetDirectionalBins() { return m_nwav1; }
    public int GetSamples() { return m_nwav2; }
    public int GetHarmonics() { return m_dirinc; }
    /// <summary>
    /// GetSpreading returns m_wavinc, sent as freqdiscr; GetCutoff returns m_surfelev, which is the
    /// source of sfreq.
    /// </summary>
    public double GetSpreading() { return m_wavinc; }
    public double GetCutoff() { return m_surfelev; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetDepth(double val) { m_depth = val; }
    public void SetDirection(double val) { m_facshorestab = val; }
    public void SetDirectionalBins(int val) { m_nwav1 = val; }
    public void SetSamples(int val) { m_nwav2 = val; }
    public void SetHarmonics(int val) { m_dirinc = val; }
    public void SetSpreading(double val) { m_wavinc = val; }
    public void SetCutoff(double val) { m_surfelev = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // Every value passed by reference is staged in a local, so whatever the native routine
        // writes into these variables is discarded and the fields stay unchanged.
        double dDepth, dFacShorestab, dSurfaceElevation;
        int iMaxFreq, iMaxDirection, iDirinc;
        dDepth = GetDepth();
        dFacShorestab = GetDirection();
        // The local names iMaxFreq and iMaxDirection hold the directional-bin and sample counts,
        // which go to nwav1 and nwav2.
        iMaxFreq = GetDirectionalBins(); 
        iMaxDirection = GetSamples(); 
        iDirinc = GetHarmonics(); 
        // A cutoff of exactly 0 falls back to the period. For example, cutoff 0 with period 8
        // sends sfreq 8, and cutoff 3 sends 3. A fresh object has cutoff 0, so it sends its
        // period.
        dSurfaceElevation = GetCutoff() == 0 ? GetPeriod() : GetCutoff(); 
        // All five flags are true. The spreading value is passed by value as freqdiscr and the
        // chosen dSurfaceElevation as sfreq, and the return code goes back unchanged.
        return wave_deanstream_eaw(GetHeight(), GetPeriod(), true, ref dDepth, true, ref dFacShorestab, true, ref iMaxFreq,
                                   true, ref iMaxDirection, true, ref iDirinc, GetSpreading(), dSurfaceElevation, ind_wave);
    }
}

//
//  Summary:
//      Object wrapper of wave_torsethaugen_gp function.

sealed class TorsethaugenGpWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_torsethaugen_gp(double hsig, double tp, double depth, double g3, int ispector, bool ifq1, ref double data_tor, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// m_hsig through m_randphase line up with the hsig, tp, depth, g3, ispector, data_tor and
    /// ind_user_rand arguments of wave_torsethaugen_gp.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_g3;
    private int m_ispector;
    private double m_scaletor;
    private int m_randphase;
    private double m_fp;

    // Constructor
    public TorsethaugenGpWave() : base(WaveTypes.TorsethaugenGP)
    {
        // The defaults put 0.5 in m_depth, 0.02 in m_g3, 1 in m_ispector, 0 in m_scaletor, 2 in
        // m_randphase and 6.6 in m_fp; height and period start at 0.
        SetHeight(0);
        SetPeriod(0);
        SetSteepness(0.5);
        SetThreshold(0.02);
        SetMode(1);
        SetOffset(0);       
        SetPrecision(2);        
        SetTolerance(6.6);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetSteepness returns m_depth, sent in the depth slot; GetThreshold returns m_g3, sent as g3;
    /// GetMode returns m_ispector.
    /// </summary>
    public double GetSteepness() { return m_depth; }
    public double GetThreshold() { return m_g3; }
    public int GetMode() { return m_ispector; }
    public double GetOffset() { return m_scaletor; }
    public int GetPrecision() { return m_randphase; }
    public double GetTolerance() { return m_fp; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetSteepness(double val) { m_depth = val; }
    public void SetThreshold(double val) { m_g3 = val; }
    public void SetMode(int val) { m_ispector = val; }
    public void SetOffset(double val) { m_scaletor = val; }
    public void SetPrecision(int val) { m_randphase = val; }
    public void SetTolerance(double val) { m_fp = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // The offset and precision are copied into locals because data_tor and ind_user_rand are
        // by-reference parameters; native writes to them do not reach the fields.
        double dDataTor = GetOffset();
        int iUserRand = GetPrecision();
        // A fresh object sends (0, 0, 0.5, 0.02, 1, true, 0, true, 2, ind_wave), and the integer
        // result is returned directly.
        return wave_torsethaugen_gp(GetHeight(), GetPeriod(), GetSteepness(), GetThreshold(), GetMode(),
                                    true, ref dDataTor, true, ref iUserRand, ind_wave);
    }
}

//
//  Summary:
//      Object wrapper of wave_jons_gp_norm function.

sealed class JonswapGpNormalWave : WaveBase 
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    extern static int wave_jons_gp_norm(double hsig, double tp, double depth, double yjonalpha, double g2, int ispec_jonh, bool ifq, ref double data_jonh, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// The fields map to hsig, tp, depth, yjonalpha, g2, ispec_jonh, data_jonh and ind_user_rand.
    /// Unlike the EA variants, there is no filter field.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_alpha;
    private double m_g2;
    private int m_ispecjonh;
    private double m_scalejonh;
    private int m_randphase;

    // Constructor
    public JonswapGpNormalWave() : base(WaveTypes.JonswapGPNormal)
    {
        // The defaults put 0.02 in m_depth, 0.0081 in m_alpha, 0.5 in m_g2, 1 in m_ispecjonh, 0 in
        // m_scalejonh and 2 in m_randphase.
        SetHeight(0);
        SetPeriod(0);
        SetThreshold(0.02);
        SetPhillipsCoefficient(0.0081);
        SetSteepness(0.5);            
        SetMode(1);
        SetOffset(0);
        SetPrecision(2);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetThreshold returns m_depth, so the threshold value travels in the depth argument of
    /// wave_jons_gp_norm.
    /// </summary>
    public double GetThreshold() { return m_depth; }
    public double GetPhillipsCoefficient() { return m_alpha; }
    public double GetSteepness() { return m_g2; }
    public int GetMode() { return m_ispecjonh; }
    public double GetOffset() { return m_scalejonh; }
    public int GetPrecision() { return m_randphase; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetThreshold(double val) { m_depth = val; }
    public void SetPhillipsCoefficient(double val) { m_alpha = val; }
    public void SetSteepness(double val) { m_g2 = val; }
    public void SetMode(int val) { m_ispecjonh = val; }
    public void SetOffset(double val) { m_scalejonh = val; }
    public void SetPrecision(int val) { m_randphase = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
       // The offset and precision are staged in locals for the by-reference data_jonh and
       // ind_user_rand, so native write-backs are dropped.
       double dDataJonh = GetOffset();
       int iUserRand = GetPrecision();
       // A fresh object sends (0, 0, 0.02, 0.0081, 0.5, 1, true, 0, true, 2, ind_wave) and returns
       // the native result unchanged.
       return wave_jons_gp_norm(GetHeight(), GetPeriod(), GetThreshold(), GetPhillipsCoefficient(), GetSteepness(), GetMode(), 
                                true, ref dDataJonh, true, ref iUserRand, ind_wave);
    }
}

//
//  Summary:
//      Object wrapper of wave_jons_gp_hstp function.

sealed class JonswapGpHsTpWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_jons_gp_hstp(double hsig, double tp, double depth, double g2, int ispec_jonh, bool ifq, ref double data_jonh, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// The fields map to hsig, tp, depth, g2, ispec_jonh, data_jonh and ind_user_rand of
    /// wave_jons_gp_hstp.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_g2;
    private int m_ispecjonh;
    private double m_scalejonh;
    private int m_randphase;

    // Constructor
    public JonswapGpHsTpWave() : base(WaveTypes.JonswapGPHsTp)
    {
        // The defaults put 0.5 in m_depth, 0.02 in m_g2, 1 in m_ispecjonh, 0 in m_scalejonh and 2
        // in m_randphase.
        SetHeight(0);
        SetPeriod(0);
        SetSteepness(0.5);     
        SetThreshold(0.02);
        SetMode(1);            
        SetOffset(0);
        SetPrecision(2);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetSteepness returns m_depth, sent as depth, and GetThreshold returns m_g2, sent as g2. This
    /// is the reverse of the GP normal wrapper, where the threshold goes in depth.
    /// </summary>
    public double GetSteepness() { return m_depth; }
    public double GetThreshold() { return m_g2; }
    public int GetMode() { return m_ispecjonh; }
    public double GetOffset() { return m_scalejonh; }
    public int GetPrecision() { return m_randphase; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetSteepness(double val) { m_depth = val; }
    public void SetThreshold(double val) { m_g2 = val; }
    public void SetMode(int val) { m_ispecjonh = val; }
    public void SetOffset(double val) { m_scalejonh = val; }
    public void SetPrecision(int val) { m_randphase = val; }
    
    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // Locals hold the by-reference offset and precision; values the routine writes back into
        // them are not copied to the fields.
        double dDataJonh = GetOffset();
        int iUserRand = GetPrecision();
        // A fresh object sends (0, 0, 0.5, 0.02, 1, true, 0, true, 2, ind_wave).
        return wave_jons_gp_hstp(GetHeight(), GetPeriod(), GetSteepness(), GetThreshold(), GetMode(),
                                 true, ref dDataJonh, true, ref iUserRand, ind_wave);
    }

}
    

//
//  Summary:
//      Object wrapper of the wave_pm_gp_hstz function.

sealed class PiersonMoskowitzGpHsTzWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_pm_gp_hstz(double hsig, double tp, double depth, double g3, int ispector, bool ifq, ref double data_tor, bool ifrand, ref int ind_user_rand, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// The fields map to hsig, tp, depth, g3, ispector, data_tor and ind_user_rand of
    /// wave_pm_gp_hstz; the stored period goes into the tp argument.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_g3;
    private int m_ispector;
    private double m_datator_scale;
    private int m_randphase;

    // Constructor
    public PiersonMoskowitzGpHsTzWave() : base(WaveTypes.PiersonMoskowitzGPHsTz)
    {
        // The defaults put 0.5 in m_depth, 0.02 in m_g3, 1 in m_ispector, 0 in m_datator_scale and
        // 2 in m_randphase.
        SetHeight(0);
        SetPeriod(0);
        SetSteepness(0.5);    
        SetThreshold(0.02);
        SetMode(1);            
        SetOffset(0);
        SetPrecision(2);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetSteepness returns m_depth, sent in the depth position, and GetThreshold returns m_g3,
    /// sent as g3.
    /// </summary>
    public double GetSteepness() { return m_depth; }
    public double GetThreshold() { return m_g3; }
    public int GetMode() { return m_ispector; }
    public double GetOffset() { return m_datator_scale; }
    public int GetPrecision() { return m_randphase; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetSteepness(double val) { m_depth = val; }
    public void SetThreshold(double val) { m_g3 = val; }
    public void SetMode(int val) { m_ispector = val; }
    public void SetOffset(double val) { m_datator_scale = val; }
    public void SetPrecision(int val) { m_randphase = val; }
   
    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // The offset and precision are copied to locals for the by-reference data_tor and
        // ind_user_rand parameters.
        double dDataJonh = GetOffset();
        int iUserRand = GetPrecision();
        // A fresh object sends (0, 0, 0.5, 0.02, 1, true, 0, true, 2, ind_wave) and returns the
        // native code directly.
        return wave_pm_gp_hstz(GetHeight(), GetPeriod(), GetSteepness(), GetThreshold(), GetMode(), true, ref dDataJonh, true, ref iUserRand, ind_wave);
    }
    
}

//
//  Summary:
//      Object wrapper of wave_deanstream_spoh routine.

sealed class DeanStreamSpohWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_deanstream_spoh(double hsig, double tp, bool ifq, ref double depth, bool depth_limit, ref double fac_shorestab, bool ifq3, ref int nwav1, bool ifq4, ref int nwav2,
                                           bool ifq5, ref int dirinc, int ind_wave);
    
    // Private Members
    private double m_hsig;
    /// <summary>
    /// The fields map to hsig, tp, depth, fac_shorestab, nwav1, nwav2 and dirinc of
    /// wave_deanstream_spoh.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_facshorestab;
    private int m_nwav1;
    private int m_nwav2;
    private int m_dirinc;

    // Constructor
    public DeanStreamSpohWave() : base(WaveTypes.DeanStreamSPOH)
    {
        // Height and period are not set here and keep their default 0. Spreading (m_depth) and
        // cutoff (m_facshorestab) are set to 0, and the counts to 15, 100 and 5.
        SetSpreading(0);      
        SetCutoff(0);      
        SetDirectionalBins(15);              
        SetSamples(100);  
        SetHarmonics(5);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetSpreading returns m_depth, sent as depth, and GetCutoff returns m_facshorestab, sent as
    /// fac_shorestab.
    /// </summary>
    public double GetSpreading() { return m_depth; }
    public double GetCutoff() { return m_facshorestab; }
    public int GetDirectionalBins() { return m_nwav1; }
    public int GetSamples() { return m_nwav2; }
    public int GetHarmonics() { return m_dirinc; }
    
    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetSpreading(double val) { m_depth = val; }
    public void SetCutoff(double val) { m_facshorestab = val; }
    public void SetDirectionalBins(int val) { m_nwav1 = val; }
    public void SetSamples(int val) { m_nwav2 = val; }
    public void SetHarmonics(int val) { m_dirinc = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave) {
        // Every by-reference argument is staged in a local, so values the routine writes back are
        // discarded.
        double dDepth, dFacShorestab;
        int iMaxFreq, iMaxDirection, iDirinc;
        dDepth = GetSpreading();
        dFacShorestab = GetCutoff();
        iMaxFreq = GetDirectionalBins(); 
        iMaxDirection = GetSamples(); 
        iDirinc = GetHarmonics(); 
        // A fresh object sends (0, 0, true, 0, true, 0, true, 15, true, 100, true, 5, ind_wave).
        return wave_deanstream_spoh(GetHeight(), GetPeriod(), true, ref dDepth, true, ref dFacShorestab, true, ref iMaxFreq,
                                    true, ref iMaxDirection, true, ref iDirinc, ind_wave);
    }
}
    

//
//  Summary:
//      Object wrapper of wave_regular function.
sealed class RegularOneWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_regular(double hsig, double tp, bool ifd, ref double depth, bool ifc, ref double cf, int ind_wave);

    // Private Members
    private double m_amp;
    /// <summary>
    /// GetHeight, GetPeriod and GetDepth read m_amp, m_wl and m_cf respectively.
    /// </summary>
    private double m_wl;
    private double m_cf;

    // Constructor
    public RegularOneWave() : base(WaveTypes.RegularOne)
    {
        // All three fields are set to 0 explicitly, matching their C# defaults.
        SetHeight(0);
        SetPeriod(0);
        SetDepth(0);
    }

    // Public Interface
    public double GetHeight() { return m_amp; }
    public double GetPeriod() { return m_wl; }
    public double GetDepth() { return m_cf; }

    public void SetHeight(double val) { m_amp = val; }
    public void SetPeriod(double val) { m_wl = val; }
    public void SetDepth(double val) { m_cf = val; }

}

//
//  Summary:
//      Object wrapper of wave_deanstream_mo routine.

sealed class DeanStreamMoWave : WaveBase
{
    // DLL Import Declaration
    [DllImport("branelor_vw.dll", CallingConvention = CallingConvention.StdCall)]
    static extern int wave_deanstream_mo(double hsig, double tp, bool ifq, ref double depth, bool depth_limit, ref double fac_shorestab, bool ifq3, ref int nwav1, bool ifq4, ref int nwav2,
                                         bool ifq5, ref int dirinc, int ind_wave);

    // Private Members
    private double m_hsig;
    /// <summary>
    /// The fields map to hsig, tp, depth, fac_shorestab, nwav1, nwav2 and dirinc of
    /// wave_deanstream_mo.
    /// </summary>
    private double m_tp;
    private double m_depth;
    private double m_facshorestab;
    private int m_nwav1;
    private int m_nwav2;
    private int m_dirinc;

    // Constructor
    public DeanStreamMoWave() : base(WaveTypes.DeanStreamMO)
    {
        // The period is not set and stays at its default 0. The other defaults are 0 for height,
        // spreading and cutoff, and 15, 100 and 5 for the counts.
        SetHeight(0);
        SetSpreading(0);
        SetCutoff(0);
        SetDirectionalBins(15);
        SetSamples(100);
        SetHarmonics(5);
    }

    // Public Interface
    public double GetHeight() { return m_hsig; }
    public double GetPeriod() { return m_tp; }
    /// <summary>
    /// GetSpreading returns m_depth, passed as depth, and GetCutoff returns m_facshorestab, passed
    /// as fac_shorestab.
    /// </summary>
    public double GetSpreading() { return m_depth; }
    public double GetCutoff() { return m_facshorestab; }
    public int GetDirectionalBins() { return m_nwav1; }
    public int GetSamples() { return m_nwav2; }
    public int GetHarmonics() { return m_dirinc; }

    public void SetHeight(double val) { m_hsig = val; }
    public void SetPeriod(double val) { m_tp = val; }
    public void SetSpreading(double val) { m_depth = val; }
    public void SetCutoff(double val) { m_facshorestab = val; }
    public void SetDirectionalBins(int val) { m_nwav1 = val; }
    public void SetSamples(int val) { m_nwav2 = val; }
    public void SetHarmonics(int val) { m_dirinc = val; }

    // Check Wave Method
    public override int MySendWaveDataToFortran(int ind_wave)
    {
        // The by-reference arguments are copied into locals, so native write-backs do not change
        // the stored fields.
        double dDepth = GetSpreading();
        double dFacShorestab = GetCutoff();
        int iMaxFreq = GetDirectionalBins();
        int iMaxDirection = GetSamples();
        int iDirinc = GetHarmonics();
        // A fresh object sends (0, 0, true, 0, true, 0, true, 15, true, 100, true, 5, ind_wave),
        // and the return code passes back unchanged.
        return wave_deanstream_mo(GetHeight(), GetPeriod(), true, ref dDepth, true, ref dFacShorestab, true, ref iMaxFreq,
                                  true, ref iMaxDirection, true, ref iDirinc, ind_wave);
    }
    
}
