/*
 * Converts keyword lines already parsed into a KeywordFileStorage into model entries on an
 * IModelDescription: node and element labels, nodes, auxiliary nodes, node equivalences, elements,
 * auxiliary elements, panels and auxiliary panel bodies. Each reader takes the first keyword
 * storage for one keyword under "NODE" and maps each line's entries by syntax name in a dictionary
 * that is cleared after the line. It reads the values as ints or floats, with -1 marking a value
 * not found, and calls the model only when the required values were found. Node fields may hold a
 * label instead of a number; modelDesc resolves the label, so labels must be registered before the
 * node readers in Generate run. The only state shared across methods is keyStore; per-line context
 * such as the panel counter and the current block name lives inside a single call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// class of finite element mesh definition
    /// </summary>
    public partial class FEMeshDef
    {
        /// <summary>
        /// mesh keyword storage
        /// </summary>
        KeywordFileStorage keyStore;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="KeyStore">mesh keyword storage</param>
        public FEMeshDef(KeywordFileStorage KeyStore)
        {
            // Rejects a null storage at once, so every method below can use keyStore without a
            // null check.
            if (KeyStore == null) throw new ArgumentNullException();
            keyStore = KeyStore;                         
        }

        /// <summary>
        /// Generate pre-line item list based on meshing mesh information
        /// Mesh keyword file should be parsed ***before*** this function is called
        /// </summary>
        /// <param name="ModelDesc">model description</param>
        /// <param name="keywordFilePath">keyword file path</param>
        public void GeneratePreLinesItems(IModelDescription ModelDesc, string keywordFilePath)
        {
            // Labels are registered first. Later steps, and Generate, resolve a node field that is
            // not an integer through modelDesc.IsNodeLabel and GetNodeFromLabel, which can only
            // find labels added here. Generate does not call GenerateNodeLabels itself, so it
            // relies on this call having run on the same modelDesc beforehand.
            GenerateNodeLabels(ModelDesc);
            GeneratedElementDeliniatorDefinition(ModelDesc);
            GeneratedLineTypeDefinition(ModelDesc);
            GenerateElementProperties(ModelDesc);
            // keywordFilePath is passed on only to this step; every other step reads solely from
            // keyStore and ModelDesc.
            GenerateLineBeamItemCandidate(ModelDesc,keywordFilePath);
            GenerateLineSoilItems(ModelDesc);
        }

        /// <summary>
        /// Runs the six property generators on ModelDesc in a fixed order. Being public, it can be
        /// called on its own as well as from GeneratePreLinesItems, where it runs after the
        /// delimiter and line-type definitions.
        /// </summary>
        public void GenerateElementProperties(IModelDescription ModelDesc)
        {
            GenerateSoilItems_ModelDesc(ModelDesc);
            GenerateHydroItems_ModelDesc(ModelDesc);
            GenerateBuoyancyItems_ModelDesc(ModelDesc);
            GenerateBeamItems_ModelDesc(ModelDesc);
            GenerateHullItems_ModelDesc(ModelDesc);
            GenerateConnectorItems_ModelDesc(ModelDesc);
        }

        /// <summary>
        /// Generate meshing model from parsed mesh keyword list.
        /// Mesh keyword file should be parsed ***before*** this function is called.
        /// </summary>        
        public void Generate(IModelDescription ModelDesc)
        {
            // Node readers run before element readers, and both run before the AUXB property
            // assignment. Every reader skips silently when its keyword storage is absent, so a
            // keyword file that lacks a section still yields a partial model rather than an error.
            GenerateNodeNodes(ModelDesc);
            GenerateNodeAUXNs(ModelDesc);
            GenerateNodeEQUIVs(ModelDesc);
            GenerateElementElems(ModelDesc);
            GenerateElementAUXEs(ModelDesc);
            GenerateMergeNodes(ModelDesc);
            GenerateElementPropertyAssignment(ModelDesc);
            GenerateElementPropList(ModelDesc);
            GenerateElementProps(ModelDesc);
            GenerateNodeSets(ModelDesc);
            GenerateElementSets(ModelDesc);
            GenerateBoundaryConditions(ModelDesc);
            GenerateStaticLoads(ModelDesc);
            GenerateDynamicLoads(ModelDesc);
            GenerateInitialConditions(ModelDesc);
            GenerateAnalysisSettings(ModelDesc);
            GenerateOutputRequests(ModelDesc);

            // Runs once, after every reader above has added its content, so set resolution sees
            // all nodes, elements and sets that this call produced.
            ModelDesc.ResolveSetDefinitions();
        }

        /// <summary>
        /// Registers label-to-number pairs from LABEL lines: a line with a NODE entry maps its LT
        /// text to a node number, and a line with an ELEM entry maps its LLIST text to an element
        /// number.
        /// </summary>
        private void GenerateNodeLabels(IModelDescription modelDesc)
        {
            // Only the first LABEL storage under NODE is read; any further LABEL storages are
            // ignored by this method.
            KeywordStorage label_storage = keyStore.FindFirstKeywordStorage("LABEL", "NODE");
            if (label_storage == null) return;
            List<KeywordLineStorage> kwlines = label_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            // The dictionary is reused for every line, so the Clear at the end of the loop keeps
            // one line's entries from being seen while the next line is read.
            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool nodelist_flag = false;
                bool elemlist_flag = false;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    // The node branch wins: a line holding both NODE and ELEM entries is treated
                    // as a node label only.
                    if (entry_name == "NODE") nodelist_flag = true;
                    else if (entry_name == "ELEM") elemlist_flag = true;

                    // If a line holds two entries with the same syntax name, the later one
                    // overwrites the earlier one in the dictionary.
                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                if (nodelist_flag)
                {
                    // -1 stands for "not found", so a number that really evaluates to -1 is
                    // treated the same as a missing one and the pair is not added.
                    string labeldef = null;
                    int number = -1;

                    //retrieve entry content                    
                    KeywordEntryStorage entry_list = dict_entry.ItemOrDefault("LT");
                    if (entry_list != null)
                    {
                        labeldef = entry_list.EvaluatedValue;

                    }

                    // The node number here must evaluate to an integer; unlike the node readers,
                    // this method does not resolve it through an existing label.
                    KeywordEntryStorage entry_node = dict_entry.ItemOrDefault("NODE");
                    if (entry_node != null)
                    {
                        if (entry_node.EvaluatedValueAsInt.HasValue)
                        {
                            number = entry_node.EvaluatedValueAsInt.Value;

                        }
                    }

                    //now add the combo
                    if (labeldef != null && number != -1)
                    {
                        // Example: a line with LT evaluating to "TOP" and NODE evaluating to 12
                        // calls AddNodeLabel("TOP", 12), after which later NODE, N1, N2 or NNODE
                        // fields holding "TOP" resolve to 12.
                        modelDesc.AddNodeLabel(labeldef, number);
                    }
                }
                else if (elemlist_flag)
                {
                    // Same scheme as the node branch, but the label comes from LLIST rather than
                    // LT and is registered with AddElementLabel.
                    string labeldef = null;
                    int number = -1;

                    //retrieve entry content                    
                    KeywordEntryStorage entry_list = dict_entry.ItemOrDefault("LLIST");
                    if (entry_list != null)
                    {
                        labeldef = entry_list.EvaluatedValue;

                    }

                    KeywordEntryStorage entry_elem = dict_entry.ItemOrDefault("ELEM");
                    if (entry_elem != null)
                    {
                        if (entry_elem.EvaluatedValueAsInt.HasValue)
                        {
                            number = entry_elem.EvaluatedValueAsInt.Value;

                        }
                    }

                    //now add the combo
                    if (labeldef != null && number != -1)
                    {
                        modelDesc.AddElementLabel(labeldef, number);
                    }
                }


                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads NODE lines. A line with a NODE entry defines one node from its coordinates. Any
        /// other line asks the model to generate nodes between N1 and N2 with an optional ISKIP
        /// step.
        /// </summary>
        private void GenerateNodeNodes(IModelDescription modelDesc)
        {
            KeywordStorage node_storage = keyStore.FindFirstKeywordStorage("NODE", "NODE");
            if (node_storage == null) return;
            List<KeywordLineStorage> kwlines = node_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            foreach (KeywordLineStorage kwline in kwlines)
            {
                // parse_success starts true and is only ever cleared, so one missing required
                // value is enough to drop the whole line.
                bool node_flag = false;
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    if (entry_name == "NODE") node_flag = true;

                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                if (node_flag)
                {
                    // x has a plain default because it is required, while y and z are nullable so
                    // a missing coordinate reaches the model as null rather than as 0.
                    int number = -1;
                    float x = 0f;
                    float? y = null;
                    float? z = null;

                    //retrieve entry content                    
                    KeywordEntryStorage entry_node = dict_entry.ItemOrDefault("NODE");
                    if (entry_node != null)
                    {
                        // An integer value is taken as the node number. Otherwise the text is
                        // looked up as a registered label, and an unknown label leaves number at
                        // -1, which fails the line.
                        if (entry_node.EvaluatedValueAsInt.HasValue)
                        {
                            number = entry_node.EvaluatedValueAsInt.Value;
                        }
                        else if (modelDesc.IsNodeLabel(entry_node.EvaluatedValue)) //it cannot be an int value, check whether it is a labeldef
                        {
                            number = modelDesc.GetNodeFromLabel(entry_node.EvaluatedValue);
                        }
                    }

                    if (number == -1) parse_success = false;

                    // The STEELX_Z entry is required: if it is missing or does not evaluate to a
                    // number, the line is dropped.
                    KeywordEntryStorage entry_x = dict_entry.ItemOrDefault("STEELX_Z");
                    if (entry_x != null && entry_x.EvaluatedValueAsFloat.HasValue)
                    {
                        x = (float)entry_x.EvaluatedValueAsFloat.Value;
                    }
                    else parse_success = false;

                    // The STEELY_X and STEELZ_YZERO entries are optional; a missing or non-numeric
                    // value leaves the coordinate null without failing the line.
                    KeywordEntryStorage entry_y = dict_entry.ItemOrDefault("STEELY_X");
                    if (entry_y != null)
                    {
                        if (entry_y.EvaluatedValueAsFloat.HasValue)
                        {
                            y = (float)entry_y.EvaluatedValueAsFloat.Value;
                        }
                    }

                    KeywordEntryStorage entry_z = dict_entry.ItemOrDefault("STEELZ_YZERO");
                    if (entry_z != null)
                    {
                        if (entry_z.EvaluatedValueAsFloat.HasValue)
                        {
                            z = (float)entry_z.EvaluatedValueAsFloat.Value;
                        }
                    }

                    //now add the combo
                    if (parse_success)
                    {
                        // Example: NODE=12, STEELX_Z=1.5 and no STEELY_X or STEELZ_YZERO gives
                        // AddNodeDirect(12, 1.5f, null, null, 0).
                        modelDesc.AddNodeDirect(number, x, y, z, 0);
                    }
                }
                else
                {
                    // Range branch. Both ends accept an integer or a registered node label, and
                    // either end left at -1 drops the line.
                    int start = -1;
                    int end = -1;
                    int? increment = null;

                    KeywordEntryStorage entry_start = dict_entry.ItemOrDefault("N1");
                    if (entry_start != null)
                    {
                        if (entry_start.EvaluatedValueAsInt.HasValue)
                        {
                            start = entry_start.EvaluatedValueAsInt.Value;
                        }
                        else if (modelDesc.IsNodeLabel(entry_start.EvaluatedValue))
                        {
                            start = modelDesc.GetNodeFromLabel(entry_start.EvaluatedValue);
                        }
                    }
                    if (start == -1) parse_success = false;

                    KeywordEntryStorage entry_end = dict_entry.ItemOrDefault("N2");
                    if (entry_end != null)
                    {
                        if (entry_end.EvaluatedValueAsInt.HasValue)
                        {
                            end = entry_end.EvaluatedValueAsInt.Value;
                        }
                        else if (modelDesc.IsNodeLabel(entry_end.EvaluatedValue))
                        {
                            end = modelDesc.GetNodeFromLabel(entry_end.EvaluatedValue);
                        }
                    }
                    if (end == -1) parse_success = false;

                    // ISKIP is optional and stays null when absent or non-integer; null is passed
                    // on as is, so any default step is left to AddNodesGenerate.
                    KeywordEntryStorage entry_increment = dict_entry.ItemOrDefault("ISKIP");
                    if (entry_increment != null)
                    {
                        if (entry_increment.EvaluatedValueAsInt.HasValue)
                        {
                            increment = entry_increment.EvaluatedValueAsInt.Value;
                        }
                    }

                    // Example: N1=1, N2=10 and no ISKIP calls AddNodesGenerate(1, 10, null); with
                    // ISKIP=3 the last argument is 3.
                    if (parse_success) modelDesc.AddNodesGenerate(start, end, increment);
                }

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads AUXN lines into auxiliary nodes with the same coordinate rules as single NODE
        /// lines: x is required and y and z are optional. There is no range form here.
        /// </summary>
        private void GenerateNodeAUXNs(IModelDescription modelDesc)
        {
            KeywordStorage node_storage = keyStore.FindFirstKeywordStorage("AUXN", "NODE");
            if (node_storage == null) return;
            List<KeywordLineStorage> kwlines = node_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                int node = -1;
                float x = 0f;
                float? y = null;
                float? z = null;

                //retrieve entry content                    
                KeywordEntryStorage entry_node = dict_entry.ItemOrDefault("NODE");
                if (entry_node != null)
                {
                    // The auxiliary node number must evaluate to an integer; node labels are not
                    // resolved in this method.
                    if (entry_node.EvaluatedValueAsInt.HasValue)
                    {
                        node = entry_node.EvaluatedValueAsInt.Value;
                    }
                }
                if (node == -1) parse_success = false;

                KeywordEntryStorage entry_x = dict_entry.ItemOrDefault("STEELX_Z");
                if (entry_x != null && entry_x.EvaluatedValueAsFloat.HasValue)
                {
                    x = (float)entry_x.EvaluatedValueAsFloat.Value;
                }
                else parse_success = false;

                KeywordEntryStorage entry_y = dict_entry.ItemOrDefault("STEELY_X");
                if (entry_y != null)
                {
                    if (entry_y.EvaluatedValueAsFloat.HasValue)
                    {
                        y = (float)entry_y.EvaluatedValueAsFloat.Value;
                    }
                }

                KeywordEntryStorage entry_z = dict_entry.ItemOrDefault("STEELZ_YZERO");
                if (entry_z != null)
                {
                    if (entry_z.EvaluatedValueAsFloat.HasValue)
                    {
                        z = (float)entry_z.EvaluatedValueAsFloat.Value;
                    }
                }

                // Example: NODE=5, STEELX_Z=0, STEELY_X=2 gives AddNodeAuxDirect(5, 0f, 2f, null).
                if (parse_success) modelDesc.AddNodeAuxDirect(node, x, y, z);

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads EQUIV lines, each pairing two nodes given as integers or registered labels; a line
        /// is added only when both nodes resolve.
        /// </summary>
        private void GenerateNodeEQUIVs(IModelDescription modelDesc)
        {
            KeywordStorage node_storage = keyStore.FindFirstKeywordStorage("EQUIV", "NODE");
            if (node_storage == null) return;
            List<KeywordLineStorage> kwlines = node_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                int nnode1 = -1;
                int nnode2 = -1;

                //retrieve entry content                    
                KeywordEntryStorage entry_nnode1 = dict_entry.ItemOrDefault("NNODE1");
                if (entry_nnode1 != null)
                {
                    if (entry_nnode1.EvaluatedValueAsInt.HasValue)
                    {
                        nnode1 = entry_nnode1.EvaluatedValueAsInt.Value;
                    }
                    else if (modelDesc.IsNodeLabel(entry_nnode1.EvaluatedValue))
                    {
                        nnode1 = modelDesc.GetNodeFromLabel(entry_nnode1.EvaluatedValue);
                    }
                }
                if (nnode1 == -1) parse_success = false;


                KeywordEntryStorage entry_nnode2 = dict_entry.ItemOrDefault("NNODE2");
                if (entry_nnode2 != null)
                {
                    if (entry_nnode2.EvaluatedValueAsInt.HasValue)
                    {
                        nnode2 = entry_nnode2.EvaluatedValueAsInt.Value;
                    }
                    else if (modelDesc.IsNodeLabel(entry_nnode2.EvaluatedValue))
                    {
                        nnode2 = modelDesc.GetNodeFromLabel(entry_nnode2.EvaluatedValue);
                    }
                }
                if (nnode2 == -1) parse_success = false;
                
                // Example: NNODE1=4 and NNODE2 holding a label registered for node 9 calls
                // AddNodeEquivalent(4, 9).
                if (parse_success) modelDesc.AddNodeEquivalent(nnode1, nnode2);

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads ELEM lines. A line with E_NUM defines one element between nodes N1 and N2. Any
        /// other line asks the model to generate elements from E_START to E_END with an optional
        /// ISKIP step.
        /// </summary>
        private void GenerateElementElems(IModelDescription modelDesc)
        {
            KeywordStorage elem_storage = keyStore.FindFirstKeywordStorage("ELEM", "NODE");
            if (elem_storage == null) return;
            List<KeywordLineStorage> kwlines = elem_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool matrix_flag = false;
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    // The mere presence of an E_NUM entry selects the single-element branch, even
                    // if its value later fails to evaluate, in which case the line is dropped
                    // instead of falling back to the range form.
                    if (entry_name == "E_NUM") matrix_flag = true;

                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                if (matrix_flag)
                {
                    int number = -1;
                    int N1 = -1;
                    int N2 = -1;

                    //retrieve entry content
                    KeywordEntryStorage entry_number = dict_entry.ItemOrDefault("E_NUM");
                    if (entry_number != null) //element number is mandatory
                    {
                        if (entry_number.EvaluatedValueAsInt.HasValue)
                        {
                            number = entry_number.EvaluatedValueAsInt.Value;

                        }
                    }
                    //if number is not valid, then fail
                    if (number == -1) parse_success = false;

                    KeywordEntryStorage entry_N1 = dict_entry.ItemOrDefault("N1");
                    if (entry_N1 != null)
                    {
                        if (entry_N1.EvaluatedValueAsInt.HasValue)
                        {
                            N1 = entry_N1.EvaluatedValueAsInt.Value;

                        }
                        else if (modelDesc.IsNodeLabel(entry_N1.EvaluatedValue))
                        {
                            N1 = modelDesc.GetNodeFromLabel(entry_N1.EvaluatedValue);
                        }
                    }
                    //if N1 is not valid, then fail
                    if (N1 == -1) parse_success = false;

                    KeywordEntryStorage entry_N2 = dict_entry.ItemOrDefault("N2");
                    if (entry_N2 != null)
                    {
                        if (entry_N2.EvaluatedValueAsInt.HasValue)
                        {
                            N2 = entry_N2.EvaluatedValueAsInt.Value;

                        }
                        else if (modelDesc.IsNodeLabel(entry_N2.EvaluatedValue))
                        {
                            N2 = modelDesc.GetNodeFromLabel(entry_N2.EvaluatedValue);
                        }
                    }
                    //if N2 is not valid, then fail
                    if (N2 == -1) parse_success = false;

                    //now add the combo
                    if (parse_success)
                    {
                        // Example: E_NUM=100, N1=1, N2 holding a label registered for node 2 gives
                        // AddElementDirect(100, 1, 2).
                        modelDesc.AddElementDirect(number, N1, N2);
                    }
                }
                else
                {
                    // Range bounds must be integers; labels are not resolved for E_START or E_END.
                    int start = -1;
                    int end = -1;
                    int? increment = null;

                    //retrieve entry content
                    KeywordEntryStorage entry_start = dict_entry.ItemOrDefault("E_START");
                    if (entry_start != null)
                    {
                        if (entry_start.EvaluatedValueAsInt.HasValue)
                        {
                            start = entry_start.EvaluatedValueAsInt.Value;

                        }
                    }
                    if (start == -1) parse_success = false;

                    KeywordEntryStorage entry_end = dict_entry.ItemOrDefault("E_END");
                    if (entry_end != null)
                    {
                        if (entry_end.EvaluatedValueAsInt.HasValue)
                        {
                            end = entry_end.EvaluatedValueAsInt.Value;

                        }
                    }
                    if (end == -1) parse_success = false;

                    KeywordEntryStorage entry_increment = dict_entry.ItemOrDefault("ISKIP");
                    if (entry_increment != null)
                    {
                        if (entry_increment.EvaluatedValueAsInt.HasValue)
                        {
                            increment = entry_increment.EvaluatedValueAsInt.Value;
                        }
                    }

                    //now add the combo
                    if (parse_success)
                    {
                        // Example: E_START=100, E_END=110, ISKIP=2 calls AddElementsGenerate(100,
                        // 110, 2); without ISKIP the step is passed as null.
                        modelDesc.AddElementsGenerate(start, end, increment);
                    }
                }

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads AUXE lines into auxiliary elements. Each line needs an integer E_NUM and two
        /// integer end nodes, and labels are not resolved.
        /// </summary>
        private void GenerateElementAUXEs(IModelDescription modelDesc)
        {
            KeywordStorage elem_storage = keyStore.FindFirstKeywordStorage("AUXE", "NODE");
            if (elem_storage == null) return;
            List<KeywordLineStorage> kwlines = elem_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                int number = -1;
                int N1 = -1;
                int N2 = -1;

                //retrieve entry content
                KeywordEntryStorage entry_number = dict_entry.ItemOrDefault("E_NUM");
                if (entry_number != null) //element number is mandatory
                {
                    if (entry_number.EvaluatedValueAsInt.HasValue)
                    {
                        number = entry_number.EvaluatedValueAsInt.Value;

                    }
                }
                //if number is not valid, then fail
                if (number == -1) parse_success = false;

                // The end nodes come from the NNODE1 and NNODE2 entries, not from N1 and N2 as in
                // GenerateElementElems.
                KeywordEntryStorage entry_N1 = dict_entry.ItemOrDefault("NNODE1");
                if (entry_N1 != null)
                {
                    if (entry_N1.EvaluatedValueAsInt.HasValue)
                    {
                        N1 = entry_N1.EvaluatedValueAsInt.Value;

                    }
                }
                //if N1 is not valid, then fail
                if (N1 == -1) parse_success = false;

                KeywordEntryStorage entry_N2 = dict_entry.ItemOrDefault("NNODE2");
                if (entry_N2 != null)
                {
                    if (entry_N2.EvaluatedValueAsInt.HasValue)
                    {
                        N2 = entry_N2.EvaluatedValueAsInt.Value;

                    }
                }
                //if N2 is not valid, then fail
                if (N2 == -1) parse_success = false;

                //now add the combo
                if (parse_success)
                {
                    // Example: E_NUM=7, NNODE1=3, NNODE2=4 gives AddElementAuxDirect(7, 3, 4).
                    modelDesc.AddElementAuxDirect(number, N1, N2);
                }

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads ENODES lines and turns each into one or two triangular panels through
        /// modelDesc.AddPanel. The corner values are integers taken from MERGE_N1 to MERGE_N4;
        /// labels are not resolved.
        /// </summary>
        private void GenerateMergeNodes(IModelDescription modelDesc)
        {
            KeywordStorage elem_storage = keyStore.FindFirstKeywordStorage("ENODES", "NODE");
            if (elem_storage == null) return;
            List<KeywordLineStorage> kwlines = elem_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry>
            Dictionary<string, KeywordEntryStorage> dict_entry = new Dictionary<string, KeywordEntryStorage>();

            // Panels are numbered in the order of their lines, from 1.
            int panelNumber = 0;
            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;
                    dict_entry[entry_name] = kwentry;
                }

                //now process the line storage
                int N1 = -1;
                int N2 = -1;
                int N3 = -1;
                int N4 = -1;

                //retrieve entry content
                KeywordEntryStorage entry_N1 = dict_entry.ItemOrDefault("MERGE_N1");
                if (entry_N1 != null)
                {
                    if (entry_N1.EvaluatedValueAsInt.HasValue)
                    {
                        N1 = entry_N1.EvaluatedValueAsInt.Value;
                    }
                }
                if (N1 != -1) parse_success = true;

                KeywordEntryStorage entry_N2 = dict_entry.ItemOrDefault("MERGE_N2");
                if (entry_N2 != null)
                {
                    if (entry_N2.EvaluatedValueAsInt.HasValue)
                    {
                        N2 = entry_N2.EvaluatedValueAsInt.Value;
                    }
                }
                if (N2 != -1) parse_success = true;


                KeywordEntryStorage entry_N3 = dict_entry.ItemOrDefault("MERGE_N3");
                if (entry_N3 != null)
                {
                    if (entry_N3.EvaluatedValueAsInt.HasValue)
                    {
                        N3 = entry_N3.EvaluatedValueAsInt.Value;
                    }
                }
                if (N3 != -1) parse_success = true;


                KeywordEntryStorage entry_N4 = dict_entry.ItemOrDefault("MERGE_N4");
                if (entry_N4 != null)
                {
                    if (entry_N4.EvaluatedValueAsInt.HasValue)
                    {
                        N4 = entry_N4.EvaluatedValueAsInt.Value;
                    }
                }
                if (N4 != -1) parse_success = true;

                //now add the combo
                if (parse_success)
                {
                    // A panel has three corners; a fourth node gives a second panel on the
                    // other half of the quadrilateral. Missing corners reach AddPanel as -1.
                    modelDesc.AddPanel(++panelNumber, N1, N2, N3);
                    // panelNumber counts AddPanel calls, not lines. Example: a first line with
                    // corners 1, 2, 3, 4 adds panel 1 as (1,2,3) and panel 2 as (1,3,4); a next
                    // line with corners 5, 6, 7 then adds panel 3 as (5,6,7).
                    if (N4 != -1)
                    {
                        modelDesc.AddPanel(++panelNumber, N1, N3, N4);
                    }
                }

                //clear for next line
                dict_entry.Clear();
            }
        }

        /// <summary>
        /// Reads AUXB lines as a sequence of blocks. An ORIGINAL line opens a block, and following
        /// ELEMENT or CURVE lines attach element numbers or curve pairs to that block through
        /// AddOrUpdateAuxiliaryPanelBody, until the next ORIGINAL line.
        /// </summary>
        private void GenerateElementPropertyAssignment(IModelDescription modelDesc)
        {
            KeywordStorage elem_storage = keyStore.FindFirstKeywordStorage("AUXB", "NODE");
            if (elem_storage == null) return;
            List<KeywordLineStorage> kwlines = elem_storage.GetMatchedLineList();

            //create entry dictionary for current line list, <KW_NAME, entry list>
            Dictionary<string, List<KeywordEntryStorage>> dict_entry = new Dictionary<string, List<KeywordEntryStorage>>();

            // These two values are declared outside the loop so that they carry over from an
            // ORIGINAL line to the lines after it; they are not reset by the per-line Clear.
            string blockname = null;
            string originalname = null;

            foreach (KeywordLineStorage kwline in kwlines)
            {
                bool parse_success = true;

                //build up entry dictionary
                foreach (KeywordEntryStorage kwentry in kwline.Content)
                {
                    string entry_name = kwentry.EntrySyntax.Name;

                    // A list is created only when an entry is added to it, so every list in the
                    // dictionary has at least one element and the [0] reads below cannot go out of
                    // range.
                    if (!dict_entry.ContainsKey(entry_name)) dict_entry[entry_name] = new List<KeywordEntryStorage>();
                    dict_entry[entry_name].Add(kwentry);
                }

                // Branch order matters: a line holding ORIGINAL is always treated as a block
                // header, even if it also holds ELEMENT or CURVE entries.
                if (dict_entry.ContainsKey("ORIGINAL"))
                {
                    blockname = dict_entry.ItemOrDefault("ORIGINAL")[0].EvaluatedValue;
                    // ORIGINAL_NEW is optional, and a new ORIGINAL line without it resets
                    // originalname to null instead of keeping the previous block's value.
                    originalname = dict_entry.ContainsKey("ORIGINAL_NEW") ? dict_entry["ORIGINAL_NEW"][0].EvaluatedValue : null;
                }
                else if (dict_entry.ContainsKey("ELEMENT"))
                {
                    // A single ELEMENT line may list several element numbers; each integer one is
                    // added to the current block. Lines that come before any ORIGINAL line are
                    // skipped.
                    List<KeywordEntryStorage> nameslist = dict_entry["ELEMENT"];
                    if (blockname != null)
                    {
                        foreach (KeywordEntryStorage name in nameslist)
                        {
                            // A non-integer entry is skipped on its own without dropping the rest
                            // of the line. Example: under block "B1", ELEMENT entries 5 and 7 give
                            // two calls, ("B1", originalname, 5) and ("B1", originalname, 7).
                            if (name.EvaluatedValueAsInt.HasValue)
                            {
                                modelDesc.AddOrUpdateAuxiliaryPanelBody(blockname, originalname, name.EvaluatedValueAsInt.Value);
                            }
                        }
                    }
                    
                } 
                else if (dict_entry.ContainsKey("CURVE") && blockname != null && dict_entry["CURVE"].Count > 0 && dict_entry.ContainsKey("CURVE1") && dict_entry["CURVE1"].Count > 0)
                {
                    // Reached only when a block is open and the line has both CURVE and CURVE1
                    // entries; a line with only one of them falls through every branch and is
                    // ignored.
                    int name = -1;
                    int url = -1;
                    int? userinstance = null;

                    // Only the first CURVE, CURVE1 and ISKIP entries of the line are read; any
                    // repeats are ignored.
                    KeywordEntryStorage  entry_name = dict_entry["CURVE"][0];
                    if (entry_name != null)
                    {
                        if (entry_name.EvaluatedValueAsInt.HasValue)
                        {
                            name = entry_name.EvaluatedValueAsInt.Value;
                        }
                    }

                    if (name == -1) parse_success = false;

                    KeywordEntryStorage entry_url = dict_entry["CURVE1"][0];
                    if (entry_url != null)
                    {
                        if (entry_url.EvaluatedValueAsInt.HasValue)
                        {
                            url = entry_url.EvaluatedValueAsInt.Value;

                        }
                    }

                    if (url == -1) parse_success = false;
                    

                    // ISKIP is optional and, unlike CURVE and CURVE1, its absence does not fail
                    // the line; it only selects which overload is called.
                    KeywordEntryStorage entry_UserIns = dict_entry.ContainsKey("ISKIP") ? dict_entry["ISKIP"][0] : null;
                    if (entry_UserIns != null)
                    {
                        if (entry_UserIns.EvaluatedValueAsInt.HasValue)
                        {
                            userinstance = entry_UserIns.EvaluatedValueAsInt.Value;

                        }
                    }

                    //now add the combo
                    if (parse_success)
                    {
                        // Example: CURVE=3 and CURVE1=4 under block "B1" call
                        // AddOrUpdateAuxiliaryPanelBody("B1", originalname, 3, 4); adding ISKIP=2
                        // calls the five-argument overload with 2 as the last value.
                        if (!userinstance.HasValue)
                        {
                            modelDesc.AddOrUpdateAuxiliaryPanelBody(blockname, originalname, name, url);
                        }
                        else
                        {
                            modelDesc.AddOrUpdateAuxiliaryPanelBody(blockname, originalname, name, url, userinstance.Value);
                        }
                        
                    }

                    
                }


                //clear for next line
                dict_entry.Clear();
            }
        }



    } ///end of FEMeshDef class
}
