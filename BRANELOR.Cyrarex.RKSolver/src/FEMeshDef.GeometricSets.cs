/*
 * Turns parsed keyword lines into named geometric descriptions for the FE mesh and registers such
 * descriptions with a model description. GenerateGeomSets reads the matched lines in order. A line
 * carrying one of four set-name keywords acts as a header: it names the current set and records a
 * few text dimensions. Each later line with a recognised data keyword becomes one
 * name/GeometricInfo pair that combines its own float values with what the latest header recorded.
 * Header state persists until the next header, so a header must come before its data lines.
 * AddGeometricSets takes the pairs produced by GenerateTaperSets and hands them to the model
 * description.
 */
using System;
using System.Collections.Generic;
using Units;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    public partial class FEMeshDef
    {
        /// <summary>
        /// Builds an ordered list of (set name, geometry) pairs, one pair per data line that
        /// follows a header. Example: a NODE header named "N1" with HEIGHT_2 "5", followed by two
        /// lines holding NODE_DIAMETER, yields two pairs. Both pairs are named "N1", and each holds
        /// a RigidElasticGeometricInfo that received the text "5" as its height2 argument. Lines
        /// that are neither headers nor recognised data lines add nothing.
        /// </summary>
        public static List<Tuple<String, GeometricInfo>> GenerateGeomSets(KeywordStorage keyLinesStore)
        {
            var retVal = new List<Tuple<String, GeometricInfo>>();
            // A null store gives an empty list rather than an exception, so callers can iterate
            // the result without checking it.
            if (null == keyLinesStore)
                return retVal;

            var kLines = keyLinesStore.GetMatchedLineList();
            // Reused for every line and cleared at the end of each pass, so it only ever holds the
            // entries of the line being examined. Lookups by keyword name then replace scanning
            // the entry list.
            Dictionary<String, KeywordEntryStorage> entryDict = new Dictionary<string, KeywordEntryStorage>();

            // The values from the most recent header line. They live outside the loop on purpose,
            // because later data lines read them. geometricSetName stays null until the first
            // header, and while it is null every data branch is skipped.
            String geometricSetName = null;
            String length1 = null;
            String length2 = null;
            String height1 = null;
            String height2 = null;
            String width1 = null;
            String width2 = null;
            bool isHollow = false;
            bool rigidCS = false;

            // The else-if chain is ordered: the four header checks come before the data checks, so
            // a line that holds both a header keyword and data keywords is treated only as a
            // header. Among the data kinds, the first matching trigger wins.
            foreach (KeywordLineStorage kLine in kLines)
            {
                foreach (KeywordEntryStorage entry in kLine.Content)
                {
                    var key = entry.EntrySyntax.Name;
                    // Indexer assignment rather than Add: if the same entry name appears twice in
                    // one line, the last one is kept and no duplicate-key exception is thrown.
                    entryDict[key] = entry;
                }
                if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_GEOMSET_NAME))
                {
                    // Rectangular header. Every carried value is reset first, so nothing recorded
                    // by the previous header leaks into this set. Only the keys present on this
                    // line are then filled in.
                    geometricSetName = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_GEOMSET_NAME).EvaluatedValue;
                    length1 = null;
                    length2 = null;
                    height1 = null;
                    height2 = null;
                    width1 = null;
                    width2 = null;
                    isHollow = false;
                    rigidCS = false;
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_1))
                    {
                        length1 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_1).EvaluatedValue;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_WIDTH_1))
                    {
                        width1 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_WIDTH_1).EvaluatedValue;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_HEIGHT_1))
                    {
                        height1 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_HEIGHT_1).EvaluatedValue;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_2))
                    {
                        length2 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_2).EvaluatedValue;
                    }
                    // Comes after LENGTH_1 and WIDTH_1, so when both appear on the line, LENGTH_T
                    // overwrites length1 and width1 with one shared value.
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_T))
                    {
                        length1 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_LENGTH_T).EvaluatedValue;
                        width1 = length1;
                    }
                    // Checked last, so THICKNESS wins over LENGTH_T and LENGTH_1/WIDTH_1. It also
                    // marks the set hollow. Example: LENGTH_1 "2" and THICKNESS "0.1" end with
                    // length1 = width1 = "0.1" and isHollow = true.
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_THICKNESS))
                    {
                        length1 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_THICKNESS).EvaluatedValue;
                        width1 = length1;
                        isHollow = true;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_RECT_CSRIGID))
                    {
                        // Case-insensitive ordinal match against SET_YES. Any other value,
                        // including differently worded text, leaves rigidCS false.
                        rigidCS = String.Compare(RKKeywords.SET_YES, entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_RECT_CSRIGID).EvaluatedValue, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                else if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_GEOMSET_NAME))
                {
                    // Node header. After the reset it records only height2 and the rigid flag.
                    // height2 is the carried value that a later rigid-elastic data line passes on.
                    geometricSetName = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_GEOMSET_NAME).EvaluatedValue;
                    length1 = null;
                    length2 = null;
                    height1 = null;
                    height2 = null;
                    width1 = null;
                    width2 = null;
                    isHollow = false;
                    rigidCS = false;
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_HEIGHT_2))
                    {
                        height2 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_HEIGHT_2).EvaluatedValue;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_CSRIGID))
                    {
                        rigidCS = String.Compare(RKKeywords.SET_YES, entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_CSRIGID).EvaluatedValue, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                else if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_RP_GEOMSET_NAME))
                {
                    // Node RP header. After the reset it records only width2 and the rigid flag.
                    // width2 is the carried value that a later rigid-plastic data line passes on.
                    geometricSetName = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RP_GEOMSET_NAME).EvaluatedValue;
                    length1 = null;
                    length2 = null;
                    height1 = null;
                    height2 = null;
                    width1 = null;
                    width2 = null;
                    isHollow = false;
                    rigidCS = false;
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_RP_WIDTH_2))
                    {
                        width2 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RP_WIDTH_2).EvaluatedValue;
                    }
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_RP_CSRIGID))
                    {
                        rigidCS = String.Compare(RKKeywords.SET_YES, entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RP_CSRIGID).EvaluatedValue, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                else if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_MOORING_GEOMSET_NAME))
                {
                    // Mooring header. Its reset list does not include width2, so width2 keeps
                    // whatever an earlier header set. length2 is the carried value that a later
                    // mooring data line passes on.
                    geometricSetName = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_GEOMSET_NAME).EvaluatedValue;
                    length1 = null;
                    length2 = null;
                    height1 = null;
                    height2 = null;
                    width1 = null;
                    isHollow = false;
                    rigidCS = false;
                    if (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_MOORING_LENGTH_2))
                    {
                        length2 = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_LENGTH_2).EvaluatedValue;
                    }
                }
                else if (null != geometricSetName &&
                        (entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_TWO_HO) ||
                         entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_TWO_T) ||
                         entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_TWO_TI) ||
                         entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_TWO_W) ||
                         entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_TWO_WI)))
                {
                    // Flexible data line, triggered by any one of TWO_HO, TWO_T, TWO_TI, TWO_W or
                    // TWO_WI while a set name is active. Each local starts as null and is filled
                    // only when the entry exists and evaluates to a float. Keys that are absent,
                    // or hold non-numeric values, therefore reach the constructor as null.
                    float? height1Tmp = null;
                    float? length1tmp = null;
                    float? width1tmp = null;
                    float? height2Tmp = null;
                    float? length2tmp = null;
                    float? width2tmp = null;
                    float? outerHeight = null;
                    float? thickness = null;
                    float? innerThickness = null;
                    float? width = null;
                    float? innerWidth = null;

                    // Entries that are optional on this line are read the same way as the trigger
                    // keys. The null check on the looked-up entry lets a missing keyword simply
                    // leave the value unset.
                    var tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_HEIGHTS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                        {
                            height1Tmp = tmpEntry.EvaluatedValueAsFloat;
                        }
                    }
                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_LENGTHS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                        {
                            length1tmp = tmpEntry.EvaluatedValueAsFloat;
                        }
                    }
                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_WIDTHS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                        {
                            width1tmp = tmpEntry.EvaluatedValueAsFloat;
                        }
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_HIN);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            height2Tmp = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_LIN);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            length2tmp = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_WIN);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            width2tmp = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_HO);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            outerHeight = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_T);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            thickness = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_TI);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            innerThickness = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_W);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            width = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_TWO_WI);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            innerWidth = tmpEntry.EvaluatedValueAsFloat;
                    }

                    // Mixes this line's floats with the header's text values (length1, width1,
                    // height1, length2) and its two flags. The argument order alternates between
                    // header text and line floats, so a new argument must be placed to match the
                    // constructor's parameter list.
                    FlexibleGeometricInfo flexibleGeomInfo =
                        new FlexibleGeometricInfo(height1Tmp, length1,
                                                length1tmp, width1,
                                                width1tmp, height1,
                                                height2Tmp, length2,
                                                length2tmp, width2tmp,
                                                outerHeight, thickness,
                                                innerThickness, width, innerWidth,
                                                rigidCS,
                                                isHollow);

                    // Every flexible line adds a new pair under the current name. Several data
                    // lines after one header therefore produce several pairs with the same name.
                    retVal.Add(new Tuple<string, GeometricInfo>(geometricSetName, flexibleGeomInfo));
                }
                else if (null != geometricSetName && entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_DIAMETER))
                {
                    // Rigid-elastic data line, triggered by NODE_DIAMETER while a set name is
                    // active. It is reached only when none of the flexible trigger keys are on the
                    // line. DIAMETER is also read back below as the diameter value itself.
                    float? radius = null;
                    float? innerRadius = null;
                    float? diameter = null;
                    float? rigidCZ = null;
                    float? rigidCY = null;
                    float? rigidCX = null;
                    float? add = null;
                    float? aim = null;
                    float? cLength = null;
                    float? thickness = null;
                    float? zCenterDispOffset = null;

                    var tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RADIUS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            radius = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_INNERRADIUS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            innerRadius = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_DIAMETER);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            diameter = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCZ);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rigidCZ = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCY);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rigidCY = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCX);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rigidCX = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_ADD);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            add = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_AIM);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            aim = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_LENGTH);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            cLength = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_THICKNESS);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            thickness = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_DZOFFSET);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            zCenterDispOffset = tmpEntry.EvaluatedValueAsFloat;
                    }

                    // height2 comes from the latest node header, not from this line, and rigidCS
                    // is whatever that header set. With no node header in between, these are the
                    // values left by whichever header came last.
                    RigidElasticGeometricInfo gInfo
                        = new RigidElasticGeometricInfo(radius, height2,
                                                        innerRadius, diameter, rigidCZ, rigidCY,
                                                        rigidCX, add, aim, cLength,
                                                        thickness, zCenterDispOffset,
                                                        rigidCS);

                    retVal.Add(new Tuple<string, GeometricInfo>(geometricSetName, gInfo));
                }
                else if (null != geometricSetName && entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCY_RP))
                {
                    // Rigid-plastic data line, triggered by NODE_RIGIDCY_RP. The RP-suffixed keys
                    // are read into locals whose names differ from the keys: RIGIDCY_RP becomes
                    // plasticCY, and DIAMETER_RP_IN becomes nodeDiameter.
                    float? diameter = null;
                    float? plasticCZ = null;
                    float? plasticCY = null;
                    float? plasticCX = null;
                    float? nodeDiameter = null;
                    float? diameter2 = null;
                    float? add = null;
                    float? aim = null;
                    float? rpCExp = null;
                    float? rpCExpMem = null;
                    float? rpCFlat = null;

                    var tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_DIAMETER_RP);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            diameter = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCZ_RP);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            plasticCZ = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCY_RP);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            plasticCY = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RIGIDCX_RP);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            plasticCX = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_DIAMETER_RP_IN);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            nodeDiameter = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_DIA_RP);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            diameter2 = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RPADD);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            add = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_RPAIM);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            aim = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_EXPAND_FACTOR);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rpCExp = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_EXPAND_FACTOR_M);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rpCExpMem = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_NODE_FLAT);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            rpCFlat = tmpEntry.EvaluatedValueAsFloat;
                    }

                    // width2 is the value carried from the header, and the trigger key's value
                    // arrives as plasticCY. All other arguments are null unless this line supplied
                    // a float for them.
                    RigidPlasticGeometricInfo gInfo = new RigidPlasticGeometricInfo(diameter, width2,
                                                                                    plasticCZ, plasticCY,
                                                                                    plasticCX, nodeDiameter,
                                                                                    diameter2, add, aim,
                                                                                    rpCExp, rpCExpMem, rpCFlat,
                                                                                    rigidCS);

                    retVal.Add(new Tuple<string, GeometricInfo>(geometricSetName, gInfo));
                }
                else if (null != geometricSetName && entryDict.ContainsKey(RKKeywords.RKSOLVER_FEMESH_MOORING_CMANGLE))
                {
                    // Mooring data line, triggered by MOORING_CMANGLE. That key's float is stored
                    // as clampUpDist, and the line contributes five values in all.
                    float? bridleLength = null;
                    float? tangDistance = null;
                    float? clampUpDist = null;
                    float? hMOORProperty = null;
                    float? blankCompressProperty = null;

                    var tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_BRIDLEL);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            bridleLength = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_TANGENT_DISTANCE);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            tangDistance = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_CMANGLE);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            clampUpDist = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_HOLE);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            hMOORProperty = tmpEntry.EvaluatedValueAsFloat;
                    }

                    tmpEntry = entryDict.ItemOrDefault(RKKeywords.RKSOLVER_FEMESH_MOORING_FILLR);
                    if (null != tmpEntry)
                    {
                        if (tmpEntry.EvaluatedValueAsFloat.HasValue)
                            blankCompressProperty = tmpEntry.EvaluatedValueAsFloat;
                    }

                    // length2 is the only header value used here. It is set by a rectangular or
                    // mooring header and cleared to null by a node or node RP header.
                    MooringGeometricInfo gInfo = new MooringGeometricInfo(bridleLength, length2,
                                                                        tangDistance, clampUpDist,
                                                                        hMOORProperty, blankCompressProperty);

                    retVal.Add(new Tuple<string, GeometricInfo>(geometricSetName, gInfo));
                }

                // Clearing after each line is required: without it, keys from earlier lines would
                // still match the checks above, and one header line would keep retriggering
                // branches.
                entryDict.Clear();
            }
            // Pairs are returned in input order, and names are not merged, so the same name can
            // appear more than once.
            return retVal;
        }

        /// <summary>
        /// Registers geometric sets on mdesc using this instance's keyStore, so keyStore must be
        /// populated before this is called.
        /// </summary>
        void AddGeometricSets(IModelDescription mdesc)
        {
            // The pairs come from GenerateTaperSets, applied to the first keyword storage that
            // FindFirstKeywordStorage locates for RK_FEMCB and RKSOLVER_REPEAT.
            foreach (Tuple<String, GeometricInfo> tuple in GenerateTaperSets(keyStore.FindFirstKeywordStorage(RKKeywords.RK_FEMCB, RKKeywords.RKSOLVER_REPEAT)))
            {
                // Each pair is passed on in order, without any check for duplicate names, so how
                // repeated names are handled is left to AddGeometricSet.
                mdesc.AddGeometricSet(tuple.Item1, tuple.Item2);
            }
        }
    }
}
