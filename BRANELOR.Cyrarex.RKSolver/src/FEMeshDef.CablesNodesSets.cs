/*
 * Reads cable, node-curvature, element-set and geometric-set definitions from the part's keyword
 * storage and passes them into an IModelDescription. Each method takes the first keyword storage
 * found for its keyword under Part and returns quietly when there is none. It then walks the
 * matched lines, indexes each line's entries by syntax name, and reads each value either as a
 * number or as a label resolved through meshInterface. A definition is added only when every
 * required field resolved. ProcessSets carries a current set label from line to line, so a label
 * line must come before the member lines that belong to it.
 */
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Commands;
using BRANELOR.Cyrarex.Commands.VariableBindings;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    public partial class FEMeshDef
    {
        /// <summary>
        /// Builds one cable per matched line from an identifier, two end nodes and a length, and
        /// calls AddCable only when all four were read.
        /// </summary>
        private void ProcessCables(IModelDescription meshInterface)
        {
            KeywordStorage kwStorage;
            {
                List<KeywordLineStorage> matchedLineContents;

                // The Cable keyword is searched within Part scope; a null result means the part
                // defines no cables, so the method returns without touching meshInterface.
                kwStorage = keyStore.FindFirstKeywordStorage(Traslator.TextProjectFile.Cable, Traslator.TextProjectFile.Part);

                if (kwStorage == null)
                {
                    return;
                }

                matchedLineContents = kwStorage.GetMatchedLineList();

                // One map is reused for every line and emptied at the end of each pass, so lookups
                // only ever see entries from the current line.
                Dictionary<string, KeywordEntryStorage> keyToEntryMap = new Dictionary<string, KeywordEntryStorage>();

                foreach (KeywordLineStorage matchedLine in matchedLineContents)
                {
                    foreach (KeywordEntryStorage lineEntry in matchedLine.Content)
                    {
                        // Entries are keyed by syntax name; if a line repeats a name, the later
                        // entry overwrites the earlier one.
                        keyToEntryMap[lineEntry.EntrySyntax.Name] = lineEntry;
                    }

                    {
                        bool isComplete;

                        int id;
                        int node1;
                        int node2;
                        double length;

                        // isComplete starts true and is cleared by any required field that cannot
                        // be read; the cable is added only if it is still true after all four
                        // checks.
                        isComplete = true;

                        // -1 serves as the "not read" marker for the id and both nodes, so a field
                        // that actually evaluates to -1 is treated the same as a missing one.
                        id = -1;
                        node1 = -1;
                        node2 = -1;

                        length = 0.0;

                        {
                            KeywordEntryStorage entry;

                            // The lookup result is checked for null before use, which covers a
                            // line that has no Identifier entry.
                            entry = keyToEntryMap.ItemOrDefault(Traslator.TextProjectFile.Identifier);

                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    id = entry.EvaluatedValueAsInt.Value;
                                }
                            }
                        }

                        // An identifier that is present but does not evaluate to an integer also
                        // leaves id at -1 and marks the line incomplete.
                        if (id == -1) { isComplete = false; }

                        {
                            KeywordEntryStorage entry;

                            // A node may be written as an integer or as a node label known to the
                            // mesh. For example, a value of 7 gives node 7, while a label is
                            // converted by GetNodeFromLabel. A value that is neither leaves the
                            // node at -1.
                            entry = keyToEntryMap.ItemOrDefault(Traslator.TextProjectFile.Node1);

                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    node1 = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsNodeLabel(entry.EvaluatedValue))
                                {
                                    // The label branch is tried only when the integer conversion
                                    // failed, so a value that parses as an integer is never looked
                                    // up as a label.
                                    node1 = meshInterface.GetNodeFromLabel(entry.EvaluatedValue);
                                }
                            }
                        }

                        if (node1 == -1) { isComplete = false; }

                        {
                            KeywordEntryStorage entry;

                            // The second end node is resolved by the same integer-then-label rule
                            // as the first.
                            entry = keyToEntryMap.ItemOrDefault(Traslator.TextProjectFile.Node2);

                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    node2 = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsNodeLabel(entry.EvaluatedValue))
                                {
                                    node2 = meshInterface.GetNodeFromLabel(entry.EvaluatedValue);
                                }
                            }
                        }

                        if (node2 == -1) { isComplete = false; }

                        {
                            KeywordEntryStorage entry;

                            entry = keyToEntryMap.ItemOrDefault(Traslator.TextProjectFile.Length);

                            // Length has no default fallback: a missing entry or a non-numeric
                            // value marks the cable incomplete, and the initial 0.0 is never used.
                            if (entry != null && entry.EvaluatedValueAsFloat != null)
                            {
                                length = (float)entry.EvaluatedValueAsFloat.Value;
                            }
                            else { isComplete = false; }
                        }

                        if (isComplete == true)
                        {
                            // Reached only when the id, both nodes and the length all resolved on
                            // this line.
                            meshInterface.AddCable(id, node1, node2, length);
                        }
                    }
                    // Without this reset, a later line that omits a field would pick up that
                    // field's entry from an earlier line.
                    keyToEntryMap.Clear();
                }
            }
        }


        /// <summary>
        /// A function to process all node curvature definitions in the part of interest
        /// </summary>
        private void ProcessNodes(IModelDescription meshInterface)
        {
            // Handles two line forms under the Node keyword. The direct form gives one node, a
            // curve id and a radius. The generate form gives a first node, a last node, an
            // optional count and a curve.
            KeywordStorage kwStorage;
            {
                List<KeywordLineStorage> matchedLineContents;

                // A missing Node storage means the part has no curvature definitions, so nothing
                // is added.
                kwStorage = keyStore.FindFirstKeywordStorage(Traslator.TextProjectFile.Node, Traslator.TextProjectFile.Part);

                if (kwStorage == null)
                {
                    return;
                }

                matchedLineContents = kwStorage.GetMatchedLineList();

                System.Collections.Generic.Dictionary<string, KeywordEntryStorage> keyToEntry = new Dictionary<string, KeywordEntryStorage>();

                foreach (KeywordLineStorage matchedLine in matchedLineContents)
                {
                    // The form is chosen by whether the line contains a CurvNode entry at all,
                    // before any value is checked. A line with CurvNode always takes the direct
                    // branch, even if its value fails to resolve.
                    bool mode0 = matchedLine.Content.Any(entry => entry.EntrySyntax.Name == Traslator.TextProjectFile.CurvNode);
                    // Despite its name, stop means "all required fields read": it starts true and
                    // is set false by any missing field, and the add call runs only while it is
                    // still true.
                    bool stop = true;

                    foreach (KeywordEntryStorage entry in matchedLine.Content)
                    {
                        var key = entry.EntrySyntax.Name;
                        // Entries are indexed by name as in ProcessCables, with later duplicates
                        // on a line replacing earlier ones.
                        keyToEntry[key] = entry;
                    } // End of "foreach (KeywordEntryStorage entry in matchedLine.Content)"

                    if (mode0)
                    {
                        int Node = -1;
                        int Curve = -1;
                        double R = 0.0;

                        {
                            // The node uses the same rule as cable ends: an integer first,
                            // otherwise a node label resolved through meshInterface, otherwise -1.
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.CurvNode);
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    Node = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsNodeLabel(entry.EvaluatedValue))
                                {
                                    Node = meshInterface.GetNodeFromLabel(entry.EvaluatedValue);
                                }
                            }
                        }
                        if (Node == -1) { stop = false; }

                        //Get Curve Value
                        {
                            // The direct form reads the curve from the CurveId entry, while the
                            // generate form below reads it from Curve, so the two forms use
                            // different entry names.
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.CurveId);
                            if (entry != null && entry.EvaluatedValueAsInt != null)
                            {
                                Curve = entry.EvaluatedValueAsInt.Value;
                            }
                            else { stop = false; }
                        }

                        //Get Radius Value
                        {
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.Radius);
                            // The radius must evaluate as a floating-point value; otherwise the
                            // line is skipped.
                            if (entry != null && entry.EvaluatedValueAsFloat != null)
                            {
                                R = (float)entry.EvaluatedValueAsFloat.Value;
                            }
                            else { stop = false; }
                        }

                        if (stop == true)
                        {
                            // The direct form adds one node with its curve id and radius.
                            meshInterface.AddNodeCurvDirect(Node, Curve, R);
                        }
                    }
                    else
                    {
                        int first_node = -1;
                        int last_node = -1;
                        // num_node is nullable because the count is optional: a missing or
                        // non-integer Numb entry leaves it null and does not block the add.
                        int? num_node = null;
                        int curve = -1;

                        //Get First Node
                        {
                            // The generate form reads its first and last nodes from the same
                            // Node1/Node2 entry names that cables use for their end points.
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.Node1);
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    first_node = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsNodeLabel(entry.EvaluatedValue))
                                {
                                    first_node = meshInterface.GetNodeFromLabel(entry.EvaluatedValue);
                                }
                            }
                        }

                        if (first_node == -1) { stop = false; }

                        //Get Last Node
                        {
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.Node2);
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    last_node = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsNodeLabel(entry.EvaluatedValue))
                                {
                                    last_node = meshInterface.GetNodeFromLabel(entry.EvaluatedValue);
                                }
                            }
                        }
                        if (last_node == -1) { stop = false; }

                        //Get Num Node
                        {
                            // Unlike the node and curve fields, a failed count lookup does not
                            // clear stop.
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.Numb);
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    num_node = entry.EvaluatedValueAsInt.Value;
                                }
                            }
                        }

                        //Get Curve Value
                        {
                            KeywordEntryStorage entry = keyToEntry.ItemOrDefault(Traslator.TextProjectFile.Curve);
                            if (entry != null && entry.EvaluatedValueAsInt != null)
                            {
                                // An integer curve is required; without it the generate line is
                                // dropped.
                                curve = entry.EvaluatedValueAsInt.Value;
                            }
                            else { stop = false; }
                        }

                        if (stop == true)
                        {
                            // num_node is passed on as-is, so a null count reaches
                            // AddNodeCurvGenerate unchanged.
                            meshInterface.AddNodeCurvGenerate(first_node, last_node, curve, num_node);
                        }
                    }

                    // The map is emptied so the next line's form test and lookups see only that
                    // line's entries.
                    keyToEntry.Clear();
                }
            }
        }


        /// <summary>
        /// A function to process element sets found in part's keyword storage
        /// </summary>
        /// <param name="meshInterface">Interface to mesh definition</param>
        private void ProcessSets(IModelDescription meshInterface)
        {
            // Set lines are searched under the Set keyword within Part scope.
            KeywordStorage kwStorage = keyStore.FindFirstKeywordStorage(Traslator.TextProjectFile.Set, Traslator.TextProjectFile.Part);

            // Note that this is optional, so just skip it if this keyword storage container isn't available
            if (kwStorage == null)
            {
                return;
            }

            List<KeywordLineStorage> matchedLineContents = kwStorage.GetMatchedLineList();

            // Each key maps to a list because a set line can carry several entries with the same
            // name, such as a list of members. The range and control branches read only the first
            // entry of their list.
            Dictionary<string, List<KeywordEntryStorage>> keyEntryMap = new Dictionary<string, List<KeywordEntryStorage>>();

            // currentLabel persists across lines and starts null, so member lines that come before
            // any label line are ignored.
            string currentLabel = null;

            foreach (KeywordLineStorage matchedLine in matchedLineContents)
            {
                // Used only by the range branch, where it means "both endpoints resolved".
                bool stop = true;

                foreach (KeywordEntryStorage entry in matchedLine.Content)
                {
                    var key = entry.EntrySyntax.Name;

                    if (!keyEntryMap.ContainsKey(key))
                    {
                        keyEntryMap[key] = new List<KeywordEntryStorage>();
                    }

                    keyEntryMap[key].Add(entry);
                } // End of "foreach (KeywordEntryStorage entry in matchedLine.Content)"

                // The branches are tested in a fixed order: label, member list, range, then
                // control match. Only the first one that matches runs for a given line.
                if (keyEntryMap.ContainsKey(Traslator.TextProjectFile.NodeCurvLabel))
                {
                    // Collect the name of the element set
                    currentLabel = keyEntryMap.ItemOrDefault(Traslator.TextProjectFile.NodeCurvLabel)[0].EvaluatedValue;
                }
                else if (keyEntryMap.ContainsKey(Traslator.TextProjectFile.NodeCurvList))
                {
                    // Every entry named NodeCurvList on the line is treated as one member of the
                    // current set.
                    List<KeywordEntryStorage> nodeCurvLines = keyEntryMap[Traslator.TextProjectFile.NodeCurvList];
                    if (currentLabel != null)
                    {
                        foreach (KeywordEntryStorage nodeCurv in nodeCurvLines)
                        {
                            int element = -1;

                            // Each member is an integer or an element label resolved through
                            // meshInterface. A member that is neither stays -1 and is skipped
                            // without affecting the other members.
                            if (nodeCurv.EvaluatedValueAsInt != null)
                            {
                                element = nodeCurv.EvaluatedValueAsInt.Value;
                            }
                            else if (meshInterface.IsElementLabel(nodeCurv.EvaluatedValue))
                            {
                                element = meshInterface.GetElementFromLabel(nodeCurv.EvaluatedValue);
                            }

                            if (element != -1)
                            {
                                // Add or append if it already exists
                                meshInterface.AddOrUpdateSetDefinition(currentLabel, element);
                            }
                        }
                    } // End of "if (currentLabel != null)"
                }
                else if (keyEntryMap.ContainsKey(Traslator.TextProjectFile.NodeCurv1))
                {
                    // A range needs a current label and at least one entry under each endpoint
                    // name; a line missing either endpoint is ignored.
                    if (currentLabel != null &&
                        keyEntryMap[Traslator.TextProjectFile.NodeCurv1].Count > 0 &&
                        keyEntryMap.ContainsKey(Traslator.TextProjectFile.NodeCurv2) &&
                        keyEntryMap[Traslator.TextProjectFile.NodeCurv2].Count > 0)
                    {
                        int element1 = -1;
                        int element2 = -1;
                        int? num = null;

                        //Get First Element
                        {
                            // Only the first NodeCurv1 entry is used as the start of the range.
                            KeywordEntryStorage entry = keyEntryMap[Traslator.TextProjectFile.NodeCurv1][0];
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    element1 = entry.EvaluatedValueAsInt.Value;
                                }

                                else if (meshInterface.IsElementLabel(entry.EvaluatedValue))
                                {
                                    element1 = meshInterface.GetElementFromLabel(entry.EvaluatedValue);
                                }
                            }
                            else { stop = false; }
                        }
                        // An endpoint that is neither an integer nor a known element label leaves
                        // -1 and cancels the range.
                        if (element1 == -1) { stop = false; }

                        //Get Last Element
                        {
                            // The end of the range follows the same integer-then-label rule as the
                            // start.
                            KeywordEntryStorage entry = keyEntryMap[Traslator.TextProjectFile.NodeCurv2][0];
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    element2 = entry.EvaluatedValueAsInt.Value;
                                }
                                
                                else if (meshInterface.IsElementLabel(entry.EvaluatedValue))
                                {
                                    element2 = meshInterface.GetElementFromLabel(entry.EvaluatedValue);
                                }
                            }
                            else { stop = false; }
                        }
                        if (element2 == -1) { stop = false; }

                        //Get Num
                        if (keyEntryMap.ContainsKey(Traslator.TextProjectFile.Numb))
                        {
                            // The count is optional; a Numb entry that is not an integer leaves
                            // num null.
                            KeywordEntryStorage entry = keyEntryMap[Traslator.TextProjectFile.Numb][0];
                            if (entry != null)
                            {
                                if (entry.EvaluatedValueAsInt != null)
                                {
                                    num = entry.EvaluatedValueAsInt.Value;
                                }
                            }
                        }

                        if (stop == true)
                        {
                            // The overload is chosen by whether a count was read. For example,
                            // endpoints 10 and 20 with no count call the two-element form, while
                            // the same endpoints with a count of 5 add the count as a fourth
                            // argument.
                            if (num == null)
                            {
                                meshInterface.AddOrUpdateSetDefinition(currentLabel, element1, element2);
                            }
                            else
                            {
                                meshInterface.AddOrUpdateSetDefinition(currentLabel, element1, element2, num.Value);
                            }
                        }
                    }
                }
                else if (keyEntryMap.ContainsKey(Traslator.TextProjectFile.ControlLineMatch))
                {
                    if (currentLabel != null)
                    {
                        // The control-match value is passed as its evaluated text through the
                        // string overload, not converted to an element number.
                        meshInterface.AddOrUpdateSetDefinition(currentLabel, keyEntryMap[Traslator.TextProjectFile.ControlLineMatch][0].EvaluatedValue);
                    }
                }

                // Emptying the per-line lists here keeps entries from one line out of the next
                // line's branch test, while currentLabel deliberately survives the reset.
                keyEntryMap.Clear();
            }

            // Resolve any nested sets
            meshInterface.ResolveSetDefinitions();
        }


        /// <summary>
        /// A function to process geometric sets found in part's keyword storage
        /// </summary>
        /// <param name="meshInterface">Interface to mesh definition</param>
        private void ProcessGeomSets(IModelDescription meshInterface)
        {
            // Geometric sets are optional in the same way; a missing Geometric storage skips the
            // whole step.
            KeywordStorage kwStorage = keyStore.FindFirstKeywordStorage(Traslator.TextProjectFile.Geometric, Traslator.TextProjectFile.Part);

            // Note that this is optional, so just skip it if this keyword storage container isn't available
            if (kwStorage == null)
            {
                return;
            }

            // GenerateGeomSets yields pairs, and each pair's first and second items are passed in
            // order to AddGeometricSet.
            foreach (var nv in GenerateGeomSets(kwStorage))
            {
                meshInterface.AddGeometricSet(nv.Item1, nv.Item2);
            }
        }
    }
}
