/// <summary>
/// Names of the keyword entries the wave settings are read from (GWH1/GWH2 lines). The keyword
/// syntax files that name them are not part of the repository: each name is its constant's name.
/// </summary>
internal static class CommonKeywordsEntryName
{
    public const string GWH1_LSH = "GWH1_LSH";
    public const string GWH1_SYM = "GWH1_SYM";
    public const string GWH1_H = "GWH1_H";
    public const string GWH1_WL_Yes = "GWH1_WL_Yes";
    public const string GWH1_CDWK_No = "GWH1_CDWK_No";
    public const string GWH1_DWF_No = "GWH1_DWF_No";
    public const string GWH1_WL = "GWH1_WL";
    public const string GWH2_WL_IW2 = "GWH2_WL_IW2";
}

/// <summary>
/// Values of the yes/no keyword entries of the wave settings.
/// </summary>
internal static class KeywordEntryValue
{
    public const string GWH1_ZeroUpcrossingWaveLengthOption_Yes = "Yes";
    public const string GWH1_CurrentDependentWaveKinematics_Yes = "Yes";
    public const string GWH1_DeepWaterFormulation_Yes = "Yes";
}
