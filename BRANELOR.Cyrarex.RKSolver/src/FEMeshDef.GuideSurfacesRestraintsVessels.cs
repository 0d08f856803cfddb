/*
 * Turns the parsed keyword entries of the "Restraints&Loads" section into model objects: guide
 * surfaces, boundary conditions, point masses, point buoyancies, point and distributed loads, and
 * vessels. Each instance method looks up one keyword in the shared keyStore, walks its matched
 * lines, and copies every entry of a line into a name-keyed dictionary. It then reads the values
 * it needs and calls the matching Add method on the IModelDescription. Node references are
 * resolved the same way throughout: an integer value is taken as the node ID, otherwise a known
 * label is translated through the model, and -1 marks a reference that could not be resolved. The
 * two static guide-surface methods instead take a dictionary filled by their caller and report
 * back through the ref parameters groupID and ok. Vessel data comes from two keywords, and the
 * second one gathers entries per vessel and hands each group to AddVesselVertices, which derives a
 * position from a base point and an optional rotated offset.
 */
using System;
using System.Collections.Generic;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Model definition class, responsible for extracting all guide surfaces and links
    /// </summary>
    public partial class FEMeshDef
    {

        /// <summary>
        /// Extracts all guide surfaces
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private static void AddAllGuideSurfaces(IModelDescription model,
            Dictionary<string, KeywordEntryStorage> moduleEntrySet,
            ref int groupID, ref bool ok)
        {
            double gSn, gSt, gSs, gXn, gXt, gXs, gFr;
            // All seven properties start at zero so each has a defined value even when its entry
            // is missing. A missing entry is reported through ok rather than by returning early,
            // so the remaining lookups still run.
            gSn = gSt = gSs = gXn = gXt = gXs = gFr = 0.0;


            // check if guide surface exists, and simply return if it doesn't
            string name = moduleEntrySet.ContainsKey("GSNA") ?
                moduleEntrySet.ItemOrDefault("GSNA").EvaluatedValue : string.Empty;
            // An empty or absent GSNA value means no named guide surface is defined, and the
            // method returns without touching groupID or ok.
            if (name != string.Empty)
            {
                // get guide surface stiffness properties
                var GSnmodule = moduleEntrySet.ItemOrDefault("GSn");
                // Each property needs both an entry and a numeric value; an entry whose value does
                // not evaluate to a number counts the same as no entry.
                if (GSnmodule != null && GSnmodule.EvaluatedValueAsFloat != null)
                {
                    gSn = (float)GSnmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    // ok is only ever cleared in this method, never set back to true, so a false
                    // value passed in by the caller also suppresses the add below.
                    ok = false;
                }

                var GStmodule = moduleEntrySet.ItemOrDefault("GSt");
                if (GStmodule != null && GStmodule.EvaluatedValueAsFloat != null)
                {
                    gSt = (float)GStmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                var GSsmodule = moduleEntrySet.ItemOrDefault("GSs");
                if (GSsmodule != null && GSsmodule.EvaluatedValueAsFloat != null)
                {
                    gSs = (float)GSsmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                var GXnmodule = moduleEntrySet.ItemOrDefault("GXn");
                if (GXnmodule != null && GXnmodule.EvaluatedValueAsFloat != null)
                {
                    gXn = (float)GXnmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                var GXtmodule = moduleEntrySet.ItemOrDefault("GXt");
                if (GXtmodule != null && GXtmodule.EvaluatedValueAsFloat != null)
                {
                    gXt = (float)GXtmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                var GXsmodule = moduleEntrySet.ItemOrDefault("GXs");
                if (GXsmodule != null && GXsmodule.EvaluatedValueAsFloat != null)
                {
                    gXs = (float)GXsmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                var GFrmodule = moduleEntrySet.ItemOrDefault("GFR");
                if (GFrmodule != null && GFrmodule.EvaluatedValueAsFloat != null)
                {
                    gFr = (float)GFrmodule.EvaluatedValueAsFloat;
                }
                else
                {
                    ok = false;
                }

                // The surface is registered only when all seven properties were read. For example,
                // if GXt alone is missing, the other six are still read, but nothing is added and
                // groupID stays unchanged.
                if (ok == true)
                {
                    model.AddGuideSurfaceZeroGap(groupID, name, gSn, gSt, gSs, gXn, gXt, gXs, gFr);
                    // groupID is held by the caller and passed by reference, so the next surface
                    // added through the same variable receives the following ID.
                    groupID++;
                }
            }
        }


        /// <summary>
        /// Extracts all guide surfaces without a name
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private static void AddGuideSurfacesZeroGap(IModelDescription model,
            Dictionary<string, KeywordEntryStorage> moduleEntrySet,
            ref int groupID, ref bool ok)
        {
            // Performs the same seven lookups as AddAllGuideSurfaces but without the GSNA check. A
            // surface is therefore attempted on every call and is registered through the overload
            // that takes no name.
            double gSn, gSt, gSs, gXn, gXt, gXs, gFr;
            gSn = gSt = gSs = gXn = gXt = gXs = gFr = 0.0;


            // get guide surface stiffness basic properties
            var GSnmodule = moduleEntrySet.ItemOrDefault("GSn");
            if (GSnmodule != null && GSnmodule.EvaluatedValueAsFloat != null)
            {
                gSn = (float)GSnmodule.EvaluatedValueAsFloat;
            }
            else
            {
                // As in the named variant, ok is only cleared here. One failed lookup, or a false
                // ok from the caller, blocks the add, while the remaining properties are still
                // read.
                ok = false;
            }

            var GStmodule = moduleEntrySet.ItemOrDefault("GSt");
            if (GStmodule != null && GStmodule.EvaluatedValueAsFloat != null)
            {
                gSt = (float)GStmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            var GSsmodule = moduleEntrySet.ItemOrDefault("GSs");
            if (GSsmodule != null && GSsmodule.EvaluatedValueAsFloat != null)
            {
                gSs = (float)GSsmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            var GXnmodule = moduleEntrySet.ItemOrDefault("GXn");
            if (GXnmodule != null && GXnmodule.EvaluatedValueAsFloat != null)
            {
                gXn = (float)GXnmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            var GXtmodule = moduleEntrySet.ItemOrDefault("GXt");
            if (GXtmodule != null && GXtmodule.EvaluatedValueAsFloat != null)
            {
                gXt = (float)GXtmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            var GXsmodule = moduleEntrySet.ItemOrDefault("GXs");
            if (GXsmodule != null && GXsmodule.EvaluatedValueAsFloat != null)
            {
                gXs = (float)GXsmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            var GFrmodule = moduleEntrySet.ItemOrDefault("GFR");
            if (GFrmodule != null && GFrmodule.EvaluatedValueAsFloat != null)
            {
                gFr = (float)GFrmodule.EvaluatedValueAsFloat;
            }
            else
            {
                ok = false;
            }

            // add the guide surface only if all properties were found
            if (ok == true)
            {
                model.AddGuideSurfaceZeroGap(groupID, gSn, gSt, gSs, gXn, gXt, gXs, gFr);
                // Only a successful add advances the caller's counter, so failed attempts consume
                // no group ID.
                groupID++;
            }
        }


        /// <summary>
        /// Extracts all boundary conditions
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddAllBoundaryConditions(IModelDescription model)
        {
            // get node keyword
            KeywordStorage nodeKeyword = keyStore.FindFirstKeywordStorage("$CDN", "Restraints&Loads");
            // Without a $CDN keyword in the section there are no boundary conditions to add.
            if (nodeKeyword == null) return;
            List<KeywordLineStorage> nodeModule = nodeKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            // loop each node
            foreach (KeywordLineStorage currLine in nodeModule)
            {
                // nodeID here is not a node but a selector for which reference entry the line
                // carries: 0 for NODL, 1 for NXZ, 2 for NYX. It stays -1 when none of them
                // appears, in which case the switch matches no case and the line adds nothing.
                int nodeID = -1;

                // store all required values first
                foreach (KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;
                    // Every entry of the line is scanned, so the last of these three names in the
                    // line decides the case. For example, a line with NODL followed by NYX selects
                    // 2 and reads only NYX.
                    if (entryName == "NODL")
                    {
                        nodeID = 0;
                    }
                    else if (entryName == "NXZ")
                    {
                        nodeID = 1;
                    }
                    else if (entryName == "NYX")
                    {
                        nodeID = 2;
                    }

                    // add new
                    moduleEntrySet[entryName] = entry;
                }

                // All three cases resolve their entry in the same way and differ only in which key
                // they read.
                switch (nodeID)
                {
                    case 0:
                        {
                            int bcNodeID = -1;

                            // Node label && id
                            KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NODL");
                            // An integer value is used directly as the node ID, without checking
                            // it against the model. Otherwise the text is tried as a node label,
                            // and if that also fails bcNodeID keeps -1 and no boundary condition
                            // is added.
                            if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                            {
                                bcNodeID = (int)entryNodl.EvaluatedValueAsInt;
                            }
                            else
                            {
                                // The null test is repeated because the outer branch is also
                                // reached when entryNodl is null; the label lookup only runs on an
                                // existing entry whose value is not an integer.
                                if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                                {
                                    bcNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                                }
                            }

                            // add boundary condition
                            if (bcNodeID != -1) model.AddBoundaryCondition(bcNodeID);

                        }
                        break;

                    case 1:
                        {
                            int bcNodeID = -1;

                            // Node label && id
                            KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NXZ");
                            // Same resolution as case 0, applied to the NXZ entry.
                            if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                            {
                                bcNodeID = (int)entryNodl.EvaluatedValueAsInt;
                            }
                            else
                            {
                                if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                                {
                                    bcNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                                }
                            }

                            // add boundary condition
                            if (bcNodeID != -1) model.AddBoundaryCondition(bcNodeID);

                        }
                        break;

                    case 2:
                        {
                            int bcNodeID = -1;

                            // Node label && id
                            KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NYX");
                            // Same resolution as case 0, applied to the NYX entry.
                            if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                            {
                                bcNodeID = (int)entryNodl.EvaluatedValueAsInt;
                            }
                            else
                            {
                                if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                                {
                                    bcNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                                }
                            }

                            // add boundary condition
                            if (bcNodeID != -1) model.AddBoundaryCondition(bcNodeID);

                        }
                        break;

                }

                // clear the current line
                moduleEntrySet.Clear();
            }
        }




        /// <summary>
        /// Extracts all seabed point masses
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddAllPointMasses(IModelDescription model)
        {
            // get node keyword
            KeywordStorage nodeKeyword = keyStore.FindFirstKeywordStorage("$CNL", "Restraints&Loads");
            // A missing $CNL keyword means there are no point masses to extract.
            if (nodeKeyword == null)
            {
                return;
            }
            List<KeywordLineStorage> nodeModule = nodeKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            // loop each node
            foreach (KeywordLineStorage currLine in nodeModule)
            {

                // store all required values first
                foreach (KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;
                    // Assigning through the indexer rather than Add lets a repeated entry name in
                    // one line overwrite the earlier entry instead of throwing.
                    moduleEntrySet[entryName] = entry;
                }

                // Every line of this keyword is treated as a point mass line. A line without a
                // NODL entry, or whose NODL cannot be resolved, leaves -1 and is skipped.
                int bcNodeID = -1;

                // Node label && id
                KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NODL");
                if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                {
                    bcNodeID = (int)entryNodl.EvaluatedValueAsInt;
                }
                else
                {
                    if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                    {
                        bcNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                    }
                }

                // add seabed point mass
                if (bcNodeID != -1) model.AddPointMass(bcNodeID);

                // clear the current line
                moduleEntrySet.Clear();
            }
        }




        /// <summary>
        /// Extracts all subsurface buoyancy forces
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddAllPointBuoyancies(IModelDescription model)
        {
            // get node keyword
            KeywordStorage nodeKeyword = keyStore.FindFirstKeywordStorage("$CPB", "Restraints&Loads");
            // Without a $CPB keyword there are no point buoyancies.
            if (nodeKeyword == null)
            {
                return;
            }
            List<KeywordLineStorage> nodeModule = nodeKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            // loop each node
            foreach (KeywordLineStorage currLine in nodeModule)
            {
                // store all required values first
                foreach (KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;
                    moduleEntrySet[entryName] = entry;
                }

                // check if this is the point buoyancy extraction line
                if (moduleEntrySet.ContainsKey("NODL"))
                {
                    // Lines without NODL never reach this point. A NODL that is neither an integer
                    // nor a known node label also leaves -1, and no buoyancy is added.
                    int bcNodeID = -1;

                    // Node label && id
                    KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NODL");
                    if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                    {
                        bcNodeID = (int)entryNodl.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                        {
                            bcNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                        }
                    }

                    // add point buoyancy
                    if (bcNodeID != -1) model.AddPointBuoy(bcNodeID);
                }

                // clear the current line
                moduleEntrySet.Clear();
            }
        }




        /// <summary>
        /// Extract all point loads
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddAllPointLoads(IModelDescription model)
        {
            // get node keyword
            KeywordStorage nodeKeyword = keyStore.FindFirstKeywordStorage("$NFL", "Restraints&Loads");
            // Without a $NFL keyword there are no point or distributed loads.
            if (nodeKeyword == null) return;
            List<KeywordLineStorage> nodeModule = nodeKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            // loop each node
            foreach (KeywordLineStorage currLine in nodeModule)
            {
                // ok is reset for each line, so a failed line does not block the lines after it.
                bool ok = true;

                // store all required values first
                foreach (KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;
                    moduleEntrySet[entryName] = entry;
                }

                // Only one branch runs per line, chosen in the order NODL, EP1, $EIL, $ELE. A line
                // carrying both NODL and EP1 is handled as a NODL point load and its EP1 is
                // ignored. A line with none of these keys adds nothing.
                if (moduleEntrySet.ContainsKey("NODL"))               // expension joint - force
                {
                    int plNodeID = -1;
                    int plDir = -1;
                    bool plIsForce = true;

                    // Node label && id
                    KeywordEntryStorage entryNodl = moduleEntrySet.ItemOrDefault("NODL");
                    if (entryNodl != null && entryNodl.EvaluatedValueAsInt != null)
                    {
                        plNodeID = (int)entryNodl.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryNodl != null && model.IsNodeLabel(entryNodl.EvaluatedValue))
                        {
                            plNodeID = model.GetNodeFromLabel(entryNodl.EvaluatedValue);
                        }
                    }

                    // An unresolved node fails the line, but the direction and EF lookups below
                    // still run.
                    if (plNodeID == -1) ok = false;

                    var moduleDIR = moduleEntrySet.ItemOrDefault("ITDI");
                    // ITDI must evaluate to an integer; it is passed unchanged as the load
                    // direction.
                    if (moduleDIR != null && moduleDIR.EvaluatedValueAsInt != null)
                    {
                        plDir = (int)moduleDIR.EvaluatedValueAsInt;
                    }
                    else
                    {
                        ok = false;
                    }

                    var moduleF = moduleEntrySet.ItemOrDefault("EF");
                    if (moduleF != null && moduleF.EvaluatedValueAsFloat != null)
                    {
                        // Only the sign of EF is kept: a value above zero marks the load as a
                        // force, while zero or any negative value passes false. For example, EF =
                        // -2.5 gives plIsForce false.
                        plIsForce = moduleF.EvaluatedValueAsFloat > 0;
                    }
                    else
                    {
                        ok = false;
                    }

                    // add keeper force if connected
                    if (ok == true) model.AddPointLoad(plNodeID, plDir, plIsForce);

                } else if (moduleEntrySet.ContainsKey("EP1"))        // inline bending moment
                {
                    // The EP1 value is resolved through the node lookups, and the result is passed
                    // to AddPointLoad with the direction fixed at 1 and the force flag fixed at
                    // true.
                    int plElemID = -1;

                    // Node label && id
                    KeywordEntryStorage entryEP1 = moduleEntrySet.ItemOrDefault("EP1");
                    if (entryEP1 != null && entryEP1.EvaluatedValueAsInt != null)
                    {
                        plElemID = (int)entryEP1.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryEP1 != null && model.IsNodeLabel(entryEP1.EvaluatedValue))
                        {
                            plElemID = model.GetNodeFromLabel(entryEP1.EvaluatedValue);
                        }
                    }

                    if (plElemID == -1) ok = false;

                    // add keeper force if connected
                    if (ok == true) model.AddPointLoad(plElemID, 1, true);

                } else if (moduleEntrySet.ContainsKey("$EIL"))        // element distribution load
                {
                    // Both the element reference and the LDN case must resolve to something other
                    // than -1 for the distributed load to be added.
                    int plElemID = -1;
                    int plCaseID = -1;

                    // Node label && id
                    KeywordEntryStorage entryEIL = moduleEntrySet.ItemOrDefault("$EIL");
                    if (entryEIL != null && entryEIL.EvaluatedValueAsInt != null)
                    {
                        plElemID = (int)entryEIL.EvaluatedValueAsInt;
                    }
                    else
                    {
                        // A non-integer $EIL value is looked up as an element label, and the
                        // lookup result is cast to int before use.
                        if (entryEIL != null && model.IsElementLabel(entryEIL.EvaluatedValue))
                        {
                            plElemID = (int)model.GetElementFromLabel(entryEIL.EvaluatedValue);
                        }
                    }

                    if (plElemID == -1) ok = false;

                    // LDN follows the same integer-then-label rule as the element reference, using
                    // the element label lookups for its text value.
                    KeywordEntryStorage entryLDN = moduleEntrySet.ItemOrDefault("LDN");
                    if (entryLDN != null && entryLDN.EvaluatedValueAsInt != null)
                    {
                        plCaseID = (int)entryLDN.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryLDN != null && model.IsElementLabel(entryLDN.EvaluatedValue))
                        {
                            plCaseID = (int)model.GetElementFromLabel(entryLDN.EvaluatedValue);
                        }
                    }

                    if (plCaseID == -1) ok = false;

                    // add keeper force if connected
                    if (ok == true) model.AddDistributedLoad(plElemID, plCaseID);

                } else if (moduleEntrySet.ContainsKey("$ELE"))        // element distribution load - internal
                {
                    // Handled exactly like the $EIL branch, except that the element reference is
                    // read from $ELE; both branches call AddDistributedLoad.
                    int plElemID = -1;
                    int plCaseID = -1;

                    // Node label && id
                    KeywordEntryStorage entryEIL = moduleEntrySet.ItemOrDefault("$ELE");
                    if (entryEIL != null && entryEIL.EvaluatedValueAsInt != null)
                    {
                        plElemID = (int)entryEIL.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryEIL != null && model.IsElementLabel(entryEIL.EvaluatedValue))
                        {
                            plElemID = (int)model.GetElementFromLabel(entryEIL.EvaluatedValue);
                        }
                    }

                    if (plElemID == -1) ok = false;

                    KeywordEntryStorage entryLDN = moduleEntrySet.ItemOrDefault("LDN");
                    if (entryLDN != null && entryLDN.EvaluatedValueAsInt != null)
                    {
                        plCaseID = (int)entryLDN.EvaluatedValueAsInt;
                    }
                    else
                    {
                        if (entryLDN != null && model.IsElementLabel(entryLDN.EvaluatedValue))
                        {
                            plCaseID = (int)model.GetElementFromLabel(entryLDN.EvaluatedValue);
                        }
                    }

                    if (plCaseID == -1) ok = false;

                    // add keeper force if connected
                    if (ok == true) model.AddDistributedLoad(plElemID, plCaseID);

                }


                // clear the current line
                moduleEntrySet.Clear();
            }
        }




        /// <summary>
        /// Extracts all vessels
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddAllVessels(IModelDescription model)
        {
            // get vessel keyword
            KeywordStorage vesselKeyword = keyStore.FindFirstKeywordStorage("$FVB", "Restraints&Loads");
            // Without a $FVB keyword there are no vessels to add.
            if (vesselKeyword == null)
            {
                return;
            }
            List<KeywordLineStorage> vesselModule = vesselKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            // vesselCount counts only vessels actually added, so vessel IDs run 0, 1, 2 and so on
            // even when some lines are rejected.
            int vesselCount = 0;

            // loop each element
            foreach (KeywordLineStorage currLine in vesselModule)
            {
                // ok is reset per line so one incomplete vessel does not block later ones.
                bool ok = true;

                // store all required values first
                foreach(KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;
                    moduleEntrySet[entryName] = entry;
                }
                   
                // check if this is the vessel extraction line
                if (moduleEntrySet.ContainsKey("XZ"))
                {
                    // A line counts as a vessel line only when it carries XZ. The label from VAL
                    // is optional and falls back to an empty string.
                    double vesselAngle, vesselTx, vesselRy, vesselRz;
                    string vesselLabel = moduleEntrySet.ContainsKey("VAL") ? moduleEntrySet.ItemOrDefault("VAL").EvaluatedValue : string.Empty;
                    vesselAngle = vesselTx = vesselRy = vesselRz = 0.0;

                    // XZ, YA, ZA and AXF are all required and are passed as vesselTx, vesselRy,
                    // vesselRz and vesselAngle. If any one is absent or not numeric nothing is
                    // added, although all four are still looked up.
                    var vesselLVSmodule = moduleEntrySet.ItemOrDefault("XZ");
                    if (vesselLVSmodule != null && vesselLVSmodule.EvaluatedValueAsFloat != null) 
                    {
                        vesselTx = (float)vesselLVSmodule.EvaluatedValueAsFloat;
                    }
                    else 
                    {
                        ok = false;
                    }

                    var vesselTYSmodule = moduleEntrySet.ItemOrDefault("YA");
                    if (vesselTYSmodule != null && vesselTYSmodule.EvaluatedValueAsFloat != null) 
                    {
                        vesselRy = (float)vesselTYSmodule.EvaluatedValueAsFloat;
                    }
                    else 
                    {
                        ok = false;
                    }

                    var vesselTZSmodule = moduleEntrySet.ItemOrDefault("ZA");
                    if (vesselTZSmodule != null && vesselTZSmodule.EvaluatedValueAsFloat != null) 
                    {
                        vesselRz = (float)vesselTZSmodule.EvaluatedValueAsFloat;
                    }
                    else 
                    {
                        ok = false;
                    }

                    var vesselODEmodule = moduleEntrySet.ItemOrDefault("AXF");
                    if (vesselODEmodule != null && vesselODEmodule.EvaluatedValueAsFloat != null)
                    {
                        vesselAngle = (float)vesselODEmodule.EvaluatedValueAsFloat;
                    }
                    else
                    {
                        ok = false;
                    }

                    if (ok == true) 
                    {
                        model.AddVesselInfo(vesselCount, vesselLabel, vesselTx, vesselRy, vesselRz, vesselAngle);
                        vesselCount++;
                    }

                    // clear the current line
                    moduleEntrySet.Clear();
                }
            }
        }

        /// <summary>
        /// Extracts vessel data
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        private void AddVesselData(IModelDescription model)
        {
            // get vessel keyword
            KeywordStorage vesselKeyword = keyStore.FindFirstKeywordStorage("$FIL", "Restraints&Loads");
            // Without a $FIL keyword there is no vessel vertex data.
            if (vesselKeyword == null)
            {
                return;
            }
            // Groups are formed across line boundaries because the dictionary is not cleared per
            // line, and a group ends only when the next VAL entry arrives. For example, entries
            // VAL, XZ, YA, ZA, VAL, XZ, YA, ZA save the first four as vessel 0 when the second VAL
            // is met, and the last four are saved after the loop as vessel 1.
            List<KeywordLineStorage> vesselModule = vesselKeyword.GetMatchedLineList();

            // prepare dictionary to store my data
            Dictionary<string, KeywordEntryStorage> moduleEntrySet = new Dictionary<string, KeywordEntryStorage>();

            int vesselCount = 0;

            // loop each element
            foreach (KeywordLineStorage currLine in vesselModule)
            {
                // store all required values first
                foreach (KeywordEntryStorage entry in currLine.Content)
                {
                    // store for each nodes
                    string entryName = entry.EntrySyntax.Name;

                    // check if this is the vessel extraction line
                    if (entryName == "VAL" && moduleEntrySet.ContainsKey("VAL"))
                    {
                        // save the data
                        AddVesselVertices(model, moduleEntrySet, vesselCount);
                        // This counter advances for every group handed to AddVesselVertices, even
                        // when that method returns without adding anything, so each ID matches the
                        // group's position in the keyword.
                        vesselCount++;

                        // clear the current line
                        moduleEntrySet.Clear();
                    }

                    // The entry is stored after the flush check, so a new VAL starts the next
                    // group instead of overwriting the label of the group just saved.
                    moduleEntrySet[entryName] = entry;
                }
            }

            // The last group has no following VAL to trigger its save, so it is saved here. If no
            // VAL entry was ever seen, nothing is saved.
            if (moduleEntrySet.ContainsKey("VAL"))
            {
                // save the data
                AddVesselVertices(model, moduleEntrySet, vesselCount);
            }
        }

        /// <summary>
        /// Extracts vessel vertices
        /// </summary>
        /// <param name="model">model currently analyzing</param>
        /// <param name="moduleEntrySet">entry information</param>
        /// <param name="vesselCount">vessel ID</param>
        private void AddVesselVertices(IModelDescription model, Dictionary<string, KeywordEntryStorage> moduleEntrySet, int vesselCount)
        {
            // Get value
            string vesselLabel;
            // A group without a VAL label is ignored. Both calls in AddVesselData only pass groups
            // that contain VAL.
            if (moduleEntrySet.ContainsKey("VAL"))
            {
                vesselLabel = moduleEntrySet.ItemOrDefault("VAL").EvaluatedValue;
            }
            else
            {
                return;
            }

            // Determine X, Y, Z
            System.Windows.Media.Media3D.Vector3D dispXYZ;
            // AXF is optional here and defaults to 0, which also selects the unrotated offset
            // below.
            double vesselAngle = 0.0;

            // XZ, YA and ZA must all be present and numeric, otherwise the vessel is dropped
            // without any call to the model. Together they form the vessel's base point.
            if (moduleEntrySet.ContainsKey("XZ"))
            {
                if (moduleEntrySet["XZ"].EvaluatedValueAsFloat != null)
                {
                    if (moduleEntrySet.ContainsKey("YA") && moduleEntrySet["YA"].EvaluatedValueAsFloat != null)
                    {
                        if (moduleEntrySet.ContainsKey("ZA") && moduleEntrySet["ZA"].EvaluatedValueAsFloat != null)
                        {
                            vesselAngle = moduleEntrySet.ContainsKey("AXF") && moduleEntrySet["AXF"].EvaluatedValueAsFloat != null ?
                                (float)moduleEntrySet["AXF"].EvaluatedValueAsFloat : 0.0;
                            dispXYZ = new System.Windows.Media.Media3D.Vector3D(
                                moduleEntrySet["XZ"].EvaluatedValueAsFloat.Value,
                                moduleEntrySet["YA"].EvaluatedValueAsFloat.Value,
                                moduleEntrySet["ZA"].EvaluatedValueAsFloat.Value);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // store vessel point data
            if (moduleEntrySet.ContainsKey("XF"))
            {
                // The offset is optional: without a numeric XF the base point is used as it
                // stands, and with it LYF and LZF default to 0 when missing. The resulting point
                // and the angle are passed to AddVesselInfo in the same position parameters that
                // AddAllVessels fills from XZ, YA and ZA.
                if (moduleEntrySet["XF"].EvaluatedValueAsFloat != null)
                {
                    double vesselLYF = moduleEntrySet.ContainsKey("LYF") && moduleEntrySet["LYF"].EvaluatedValueAsFloat != null ?
                        (float)moduleEntrySet["LYF"].EvaluatedValueAsFloat.Value : 0.0;
                    double vesselLZF = moduleEntrySet.ContainsKey("LZF") && moduleEntrySet["LZF"].EvaluatedValueAsFloat != null ?
                        (float)moduleEntrySet["LZF"].EvaluatedValueAsFloat.Value : 0.0;

                    // With no angle the offset (XF, LYF, LZF) is added as given; for example, base
                    // (10, 0, 0) and offset (2, 3, 4) give (12, 3, 4). The exact comparison with 0
                    // sends any nonzero angle, however small, down the rotation path.
                    if (vesselAngle == 0)
                    {
                        dispXYZ += new System.Windows.Media.Media3D.Vector3D(
                            (float)moduleEntrySet["XF"].EvaluatedValueAsFloat,
                            vesselLYF,
                            vesselLZF);
                    }
                    else
                    {
                        // The Y-Z part of the offset is rotated about X by the vessel angle in
                        // degrees: it is converted to polar form, the angle is added, and the
                        // result is converted back to Y and Z. For LYF 3, LZF 4 and an angle of
                        // 90, dist is 5 and the polar angle becomes about 0.927 + 1.571 = 2.498
                        // rad, so the added Y and Z are -4 and 3. XF itself is added unrotated.
                        double dist = Math.Sqrt(vesselLYF * vesselLYF + vesselLZF * vesselLZF);
                        double angle = Math.Atan2(vesselLZF, vesselLYF) + AngleConversion.DegreesToRadians(vesselAngle);
                        dispXYZ += new System.Windows.Media.Media3D.Vector3D(
                            (float)moduleEntrySet["XF"].EvaluatedValueAsFloat,
                            dist * Math.Cos(angle),
                            dist * Math.Sin(angle));
                    }
                }
            }

            // save the data
            model.AddVesselInfo(vesselCount, vesselLabel, dispXYZ.X, dispXYZ.Y, dispXYZ.Z, vesselAngle);
        }
    }
}
