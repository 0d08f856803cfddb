/*
 * Reads a time-step keyword's parsed entries into four nullable settings and uses them to call one
 * of two native timing routines. The storage constructor walks every entry of every matched line
 * and keeps the last value seen for each setting. IsInitialized tells whether enough was found.
 * ComputeTime chooses FixedTime or VarTime by the step flag and returns the native status, along
 * with the entry count the routine reports.
 */
using System;

using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.Util.Extensions;
using BRANELOR.MathsParser.Evaluator;

using System.Runtime.InteropServices;

internal sealed class TimeStepKeyword : KeywordInfoBase
{
    /// <summary>
    /// Null means the keyword never supplied the value; the getters below read null as 0 or false.
    /// </summary>
    double? ausURL;
    double? b0URL;
    double? dc0URL;
    bool? stepdcURL;

    [DllImport("branelor_vw.dll", EntryPoint = "fixed_time", CallingConvention = CallingConvention.StdCall)]
    protected static extern int FixedTime([System.Runtime.InteropServices.In] double period,
                                          [System.Runtime.InteropServices.In] double ramp,
                                          [System.Runtime.InteropServices.In] bool isRamp,
                                          ref double dc,
                                          [System.Runtime.InteropServices.Out] out int addl_entries);

    [DllImport("branelor_vw.dll", EntryPoint = "var_time", CallingConvention = CallingConvention.StdCall)]
    protected static extern int VarTime([System.Runtime.InteropServices.In] double period,
                                        [System.Runtime.InteropServices.In] double ramp1,
                                        [System.Runtime.InteropServices.In] double ramp2,
                                        [System.Runtime.InteropServices.Out] out int addl_entries);

    /// <summary>
    /// Because this constructor sets every field, IsInitialized is true and ComputeTime takes the
    /// FixedTime path, with isRamp true and b0 0.1.
    /// </summary>
    public TimeStepKeyword()
    {
        stepdcURL = true;
        ausURL = 0;
        dc0URL = 0;
        b0URL = .1;
    }

    public TimeStepKeyword(KeywordStorage storage)
    {
        var matchedLines = storage.GetMatchedLineList();

        // init with no value in order to set after kw ends.
        stepdcURL = null;
        ausURL = null;
        dc0URL = null;
        b0URL = null;

        foreach (var line in matchedLines)
        {
            foreach (var entry in line.Content)
            {
                switch (entry.EntrySyntax.Name)
                {
                    // LVAR and LOAU set the step flag even when their value fails to evaluate; in
                    // that case ausURL keeps its earlier value or stays null.
                    case "LVAR":
                        if (entry.EvaluatedValueAsFloat.HasValue)
                        {
                            ausURL = entry.EvaluatedValueAsFloat.Value;
                        }
                        stepdcURL = false;
                        break;
                    case "LOAU":
                        if (entry.EvaluatedValueAsFloat.HasValue)
                        {
                            ausURL = entry.EvaluatedValueAsFloat.Value;
                        }
                        stepdcURL = true;
                        break;
                    default:
                        var entryName = entry.EntrySyntax.Name;
                        // Each of the two settings below is matched by either of two looked-up
                        // entry names.
                        if (entryName == StringResources.LookupString(1233767100) ||
                            entryName == StringResources.LookupString(1233767807))
                        {
                            if (entry.EvaluatedValueAsFloat.HasValue)
                            {
                                dc0URL = entry.EvaluatedValueAsFloat.Value;
                            }
                        }
                        else if (entryName == StringResources.LookupString(1233767051) ||
                                 entryName == StringResources.LookupString(1233767753))
                        {
                            if (entry.EvaluatedValueAsFloat.HasValue)
                            {
                                b0URL = entry.EvaluatedValueAsFloat.Value;
                            }
                        }
                        break;
                }
            }
        }
    }

    double GetAUS()
    {
        return ausURL ?? 0;
    }

    double GetDC0()
    {
        return dc0URL ?? 0;
    }

    double GetB0()
    {
        return b0URL ?? 0;
    }

    bool GetStepDC()
    {
        return stepdcURL ?? false;
    }

    public override bool IsInitialized
    {
        // b0 is required only when the step flag is false. For example, aus 2, dc0 0.5 and step
        // true are enough, but the same values with step false and no b0 are not.
        get { return ausURL.HasValue && dc0URL.HasValue && stepdcURL.HasValue && (GetStepDC() || b0URL.HasValue); }
    }

    public int ComputeTime(out int entryCount)
    {
        var tempb0 = GetB0();
        // On the FixedTime path, b0 goes through a local because it is taken by ref, so b0URL
        // never changes. Whether b0 was supplied becomes isRamp; a missing b0 is sent as 0 with
        // isRamp false.
        if (GetStepDC())
            return FixedTime
                (GetAUS(), GetDC0(), b0URL.HasValue, ref tempb0, out entryCount);
        else
            return VarTime
                (GetAUS(), GetDC0(), GetB0(), out entryCount);
    }

    public override int SubmitData()
    {
        // This keyword is used only through ComputeTime; submitting it always throws.
        throw new NotSupportedException(StringResources.LookupString(1233767725));
    }
}
