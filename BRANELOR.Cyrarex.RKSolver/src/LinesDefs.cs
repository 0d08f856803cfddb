using BRANELOR.Cyrarex.RKSolver;
using BRANELOR.Cyrarex.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.CoreAPI;
using System.Windows;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class LinesDefs
    {
        /// <summary>
        /// The main list of line definitions.
        /// </summary>
        List<LineDef> linesDefs;

        /// <summary>
        /// Object that keeps track of the amount of models added in LineDefs.Generate()
        /// </summary>
        ModelCountTracker modelTracker;

        /// <summary>
        /// Tolerance used when comparing arc lengths.
        /// </summary>
        double defaultArcLengthReq = 0.01;
        
        /// <summary>
        /// Represents material lengths. The key is the project definition name, whereas the Value is the list
        /// of length options.
        /// </summary>
        Dictionary<string, List<MaterialOption>> materialList;

        /// <summary>
        /// Constructor of the LineDefs class.
        /// </summary>
        /// <param name="fileStore">The input file storage class.</param>
        /// <param name="modelTracker">Object that keeps track of the amount of models added in LineDefs.Generate()</param>
        public LinesDefs(KeywordFileStorage fileStore, ModelCountTracker modelTracker)
        {
            linesDefs = new List<LineDef>();
            materialList = new Dictionary<string, List<MaterialOption>>();
            
            this.modelTracker = modelTracker;
            InitLineDefs(fileStore);
        }

        #region InitLineDef
        /// <summary>
        /// Adds a new LineDef definition into the main linesDefs list.
        /// </summary>
        /// <param name="linedef">Line name</param>
        /// <param name="linedef_area">Line area ID</param>
        /// <param name="CH_ROLL">Line rotation</param>
        /// <param name="AREA_UNIFORM">Whether or not area is uniform</param>
        /// <param name="OUTPUT_CH">Line output channel</param>
        /// <param name="length">Line length</param>
        /// <param name="AXIAL_SCALE">Axial scaling factor</param>
        /// <param name="BENDING_SCALE">Bending scaling factor</param>
        /// <param name="HEAD_END_PROP">Head end property</param>
        /// <param name="HEADX">X-coordinate of head</param>
        /// <param name="HEADY">Y-coordinate of head</param>
        /// <param name="HEADZ">Z-coordinate of head</param>
        /// <param name="NRMAG">Normal vector magnitude</param>
        /// <param name="NRYAW">Normal vector yaw</param>
        /// <param name="NRPIT">Normal vector pitch</param>
        private void InitLineDef(
            string linedef, string linedef_area, double? CH_ROLL, bool AREA_UNIFORM, string OUTPUT_CH, double length,
            double? AXIAL_SCALE, double? BENDING_SCALE, string HEAD_END_PROP, double HEADX, double? HEADY, double? HEADZ,
            double NRMAG, double? NRYAW, double? NRPIT, double? DLMAX, double? DLTIE, double? DAMPA, double? DAMPN, double? BROWN, double? hdepth, MeshSpacer.MeshRatio meshRatio)
        {
            // The line name, output channel and head end property are required. If any is null,
            // the line is not added and no error is recorded.
            if (linedef != null && OUTPUT_CH != null && HEAD_END_PROP != null)
            {
                // The arguments go by name: the line runs from its head end (HEAD_END at HEADX/Y/Z)
                // to its other end (END_TYPE at NRMAG/NRYAW/NRPIT); DLMAX and DLTIE give the element
                // lengths. CH_ROLL, the scales, the damping, BROWN and HDEPTH have no place here.
                LineDef l = new LineDef(lineName: linedef, anchorName: linedef_area, lineLength: length, isConstantLength: AREA_UNIFORM,
                    firstAnchorName: HEAD_END_PROP, firstAnchorX: HEADX, firstAnchorY: HEADY, firstAnchorZ: HEADZ,
                    secondAnchorName: OUTPUT_CH, secondAnchorX: NRMAG, secondAnchorY: NRYAW, secondAnchorZ: NRPIT,
                    startElementLength: DLMAX ?? length, middleElementLength: DLTIE, endElementLength: null,
                    topOffsetArea: null, topOffsetZ: null, bottomOffsetArea: null, bottomOffsetZ: null,
                    topKStiffness: null, topCStiffness: null, meshSpacerMeshRatio: meshRatio);


                linesDefs.Add(l);
            }
        }
        #endregion

        private void InitLineDefs(KeywordFileStorage fileStore)
        {
            KeywordStorage lineDefs, matDefT, matDefM, projectD;

            // All four blocks are looked up before any parsing. Project definitions are parsed
            // before line definitions because ApplyProjectMaterials, run at the end of
            // ParseLineDefs, reads materialList.
            lineDefs = fileStore.FindFirstKeywordStorage("*LINE_DEF", "*ENDLINE_DEF");
            matDefT = fileStore.FindFirstKeywordStorage("*MATERIAL_DEF", "*ENDLINE_DEF");
            matDefM = fileStore.FindFirstKeywordStorage("*MATERIAL_DEF_MANS", "*ENDLINE_DEF");
            projectD = fileStore.FindFirstKeywordStorage("*PROJECT_DEF", "*ENDLINE_DEF");

            // Without a *LINE_DEF block nothing is parsed at all, including project and material
            // blocks, so materialList stays empty.
            if (lineDefs == null) return;
            ParseProjectDefs(projectD);
            ParseLineDefs(lineDefs);

            // Connections, attachments and material properties look lines up by name, so they are
            // applied only after all lines exist.
            if (matDefT != null)
                ParseMaterialDefs(matDefT);
            if (matDefM != null)
                ParseMaterialDefsMans(matDefM);
        }

        #region rev 4.6.2
        /// <summary>
        /// Parses the project definition file.
        /// </summary>
        /// <param name="projectD">The keyword file storage over the project definition file.</param>
        private void ParseProjectDefs(KeywordStorage projectD)
        {
            if (projectD == null) return;
            List<KeywordLineStorage> kStorage = projectD.GetMatchedLineList();
            Dictionary<string, KeywordEntryStorage> tuple = new Dictionary<string, KeywordEntryStorage>();
            List<string> areaIds = new List<string>();

            string projectName = null;
            // Entries arrive as a flat stream. Keys collect in tuple until a DEFINE or a second
            // PROJECT_ID marks the start of the next group, and the finished group is then flushed
            // into materialList.
            foreach(KeywordLineStorage p in kStorage)
            {
                foreach(KeywordEntryStorage s in p.Content)
                {
                    string entryName = s.EntrySyntax.Name;
                    switch(entryName)
                    {
                        case "DEFINE":
                            // A new DEFINE closes the pending option of the previous project
                            // before the name changes, so that option is stored under the old
                            // name.
                            if (projectName != null && tuple.ItemOrDefault("PROJECT_ID") != null)
                            {
                                UpdateMaterialDefsFromProjDef(projectName, tuple, areaIds);
                            }
                            projectName = s.EvaluatedValue;
                            break;
                        case "PROJECT_ID":
                            // A second PROJECT_ID under the same DEFINE starts another option for
                            // the same project, so the pending one is flushed first.
                            if (tuple.ItemOrDefault("PROJECT_ID") != null)
                            {
                                UpdateMaterialDefsFromProjDef(projectName, tuple, areaIds);
                            }
                            tuple[entryName] = s;
                            break;
                        case "MATERIAL_ID":
                            // Material IDs build up for the pending option and are cleared when it
                            // is flushed.
                            areaIds.Add(s.EvaluatedValue);
                            break;
                        default:
                            tuple[entryName] = s;
                            break;
                    }
                }
            }  
            // Flushes the last pending option, which has no following marker to trigger it.
            if(projectName != null && tuple.ItemOrDefault("PROJECT_ID") != null)
            {
                UpdateMaterialDefsFromProjDef(projectName, tuple, areaIds);
            }
        }

        /// <summary>
        /// Updates the material definitions (new) using options from the 
        /// project definition file.
        /// </summary>
        /// <param name="projectName">The name of the project definition.</param>
        /// <param name="tuple">The parsed entries of the current project option.</param>
        /// <param name="relevantIDs">The material IDs that the parsed project definition 
        /// information applies to.</param>
        private void UpdateMaterialDefsFromProjDef(
            string projectName, Dictionary<string, KeywordEntryStorage> tuple, List<string> relevantIDs)
        {
            // An option seen before any DEFINE has no project name and is dropped. The finally
            // block still clears its entries.
            if (string.IsNullOrEmpty(projectName)) return;

            try
            {
                string projectID = null;
                projectID = tuple.ContainsKey("PROJECT_ID") ? tuple.ItemOrDefault("PROJECT_ID").EvaluatedValue : null;
                // PROJECT_ID and LEN are required. If either is missing, the throw goes to the
                // empty catch, so the option is skipped without an error and parsing carries on.
                if (projectID == null)
                    throw new System.InvalidOperationException();

                double len;
                if (tuple.ItemOrDefault("LEN")?.EvaluatedValueAsFloat != null)
                {
                    // Values are narrowed to float precision before they are stored as double.
                    len = (float)tuple.ItemOrDefault("LEN").EvaluatedValueAsFloat.Value;
                }
                else throw new System.InvalidOperationException();

                double? od = null;
                if(tuple.ItemOrDefault("OD")?.EvaluatedValueAsFloat != null)
                {
                    od = (float)tuple.ItemOrDefault("OD").EvaluatedValueAsFloat.Value;
                }
                double? id = null;
                if (tuple.ItemOrDefault("ID")?.EvaluatedValueAsFloat != null)
                {
                    id = (float)tuple.ItemOrDefault("ID").EvaluatedValueAsFloat.Value;
                }
                double? dens = null;
                if (tuple.ItemOrDefault("DENS")?.EvaluatedValueAsFloat != null)
                {
                    dens = (float)tuple.ItemOrDefault("DENS").EvaluatedValueAsFloat.Value;
                }

                if(!materialList.ContainsKey(projectName))
                {
                    materialList[projectName] = new List<MaterialOption>();
                }

                materialList[projectName].Add(new MaterialOption(
                    projectID, len, od, id, dens, relevantIDs));
            }
            catch { }
            finally
            {
                tuple.Remove("PROJECT_ID");
                tuple.Remove("LEN");
                tuple.Remove("OD");
                tuple.Remove("ID");
                tuple.Remove("DENS");
                relevantIDs.Clear();
            }
        }
        #endregion

        #region Parse Materials (4.6.2) Revised for 8.10
        /// <summary>
        /// Parses the material definitions, which connect lines to each other and add attachments between them.
        /// </summary>
        /// <param name="kList">The keyword storage over the material definitions.</param>
        private void ParseMaterialDefs(KeywordStorage kList)
        {
            List<KeywordLineStorage> lines = kList.GetMatchedLineList();
            Dictionary<string, string> tuple = new Dictionary<string, string>();
            string lineName = null, connectedLine = null;

            foreach (KeywordLineStorage line in lines)
            {
                foreach (KeywordEntryStorage entry in line.Content)
                {
                    string entryName = entry.EntrySyntax.Name;
                    // LINE_NAME, CLAMP, HINGE and SPRING each open a new group. Before the opening
                    // key is added, the entries gathered so far are applied and removed, so
                    // tuple.Add does not meet a duplicate key. Any other key repeated within one
                    // group throws ArgumentException from Add.
                    if (entryName != "LINE_NAME" && entryName != "CLAMP" && entryName != "HINGE" && entryName != "SPRING")
                    {
                        tuple.Add(entryName, entry.EvaluatedValue);
                    }
                    else
                    {
                        // lineName and connectedLine are passed by ref so that attachments in
                        // later groups apply to the most recent LINE_NAME and CONNECTED_LINE pair.
                        ApplyMaterialGroups(tuple, ref lineName, ref connectedLine);
                        tuple.Add(entryName, entry.EvaluatedValue);
                    }
                }
            }
            // Applies the last group, which has no following opening key to trigger it.
            ApplyMaterialGroups(tuple, ref lineName, ref connectedLine);
        }

        /// <summary>
        /// Applies the connection and attachment groups collected so far and removes them from the tuple.
        /// </summary>
        /// <param name="tuple">The collected entries.</param>
        /// <param name="lineName">The current line name.</param>
        /// <param name="connectedLine">The current connected line name.</param>
        private void ApplyMaterialGroups(Dictionary<string, string> tuple, ref string lineName, ref string connectedLine)
        {
            // A connection group updates the current line pair. Attachment groups that follow use
            // that pair until the next LINE_NAME.
            if (tuple.ContainsKey("LINE_NAME"))
            {
                lineName = tuple.ItemOrDefault("LINE_NAME");
                connectedLine = tuple.ItemOrDefault("CONNECTED_LINE");
                ConnectLines(lineName, connectedLine, tuple.ItemOrDefault("CONNECTION_TYPE"), tuple.ItemOrDefault("CONNECTION_NAME"));
                tuple.Remove("LINE_NAME");
                tuple.Remove("CONNECTED_LINE");
                tuple.Remove("CONNECTION_TYPE");
                tuple.Remove("CONNECTION_NAME");
            }
            if (tuple.ContainsKey("CLAMP"))
            {
                AttachLines(lineName, connectedLine, LineAttachment.AttachmentKind.Clamp, tuple.ItemOrDefault("CLAMP"),
                    tuple.ItemOrDefault("CLAMP_POSITION"), tuple.ItemOrDefault("CLAMP_STIFFNESS"), tuple.ItemOrDefault("CLAMP_DAMPING"));
                tuple.Remove("CLAMP");
                tuple.Remove("CLAMP_POSITION");
                tuple.Remove("CLAMP_STIFFNESS");
                tuple.Remove("CLAMP_DAMPING");
            }
            if (tuple.ContainsKey("HINGE"))
            {
                AttachLines(lineName, connectedLine, LineAttachment.AttachmentKind.Hinge, tuple.ItemOrDefault("HINGE"),
                    tuple.ItemOrDefault("HINGE_POSITION"), tuple.ItemOrDefault("HINGE_STIFFNESS"), tuple.ItemOrDefault("HINGE_DAMPING"));
                tuple.Remove("HINGE");
                tuple.Remove("HINGE_POSITION");
                tuple.Remove("HINGE_STIFFNESS");
                tuple.Remove("HINGE_DAMPING");
            }
            if (tuple.ContainsKey("SPRING"))
            {
                AttachLines(lineName, connectedLine, LineAttachment.AttachmentKind.Spring, tuple.ItemOrDefault("SPRING"),
                    tuple.ItemOrDefault("SPRING_POSITION"), tuple.ItemOrDefault("SPRING_STIFFNESS"), tuple.ItemOrDefault("SPRING_DAMPING"));
                tuple.Remove("SPRING");
                tuple.Remove("SPRING_POSITION");
                tuple.Remove("SPRING_STIFFNESS");
                tuple.Remove("SPRING_DAMPING");
            }
        }

        /// <summary>
        /// Parses the *MATERIAL_DEF_MANS definitions, which set material properties of lines.
        /// </summary>
        /// <param name="kList">The keyword storage over the material definitions.</param>
        private void ParseMaterialDefsMans(KeywordStorage kList)
        {
            List<KeywordLineStorage> lines = kList.GetMatchedLineList();
            Dictionary<string, string> tuple = new Dictionary<string, string>();
            string lineName = null;

            foreach (KeywordLineStorage line in lines)
            {
                foreach (KeywordEntryStorage entry in line.Content)
                {
                    string entryName = entry.EntrySyntax.Name;
                    // MANS_LINE and MANS_PROPERTY open groups. Unlike material definitions,
                    // entries are assigned by index, so a repeated key overwrites the earlier one
                    // instead of throwing.
                    if (entryName != "MANS_LINE" && entryName != "MANS_PROPERTY")
                    {
                        tuple[entryName] = entry.EvaluatedValue;
                    }
                    else
                    {
                        // The line name persists across groups, so several properties can follow a
                        // single MANS_LINE.
                        if (tuple.ContainsKey("MANS_LINE"))
                        {
                            lineName = tuple["MANS_LINE"];
                            tuple.Remove("MANS_LINE");
                        }
                        if (tuple.ContainsKey("MANS_PROPERTY"))
                        {
                            UpdateMaterialProperty(lineName, tuple.ItemOrDefault("MANS_PROPERTY"), tuple.ItemOrDefault("MANS_VALUE"));
                            tuple.Remove("MANS_PROPERTY");
                            tuple.Remove("MANS_VALUE");
                        }
                        tuple[entryName] = entry.EvaluatedValue;
                    }
                }
            }
            // Applies the trailing group. The tuple is not cleared here because it is no longer
            // used.
            if (tuple.ContainsKey("MANS_LINE"))
            {
                lineName = tuple["MANS_LINE"];
            }
            if (tuple.ContainsKey("MANS_PROPERTY"))
            {
                UpdateMaterialProperty(lineName, tuple.ItemOrDefault("MANS_PROPERTY"), tuple.ItemOrDefault("MANS_VALUE"));
            }
        }
        #endregion

        #region Parsing LineDefs (4.6.2) Revised for 8.10
        /// <summary>
        /// Parses the line definitions.
        /// </summary>
        /// <param name="kList">The keyword storage over the line definitions.</param>
        private void ParseLineDefs(KeywordStorage kList)
        {
            List<KeywordLineStorage> lines = kList.GetMatchedLineList();
            string linedef = null;
            double NRMAG = 0.0;
            double? NRYAW = null, NRPIT = null;

            Dictionary<string, KeywordEntryStorage> tuple = new Dictionary<string, KeywordEntryStorage>();
            List<string> materialIds = new List<string>();

            foreach (KeywordLineStorage line in lines)
            {
                foreach (KeywordEntryStorage entry in line.Content)
                {
                    string entryName = entry.EntrySyntax.Name;
                    // DEFINE opens a new line and PROJECT_ID opens a new section of the current
                    // line. At each opener, the pending line is created first and the pending
                    // section second, so a section is attached to the line defined just before it.
                    if (entryName != "DEFINE" && entryName != "PROJECT_ID")
                    {
                        // Material IDs are gathered into a list rather than the tuple, because one
                        // section can hold several of them.
                        if (entryName == "MATERIAL_ID")
                            materialIds.Add(entry.EvaluatedValue);
                        else
                            tuple[entryName] = entry;
                    }
                    else
                    {
                        if (tuple.ItemOrDefault("DEFINE") != null)
                        {
                            // linedef and the NR values are passed by ref. They are carried into
                            // every following section, and linedef becomes null when the line
                            // could not be created, which makes its sections be skipped.
                            ParseLineDef(ref linedef, ref NRMAG, ref NRYAW, ref NRPIT, tuple);
                        }
                        if (tuple.ItemOrDefault("PROJECT_ID") != null)
                        {
                            // The current NRMAG, NRYAW and NRPIT are passed as the section's
                            // default outer diameter, inner diameter and density.
                            ParseLineProject(linedef, NRMAG, NRYAW, NRPIT, tuple, materialIds);
                        }
                        tuple[entryName] = entry;
                    }
                }
            }
            // Flushes the trailing line and section, in the same order as inside the loop.
            if (tuple.ItemOrDefault("DEFINE") != null)
            {
                ParseLineDef(ref linedef, ref NRMAG, ref NRYAW, ref NRPIT, tuple);
            }
            if (tuple.ItemOrDefault("PROJECT_ID") != null)
            {
                ParseLineProject(linedef, NRMAG, NRYAW, NRPIT, tuple, materialIds);
            }

            FinalizeLineDefs();
            // Lines are finalized once so that their sections are settled before project options
            // are applied. If any section was replaced by project pieces, they are finalized again
            // so the new sections are included.
            if (ApplyProjectMaterials())
            {
                FinalizeLineDefs();
            }
        }

        /// <summary>
        /// Creates a line definition from the collected line entries.
        /// </summary>
        /// <param name="linedef">Receives the line name, or null if the line could not be created.</param>
        /// <param name="NRMAG">Receives the normal vector magnitude.</param>
        /// <param name="NRYAW">Receives the normal vector yaw.</param>
        /// <param name="NRPIT">Receives the normal vector pitch.</param>
        /// <param name="tuple">The collected entries.</param>
        private void ParseLineDef(ref string linedef, ref double NRMAG, ref double? NRYAW, ref double? NRPIT,
            Dictionary<string, KeywordEntryStorage> tuple)
        {
            string linedef_area = null, OUTPUT_CH = null, HEAD_END_PROP = null;
            double? CH_ROLL;
            bool AREA_UNIFORM = false;
            double length, HEADX;
            double? AXIAL_SCALE, BENDING_SCALE, HEADY, HEADZ, DLMAX, DLTIE, DAMPN, DAMPA, BROWN, hdepth;
            MeshSpacer.MeshRatio meshRatio = MeshSpacer.MeshRatio.standard;

            try
            {
                linedef = tuple.ContainsKey("DEFINE") ? tuple.ItemOrDefault("DEFINE").EvaluatedValue : null;
                if (linedef != null)
                {
                    // A name matching an existing line, compared without regard to case, is
                    // treated as invalid, so the first definition with that name wins.
                    if (FindLineDefByName(linedef) != null) { linedef = null; }
                }
                // DEFINE, END_TYPE, LEN, HEAD_END, HEADX and NRMAG are required. A missing one
                // throws into the empty catch, so the line is skipped without an error and linedef
                // may already hold the name.
                if (linedef == null) throw new System.InvalidOperationException();

                linedef_area = tuple.ContainsKey("LINE_AREA_ID") ? tuple.ItemOrDefault("LINE_AREA_ID").EvaluatedValue : null;

                CH_ROLL = tuple.ItemOrDefault("CH_ROLL")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("CH_ROLL").EvaluatedValueAsFloat.Value : null;

                // AREA_UNIFORM is set by the key being present, whatever its value.
                if (tuple.ItemOrDefault("AREA_UNIFORM") != null)
                    AREA_UNIFORM = true;

                OUTPUT_CH = tuple.ContainsKey("END_TYPE") ? tuple.ItemOrDefault("END_TYPE").EvaluatedValue : null;
                if (OUTPUT_CH == null) throw new System.InvalidOperationException();

                // Only the presence of LEN is checked here, not whether it has a numeric value. A
                // non-numeric value throws when .Value is read and is skipped through the same
                // catch.
                if (tuple.ItemOrDefault("LEN") != null)
                {
                    length = (float)tuple.ItemOrDefault("LEN").EvaluatedValueAsFloat.Value;
                }
                else throw new System.InvalidOperationException();

                AXIAL_SCALE = tuple.ItemOrDefault("AXIAL_SCALE")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("AXIAL_SCALE").EvaluatedValueAsFloat.Value : null;

                BENDING_SCALE = tuple.ItemOrDefault("BENDING_SCALE")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("BENDING_SCALE").EvaluatedValueAsFloat.Value : null;

                HEAD_END_PROP = tuple.ContainsKey("HEAD_END") ? tuple.ItemOrDefault("HEAD_END").EvaluatedValue : null;

                if (HEAD_END_PROP == null) throw new System.InvalidOperationException();

                if (tuple.ItemOrDefault("HEADX") != null)
                {
                    HEADX = (float)tuple.ItemOrDefault("HEADX").EvaluatedValueAsFloat.Value;
                }
                else throw new System.InvalidOperationException();

                HEADY = tuple.ItemOrDefault("HEADY")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("HEADY").EvaluatedValueAsFloat.Value : null;

                HEADZ = tuple.ItemOrDefault("HEADZ")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("HEADZ").EvaluatedValueAsFloat.Value : null;

                if (tuple.ItemOrDefault("NRMAG") != null)
                {
                    NRMAG = (float)tuple.ItemOrDefault("NRMAG").EvaluatedValueAsFloat.Value;
                }
                else throw new System.InvalidOperationException();


                NRYAW = tuple.ItemOrDefault("NRYAW")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("NRYAW").EvaluatedValueAsFloat.Value : null;

                NRPIT = tuple.ItemOrDefault("NRPIT")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("NRPIT").EvaluatedValueAsFloat.Value : null;

                DLMAX = tuple.ItemOrDefault("DLMAX")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("DLMAX").EvaluatedValueAsFloat.Value : null;

                DLTIE = tuple.ItemOrDefault("DLTIE")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("DLTIE").EvaluatedValueAsFloat.Value : null;

                DAMPA = tuple.ItemOrDefault("DAMPA")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("DAMPA").EvaluatedValueAsFloat.Value : null;

                DAMPN = tuple.ItemOrDefault("DAMPN")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("DAMPN").EvaluatedValueAsFloat.Value : null;

                BROWN = tuple.ItemOrDefault("BROWN")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("BROWN").EvaluatedValueAsFloat.Value : null;

                hdepth = tuple.ItemOrDefault("HDEPTH")?.EvaluatedValueAsFloat != null ? (float?)tuple.ItemOrDefault("HDEPTH").EvaluatedValueAsFloat.Value : null;

                KeywordEntryStorage meshEntry = tuple.ItemOrDefault("MESH_RATIO");
                // Only FINE or SUPER_FINE, in any letter case, change the mesh ratio. Any other
                // value keeps it at standard.
                if (meshEntry != null && meshEntry.EvaluatedValue != null)
                {
                    if (meshEntry.EvaluatedValue.Equals("FINE", System.StringComparison.OrdinalIgnoreCase))
                    {
                        meshRatio = MeshSpacer.MeshRatio.fine;
                    }
                    else if (meshEntry.EvaluatedValue.Equals("SUPER_FINE", System.StringComparison.OrdinalIgnoreCase))
                    {
                        meshRatio = MeshSpacer.MeshRatio.superfine;
                    }
                }

                InitLineDef(
                    linedef, linedef_area, CH_ROLL, AREA_UNIFORM, OUTPUT_CH, length,
                    AXIAL_SCALE, BENDING_SCALE, HEAD_END_PROP, HEADX, HEADY, HEADZ,
                    NRMAG, NRYAW, NRPIT, DLMAX, DLTIE, DAMPA, DAMPN, BROWN, hdepth, meshRatio);
            }
            catch { }
            finally
            {
                tuple.Remove("DEFINE");
                tuple.Remove("LINE_AREA_ID");
                tuple.Remove("CH_ROLL");
                tuple.Remove("AREA_UNIFORM");
                tuple.Remove("END_TYPE");
                tuple.Remove("LEN");
                tuple.Remove("AXIAL_SCALE");
                tuple.Remove("BENDING_SCALE");
                tuple.Remove("HEAD_END");
                tuple.Remove("HEADX");
                tuple.Remove("HEADY");
                tuple.Remove("HEADZ");
                tuple.Remove("NRMAG");
                tuple.Remove("NRYAW");
                tuple.Remove("NRPIT");
                tuple.Remove("DLMAX");
                tuple.Remove("DLTIE");
                tuple.Remove("DAMPA");
                tuple.Remove("DAMPN");
                tuple.Remove("BROWN");
                tuple.Remove("HDEPTH");
                tuple.Remove("MESH_RATIO");
            }
        }

        /// <summary>
        /// Adds a project section to the current line from the collected project entries.
        /// </summary>
        /// <param name="lineName">Name of the current line.</param>
        /// <param name="defaultOd">Value used for the outer diameter when the section defines none.</param>
        /// <param name="defaultId">Value used for the inner diameter when the section defines no outer diameter.</param>
        /// <param name="defaultDens">Value used for the density when the section defines no outer diameter.</param>
        /// <param name="tuple">The collected entries.</param>
        /// <param name="materialIds">The material IDs of the section.</param>
        private void ParseLineProject(string lineName, double defaultOd, double? defaultId, double? defaultDens,
            Dictionary<string, KeywordEntryStorage> tuple, List<string> materialIds)
        {
            try
            {
                // A section that follows a skipped or duplicate line is dropped.
                if (lineName == null) throw new System.InvalidOperationException();

                string projectID = null;
                string sectionName = null;
                double start;
                double? end = null, od = null, id = null, dens = null;

                projectID = tuple.ContainsKey("PROJECT_ID") ? tuple.ItemOrDefault("PROJECT_ID").EvaluatedValue : null;
                if (projectID == null) throw new System.InvalidOperationException();

                if (tuple.ItemOrDefault("START_ARC")?.EvaluatedValueAsFloat != null)
                {
                    start = (float)tuple.ItemOrDefault("START_ARC").EvaluatedValueAsFloat.Value;
                }
                else throw new System.InvalidOperationException();

                if (tuple.ItemOrDefault("END_ARC")?.EvaluatedValueAsFloat != null)
                {
                    end = (float)tuple.ItemOrDefault("END_ARC").EvaluatedValueAsFloat.Value;
                }
                if (tuple.ItemOrDefault("OD")?.EvaluatedValueAsFloat != null)
                {
                    od = (float)tuple.ItemOrDefault("OD").EvaluatedValueAsFloat.Value;
                }
                if (tuple.ItemOrDefault("ID")?.EvaluatedValueAsFloat != null)
                {
                    id = (float)tuple.ItemOrDefault("ID").EvaluatedValueAsFloat.Value;
                }
                if (tuple.ItemOrDefault("DENS")?.EvaluatedValueAsFloat != null)
                {
                    dens = (float)tuple.ItemOrDefault("DENS").EvaluatedValueAsFloat.Value;
                }
                if (tuple.ItemOrDefault("SECTION_NAME") != null)
                {
                    sectionName = tuple.ItemOrDefault("SECTION_NAME").EvaluatedValue;
                }

                // The defaults are used only when OD is absent. Then ID and DENS from the defaults
                // replace any values the section gave.
                if (!od.HasValue)
                {
                    od = defaultOd;
                    id = defaultId;
                    dens = defaultDens;
                }

                UpdateMaterialDefs(lineName, projectID, start, end, od, id, dens, sectionName, materialIds);
            }
            catch { }
            finally
            {
                tuple.Remove("PROJECT_ID");
                tuple.Remove("START_ARC");
                tuple.Remove("END_ARC");
                tuple.Remove("SECTION_NAME");
                tuple.Remove("OD");
                tuple.Remove("ID");
                tuple.Remove("DENS");
                materialIds.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Finds the LineDef by name.
        /// </summary>
        /// <param name="lineName">Name of the line.</param>
        /// <returns>LineDef of name.</returns>
        private LineDef FindLineDefByName(string lineName)
        {
            string matchName = lineName;
            // Names match without regard to case. The lambda calls GetLineName().Equals, so every
            // stored line needs a non-null name, which InitLineDef ensures.
            return linesDefs.Find(x => x.GetLineName().Equals(matchName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Updates the material definitions.
        /// </summary>
        /// <param name="lineDefID">The line ID associated with the material definition.</param>
        /// <param name="projectID">The project ID of the section.</param>
        /// <param name="start">Start arc length of the section.</param>
        /// <param name="end">End arc length of the section.</param>
        /// <param name="od">Outer diameter.</param>
        /// <param name="id">Inner diameter.</param>
        /// <param name="dens">Density.</param>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="materialIds">Material IDs of the section.</param>
        private void UpdateMaterialDefs(String lineDefID, String projectID, double start, double? end,
            double? od, double? id, double? dens, string sectionName, List<string> materialIds)
        {
            // A null line name or project ID means there is nothing to attach, so the call is a
            // no-op.
            if (lineDefID == null || projectID == null) return;

            LineDef l = FindLineDefByName(lineDefID);
            if (l != null)
            {
                l.UpdateMaterialSection(projectID, start, end, od, id, dens, sectionName, materialIds);
            }
        }

        /// <summary>
        /// Finalizes all line definitions after their sections have been parsed.
        /// </summary>
        private void FinalizeLineDefs()
        {
            foreach (LineDef l in linesDefs)
            {
                l.FinalizeLine();
            }
        }

        /// <summary>
        /// Replaces every line section that refers to a project definition by sections built from
        /// the project's material options, repeating the options until the section is covered.
        /// </summary>
        /// <returns>True if any section was replaced.</returns>
        private bool ApplyProjectMaterials()
        {
            bool applied = false;
            foreach (LineDef l in linesDefs)
            {
                // Iterates over a copy because RemoveSection below changes the line's section list
                // while it is being walked.
                foreach (LineSection section in new List<LineSection>(l.GetSections()))
                {
                    string projectName = section.GetProjectName();
                    // Sections with no project name, or naming a project that has no parsed
                    // options, are left as they are.
                    if (string.IsNullOrEmpty(projectName) || !materialList.ContainsKey(projectName))
                        continue;

                    applied = true;
                    List<MaterialOption> options = materialList[projectName];
                    double end = section.GetEnd().Value;
                    double position = section.GetStart();
                    int optionIndex = 0;

                    // Walks the section from its start in steps of each option's length, cycling
                    // through the options in order until the section end is reached. The tolerance
                    // check stops the loop when the position is within 0.01 of the end, so a
                    // leftover sliver does not become its own section. For example, a section from
                    // 0 to 25 with option lengths 10 and 4 yields pieces 0-10, 10-14, 14-24 and
                    // 24-25.
                    while (position < end && !DoubleComparer.AlmostEquals(position, end, defaultArcLengthReq))
                    {
                        MaterialOption option = options[optionIndex];
                        // The last piece is clipped to the section end, so the generated pieces
                        // never run past it.
                        double next = Math.Min(position + option.GetLength(), end);

                        // Each piece keeps the section's own material IDs, then adds the option's
                        // relevant IDs and finally the option name.
                        List<string> ids = new List<string>(section.GetMaterialIds());
                        ids.AddRange(option.GetRelevantIds());
                        ids.Add(option.GetName());

                        double? od = option.GetOuterDiameter() ?? section.GetNominalDiameter();
                        // When the option gives no inner diameter, the outer diameter chosen on
                        // the line above is reused.
                        double? innerDiameter = option.GetInnerDiameter() ?? od;
                        double? dens = option.GetDensity() ?? section.GetDensity();

                        UpdateMaterialDefs(l.GetLineName(), option.GetProjectId(), position, next, od, innerDiameter, dens, null, ids);

                        position = next;
                        optionIndex++;
                        if (optionIndex >= options.Count)
                        {
                            optionIndex = 0;
                        }
                    }
                    // The original project section is removed only after all the pieces replacing
                    // it have been added.
                    l.RemoveSection(section.GetSectionId(), section.GetStart());
                }
            }
            return applied;
        }

        /// <summary>
        /// Sets a material property of a line.
        /// </summary>
        /// <param name="lineName">Name of the line.</param>
        /// <param name="property">The property.</param>
        /// <param name="value">The property value.</param>
        private void UpdateMaterialProperty(string lineName, string property, string value)
        {
            LineDef l = FindLineDefByName(lineName);
            if (l != null)
            {
                l.UpdateMaterialProperty(property, value);
            }
        }

        /// <summary>
        /// Connects a line to another line.
        /// </summary>
        /// <param name="lineName">Name of the line.</param>
        /// <param name="connectedLine">Name of the connected line.</param>
        /// <param name="connectionType">Connection type text.</param>
        /// <param name="connectionName">Name of the connection.</param>
        private void ConnectLines(string lineName, string connectedLine, string connectionType, string connectionName)
        {
            LineDef line = FindLineDefByName(lineName);
            LineDef other = FindLineDefByName(connectedLine);
            LineConnection.ConnectionType type = LineConnection.ConnectionType.Standard;
            // Only RIGID, in any letter case, chooses a rigid connection. Anything else, including
            // null, gives a standard connection.
            if (connectionType != null && connectionType.Equals("RIGID", StringComparison.OrdinalIgnoreCase))
            {
                type = LineConnection.ConnectionType.Rigid;
            }
            // The connection is silently ignored if either line name is unknown.
            if (line != null && other != null)
            {
                line.ConnectLine(other, type, connectionName);
            }
        }

        /// <summary>
        /// Adds an attachment between a line and another line.
        /// </summary>
        /// <param name="lineName">Name of the line.</param>
        /// <param name="connectedLine">Name of the connected line.</param>
        /// <param name="kind">Kind of attachment.</param>
        /// <param name="name">Name of the attachment.</param>
        /// <param name="position">Position of the attachment.</param>
        /// <param name="stiffness">Stiffness of the attachment.</param>
        /// <param name="damping">Damping of the attachment.</param>
        private void AttachLines(string lineName, string connectedLine, LineAttachment.AttachmentKind kind,
            string name, string position, string stiffness, string damping)
        {
            LineDef line = FindLineDefByName(lineName);
            LineDef other = FindLineDefByName(connectedLine);
            // The attachment is silently ignored if either line is unknown, including when no
            // LINE_NAME group came before it.
            if (line != null && other != null)
            {
                line.AddAttachment(other, kind, name, position, stiffness, damping);
            }
        }

        /// <summary>
        /// Generates the necessary model description definitions.
        /// </summary>
        /// <param name="modelDesc">Model description that is generated.</param>
        public void Generate(IModelDescription modelDesc)
        {
            // Every flagged line is updated in a first pass before any line writes its model
            // description in a second pass, so the description step sees all lines already
            // updated.
            foreach (LineDef l in linesDefs)
            {
                if (l.GetIsFlaggedForGeneration())
                {
                    l.LineDefUpdateLine(modelDesc, modelTracker);
                }
                    
            }
            foreach (LineDef l in linesDefs)
            {
                if (l.GetIsFlaggedForGeneration())
                {
                    l.LineDefInitModDesc(modelDesc, modelTracker);
                }
            }
        }

        /// <summary>
        /// Generates a model report so that user's can check what has been generated.
        /// </summary>
        /// <param name="modelDescription">The Model Description</param>
        public LineGenerationReport GetGenerateRport(IModelDescription modelDescription)
        {
            LineGenerationReport superReport = new LineGenerationReport();

            // Only lines flagged for generation contribute to the report, matching what Generate
            // produced.
            foreach(LineDef l in linesDefs.Where(a => a.GetIsFlaggedForGeneration()))
            {
                l.PopulateGenerateReport(modelDescription, superReport);
            }
            return superReport;
        }

        /// <summary>
        /// Gets Errors if a parsing error occurred.
        /// </summary>
        public List<string> GetLineDefErrors()
        {
            List<string> newString = new List<string>();
            // Errors are collected from all lines, whether or not they are flagged for generation.
            foreach(LineDef l in linesDefs)
            {
                newString.AddRange(l.GetErrors());
            }
            return newString;
        }
    }
}
