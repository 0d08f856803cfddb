/*
 * Builds a case-insensitive table of named vessel records from two keyword blocks and passes one
 * record's values to a native routine in branelor_vw.dll. The constructor parses the plain block
 * first and the variable block second into the same dictionary, so a name that appears in both, in
 * any letter case, makes Dictionary.Add throw. In the plain block, a NAME entry starts a record
 * that the ET, DB, DL and DW entries after it fill directly. In the variable block, values are
 * collected first and turned into a position by ComputeVarStrip when the next NAME arrives or the
 * block ends. ComputeVessel then looks up a name and submits that record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;

using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.DataModels;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.Extensions;

using BRANELOR.MathsParser.Evaluator;

internal sealed class VesselDataInfo : KeywordInfoBase
{
    #region P/Invoke Method(s)

    [DllImport("branelor_vw.dll", EntryPoint = "vess_data", CallingConvention = CallingConvention.StdCall)]
    private static extern int vess_data([System.Runtime.InteropServices.In] double vessTime,
                                        [System.Runtime.InteropServices.In] double distance,
                                        [System.Runtime.InteropServices.In] double deltaLength,
                                        [System.Runtime.InteropServices.In] double deltaWidth);

    #endregion

    #region Fields

    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so "Hull" and "HULL" are the same vessel.
    /// </summary>
    Dictionary<string, VesselEntry> _varStripsElmDict;

    #endregion

    #region Ctor

    public VesselDataInfo(KeywordStorage storage, KeywordStorage varStorage)
    {
        SetVarStripsElmDict(new Dictionary<string, VesselEntry>(StringComparer.OrdinalIgnoreCase));
        // Either storage may be null and is then skipped; with both null the dictionary stays
        // empty and IsInitialized is false.
        if (storage != null)
        {
            ParseStrip(storage);
        }

        if (varStorage != null)
        {
            ParseVarStrip(varStorage);
        }
    }

    #endregion

    #region Property Getter & Setter

    Dictionary<string, VesselEntry> GetVarStripsElmDict()
    {
        return _varStripsElmDict;
    }

    void SetVarStripsElmDict(Dictionary<string, VesselEntry> value)
    {
        _varStripsElmDict = value;
    }

    #endregion

    #region KeywordInfoBase Impl

    public override Boolean IsInitialized
    {
        // True once at least one NAME entry has been read from either block.
        get { return GetVarStripsElmDict().Count > 0; }
    }

    #endregion

    #region Class Method(s)

    public ReadOnlyCollection<string> GetVesselNames()
    {
        // Copies the keys into a new list, so names added later do not show up in a collection
        // already returned.
        return new ReadOnlyCollection<string>(GetVarStripsElmDict().Keys.ToList());
    }

    public Int32 ComputeVessel(string stripName)
    {
        // The lookup ignores case; a null name makes ContainsKey throw ArgumentNullException
        // instead of returning -1.
        if (GetVarStripsElmDict().ContainsKey(stripName))
        {
            return vess_data(GetVarStripsElmDict()[stripName].GetPosX(),
                             GetVarStripsElmDict()[stripName].GetPosY(),
                             GetVarStripsElmDict()[stripName].GetPosZ(),
                             GetVarStripsElmDict()[stripName].GetAngle());
        }
        else
        {
            // -1 is the only result produced here; every other value comes from vess_data.
            return -1;
        }
    }

    #endregion

    #region KeywordInfoBase Impl

    public override Int32 SubmitData()
    {
        // This keyword is used only through ComputeVessel; submitting it always throws.
        throw new NotSupportedException(StringResources.LookupString(1233767897));
    }

    #endregion

    void ParseStrip(KeywordStorage storage)
    {
        var matchedLines = storage.GetMatchedLineList();
        // Entries that come before the first NAME have no record to fill and are dropped.
        VesselEntry curVarStripsElm = null;

        foreach (var line in matchedLines)
        {
            foreach (var entry in line.Content)
            {
                switch (entry.EntrySyntax.Name)
                {
                    case "NAME":
                        curVarStripsElm = new VesselEntry();
                        curVarStripsElm.SetName(entry.EvaluatedValue);
                        // The record is stored at once and filled by the entries that follow; a
                        // repeated name throws ArgumentException.
                        GetVarStripsElmDict().Add(entry.EvaluatedValue, curVarStripsElm);
                        break;
                    case "ET":
                        // A value that fails to evaluate leaves the field as it was, which is 0
                        // for a new record; a repeated key overwrites the earlier value.
                        if (curVarStripsElm != null && entry.EvaluatedValueAsFloat.HasValue)
                        {
                            curVarStripsElm.SetPosX(entry.EvaluatedValueAsFloat.Value);
                        }
                        break;
                    case "DB":
                        if (curVarStripsElm != null && entry.EvaluatedValueAsFloat.HasValue)
                        {
                            curVarStripsElm.SetPosY(entry.EvaluatedValueAsFloat.Value);
                        }
                        break;
                    case "DL":
                        if (curVarStripsElm != null && entry.EvaluatedValueAsFloat.HasValue)
                        {
                            curVarStripsElm.SetPosZ(entry.EvaluatedValueAsFloat.Value);
                        }
                        break;
                    case "DW":
                        if (curVarStripsElm != null && entry.EvaluatedValueAsFloat.HasValue)
                        {
                            curVarStripsElm.SetAngle(entry.EvaluatedValueAsFloat.Value);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    void ParseVarStrip(KeywordStorage varStorage)
    {
        var matchedLines = varStorage.GetMatchedLineList();
        VesselEntry curVarStripsElm = null;
        // Pending values for the current record; null means not given or not evaluated, and
        // ComputeVarStrip reads null as 0.
        Double? tEt = null;
        Double? tDB = null;
        Double? tDL = null;
        Double? tDW = null;
        Double? tDeltaX = null;
        Double? tDeltaY = null;
        Double? tDeltaZ = null;

        foreach (var line in matchedLines)
        {
            foreach (var entry in line.Content)
            {
                var keyName = entry.EntrySyntax.Name;

                switch (keyName)
                {
                    case "NAME":
                        // The previous record is finished only at this point, once all of its
                        // entries have been seen.
                        if (curVarStripsElm != null)
                        {
                            ComputeVarStrip(curVarStripsElm, tEt, tDB, tDL, tDW, tDeltaX, tDeltaY, tDeltaZ);
                        }
                        curVarStripsElm = new VesselEntry();
                        curVarStripsElm.SetName(entry.EvaluatedValue);
                        GetVarStripsElmDict().Add(entry.EvaluatedValue, curVarStripsElm);
                        // Clearing here throws away values read before the first NAME and stops
                        // one record's values from carrying into the next.
                        tEt = null;
                        tDB = null;
                        tDL = null;
                        tDW = null;
                        tDeltaX = null;
                        tDeltaY = null;
                        tDeltaZ = null;
                        break;
                    case "ET":
                        tEt = entry.EvaluatedValueAsFloat;
                        break;
                    case "DB":
                        tDB = entry.EvaluatedValueAsFloat;
                        break;
                    case "DL":
                        tDL = entry.EvaluatedValueAsFloat;
                        break;
                    case "DW":
                        tDW = entry.EvaluatedValueAsFloat;
                        break;
                    default:
                        // The three delta components are matched by looked-up entry names.
                        if (keyName == StringResources.LookupString(1233767516))
                        {
                            tDeltaX = entry.EvaluatedValueAsFloat;
                        }
                        else if (keyName == StringResources.LookupString(1233767468))
                        {
                            tDeltaY = entry.EvaluatedValueAsFloat;
                        }
                        else if (keyName == StringResources.LookupString(1233767484))
                        {
                            tDeltaZ = entry.EvaluatedValueAsFloat;
                        }
                        break;
                }
            }
        }


        // The last record has no NAME after it, so it is finished here.
        if (curVarStripsElm != null)
        {
            ComputeVarStrip(curVarStripsElm, tEt, tDB, tDL, tDW, tDeltaX, tDeltaY, tDeltaZ);
        }
    }

    /// <summary>
    /// Missing values count as 0, and tDW becomes the stored angle. The ET/DB/DL values give the
    /// initial position, to which a non-zero delta is added.
    /// </summary>
    void ComputeVarStrip(VesselEntry element, Double? tEt, Double? tDB, Double? tDL, Double? tDW, Double? tDeltaX, Double? tDeltaY, Double? tDeltaZ)
    {
        // Example: ET 10, DB 0, DL 0, DW 90 and deltas (1, 3, 4) give X 11. The Y/Z delta has
        // radius 5 at 53.13°, turned to 143.13°, so Y becomes 5 cos(143.13°) = -4 and Z becomes 5
        // sin(143.13°) = 3.
        var initialPosVector = new System.Windows.Media.Media3D.Vector3D(tEt ?? 0, tDB ?? 0, tDL ?? 0);

        var deltaVector = new System.Windows.Media.Media3D.Vector3D(tDeltaX ?? 0, tDeltaY ?? 0, tDeltaZ ?? 0);

        element.SetAngle(tDW ?? 0);
        element.SetPosX(initialPosVector.X);
        element.SetPosY(initialPosVector.Y);
        element.SetPosZ(initialPosVector.Z);
        // With a near-zero delta, the ET/DB/DL values are the position.
        if (DoubleComparer.AlmostEquals(deltaVector.LengthSquared, 0.0))
        {
            return;
        }

        // With no angle, or one near 0, the delta is added unchanged on all three axes.
        if (!tDW.HasValue || DoubleComparer.AlmostEquals(tDW.Value, 0.0))
        {
            element.SetPosX(element.GetPosX() + deltaVector.X);
            element.SetPosY(element.GetPosY() + deltaVector.Y);
            element.SetPosZ(element.GetPosZ() + deltaVector.Z);
            return;
        }

        // Otherwise the Y/Z part of the delta keeps its length but is turned by tDW degrees about
        // the X axis, while X is shifted without rotation.
        var radiusVariation = Math.Sqrt((deltaVector.Y * deltaVector.Y) + (deltaVector.Z * deltaVector.Z));
        var angleVariation = Math.Atan2(deltaVector.Z, deltaVector.Y) + AngleConversion.DegreesToRadians(tDW.Value);
        element.SetPosX(element.GetPosX() + deltaVector.X);
        element.SetPosY(element.GetPosY() + radiusVariation * Math.Cos(angleVariation));
        element.SetPosZ(element.GetPosZ() + radiusVariation * Math.Sin(angleVariation));
    }

    /// <summary>
    /// Plain holder for one vessel record; the positions and angle start at 0 and the name at null
    /// until they are set.
    /// </summary>
    private sealed class VesselEntry
    {
        string name;
        double posX;
        double posY;
        double posZ;
        double angle;

        public VesselEntry()
        {
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public double GetPosX()
        {
            return posX;
        }

        public void SetPosX(double value)
        {
            posX = value;
        }

        public double GetPosY()
        {
            return posY;
        }

        public void SetPosY(double value)
        {
            posY = value;
        }

        public double GetPosZ()
        {
            return posZ;
        }

        public void SetPosZ(double value)
        {
            posZ = value;
        }

        public double GetAngle()
        {
            return angle;
        }

        public void SetAngle(double value)
        {
            angle = value;
        }
    }
}
