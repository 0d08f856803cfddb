/*
 * Declares the data model's shared enumerations: display units, wave and plot kinds, keyword line
 * classes, model load states and RAO sign and unit conventions. It also declares the delegate used
 * for keyword-change events. Most enums pin explicit integer values, so each member's number stays
 * fixed if members are reordered.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.Generic;

using JobTypes = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEJobTypes;
using Priorities = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEPriorities;
using AnalysisModes = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEAnalysisModes;
using JobStates = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.CyrarexCallback.EEJobStates;

namespace BRANELOR.Cyrarex.DataModels
{
  /// <summary>
  /// The Description attribute holds each unit's display label as text, such as "Rad/s" for
  /// RadsPerSec, because "/" cannot appear in an identifier.
  /// </summary>
  public enum SupportedUnits
  {
    [Description("s")]
    s = 0,
    [Description("Hz")]
    Hz = 1,
    [Description("Rad/s")]
    RadsPerSec = 2
  }

  /// <summary>
  /// Values start at 1, so 0, the default of an unset field, matches no plot type.
  /// </summary>
  public enum VesselWavePlotTypes // Plot on Wave Dialog
  {
    WaveSpectrum = 1,
    VesselResponse = 2,
    WaterSurfaceElevation = 3,
    RAOResponse = 4
  }

  /// <summary>
  /// No explicit values are given, so Default is 0 and the rest follow as 1 to 3; inserting a
  /// member shifts every later number.
  /// </summary>
  public enum MenuTypes
  {
    Default,
    List,
    Matrix,
    Grid
  }

  public enum KeywordLineTypes                                //  New line class for Line types               
  {
    Empty = 0,                                                //  empty line                                               
    Unmatched = 1,                                            //  <noname> keyword                                        
    Matched = 2,                                              //  keyword with valid name
    Comment = 3,                                              //  comment line
    Keyword = 4,                                              //  keyword
    Section = 5,                                              //  section line
    Directive = 6                                             //  directive
  };

  /// <summary>
  /// Implicit values run 0 to 3, which makes Invalid the default of an uninitialised field.
  /// </summary>
  public enum ModelStates
  {
    Invalid,
    Fetching,
    Updating,
    Valid
  }

  public delegate void KeywordChangedEventHandler(object sender, KeywordChangedEventArgs e);

  /// <summary>
  /// Unknown is 0, so an unset wave type reads as Unknown rather than a real spectrum; the other
  /// values run contiguously from 1 to 28.
  /// </summary>
  public enum WaveTypes
  {
    Unknown = 0,
    Regular = 1,
    RegularOne = 2,
    RegularMany = 3,
    PiersonMoskowitzEAHsTz = 4,
    PiersonMoskowitzEAHsTp = 5,
    PiersonMoskowitzGPHsTz = 6,
    PiersonMoskowitzGPHsTp = 7,
    JonswapEANormal = 8,
    JonswapEAHsTp = 9,
    JonswapEAHsTz = 10,
    JonswapEAHsTpGamma = 11,
    JonswapGPNormal = 12,
    JonswapGPHsTp = 13,
    JonswapGPHsTz = 14,
    JonswapGPHsTpGamma = 15,
    OchiHubbleEA = 16,
    OchiHubbleGP = 17,
    DeanStreamEAW = 18,
    DeanStreamMO = 19,
    DeanStreamSPOH = 20,
    StokesEAW = 21,
    StokesFO = 22,
    StokesSPOH = 23,
    TorsethaugenEA = 24,
    TorsethaugenGP = 25,
    UserEA = 26,
    UserGP = 27,
    TimeHistory = 28
  };
  
  public enum RAOWaveUnits
  {
    Hz = 0,
    Period = 1,
    RadS = 2
  };

  public enum RAOLayouts
  {
    BRANELOR = 0,
    Line = 1
  }

  public enum RAOSurgeDirections
  {
    Forward = 0,
    Aft = 1
  }

  public enum RAOSwayDirections
  {
    Port = 0,
    Starboard = 1
  }

  public enum RAOWaveHeaveDirections
  {
    Up = 0,
    Down = 1
  }

  public enum RAOYawRollPitchDirections
  {
    RightHanded = 0,
    LeftHanded = 1
  }

  /// <summary>
  /// None is 0, so scaling is off unless a value is set.
  /// </summary>
  public enum DisplacementScalingOption
  {
    None = 0,
    RelativeToFirstFrame = 1,
    RelativeToTime = 2,
    RelativeToHeader = 3
  }

  public enum RAOPhaseDefinitions
  {
    Lagging = 0,
    Leading = 1
  }

  public enum RAOHeadingPhaseRDFUnits
  {
    Degrees = 0,
    Radians = 1
  }

  public enum RAOHeadingDirections
  {
    ClockWise = 0,
    AntiClockWise = 1
  }

  public enum RAOHeadingMirrors
  {
    /// <summary>
    /// No is 0 and is the default, while Both is 3, the sum of Surge (1) and Sway (2).
    /// </summary>
    No =0,
    Surge = 1,
    Sway = 2,
    Both = 3
  }
}
