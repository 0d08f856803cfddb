/*
 * Collects per-table RAO options from parsed keyword storage and applies one table's options
 * through three native calls. Extract walks every entry of every matched line. A table entry opens
 * a fresh RaoEntrySettings stored under that entry's value, and later option entries update the
 * most recently opened one. FormatKeyword finds a table by that value and sends its heading and
 * mirror, then its units, then its directions, stopping at the first non-zero status. The settings
 * constructor and every value parser share the same defaults, so a missing option and an
 * unrecognised one end up alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;

/// <summary>
/// The class basically wraps up UI surface inputs relevant 
/// to formatting purposes when a RAO is displayed.
/// </summary>
sealed class RaoKeywordInfo : KeywordInfoBase
{
    /// <summary>
    /// Maps each table key to its settings. It starts empty, and it fills only through Extract,
    /// which is reached only from the storage constructor.
    /// </summary>
    Dictionary<string, RaoEntrySettings> _raoDictionary = null;

    public RaoKeywordInfo()
        : base()
    {
        _raoDictionary = new Dictionary<string, RaoEntrySettings>();
    }

    /// <summary>
    /// Chains to the parameterless constructor first so the dictionary exists before Extract adds
    /// to it. A table value that repeats in the storage makes Dictionary.Add throw out of this
    /// constructor, and the half-built object is lost.
    /// </summary>
    public RaoKeywordInfo(KeywordStorage storage)
        : this()
    {
        Extract(storage);
    }

    /// <summary>
    /// Lookups, counting and key listing read through this property, while Extract adds to the
    /// backing field directly. Assigning a new map here therefore changes what FormatKeyword,
    /// IsInitialized and GetKeywordNames see.
    /// </summary>
    Dictionary<string, RaoEntrySettings> RAOInfoDictionary
    {
        get
        {
            return _raoDictionary;
        }
        set
        {
            _raoDictionary = value;
        }
    }

    /// <summary>
    /// ToList copies the keys at call time. The returned collection is a snapshot in the
    /// dictionary's enumeration order and does not follow later changes to the map.
    /// </summary>
    public ReadOnlyCollection<string> GetKeywordNames()
    {
        return new ReadOnlyCollection<string>(RAOInfoDictionary.Keys.ToList());
    }

    /// <summary>
    /// Becomes true once Extract has stored at least one table. Storage holding only option entries
    /// leaves it false, because those entries are dropped when no table is open.
    /// </summary>
    public override bool IsInitialized
    {
        get { return (this.RAOInfoDictionary.Count > 0); }
    }

    /// <summary>
    /// Returns -1 for an unknown name without touching native code; a null name throws from
    /// ContainsKey. Otherwise it returns the first non-zero status from the three native steps, or
    /// the last step's status when the first two return zero. Example: mirror step 0, unit step 5
    /// gives 5 and skips the direction step.
    /// </summary>
    public Int32 FormatKeyword(String tableName)
    {
        if (!this.RAOInfoDictionary.ContainsKey(tableName))
            return -1;

        // The enum settings below are cast to their underlying integers, so native code depends on
        // each enum's numeric values. Renumbering or reordering those enums changes what it
        // receives.
        RaoEntrySettings info = this.RAOInfoDictionary[tableName];

        //1. mirror and zero head the angles appropriately (in degrees)
        Int32 ret = RAO_format_mirror_zerohead_data(info.GetHeading(), 360, (Int32)(info.GetMirror()));
        // A non-zero status here ends the call before any unit conversion is attempted. The
        // heading goes with a full circle of 360 because it is held in degrees.
        if( ret != 0 )
            return ret;

        //2. do the unit conversions
        ret = RAO_format_units_data((Int32)(info.GetPhaseUnits()), (Int32)(info.GetWaveUnits()), 
            (Int32)(info.GetMotionUnits()), (Int32)(info.GetResponseUnits()));
        // A failed unit step likewise prevents the direction step. The nine direction settings are
        // passed in the order the native signature declares, which differs from the field order in
        // RaoEntrySettings.
        if( ret != 0 )
            return ret;

        //3. apply the directionalities
        return RAO_format_dirn_data( 
            (Int32)(info.GetHeadingDirection()),
            (Int32)(info.GetPhaseDefinition()), 
            (Int32)(info.GetHeaveDirection()), 
            (Int32)(info.GetRollHeaveDirection()),
            (Int32)(info.GetSurgeDirection()), 
            (Int32)(info.GetSwayDirection()), 
            (Int32)(info.GetYawDirection()), 
            (Int32)(info.GetRollDirection()), 
            (Int32)(info.GetPitchDirection()));
    }

    #region InnerClasses
    /// <summary>
    /// Holds one table's options. The constructor gives each option the value its Extract parser
    /// returns for unrecognised text. A settings object read from storage therefore differs from a
    /// fresh one only where a recognised value was found.
    /// </summary>
    sealed class RaoEntrySettings
    {
        /// <summary>
        /// Heading angle sent to the mirror step. It stays 0.0 unless a heading entry with a float
        /// value is seen while this table is current.
        /// </summary>
        double _heading;
        RAOHeadingMirrors _mirror;
        RAOHeadingPhaseRDFUnits _phaseUnits;
        RAOWaveUnits _waveUnits;
        RAOHeadingPhaseRDFUnits _motionUnits;
        RAOHeadingPhaseRDFUnits _responseUnits;
        RAOHeadingDirections _headingDirection;
        RAOWaveHeaveDirections _heaveDirection;
        RAOPhaseDefinitions _phaseDefinition;
        RAOWaveHeaveDirections _rollHeaveDirection;
        RAOSurgeDirections _surgeDirection;
        RAOSwayDirections _swayDirection;
        RAOYawRollPitchDirections _yawDirection;
        RAOYawRollPitchDirections _rollDirection;
        RAOYawRollPitchDirections _pitchDirection;


        public RaoEntrySettings()
        {
            SetHeading(0.0);
            SetMirror(RAOHeadingMirrors.No);
            SetPhaseUnits(RAOHeadingPhaseRDFUnits.Degrees);
            SetWaveUnits(RAOWaveUnits.Hz);
            SetMotionUnits(RAOHeadingPhaseRDFUnits.Degrees);
            SetResponseUnits(RAOHeadingPhaseRDFUnits.Degrees);
            SetHeadingDirection(RAOHeadingDirections.AntiClockWise);
            SetHeaveDirection(RAOWaveHeaveDirections.Up);
            SetPhaseDefinition(RAOPhaseDefinitions.Lagging);
            SetRollHeaveDirection(RAOWaveHeaveDirections.Up);
            SetSurgeDirection(RAOSurgeDirections.Forward);
            SetSwayDirection(RAOSwayDirections.Port);
            SetYawDirection(RAOYawRollPitchDirections.RightHanded);
            SetRollDirection(RAOYawRollPitchDirections.RightHanded);
            SetPitchDirection(RAOYawRollPitchDirections.RightHanded);
        }
        public double GetHeading()
        {
            return _heading;
        }
        public void SetHeading(double value)
        {
            _heading = value;
        }
        public RAOHeadingMirrors GetMirror()
        {
            return _mirror;
        }
        public void SetMirror(RAOHeadingMirrors value)
        {
            _mirror = value;
        }
        public RAOHeadingPhaseRDFUnits GetPhaseUnits()
        {
            return _phaseUnits;
        }
        public void SetPhaseUnits(RAOHeadingPhaseRDFUnits value)
        {
            _phaseUnits = value;
        }
        public RAOWaveUnits GetWaveUnits()
        {
            return _waveUnits;
        }
        public void SetWaveUnits(RAOWaveUnits value)
        {
            _waveUnits = value;
        }
        public RAOHeadingPhaseRDFUnits GetMotionUnits()
        {
            return _motionUnits;
        }
        public void SetMotionUnits(RAOHeadingPhaseRDFUnits value)
        {
            _motionUnits = value;
        }
        public RAOHeadingPhaseRDFUnits GetResponseUnits()
        {
            return _responseUnits;
        }
        public void SetResponseUnits(RAOHeadingPhaseRDFUnits value)
        {
            _responseUnits = value;
        }
        public RAOHeadingDirections GetHeadingDirection()
        {
            return _headingDirection;
        }
        public void SetHeadingDirection(RAOHeadingDirections value)
        {
            _headingDirection = value;
        }
        public RAOWaveHeaveDirections GetHeaveDirection()
        {
            return _heaveDirection;
        }
        public void SetHeaveDirection(RAOWaveHeaveDirections value)
        {
            _heaveDirection = value;
        }
        public RAOPhaseDefinitions GetPhaseDefinition()
        {
            return _phaseDefinition;
        }
        public void SetPhaseDefinition(RAOPhaseDefinitions value)
        {
            _phaseDefinition = value;
        }
        public RAOWaveHeaveDirections GetRollHeaveDirection()
        {
            return _rollHeaveDirection;
        }
        public void SetRollHeaveDirection(RAOWaveHeaveDirections value)
        {
            _rollHeaveDirection = value;
        }
        public RAOSurgeDirections GetSurgeDirection()
        {
            return _surgeDirection;
        }
        public void SetSurgeDirection(RAOSurgeDirections value)
        {
            _surgeDirection = value;
        }
        public RAOSwayDirections GetSwayDirection()
        {
            return _swayDirection;
        }
        public void SetSwayDirection(RAOSwayDirections value)
        {
            _swayDirection = value;
        }
        public RAOYawRollPitchDirections GetYawDirection()
        {
            return _yawDirection;
        }
        public void SetYawDirection(RAOYawRollPitchDirections value)
        {
            _yawDirection = value;
        }
        public RAOYawRollPitchDirections GetRollDirection()
        {
            return _rollDirection;
        }
        public void SetRollDirection(RAOYawRollPitchDirections value)
        {
            _rollDirection = value;
        }
        public RAOYawRollPitchDirections GetPitchDirection()
        {
            return _pitchDirection;
        }
        public void SetPitchDirection(RAOYawRollPitchDirections value)
        {
            _pitchDirection = value;
        }
    }
    #endregion

    #region DLLImports
    /// <summary>
    /// All three routines use stdcall with explicit entry-point names that differ in case from the
    /// managed names. Each returns an int that FormatKeyword treats as failure when non-zero.
    /// </summary>
    [DllImport("branelor_vw.dll", EntryPoint = "rao_format_mirror_zerohead_data", CallingConvention = CallingConvention.StdCall)]
    private static extern int RAO_format_mirror_zerohead_data(double heading, double fullCircle, int mirror);

    [DllImport("branelor_vw.dll", EntryPoint = "rao_format_units_data", CallingConvention = CallingConvention.StdCall)]
    private static extern int RAO_format_units_data(int phaseUnits, int waveUnits, int motionUnits, int responseUnits);

    [DllImport("branelor_vw.dll", EntryPoint = "rao_format_dirn_data", CallingConvention = CallingConvention.StdCall)]
    private static extern int RAO_format_dirn_data(int headingDirection, int phaseDefinition, int heaveDirection, int rollHeaveDirection, int surgeDirection, int swayDirection, int yawDirection, int rollDirection, int pitchDirection);
    #endregion

    /// <summary>
    /// Always throws NotSupportedException. This keyword info is used here for formatting through
    /// FormatKeyword, and any caller reaching it through the base type gets that exception.
    /// </summary>
    public override Int32 SubmitData()
    {
        throw new NotSupportedException();
    }

    #region PopulateRAODictionary
    /// <summary>
    /// Visits lines in order and each line's entries in order, dispatching on a hash of the entry's
    /// syntax name. currentSettings survives from one line to the next, so options on a following
    /// line still apply to the last table opened. Entries before the first table entry meet a null
    /// currentSettings and are dropped, and names matching no case are ignored.
    /// </summary>
    void Extract(KeywordStorage storage)
    {
        List<KeywordLineStorage> lines = storage.GetMatchedLineList();
        RaoEntrySettings currentSettings = null;
        for (int i = 0; i < lines.Count; i++)
        {
            for (int j = 0; j < lines[i].Content.Count; j++)
            {
                KeywordEntryStorage entry = lines[i].Content[j];
                string entryName = entry.EntrySyntax.Name;
                // The hash only narrows the choice. Each case then compares the full name against
                // a resource string and breaks on a mismatch, so a different name that happens to
                // share the hash is ignored rather than misread.
                uint hashCode = StringHasher.ComputeHash(entryName);
                switch(hashCode)
                {
                    case 1007412390u:
                    {
                        if (entryName != StringResources.LookupString(1233762274))
                            break;
                        // The new object replaces the current one, and the earlier table keeps the
                        // object already stored for it. Add throws if the same value was stored
                        // before, or if the value is null.
                        currentSettings = new RaoEntrySettings();
                        _raoDictionary.Add(entry.EvaluatedValue, currentSettings);
                        break;
                    }
                    case 3484156467u:
                    {
                        if (entryName != StringResources.LookupString(1233762303))
                            break;
                        // This guard repeats in every option case. An option seen before any table
                        // entry has no settings to land in and is skipped.
                        if (currentSettings != null)
                        {
                            Double angle;
                            // An entry with no float form leaves the heading as it was: 0.0, or
                            // the last value set for this table.
                            if (!entry.EvaluatedValueAsFloat.HasValue)
                                break;
                            // The value is a float stored as double, so the heading keeps only
                            // single precision.
                            angle = entry.EvaluatedValueAsFloat.Value;
                            currentSettings.SetHeading(angle);
                            break;
                        }
                        break;
                    }
                    case 2826018162u:
                    {
                        if (entryName != StringResources.LookupString(1233762253))
                            break;
                        if (currentSettings != null)
                        {
                            // Text matching none of the three mirror strings gives No, the same as
                            // the settings default.
                            RAOHeadingMirrors mirrors = ExtractHeadingMirrors(entry.EvaluatedValue);
                            currentSettings.SetMirror(mirrors);
                            break;
                        }
                        break;
                    }
                    case 3378822124u:
                    {
                        if (entryName != StringResources.LookupString(1233762265))
                            break;
                        if (currentSettings != null)
                        {
                            // Phase, motion and response units share this parser. Any text other
                            // than the one string that selects Radians, ignoring case, yields
                            // Degrees.
                            RAOHeadingPhaseRDFUnits angleUnits = ExtractAngleUnits(entry.EvaluatedValue);
                            currentSettings.SetPhaseUnits(angleUnits);
                            break;
                        }
                        break;
                    }
                    case 2043700683u:
                    {
                        if (entryName != StringResources.LookupString(1233762228))
                            break;
                        if (currentSettings != null)
                        {
                            // Only two strings change the result, to Period or RadS. Any other
                            // text keeps Hz, the default.
                            RAOWaveUnits waveunits = ExtractWaveUnits(entry.EvaluatedValue);
                            currentSettings.SetWaveUnits(waveunits);
                            break;
                        }
                        break;
                    }
                    case 4158435151u:
                    {
                        if (entryName != StringResources.LookupString(1233762180))
                            break;
                        if (currentSettings != null)
                        {
                            // A repeated motion-units entry for the same table overwrites the
                            // earlier one; the last entry seen wins. The same holds for every
                            // option case.
                            RAOHeadingPhaseRDFUnits angleUnits = ExtractAngleUnits(entry.EvaluatedValue);
                            currentSettings.SetMotionUnits(angleUnits);
                            break;
                        }
                        break;
                    }
                    case 2253140906u:
                    {
                        if (entryName != StringResources.LookupString(1233762197))
                            break;
                        if (currentSettings != null)
                        {
                            RAOHeadingPhaseRDFUnits angleUnits = ExtractAngleUnits(entry.EvaluatedValue);
                            currentSettings.SetResponseUnits(angleUnits);
                            break;
                        }
                        break;
                    }
                    case 3934781755u:
                    {
                        if (entryName != StringResources.LookupString(1233761892))
                            break;
                        if (currentSettings != null)
                        {
                            // Only a case-insensitive match on one string picks ClockWise; any
                            // other text keeps AntiClockWise.
                            RAOHeadingDirections direction = ExtractHeadingDirection(entry.EvaluatedValue);
                            currentSettings.SetHeadingDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 416781464u:
                    {
                        if (entryName != StringResources.LookupString(1233761917))
                            break;
                        if (currentSettings != null)
                        {
                            // Heave and roll-heave entries share one parser, so the same text
                            // gives the same direction in both.
                            RAOWaveHeaveDirections direction = ExtractWaveHeaveDirection(entry.EvaluatedValue);
                            currentSettings.SetHeaveDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 3592569592u:
                    {
                        if (entryName != StringResources.LookupString(1233761875))
                            break;
                        if (currentSettings != null)
                        {
                            // One string selects Leading; anything else stays Lagging.
                            RAOPhaseDefinitions definition = ExtractPhaseDefinition(entry.EvaluatedValue);
                            currentSettings.SetPhaseDefinition(definition);
                            break;
                        }
                        break;
                    }
                    case 3024756972u:
                    {
                        if (entryName != StringResources.LookupString(1233761834))
                            break;
                        if (currentSettings != null)
                        {
                            RAOWaveHeaveDirections direction = ExtractWaveHeaveDirection(entry.EvaluatedValue);
                            currentSettings.SetRollHeaveDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 2291789295u:
                    {
                        if (entryName != StringResources.LookupString(1233761797))
                            break;
                        if (currentSettings != null)
                        {
                            // A match gives Aft; anything else keeps Forward.
                            RAOSurgeDirections direction = ExtractSurgeDirection(entry.EvaluatedValue);
                            currentSettings.SetSurgeDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 1922975465u:
                    {
                        if (entryName != StringResources.LookupString(1233761820))
                            break;
                        if (currentSettings != null)
                        {
                            // A match gives Starboard; anything else keeps Port.
                            RAOSwayDirections direction = ExtractSwayDirection(entry.EvaluatedValue);
                            currentSettings.SetSwayDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 1336571676u:
                    {
                        if (entryName != StringResources.LookupString(1233762038))
                            break;
                        if (currentSettings != null)
                        {
                            // Yaw, roll and pitch entries all go through one parser, so each
                            // accepts the same text for LeftHanded.
                            RAOYawRollPitchDirections direction = ExtractYawRollPitchDirection(entry.EvaluatedValue);
                            currentSettings.SetYawDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 3979091620u:
                    {
                        if (entryName != StringResources.LookupString(1233761987))
                            break;
                        if (currentSettings != null)
                        {
                            RAOYawRollPitchDirections direction = ExtractYawRollPitchDirection(entry.EvaluatedValue);
                            currentSettings.SetRollDirection(direction);
                            break;
                        }
                        break;
                    }
                    case 3593252671u:
                    {
                        if (entryName != StringResources.LookupString(1233762013))
                            break;
                        if (currentSettings != null)
                        {
                            RAOYawRollPitchDirections direction = ExtractYawRollPitchDirection(entry.EvaluatedValue);
                            currentSettings.SetPitchDirection(direction);
                            break;
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests three strings in order with ordinal case-insensitive comparison and returns on the
    /// first match. For example, text equal to the second string in other letter case still gives
    /// Sway. Text matching none of them, including extra spaces, gives No.
    /// </summary>
    RAOHeadingMirrors ExtractHeadingMirrors(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233761972), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOHeadingMirrors.Surge;
        }
        else if (
            String.Equals(StringResources.LookupString(1233761976), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOHeadingMirrors.Sway;
        }
        else if (
            String.Equals(StringResources.LookupString(1233761935), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOHeadingMirrors.Both;
        }
        else
        {
            return RAOHeadingMirrors.No;
        }
    }

    /// <summary>
    /// Ordinal ignore-case comparison forgives only letter case. Padding or other spellings fall
    /// through to Degrees without any error, so a mistyped unit is silently treated as the default.
    /// </summary>
    RAOHeadingPhaseRDFUnits ExtractAngleUnits(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233761938), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOHeadingPhaseRDFUnits.Radians;
        }
        else
        {
            return RAOHeadingPhaseRDFUnits.Degrees;
        }
    }

    /// <summary>
    /// The Period string is tested before the RadS string. The Hz fallback equals the settings
    /// default, so a missing and an unknown wave unit both end as Hz.
    /// </summary>
    RAOWaveUnits ExtractWaveUnits(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766756), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOWaveUnits.Period;
        }
        else if (
            String.Equals(StringResources.LookupString(1233766761), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOWaveUnits.RadS;
        }
        else
        {
            return RAOWaveUnits.Hz;
        }
    }

    /// <summary>
    /// This parser and the ones after it follow the same two-way pattern. One resource string
    /// selects the non-default value and everything else returns the default.
    /// </summary>
    RAOHeadingDirections ExtractHeadingDirection(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766781), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOHeadingDirections.ClockWise;
        }
        else
        {
            return RAOHeadingDirections.AntiClockWise;
        }
    }

    /// <summary>
    /// Shared by heave and roll-heave. The result is Down only on a match, ignoring case.
    /// </summary>
    RAOWaveHeaveDirections ExtractWaveHeaveDirection(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766722), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOWaveHeaveDirections.Down;
        }
        else
        {
            return RAOWaveHeaveDirections.Up;
        }
    }

    /// <summary>
    /// Only a case-insensitive match returns Leading.
    /// </summary>
    RAOPhaseDefinitions ExtractPhaseDefinition(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766729), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOPhaseDefinitions.Leading;
        }
        else
        {
            return RAOPhaseDefinitions.Lagging;
        }
    }

    /// <summary>
    /// Returns Aft only on a case-insensitive match.
    /// </summary>
    RAOSurgeDirections ExtractSurgeDirection(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766747), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOSurgeDirections.Aft;
        }
        else
        {
            return RAOSurgeDirections.Forward;
        }
    }

    /// <summary>
    /// Returns Starboard only on a case-insensitive match.
    /// </summary>
    RAOSwayDirections ExtractSwayDirection(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766689), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOSwayDirections.Starboard;
        }
        else
        {
            return RAOSwayDirections.Port;
        }
    }

    /// <summary>
    /// Shared by yaw, roll and pitch. Any value that fails the match, including unexpected text,
    /// gives RightHanded.
    /// </summary>
    RAOYawRollPitchDirections ExtractYawRollPitchDirection(String value)
    {
        if (
            String.Equals(StringResources.LookupString(1233766705), value, StringComparison.OrdinalIgnoreCase)
            )
        {
            return RAOYawRollPitchDirections.LeftHanded;
        }
        else
        {
            return RAOYawRollPitchDirections.RightHanded;
        }
    }
    #endregion
}
