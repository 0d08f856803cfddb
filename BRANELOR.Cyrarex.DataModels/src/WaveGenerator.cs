/*
 * Collects wave definitions from parsed keyword input and hands them to a native solver library.
 * ReadSettings copies general options into nullable fields and a float buffer. Each Read…Waves
 * method walks the matched keyword lines in document order. A leading entry starts a new wave
 * object, and the entries after it are routed to that object until the next leading entry; each
 * finished batch is appended to one shared wave list. SubmitData must run after the readers: it
 * calls gen_wave_data, allocate_wave_arrays and gen_num_seas in that order, then sends each wave
 * with a 1-based index, stopping at the first nonzero status.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
#endregion

/// <summary>
/// The model regarding to wave.
/// </summary>
internal sealed class WaveGenerator : KeywordInfoBase
{
    /// <summary>
    /// Set only from a GWH1_LSH entry that evaluates as an int. Null means no such value was read.
    /// MWHmin turns null into 0, and SubmitData passes HasValue to the native call as a separate
    /// flag, so the native side can tell a missing value from a real 0.
    /// </summary>
    private int? mywMWHmin;
    /// <summary>
    /// Filled from a GWH1_H entry only when that entry evaluates as a float. While it is null, the
    /// MWH getter reports 0.
    /// </summary>
    private double? mywMWH;
    /// <summary>
    /// The three option flags stay null until ReadSettings meets their entry. After that they hold
    /// true or false, never null again, because the comparison always yields a bool. Their getters
    /// read null as false.
    /// </summary>
    private bool? mywOBWT;
    private bool? mywOCD;
    private bool? mywDWF;
    /// <summary>
    /// Raw evaluated text of the GWH1_SYM entry, stored without any parsing. A later GWH1_SYM entry
    /// in any ReadSettings call replaces it.
    /// </summary>
    private string MystrWaveSyntax;
    /// <summary>
    /// Floats that ReadSettings collects from GWH2_WL_IW2 entries seen after a GWH1_WL entry.
    /// Values are only appended, so repeated ReadSettings calls accumulate into the same list.
    /// </summary>
    private List<float> mywAllocateWaveBuffer;      // Allocation buffer
    /// <summary>
    /// The one list that every Read…Waves method appends to. Its order is the order of leading
    /// entries across all reader calls, and that order fixes the 1-based index each wave gets in
    /// SubmitData.
    /// </summary>
    private List<WaveBase> myrlstWaveDataCollection;// Collection of wave data

    /// <summary>
    ///  Generates the wave data in the solver library.
    /// </summary>
    /// <param name="InputIndex">number of waves</param>
    /// <param name="HasMWH">bool to signify if the value exists</param>
    /// <param name="OutputIntWaveBuffer">value passed to and returned by the solver</param>
    [DllImport("branelor_vw.dll", EntryPoint = "gen_wave_data", CallingConvention = CallingConvention.StdCall)]
    protected static extern int GenWaveData(int InputIndex, bool HasMWH, ref int OutputIntWaveBuffer);

    /// <summary>
    ///  Passes the number of seas to the solver library.
    /// </summary>
    /// <param name="WaveCount">Number of waves</param>
    [DllImport("branelor_vw.dll", EntryPoint = "gen_num_seas", CallingConvention = CallingConvention.StdCall)]
    protected static extern int GenNumSeas(int WaveCount);

    /// <summary>
    ///  Allocates the wave arrays in the solver library.
    /// </summary>
    [DllImport("branelor_vw.dll", EntryPoint = "allocate_wave_arrays", CallingConvention = CallingConvention.StdCall)]
    protected static extern int AllocateWaveArrays();

    /// <summary>
    ///  Queries the wave count from the solver library.
    /// </summary>
    [DllImport("branelor_vw.dll", EntryPoint = "wave_count", CallingConvention = CallingConvention.StdCall)]
    protected static extern int WaveCount();

    /// <summary>
    /// The constructor.
    /// </summary>
    public WaveGenerator()
    {
        // Every nullable setting starts as null, so each getter falls back to 0 or false until
        // ReadSettings actually reads the matching entry.
        mywMWHmin = null;
        WaveSyntax = null;
        mywMWH = null;
        mywOBWT = null;
        mywOCD = null;
        mywDWF = null;
        // The wave list is created here, so GetWaves, GetWaveCount, IsInitialized and the AddRange
        // at the end of each reader work on a fresh object. SetWaves stores the reference it is
        // given.
        SetWaves(new List<WaveBase>());
        // The buffer must exist before ReadSettings runs, because the GWH2_WL_IW2 case calls Add
        // on it without checking for null.
        AllocateWaveBuffer = new List<float>();
    }

    /// <summary>
    /// Integer form of the GWH1_LSH setting. SubmitData copies it into the by-ref argument of
    /// GenWaveData.
    /// </summary>
    private int MWHmin
    {
        get
        {
            // Both the null branch and GetValueOrDefault give 0 when no value was read. A stored 0
            // and a missing entry therefore look the same through this property, and only
            // mywMWHmin.HasValue tells them apart.
            if (mywMWHmin == null)
                return 0;
            return mywMWHmin.GetValueOrDefault();
        }
    }

    /// <summary>
    /// Plain pass-through to MystrWaveSyntax. The constructor sets it to null through this setter,
    /// and ReadSettings writes it the same way.
    /// </summary>
    private string WaveSyntax
    {
        get { return MystrWaveSyntax; }
        set { MystrWaveSyntax = value; }
    }

    /// <summary>
    /// Numeric form of the GWH1_H setting. A missing value reads as 0, just as in MWHmin.
    /// </summary>
    private double MWH
    {
        get
        {
            if (mywMWH == null)
                return 0;
            return mywMWH.GetValueOrDefault();
        }
    }

    /// <summary>
    /// Reads the stored flag, with null meaning false. An unread entry and an entry whose text did
    /// not match the Yes constant both give false here.
    /// </summary>
    private bool OBWT
    {
        get
        {
            if (mywOBWT == null)
                return false;
            // The explicit cast is only reached once the null test above has returned, so it
            // always has a value to unwrap.
            return (bool)mywOBWT;
        }
    }

    private bool OCD
    {
        get
        {
            // The same null-to-false rule as OBWT, applied to the mywOCD flag set in ReadSettings.
            if (mywOCD == null)
                return false;
            return (bool)mywOCD;
        }
    }

    private bool DWF
    {
        get
        {
            // The same null-to-false rule again, for the mywDWF flag.
            if (mywDWF == null)
                return false;
            return (bool)mywDWF;
        }
    }

    /// <summary>
    /// Becomes true once ReadSettings has added at least one float after a GWH1_WL entry. Nothing
    /// in the shown code removes items, so it never turns false again.
    /// </summary>
    private bool HasAllocateWaveBuffer
    {
        get { return AllocateWaveBuffer.Count > 0; }
    }

    /// <summary>
    /// Number of waves.
    /// </summary>
    public int GetWaveCount()
    {
        // Reads the current size of the shared list on every call. SubmitData calls it several
        // times, and each call sees any change made to the list in between.
        return GetWaves().Count;
    }

    /// <summary>
    /// Property wrapper around mywAllocateWaveBuffer. The constructor assigns it once; ReadSettings
    /// only adds to the list it already holds.
    /// </summary>
    private List<float> AllocateWaveBuffer
    {
        get { return mywAllocateWaveBuffer; }
        set { mywAllocateWaveBuffer = value; }

    }

    /// <summary>
    /// The collection of the wave data.
    /// </summary>
    public List<WaveBase> GetWaves()
    {
        // Returns the live list itself. A caller that adds or removes items changes exactly what
        // IsInitialized reports and what SubmitData sends.
        return myrlstWaveDataCollection;
    }

    private void SetWaves(List<WaveBase> waves)
    {
        // Replaces the reference outright, so any wave held in the previous list is no longer
        // reachable through GetWaves.
        myrlstWaveDataCollection = waves;
    }

    /// <summary>
    /// Determines whether the data has been initialized.
    /// </summary>
    public override bool IsInitialized
    {
        // Only the wave list counts. Settings read by ReadSettings, or a filled float buffer,
        // leave this false until some reader has added a wave. Example: ReadSettings with every
        // option but no wave reader gives false; one ReadSineWaves call that adds one wave gives
        // true.
        get { return GetWaveCount() > 0; }
    }

    /// <summary>
    /// Reads the general wave settings.
    /// </summary>
    public void ReadSettings(KeywordStorage Parser)
    {
        // The entries are visited line by line, then entry by entry, so a setting that appears
        // twice ends with the value of the later entry, as long as that entry passes its own
        // evaluation check.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        // A local flag that starts false on every call. GWH2_WL_IW2 values are collected only
        // after a GWH1_WL entry has appeared earlier in the same call; a GWH1_WL seen in an
        // earlier call does not carry over.
        bool isZupWLSpecified = false;

        // Document order matters here. The GWH1_WL gate below depends on which entries came first,
        // so the traversal has to stay strictly sequential.
        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];

                // Dispatches on the entry's syntax name. Any name not listed falls to the default
                // case and leaves all state as it was.
                switch (entryData.EntrySyntax.Name)
                {
                    case CommonKeywordsEntryName.GWH1_LSH:
                        // When the entry does not evaluate as an int, the earlier mywMWHmin is
                        // kept. That may be a value from an earlier entry or an earlier call, or
                        // null.
                        if (entryData.EvaluatedValueAsInt.HasValue)
                        {
                            mywMWHmin = entryData.EvaluatedValueAsInt;
                        }
                        break;
                    case CommonKeywordsEntryName.GWH1_SYM:
                        // Stored without a null or format check. A second GWH1_SYM entry simply
                        // replaces the first.
                        WaveSyntax = entryData.EvaluatedValue;
                        break;
                    case CommonKeywordsEntryName.GWH1_H:
                        // Like GWH1_LSH, the stored value is replaced only when the entry
                        // evaluates as a float; otherwise the previous value stays.
                        if (entryData.EvaluatedValueAsFloat.HasValue)
                        {
                            mywMWH = entryData.EvaluatedValueAsFloat;
                        }
                        break;
                    case CommonKeywordsEntryName.GWH1_WL_Yes:
                        // OrdinalIgnoreCase means any casing of the Yes constant gives true and
                        // every other text gives false. Equals is called on EvaluatedValue itself,
                        // so that value must not be null for this entry.
                        mywOBWT = entryData.EvaluatedValue.Equals(KeywordEntryValue.GWH1_ZeroUpcrossingWaveLengthOption_Yes, 
                                                                  StringComparison.OrdinalIgnoreCase);
                        break;
                    case CommonKeywordsEntryName.GWH1_CDWK_No:
                        // True only when the entry text matches the current-dependent-kinematics
                        // Yes constant, ignoring case; any other text stores false. The entry's
                        // text must be non-null, as above.
                        mywOCD = entryData.EvaluatedValue.Equals(KeywordEntryValue.GWH1_CurrentDependentWaveKinematics_Yes, 
                                                                 StringComparison.OrdinalIgnoreCase);
                        break;
                    case CommonKeywordsEntryName.GWH1_DWF_No:
                        // True only when the text matches the deep-water-formulation Yes constant,
                        // ignoring case; anything else stores false.
                        mywDWF = entryData.EvaluatedValue.Equals(KeywordEntryValue.GWH1_DeepWaterFormulation_Yes, 
                                                                 StringComparison.OrdinalIgnoreCase);
                        break;
                    case CommonKeywordsEntryName.GWH1_WL:
                        // Opens the gate for the GWH2_WL_IW2 entries that follow. Nothing in this
                        // loop closes it again, so it stays open for the rest of this call.
                        isZupWLSpecified = true;
                        break;
                    case CommonKeywordsEntryName.GWH2_WL_IW2:
                        // Example: GWH2_WL_IW2=1.5, then GWH1_WL, then GWH2_WL_IW2=2.5 and
                        // GWH2_WL_IW2=3.0 adds only 2.5 and 3.0 to the buffer. The 1.5 arrived
                        // before the gate opened, and a value that does not evaluate as a float is
                        // skipped.
                        if (isZupWLSpecified && entryData.EvaluatedValueAsFloat.HasValue)
                        {
                            // Appended to whatever the buffer already holds. Values from earlier
                            // ReadSettings calls stay in front.
                            AllocateWaveBuffer.Add(entryData.EvaluatedValueAsFloat.Value);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reads the regular wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadSineWaves(KeywordStorage Parser)
    {
        // Every wave reader follows the same pattern: one pass over the matched lines, building a
        // local batch, then a single append to the shared list.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        // The batch stays local until the loop ends. If anything throws partway through, none of
        // this call's waves reach the shared collection.
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // At most one of these three trackers is non-null at any time: the one whose leading entry
        // came last. Detail entries go only to that wave. Before the first leading entry all three
        // are null, so detail entries there are dropped.
        RegularWave waveRegular = null;
        RegularOneWave waveRegularOne = null;
        RegularManyWave waveRegularMany = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                // The name is read once per entry. It is then compared with the string that
                // StringResources.LookupString returns for each code, in turn, until one matches.
                // These == comparisons are ordinal and case-sensitive.
                string entryName = entryData.EntrySyntax.Name;

                if (entryName == StringResources.LookupString(1233765554))
                {
                    // A leading entry always creates a fresh wave, even if the previous wave of
                    // the same kind received no details. Example: two such entries in a row give
                    // two RegularWave objects.
                    waveRegular = new RegularWave();
                    waveRegularOne = null;
                    // Clearing the other trackers makes detail codes that belong to the other two
                    // kinds go nowhere until their own leading entry appears again.
                    waveRegularMany = null;

                    // The wave joins the batch before its first value is checked. A leading entry
                    // whose value does not evaluate as a float still produces a wave, carrying
                    // whatever defaults RegularWave has.
                    newWaveDataList.Add(waveRegular);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegular.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233765505))
                {
                    // The detail is applied only while a RegularWave is current. Example: leading
                    // RegularWave, leading RegularOneWave, then this code's entry with 8.0 — the
                    // 8.0 is dropped, not given to the earlier RegularWave.
                    if (waveRegular != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegular.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233765533))
                {
                    if (waveRegular != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Same routing rule: this value goes to the newest RegularWave, or is
                        // ignored when another kind is current.
                        waveRegular.SetFirstOutput(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766248))
                {
                    if (waveRegular != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // A repeated entry of this code for the same wave calls the setter again,
                        // so the later value is the one the wave ends up with, as far as this
                        // method is concerned.
                        waveRegular.SetSecondOutput(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766267))
                {
                    // Switches the current target to a new RegularOneWave. Any RegularWave built
                    // before stays in the batch with the values it already has.
                    waveRegular = null;
                    waveRegularOne = new RegularOneWave();
                    waveRegularMany = null;

                    // The batch keeps the order of leading entries across all three kinds. For
                    // example, Regular, One, Regular gives three waves in exactly that order.
                    newWaveDataList.Add(waveRegularOne);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularOne.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766224))
                {
                    // Accepted only while the current wave is a RegularOneWave; otherwise the
                    // entry is silently skipped.
                    if (waveRegularOne != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularOne.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766198))
                {
                    if (waveRegularOne != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Depth follows the same rule as period: the current RegularOneWave gets
                        // it, and with no current RegularOneWave it is dropped.
                        waveRegularOne.SetDepth(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766159))
                {
                    // Starts a RegularManyWave and detaches the other two kinds, so their detail
                    // codes are ignored from here on.
                    waveRegular = null;
                    waveRegularOne = null;
                    waveRegularMany = new RegularManyWave();

                    // Added first and filled afterwards, like the other two kinds, so a wave with
                    // no valid details still counts toward GetWaveCount.
                    newWaveDataList.Add(waveRegularMany);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularMany.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766375))
                {
                    // Period for the current RegularManyWave only.
                    if (waveRegularMany != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularMany.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766399))
                {
                    if (waveRegularMany != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularMany.SetDepth(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766357))
                {
                    // Direction is a float field that only the RegularManyWave branch sets in this
                    // reader.
                    if (waveRegularMany != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveRegularMany.SetDirection(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766315))
                {
                    // Iterations use the int evaluation. An entry that does not evaluate as an int
                    // leaves the wave's iteration setting untouched.
                    if (waveRegularMany != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveRegularMany.SetIterations(entryData.EvaluatedValueAsInt.Value);
                    }
                }
            }
        }

        // Appends after any waves already held. Calling this method twice on the same input adds
        // every wave twice.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the Stokes wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadChirpWaves(KeywordStorage Parser)
    {
        // Same structure as ReadSineWaves, over three Stokes kinds, each with its own leading code
        // and detail codes.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // At most one of the three Stokes trackers is non-null at a time. Detail codes that arrive
        // before any leading entry are discarded.
        StokesEAWWave waveStokesEaw = null;
        StokesFOWave waveStokesFo = null;
        StokesSpohWave waveStokesSpoh = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // This leading code starts a StokesEAWWave and stops routing to the other two
                // kinds.
                if (entryName == StringResources.LookupString(1233766272))
                {
                    waveStokesEaw = new StokesEAWWave();
                    waveStokesFo = null;
                    waveStokesSpoh = null;

                    // The wave goes into the batch whether or not the height evaluates, so the
                    // wave count reflects leading entries, not complete definitions.
                    newWaveDataList.Add(waveStokesEaw);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesEaw.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766296))
                {
                    // Peak period reaches only the newest StokesEAWWave. Once a StokesFOWave or
                    // StokesSpohWave leading entry has appeared, this code is ignored until the
                    // next StokesEAWWave.
                    if (waveStokesEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesEaw.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766012))
                {
                    if (waveStokesEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // OutputA is taken from the float evaluation; an int-looking entry is
                        // still accepted as long as it evaluates as a float.
                        waveStokesEaw.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233765971))
                {
                    if (waveStokesEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // ParameterA and ParameterB follow the same routing rule and are set
                        // independently, so either one can be missing from the final wave.
                        waveStokesEaw.SetParameterA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233765941))
                {
                    if (waveStokesEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesEaw.SetParameterB(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233765906))
                {
                    // Switches routing to a new StokesFOWave. The StokesEAWWave before it keeps
                    // the fields it already has.
                    waveStokesEaw = null;
                    waveStokesFo = new StokesFOWave();
                    waveStokesSpoh = null;

                    // The position in the batch equals the order of this leading entry among all
                    // Stokes leading entries in the input.
                    newWaveDataList.Add(waveStokesFo);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesFo.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766113))
                {
                    // Period for the current StokesFOWave only; the entry is dropped if none is
                    // current.
                    if (waveStokesFo != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesFo.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766136))
                {
                    if (waveStokesFo != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Depth is set the same way as period: on the current StokesFOWave, or not
                        // at all.
                        waveStokesFo.SetDepth(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766098))
                {
                    // The third Stokes kind. Its setters are named differently (SetWaveHeight,
                    // SetWavePeriod), but the routing is identical.
                    waveStokesEaw = null;
                    waveStokesFo = null;
                    waveStokesSpoh = new StokesSpohWave();

                    // Added before its height is checked, so a leading entry without a usable
                    // value still yields a StokesSpohWave.
                    newWaveDataList.Add(waveStokesSpoh);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveStokesSpoh.SetWaveHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766058))
                {
                    if (waveStokesSpoh != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Wave period reaches only the current StokesSpohWave.
                        waveStokesSpoh.SetWavePeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233766030))
                {
                    if (waveStokesSpoh != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Tolerance is read as a float and applied to the current StokesSpohWave
                        // when one exists.
                        waveStokesSpoh.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
            }
        }

        // Appends this call's Stokes waves after all earlier waves, of any kind, in the shared
        // collection.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the stream function wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadGustWaves(KeywordStorage Parser)
    {
        // Same reader pattern over three stream-function kinds, each with a larger set of int and
        // float detail codes.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Only the tracker set by the most recent leading entry receives details. The other two
        // stay null until their own leading entry appears.
        DeanStreamMoWave waveDeanMo = null;
        DeanStreamEawWave waveDeanEaw = null;
        DeanStreamSpohWave waveDeanSpoh = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for DeanStreamMoWave. Its value, when it evaluates as a float,
                // becomes the wave height.
                if (entryName == StringResources.LookupString(1233770853))
                {
                    waveDeanMo = new DeanStreamMoWave();
                    waveDeanEaw = null;
                    waveDeanSpoh = null;

                    // Added first, so DeanStreamMoWave appears in the batch even if none of its
                    // detail codes follow.
                    newWaveDataList.Add(waveDeanMo);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanMo.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770878))
                {
                    // Period for the current DeanStreamMoWave; ignored after a different kind's
                    // leading entry.
                    if (waveDeanMo != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanMo.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770827))
                {
                    if (waveDeanMo != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Spreading and cutoff are floats, while directional bins, samples and
                        // harmonics below use the int evaluation. An entry must evaluate in the
                        // form its branch checks, or it is skipped.
                        waveDeanMo.SetSpreading(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770791))
                {
                    if (waveDeanMo != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanMo.SetCutoff(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770802))
                {
                    if (waveDeanMo != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // The int check means an entry that only evaluates as a float does not set
                        // the bin count, and the wave keeps its previous or default count.
                        waveDeanMo.SetDirectionalBins(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770766))
                {
                    if (waveDeanMo != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveDeanMo.SetSamples(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770982))
                {
                    if (waveDeanMo != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Harmonics is the last DeanStreamMoWave detail in this chain. Which
                        // branch an entry takes depends only on its name, not on where it appears
                        // among the other details.
                        waveDeanMo.SetHarmonics(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770985))
                {
                    // Starts a DeanStreamEawWave. From here on, DeanStreamMoWave detail codes no
                    // longer reach any wave.
                    waveDeanMo = null;
                    waveDeanEaw = new DeanStreamEawWave();
                    waveDeanSpoh = null;

                    // Kept in input order with the other stream-function waves in this batch.
                    newWaveDataList.Add(waveDeanEaw);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanEaw.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770948))
                {
                    // Period for the current DeanStreamEawWave.
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanEaw.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770963))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanEaw.SetDepth(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770913))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Direction exists only in the DeanStreamEawWave branch of this reader and
                        // is taken from the float evaluation.
                        waveDeanEaw.SetDirection(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770942))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Int evaluation is required; an entry that does not evaluate as an int
                        // leaves the bin count unset.
                        waveDeanEaw.SetDirectionalBins(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770892))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveDeanEaw.SetSamples(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770598))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveDeanEaw.SetHarmonics(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770603))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Spreading for this kind is matched after the int fields in the chain,
                        // but the input may give it in any position relative to them.
                        waveDeanEaw.SetSpreading(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770567))
                {
                    if (waveDeanEaw != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanEaw.SetCutoff(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770580))
                {
                    // Starts a DeanStreamSpohWave and detaches the other two kinds.
                    waveDeanMo = null;
                    waveDeanEaw = null;
                    waveDeanSpoh = new DeanStreamSpohWave();

                    // Added before its height is read, so the wave exists even when that value
                    // does not evaluate.
                    newWaveDataList.Add(waveDeanSpoh);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanSpoh.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770529))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Period reaches only the current DeanStreamSpohWave.
                        waveDeanSpoh.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770554))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanSpoh.SetSpreading(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770518))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveDeanSpoh.SetCutoff(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770725))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Directional bins again use the int evaluation, applied to the current
                        // DeanStreamSpohWave.
                        waveDeanSpoh.SetDirectionalBins(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770737))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveDeanSpoh.SetSamples(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770697))
                {
                    if (waveDeanSpoh != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Harmonics for DeanStreamSpohWave; dropped when no wave of this kind is
                        // current.
                        waveDeanSpoh.SetHarmonics(entryData.EvaluatedValueAsInt.Value);
                    }
                }
            }
        }

        // This call's stream-function waves are appended in one step, after everything already in
        // the collection.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the Pierson-Moskowitz wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadBlendWaves(KeywordStorage Parser)
    {
        // Same reader pattern over four Pierson-Moskowitz kinds.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Four trackers with at most one non-null at a time. Every leading branch below resets the
        // other three, so details never reach an earlier wave.
        PiersonMoskowitzEAHsTzWave wavePmEaHsTz = null;
        PiersonMoskowitzWave wavePm = null;
        PiersonMoskowitzGpHsTzWave wavePmGpHsTz = null;
        PiersonMoskowitzGPHsTpWave wavePmGpHsTp = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for PiersonMoskowitzEAHsTzWave. Its value, when it evaluates as a
                // float, sets the significant height.
                if (entryName == StringResources.LookupString(1233770712))
                {
                    wavePmEaHsTz = new PiersonMoskowitzEAHsTzWave();
                    wavePm = null;
                    wavePmGpHsTz = null;
                    wavePmGpHsTp = null;

                    // Joins the batch before its first value is checked, like every other leading
                    // branch here.
                    newWaveDataList.Add(wavePmEaHsTz);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmEaHsTz.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770679))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Peak period for the current PiersonMoskowitzEAHsTzWave only.
                        wavePmEaHsTz.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770626))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // The lower and upper bounds are separate entries, each set on its own, so
                        // a wave can end up with only one of them.
                        wavePmEaHsTz.SetLowerBound(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770649))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmEaHsTz.SetUpperBound(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771388))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // The directional and spectrum modes use the int evaluation; non-int
                        // entries are skipped.
                        wavePmEaHsTz.SetDirectionalMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771345))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        wavePmEaHsTz.SetSpectrumMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771318))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // OutputA uses the float evaluation, while OutputB below uses the int
                        // evaluation, even though their names are parallel.
                        wavePmEaHsTz.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771274))
                {
                    if (wavePmEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        wavePmEaHsTz.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771500))
                {
                    // Starts a PiersonMoskowitzWave and stops routing to the other three kinds.
                    wavePmEaHsTz = null;
                    wavePm = new PiersonMoskowitzWave();
                    wavePmGpHsTz = null;
                    wavePmGpHsTp = null;

                    // Kept in input order among this batch's waves.
                    newWaveDataList.Add(wavePm);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePm.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771515))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePm.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771478))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Damping ratio goes only to the current PiersonMoskowitzWave.
                        wavePm.SetDampingRatio(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771437))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePm.SetSpectralWidth(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771392))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Segments and subdivisions are int settings; an entry that does not
                        // evaluate as an int leaves them unchanged.
                        wavePm.SetSegments(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771109))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        wavePm.SetSubdivisions(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771130))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Tolerance is read as a float for the current PiersonMoskowitzWave.
                        wavePm.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771102))
                {
                    if (wavePm != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Flags use the int evaluation and are passed to the wave's setter as one
                        // number.
                        wavePm.SetFlags(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771056))
                {
                    // Starts a PiersonMoskowitzGpHsTzWave, whose setters are named SetHeight and
                    // SetPeriod rather than the significant/peak forms.
                    wavePmEaHsTz = null;
                    wavePm = null;
                    wavePmGpHsTz = new PiersonMoskowitzGpHsTzWave();
                    wavePmGpHsTp = null;

                    // Added before its height is checked.
                    newWaveDataList.Add(wavePmGpHsTz);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTz.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771009))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTz.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771038))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Steepness and threshold are floats applied to the current
                        // PiersonMoskowitzGpHsTzWave.
                        wavePmGpHsTz.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771255))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTz.SetThreshold(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771214))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode and precision use the int evaluation; offset in between uses the
                        // float evaluation.
                        wavePmGpHsTz.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771225))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTz.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771199))
                {
                    if (wavePmGpHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        wavePmGpHsTz.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771155))
                {
                    // Starts the fourth kind, PiersonMoskowitzGPHsTpWave, and clears the other
                    // three trackers.
                    wavePmEaHsTz = null;
                    wavePm = null;
                    wavePmGpHsTz = null;
                    wavePmGpHsTp = new PiersonMoskowitzGPHsTpWave();

                    // Kept in input order with the rest of the batch.
                    newWaveDataList.Add(wavePmGpHsTp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTp.SetWaveHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771872))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTp.SetWavePeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771889))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Gamma and spread values go only to the current
                        // PiersonMoskowitzGPHsTpWave.
                        wavePmGpHsTp.SetGammaValue(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771862))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTp.SetSpreadValue(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771809))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode count needs the int evaluation; other entries are skipped.
                        wavePmGpHsTp.SetModeCount(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771832))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        wavePmGpHsTp.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771806))
                {
                    if (wavePmGpHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // OutputB is int-valued here, matching the other Pierson-Moskowitz kind
                        // that has it.
                        wavePmGpHsTp.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
            }
        }

        // This call's Pierson-Moskowitz waves are appended after every wave already collected.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the JONSWAP wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadWindowWaves(KeywordStorage Parser)
    {
        // Same reader pattern over eight JONSWAP kinds, each with its own leading code.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Eight trackers with at most one non-null at a time. Each leading branch sets its own
        // tracker and clears the other seven, so a detail code only ever reaches the newest wave
        // of its kind.
        JonswapEaNormalWave waveJsEaNormal = null;
        JonswapGpNormalWave waveJsGpNormal = null;
        JonswapEAHsTzWave waveJsEaHsTz = null;
        JonswapGpWave waveJsGp = null;
        JonswapEaHsTpWave waveJsEaHsTp = null;
        JonswapGpHsTpWave waveJsGpHsTp = null;
        JonswapGammaWave waveJsGamma = null;
        JonswapGPHsTpGammaWave waveJsGpHsTpGamma = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for JonswapEaNormalWave. Its value, when it evaluates as a float,
                // sets the height.
                if (entryName == StringResources.LookupString(1233772018))
                {
                    // New wave; the seven assignments below make sure no older JONSWAP wave keeps
                    // receiving details.
                    waveJsEaNormal = new JonswapEaNormalWave();
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Added before its height is checked, so the wave counts even without a usable
                    // value.
                    newWaveDataList.Add(waveJsEaNormal);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaNormal.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771977))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Phillips coefficient for the current JonswapEaNormalWave only.
                        waveJsEaNormal.SetPhillipsCoefficient(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771944))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaNormal.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771917))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaNormal.SetShapeFactor(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771630))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaNormal.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771587))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Iterations and method are int settings; precision further down is int as
                        // well, while tolerance is a float.
                        waveJsEaNormal.SetIterations(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771554))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsEaNormal.SetMethod(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771577))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaNormal.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771547))
                {
                    if (waveJsEaNormal != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsEaNormal.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771771))
                {
                    // Starts a JonswapGpNormalWave, which has its own set of detail codes,
                    // separate from JonswapEaNormalWave.
                    waveJsEaNormal = null;
                    waveJsGpNormal = new JonswapGpNormalWave();
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Kept in input order among this batch's JONSWAP waves.
                    newWaveDataList.Add(waveJsGpNormal);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpNormal.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771728))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpNormal.SetPhillipsCoefficient(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771701))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpNormal.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233771656))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpNormal.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772399))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Threshold applies to the current JonswapGpNormalWave only.
                        waveJsGpNormal.SetThreshold(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772356))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGpNormal.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772381))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpNormal.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772337))
                {
                    if (waveJsGpNormal != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGpNormal.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772307))
                {
                    // Starts a JonswapEAHsTzWave; its value sets the significant height rather
                    // than a plain height.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = new JonswapEAHsTzWave();
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Added before its value is checked, like every leading branch here.
                    newWaveDataList.Add(waveJsEaHsTz);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTz.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772526))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTz.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772541))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Alpha and gamma are float fields set independently on the current
                        // JonswapEAHsTzWave.
                        waveJsEaHsTz.SetAlpha(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772496))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTz.SetGamma(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772471))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // ModeA and ModeB use the int evaluation; non-int entries leave them
                        // unset.
                        waveJsEaHsTz.SetModeA(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772424))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsEaHsTz.SetModeB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772129))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTz.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772101))
                {
                    if (waveJsEaHsTz != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // OutputB is int-valued, while OutputA just above is float-valued.
                        waveJsEaHsTz.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772071))
                {
                    // Starts a JonswapGpWave and clears every other JONSWAP tracker.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = new JonswapGpWave();
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Kept in input order in this batch.
                    newWaveDataList.Add(waveJsGp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGp.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772084))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGp.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772037))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGp.SetGamma(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772058))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Sigma goes only to the current JonswapGpWave.
                        waveJsGp.SetSigma(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772277))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Segments and flags use the int evaluation; tolerance between them is a
                        // float.
                        waveJsGp.SetSegments(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772236))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGp.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772194))
                {
                    if (waveJsGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGp.SetFlags(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772166))
                {
                    // Starts a JonswapEaHsTpWave, whose detail codes mirror JonswapEaNormalWave's
                    // but are matched as separate names.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = new JonswapEaHsTpWave();
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Added before its height is checked.
                    newWaveDataList.Add(waveJsEaHsTp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTp.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233772181))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTp.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768800))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTp.SetShapeFactor(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768775))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTp.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768794))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Iterations need the int evaluation for the current JonswapEaHsTpWave.
                        waveJsEaHsTp.SetIterations(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768767))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsEaHsTp.SetMethod(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768724))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsEaHsTp.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768936))
                {
                    if (waveJsEaHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsEaHsTp.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768906))
                {
                    // Starts a JonswapGpHsTpWave and detaches the other seven kinds.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = new JonswapGpHsTpWave();
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = null;

                    // Kept in input order in this batch.
                    newWaveDataList.Add(waveJsGpHsTp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTp.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768923))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTp.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768872))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTp.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768833))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTp.SetThreshold(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768856))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode uses the int evaluation; an entry that only evaluates as a float is
                        // ignored.
                        waveJsGpHsTp.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768563))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTp.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768521))
                {
                    if (waveJsGpHsTp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGpHsTp.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768493))
                {
                    // Starts a JonswapGammaWave, the only JONSWAP kind in this reader with low and
                    // high gamma, phase and seed fields.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = new JonswapGammaWave();
                    waveJsGpHsTpGamma = null;

                    // Added before its significant height is checked.
                    newWaveDataList.Add(waveJsGamma);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGamma.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768453))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGamma.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768477))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Direction is a float applied to the current JonswapGammaWave.
                        waveJsGamma.SetDirection(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768701))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Low and high gamma come from separate entries, so either one can be
                        // missing from the finished wave.
                        waveJsGamma.SetGammaLow(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768669))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGamma.SetGammaHigh(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768637))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Spread type and spread count are int settings.
                        waveJsGamma.SetSpreadType(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768603))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGamma.SetSpreadCount(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769341))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGamma.SetPhase(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769306))
                {
                    if (waveJsGamma != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // The seed is taken from the int evaluation and passed as is.
                        waveJsGamma.SetSeed(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769273))
                {
                    // Starts the last JONSWAP kind, JonswapGPHsTpGammaWave, and clears all seven
                    // other trackers.
                    waveJsEaNormal = null;
                    waveJsGpNormal = null;
                    waveJsEaHsTz = null;
                    waveJsGp = null;
                    waveJsEaHsTp = null;
                    waveJsGpHsTp = null;
                    waveJsGamma = null;
                    waveJsGpHsTpGamma = new JonswapGPHsTpGammaWave();

                    // Kept in input order among this batch's waves.
                    newWaveDataList.Add(waveJsGpHsTpGamma);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTpGamma.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769235))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTpGamma.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769453))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTpGamma.SetAlpha(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769423))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTpGamma.SetGamma(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769377))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Spread value is a float; mode count below is an int.
                        waveJsGpHsTpGamma.SetSpreadValue(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769349))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveJsGpHsTpGamma.SetModeCount(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769369))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveJsGpHsTpGamma.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769080))
                {
                    if (waveJsGpHsTpGamma != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // OutputB uses the int evaluation for the current JonswapGPHsTpGammaWave.
                        waveJsGpHsTpGamma.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
            }
        }

        // All JONSWAP waves from this call are appended in one step, after the existing
        // collection.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the Ochi-Hubble wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadTriangleWaves(KeywordStorage Parser)
    {
        // Same reader pattern over two Ochi-Hubble kinds.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Two trackers with at most one non-null at a time. Each leading branch sets one and
        // clears the other.
        OchiHubbleEAWave waveOchiEa = null;
        OchiHubbleGPWave waveOchiGp = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for OchiHubbleEAWave. Its float value sets the significant height.
                if (entryName == StringResources.LookupString(1233769049))
                {
                    waveOchiEa = new OchiHubbleEAWave();
                    waveOchiGp = null;

                    // Added before that value is checked, so the wave exists even without a usable
                    // height.
                    newWaveDataList.Add(waveOchiEa);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769015))
                {
                    // Peak period for the current OchiHubbleEAWave only.
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768965))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetAlpha(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233768991))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetGamma(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769197))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // ParamD through ParamG are separate float entries, each set on its own;
                        // any of them can be absent from the finished wave.
                        waveOchiEa.SetParamD(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769211))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetParamE(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769173))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetParamF(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769130))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetParamG(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769091))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // ModeA and ModeB use the int evaluation.
                        waveOchiEa.SetModeA(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769830))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveOchiEa.SetModeB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769841))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiEa.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769815))
                {
                    if (waveOchiEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveOchiEa.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769771))
                {
                    // Starts an OchiHubbleGPWave; OchiHubbleEAWave detail codes are dropped from
                    // here until that kind's next leading entry.
                    waveOchiEa = null;
                    waveOchiGp = new OchiHubbleGPWave();

                    // Kept in input order in this batch.
                    newWaveDataList.Add(waveOchiGp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769787))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769739))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // ParamA through ParamF go only to the current OchiHubbleGPWave. They use
                        // different codes from the EA kind's parameters even where the setter
                        // names match.
                        waveOchiGp.SetParamA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769959))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetParamB(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769975))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetParamC(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769927))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetParamD(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769939))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetParamE(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769898))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetParamF(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769863))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode count needs the int evaluation.
                        waveOchiGp.SetModeCount(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769872))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveOchiGp.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769576))
                {
                    if (waveOchiGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveOchiGp.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
            }
        }

        // This call's Ochi-Hubble waves are appended after all waves already collected.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the Torsethaugen wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadBeatWaves(KeywordStorage Parser)
    {
        // Same reader pattern over two Torsethaugen kinds.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Two trackers with at most one non-null at a time.
        TorsethaugenEAWave waveTorsEa = null;
        TorsethaugenGpWave waveTorsGp = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for TorsethaugenEAWave. Its float value sets the significant
                // height.
                if (entryName == StringResources.LookupString(1233769550))
                {
                    waveTorsEa = new TorsethaugenEAWave();
                    waveTorsGp = null;

                    // Added before its value is checked.
                    newWaveDataList.Add(waveTorsEa);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsEa.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769562))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsEa.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769514))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // The lower and upper cutoffs are separate float entries, each optional.
                        waveTorsEa.SetLowerCutoff(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769531))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsEa.SetUpperCutoff(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769483))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Directional spread is read with the int evaluation, unlike the float
                        // spreading fields in the other readers.
                        waveTorsEa.SetDirectionalSpread(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769701))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Spectrum type is an int setting on the current TorsethaugenEAWave.
                        waveTorsEa.SetSpectrumType(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769724))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsEa.SetOutputA(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769686))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveTorsEa.SetOutputB(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769634))
                {
                    if (waveTorsEa != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // The extra parameter is a float, and only TorsethaugenEAWave takes it.
                        waveTorsEa.SetExtraParameter(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769649))
                {
                    // Starts a TorsethaugenGpWave and detaches the EA kind.
                    waveTorsEa = null;
                    waveTorsGp = new TorsethaugenGpWave();

                    // Kept in input order in this batch.
                    newWaveDataList.Add(waveTorsGp);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsGp.SetHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769613))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsGp.SetPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233769629))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsGp.SetSteepness(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770349))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsGp.SetThreshold(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770362))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode and precision use the int evaluation; offset between them is a
                        // float.
                        waveTorsGp.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770312))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveTorsGp.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770274))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveTorsGp.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770302))
                {
                    if (waveTorsGp != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Tolerance is a float for the current TorsethaugenGpWave.
                        waveTorsGp.SetTolerance(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
            }
        }

        // This call's Torsethaugen waves are appended after the existing collection.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the user spectrum wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadScaleWaves(KeywordStorage Parser)
    {
        // Same reader pattern over two user-spectrum kinds. It also pairs consecutive X and Y
        // entries into data points.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        UserSpectrumWave waveUser = null;
        UserSpectrumWave2 waveUser2 = null;
        // Holds an X value until the next Y entry arrives. It belongs to no wave, so switching
        // waves between an X and its Y does not clear it.
        double? pendingX = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Leading code for UserSpectrumWave. Its float value sets the sample interval.
                if (entryName == StringResources.LookupString(1233770253))
                {
                    waveUser = new UserSpectrumWave();
                    waveUser2 = null;

                    // Added before its value is checked.
                    newWaveDataList.Add(waveUser);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser.SetSampleInterval(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770466))
                {
                    if (waveUser != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Pair count and start index are int settings that are only stored here.
                        // This method does not compare them against the number of data pairs
                        // actually added.
                        waveUser.SetPairCount(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770489))
                {
                    if (waveUser != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveUser.SetStartIndex(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770448))
                {
                    if (waveUser != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770422))
                {
                    if (waveUser != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Mode uses the int evaluation for the current UserSpectrumWave.
                        waveUser.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770378))
                {
                    // Starts a UserSpectrumWave2, whose leading value sets a threshold instead of
                    // a sample interval.
                    waveUser = null;
                    waveUser2 = new UserSpectrumWave2();

                    // Kept in input order in this batch.
                    newWaveDataList.Add(waveUser2);
                    if (entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser2.SetThreshold(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770087))
                {
                    if (waveUser2 != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        waveUser2.SetMode(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770096))
                {
                    if (waveUser2 != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser2.SetOffset(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770056))
                {
                    if (waveUser2 != null && entryData.EvaluatedValueAsInt.HasValue)
                    {
                        // Precision is an int setting on the current UserSpectrumWave2.
                        waveUser2.SetPrecision(entryData.EvaluatedValueAsInt.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770030))
                {
                    // The X value is stored as a nullable. An X entry that does not evaluate as a
                    // float sets it to null, so the following Y is dropped. A second X before any
                    // Y replaces the first.
                    pendingX = entryData.EvaluatedValueAsFloat;
                }
                else if (entryName == StringResources.LookupString(1233770042))
                {
                    // A pair is added only with a pending X, a current wave and a Y that
                    // evaluates. Example: X=0.5 then Y=2.0 under a UserSpectrumWave adds (0.5,
                    // 2.0); a Y with no X before it adds nothing.
                    if (pendingX.HasValue && waveUser != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser.AddDataPair(pendingX.Value, entryData.EvaluatedValueAsFloat.Value);
                    }
                    else if (pendingX.HasValue && waveUser2 != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveUser2.AddDataPair(pendingX.Value, entryData.EvaluatedValueAsFloat.Value);
                    }
                    // Cleared after every Y, whether or not a pair was added, so each X is used at
                    // most once. Example: X=1, Y=2, Y=3 adds only (1, 2).
                    pendingX = null;
                }
            }
        }

        // Both user-spectrum kinds from this call are appended in input order.
        GetWaves().AddRange(newWaveDataList);
    }

    /// <summary>
    /// Reads the time history wave definitions and adds them to the wave collection.
    /// </summary>
    public void ReadColorWaves(KeywordStorage Parser)
    {
        // Same reader pattern with a single wave kind, so no other trackers need clearing.
        List<KeywordLineStorage> keywords = Parser.GetMatchedLineList(); // No null check to fail fast
        List<WaveBase> newWaveDataList = new List<WaveBase>();
        // Null until the first leading entry; details before that point are dropped.
        TimeHistoryWave waveHistory = null;

        for (int lineIndex = 0; lineIndex < keywords.Count; lineIndex++)
        {
            for (int entryIndex = 0; entryIndex < keywords[lineIndex].Content.Count; entryIndex++)
            {
                KeywordEntryStorage entryData = keywords[lineIndex].Content[entryIndex];
                string entryName = entryData.EntrySyntax.Name;

                // Each leading entry starts a new TimeHistoryWave, even if the previous one
                // received no details.
                if (entryName == StringResources.LookupString(1233770004))
                {
                    waveHistory = new TimeHistoryWave();
                    // Added before its label is set, so the wave counts toward GetWaveCount
                    // regardless of its contents.
                    newWaveDataList.Add(waveHistory);
                    // The label is passed as raw text without an evaluation check, unlike the
                    // numeric fields below.
                    waveHistory.SetProfileLabel(entryData.EvaluatedValue);
                }
                else if (entryName == StringResources.LookupString(1233770223))
                {
                    if (waveHistory != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Significant height for the current TimeHistoryWave only.
                        waveHistory.SetSignificantHeight(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770183))
                {
                    if (waveHistory != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveHistory.SetPeakPeriod(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770196))
                {
                    if (waveHistory != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Time step and duration are separate float entries, each optional.
                        waveHistory.SetTimeStep(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770149))
                {
                    if (waveHistory != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        waveHistory.SetDuration(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
                else if (entryName == StringResources.LookupString(1233770172))
                {
                    if (waveHistory != null && entryData.EvaluatedValueAsFloat.HasValue)
                    {
                        // Each entry of this code appends one float to the wave's list of data
                        // pairs. Example: three such entries after one leading entry give that
                        // wave three values, in input order.
                        waveHistory.GetDataPairs().Add(entryData.EvaluatedValueAsFloat.Value);
                    }
                }
            }
        }

        // This call's time-history waves are appended after the existing collection.
        GetWaves().AddRange(newWaveDataList);
    }

    // =====================================================================================
    //
    // Submits data to the internal mapping between variables and external DLL.
    //
    // =====================================================================================
    public override int SubmitData()
    {
        // This local shadows the MWH property and takes MWHmin, which is 0 when no GWH1_LSH value
        // was read. It is passed by reference, so the native call may write into it. Example: with
        // mywMWHmin null the call gets 0 and false; with 3 it gets 3 and true.
        int MWH = MWHmin;
        // The first native call gets the total wave count and whether a value was read for
        // mywMWHmin. Any nonzero result stops submission and is returned to the caller as it is.
        int status = GenWaveData(GetWaveCount(), mywMWHmin.HasValue, ref MWH);
        // Zero is the only status that lets submission continue. Every step below follows the same
        // check-and-return pattern.
        if (status != 0)
        {
            return status;
        }

        // Runs only after GenWaveData has returned 0. Each native step depends on all earlier ones
        // having returned 0, so the order of these calls must stay as it is.
        status = AllocateWaveArrays();
        if (status != 0)
        {
            return status;
        }

        // The count is read from the list again. Nothing between these calls changes the list, so
        // it matches the count given to GenWaveData.
        status = GenNumSeas(GetWaveCount());
        if (status != 0)
        {
            return status;
        }

        // With zero waves this loop does not run, but the three native calls above have still been
        // made with a count of 0.
        for (int row = 0; row < GetWaveCount(); row++)
        {
            // Waves are numbered from 1, so row 0 is sent as 1. Example: three waves go out as 1,
            // 2 and 3. On a nonzero status the earlier waves have already been sent and the later
            // ones are not.
            status = GetWaves()[row].MySendWaveDataToFortran(row + 1);
            if (status != 0)
            {
                return status;
            }
        }

        // After every step has returned 0, the method returns the native wave_count result instead
        // of 0, so the caller receives whatever that query reports.
        return WaveCount();
    }

}
