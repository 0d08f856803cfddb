/*
 * Turns parsed keyword storage into visualisation objects on an IModelDescription: seabed
 * profiles, colour definitions, per-set colour assignments and guide-surface boxes. Each keyword
 * reader takes the matched lines of one keyword, copies each line's entries into a dictionary
 * keyed by entry syntax name, pulls out the values it needs, and calls the model description only
 * when every required value evaluated. A per-line haveAll flag records whether a required value
 * was missing. In most paths the dictionary is cleared between lines, so values do not leak from
 * one line to the next. Colours are added in a fixed order: user colours, then standard colours,
 * then set assignments. Guide-surface lines are dispatched by which marker entry they contain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.RKSolver
{
    // ------------------------------------------------------------------------
    /// <summary>
    /// Reads finite element model definition 
    /// </summary>
    public partial class FEMeshDef 
    {
        #region Create seabed

        /// <summary>
        /// Builds the seabed from a seabed keyword's lines. The loop skips the first matched line,
        /// and if that is the only line a default seabed is added. Otherwise a line with WATERDEPTH
        /// gives a flat seabed and ends the method. Lines with DIST and HEIGHT collect profile
        /// points that become one tabulated seabed.
        /// </summary>
        private void CreateSeabeds(KeywordStorage seabeds, IModelDescription visDef)
        {
            // There should be one or more lines of the common keyword, possibly not
            
            if (seabeds == null)
            {
                // No seabed keyword present, use defaults -- nothing needed here.
                return;
            }

            var kwDecs = seabeds.GetMatchedLineList();
            var entries = new Dictionary<string, KeywordEntryStorage>();
            var tmpSeabedData = new List<Tuple<float, float>>();

            // A keyword with only its first line gets the parameterless default seabed. With zero
            // matched lines the loop below does nothing and no seabed is added.
            if(kwDecs.Count == 1)
            {
                visDef.AddSeabed();
                return;
            }

            // Starts at index 1, so the first matched line never supplies data; data lines begin
            // at the second.
            for (var kwDecCounter = 1; kwDecCounter < kwDecs.Count; kwDecCounter++)
            {
                var haveAll = true;

                // Entries are keyed by syntax name; if a name appears twice on one line, the later
                // entry wins.
                foreach(var entry in kwDecs[kwDecCounter].Content)
                {
                    var entryName = entry.EntrySyntax.Name;
                    entries[entryName] = entry;
                }

                // WATERDEPTH is tested before DIST, so a line holding both is read as a flat
                // depth.
                if(entries.ContainsKey(FlexKnownKeywords.WATERDEPTH))
                {
                    var depth = 0.0f;
                    var dAttr = entries.ItemOrDefault(FlexKnownKeywords.WATERDEPTH);

                    // EvaluatedValueAsFloat is nullable; a value that does not evaluate leaves
                    // depth at 0 and marks the line incomplete.
                    if (dAttr != null && dAttr.EvaluatedValueAsFloat.HasValue)
                        depth = (float)dAttr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    // The flat seabed is added with the depth and 0 as the second argument; when
                    // the depth did not evaluate, nothing is added.
                    if(haveAll)
                        visDef.AddSeabed(depth, 0);

                    // Returns for any WATERDEPTH line, even one whose depth failed, so later lines
                    // are not read and points already collected from earlier DIST lines are not
                    // turned into a seabed.
                    return;
                }
                else if (entries.ContainsKey(FlexKnownKeywords.DIST))
                {
                    var depth = 0.0f;
                    var dist = 0.0f;

                    var dist_attr = entries.ItemOrDefault(FlexKnownKeywords.DIST);
                    if (dist_attr != null && dist_attr.EvaluatedValueAsFloat.HasValue)
                        dist = (float)dist_attr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    // The height comes from HEIGHT and becomes the second value of the point; both
                    // DIST and HEIGHT must evaluate, or the line adds no point.
                    var dep_attr = entries.ItemOrDefault(FlexKnownKeywords.HEIGHT);
                    if (dep_attr != null && dep_attr.EvaluatedValueAsFloat.HasValue)
                        depth = (float)dep_attr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    if (haveAll)
                    {
                        // Points keep file order; nothing here sorts them by distance.
                        tmpSeabedData.Add(new Tuple<float, float>(dist, depth));
                    }
                }

                // The dictionary is reused across lines, so clearing it stops this line's entries
                // from satisfying the key checks of the next line.
                entries.Clear();
            }

            // Create seabed definition.
            if (tmpSeabedData.Count > 0)
            {
                // Packs the points into an n-by-2 array, with distance in column 0 and height in
                // column 1. For example, lines (DIST 0, HEIGHT -50) and (DIST 100, HEIGHT -60)
                // give {{0,-50},{100,-60}}.
                var seabedData = new float[tmpSeabedData.Count, 2];
                for (var i = 0; i < tmpSeabedData.Count; i++)
                {
                    seabedData[i, 0] = tmpSeabedData[i].Item1;
                    seabedData[i, 1] = tmpSeabedData[i].Item2;
                }

                visDef.AddSeabed(seabedData);
            }
        }

        /// <summary>
        /// Same flow as CreateSeabeds, but profile points come from SEAB_DIST and SEAB_DEPTH
        /// instead of DIST and HEIGHT. The first-line skip, the default seabed for a lone line and
        /// the early return on WATERDEPTH are unchanged.
        /// </summary>
        private void CreateSeabedv105(KeywordStorage seabeds, IModelDescription visDef)
        {
            // There should be one or more lines of the common keyword, possibly not

            if (seabeds == null)
            {
                // No seabed keyword present, use defaults -- nothing needed here.
                return;
            }

            var kwDecs = seabeds.GetMatchedLineList();
            var entries = new Dictionary<string, KeywordEntryStorage>();
            var tmpSeabedData = new List<Tuple<float, float>>();

            if (kwDecs.Count == 1)
            {
                visDef.AddSeabed();
                return;
            }

            for (var kwDecCounter = 1; kwDecCounter < kwDecs.Count; kwDecCounter++)
            {
                var haveAll = true;

                foreach (var entry in kwDecs[kwDecCounter].Content)
                {
                    var entryName = entry.EntrySyntax.Name;
                    entries[entryName] = entry;
                }

                if (entries.ContainsKey(FlexKnownKeywords.WATERDEPTH))
                {
                    var depth = 0.0f;
                    var dAttr = entries.ItemOrDefault(FlexKnownKeywords.WATERDEPTH);

                    if(dAttr != null && dAttr.EvaluatedValueAsFloat.HasValue)
                        depth = (float)dAttr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    if (haveAll)
                        visDef.AddSeabed(depth, 0);

                    return;
                }
                else if (entries.ContainsKey(FlexKnownKeywords.SEAB_DIST))
                {
                    var depth = 0.0f;
                    var dist = 0.0f;

                    var dist_attr = entries.ItemOrDefault(FlexKnownKeywords.SEAB_DIST);
                    if (dist_attr != null && dist_attr.EvaluatedValueAsFloat.HasValue)
                        dist = (float)dist_attr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    // SEAB_DEPTH becomes the second value of the point; a line missing either
                    // value adds nothing.
                    var dep_attr = entries.ItemOrDefault(FlexKnownKeywords.SEAB_DEPTH);
                    if (dep_attr != null && dep_attr.EvaluatedValueAsFloat.HasValue)
                        depth = (float)dep_attr.EvaluatedValueAsFloat;
                    else
                        haveAll = false;

                    if (haveAll)
                    {
                        tmpSeabedData.Add(new Tuple < float, float>(dist, depth));
                    }
                }

                // Cleared so this line's entries do not carry into the next line's key checks.
                entries.Clear();
            }

            // Create seabed definition.
            if (tmpSeabedData.Count > 0)
            {
                // Row i holds point i as (distance, depth), in the order the lines were read.
                var seabedData = new float[tmpSeabedData.Count, 2];
                for (var i = 0; i < tmpSeabedData.Count; i++)
                {
                    seabedData[i, 0] = tmpSeabedData[i].Item1;
                    seabedData[i, 1] = tmpSeabedData[i].Item2;
                }

                visDef.AddSeabed(seabedData);
            }
        }

        #endregion
        #region Create colours
       
        /// <summary>
        /// Add required colours.
        /// </summary>
        private void AddColoursRequired(IModelDescription visDef)
        {
            // Find standard colours.
            var cat = keyStore.FindFirstKeywordStorage(FlexKnownKeywords.COLORS, FlexKnownKeywords.MESH);
            // Both keywords are looked up under MESH. Either may be absent, and then its step is
            // skipped while the standard colours are still added.
            var sett = keyStore.FindFirstKeywordStorage(FlexKnownKeywords.SET_COLOUR, FlexKnownKeywords.MESH);

            // Add user defined colours before standard colours so that
            // user defined colours override standard colours.
            if (cat != null)
            {
                // Must run before AddCyraRexColours so that a user colour with a standard name
                // takes precedence.
                CreateUserColours(visDef, cat);
            }
            
            // Runs unconditionally, so the standard colour names are always registered.
            AddCyraRexColours(visDef);

            // Set colour assignments are added after all colour definitions, both user and
            // standard.
            if (sett != null)
            {
                AddSetColours(visDef, sett);
            }

        }

        /// <summary>
        /// Reads colour definitions as pairs of lines. A line carrying REDSTR supplies the colour
        /// name, and a following line with RED, GREEN, BLUE and optional ALPHA supplies the value.
        /// The name is held in tagName across lines until a complete colour line uses it.
        /// </summary>
        private static void CreateUserColours(IModelDescription visDef, KeywordStorage colours)
        {
            if (colours == null) return;

            var lines = colours.GetMatchedLineList();
            var entries = new Dictionary<string, KeywordEntryStorage>();
            string tagName = null;
            
            // A colour line that arrives with no pending name is dropped.
            foreach(var kwDec in lines)
            {   
                foreach(var entry in kwDec.Content)
                {
                    var entryName = entry.EntrySyntax.Name;
                    entries[entryName] = entry;
                }
                
                // This branch removes only REDSTR, not the whole dictionary. The name line's other
                // entries therefore stay visible to the next line unless that line supplies the
                // same names.
                if(entries.ContainsKey(FlexKnownKeywords.REDSTR))
                {
                    // This line must contain tag (not arguments). This value may have been clobbered though
                    // if RK keyword has different argument syntax.
                    var tagAttr = entries.ItemOrDefault(FlexKnownKeywords.REDSTR);
                    if(tagAttr != null && tagAttr.EvaluatedValue != null)
                    {
                        // A later name line that comes before any complete colour line replaces
                        // the pending name.
                        tagName = tagAttr.EvaluatedValue;
                    }

                    // Discard first matched entry due to RK keyword argument syntax 
                    // allowing this argument as text string.
                    entries.Remove(FlexKnownKeywords.REDSTR);    
                }
                else
                {
                    // This line contains colour definition.
                    var red   = 0;
                    var green = 0;
                    var blue  = 0;
                    // Alpha is optional and defaults to 255; red, green and blue are required.
                    var alpha = 255;
                    var haveAll = true;


                    var redAttr = entries.ItemOrDefault(FlexKnownKeywords.RED);
                    if(redAttr != null && redAttr.EvaluatedValueAsInt.HasValue)
                        red = redAttr.EvaluatedValueAsInt.Value;
                    else
                        haveAll = false;


                    var greenAttr = entries.ItemOrDefault(FlexKnownKeywords.GREEN);
                    if (greenAttr != null && greenAttr.EvaluatedValueAsInt.HasValue)
                        green = greenAttr.EvaluatedValueAsInt.Value;
                    else
                        haveAll = false;

                    var blueAttr = entries.ItemOrDefault(FlexKnownKeywords.BLUE);
                    if (blueAttr != null && blueAttr.EvaluatedValueAsInt.HasValue)
                        blue = blueAttr.EvaluatedValueAsInt.Value;
                    else
                        haveAll = false;

                    // The colour is packed as ARGB bytes by shifting and adding: alpha 255, red
                    // 255, green 128 and blue 0 give 0xFFFF8000. The parts are added, not masked,
                    // so each must lie in 0–255 to keep to its own byte. Alpha 255 shifted by 24
                    // sets the sign bit of the int.
                    var alphaAttr = entries.ItemOrDefault(FlexKnownKeywords.ALPHA);
                    if (alphaAttr != null && alphaAttr.EvaluatedValueAsInt.HasValue)
                        alpha = alphaAttr.EvaluatedValueAsInt.Value;

                    // Check if this line was continuation from previous and have tag from it.
                    if(tagName != null && haveAll)
                    {
                        // Create new user defined colour.
                        visDef.AddColourDefinition(tagName, (alpha << 24) + (red << 16) + (green << 8) + blue);
                        // Clearing the name means one name line defines one colour. If the colour
                        // line was incomplete, the name stays pending for the next colour line.
                        tagName = null;
                    }
                 
                    // Cleared only after a colour line, which is why a name line's entries other
                    // than REDSTR carry into it.
                    entries.Clear();
                }
            }
        }

        /// <summary>
        /// Add standard colours.
        /// </summary>
        private void AddCyraRexColours(IModelDescription visDef)
        {
            // Alpha stays 255, so every standard colour is opaque; only red, green and blue come
            // from each entry.
            var red   = 0;
            var green = 0;
            var blue  = 0;
            var alpha = 255;

            // Standard colours.
            foreach (var clr in ColourNamer.StandardColourNames)
            {
                // Each item pairs a colour name with a colour whose R, G and B are packed in the
                // same ARGB layout as user colours.
                red = clr.Item2.R;
                green = clr.Item2.G;
                blue = clr.Item2.B;
                
                // Standard names are registered after user colours, so a name defined both ways is
                // added twice, user first.
                visDef.AddColourDefinition(clr.Item1, (alpha << 24) + (red << 16) + (green << 8) + blue);
            }
        }

        /// <summary>
        /// Each line assigns a colour name to a set name. Both TAG and WITH_COLORS must have
        /// values, or the line is skipped.
        /// </summary>
        private void AddSetColours(IModelDescription visDef, KeywordStorage setColours)
        {
            if (setColours == null) return;

            var lines = setColours.GetMatchedLineList();
            var entries = new Dictionary<string, KeywordEntryStorage>();

            foreach (var setColourDescription in lines)
            {
                var haveAll = true;

                // Collect data.
                foreach (var entry in setColourDescription.Content)
                {
                    var entryName = entry.EntrySyntax.Name;
                    entries[entryName] = entry;
                }

                // Start empty on each line; they are passed on only when both were read.
                var setTag = string.Empty;
                var colourTag = string.Empty;


                // Set name
                var tagAttr = entries.ItemOrDefault(FlexKnownKeywords.TAG);
                if(tagAttr != null && tagAttr.EvaluatedValue != null)
                {
                    setTag = tagAttr.EvaluatedValue;
                }
                else
                    haveAll = false;

                // Colour name
                var coloursTagAttr = entries.ItemOrDefault(FlexKnownKeywords.WITH_COLORS);
                if (coloursTagAttr != null && coloursTagAttr.EvaluatedValue != null)
                {
                    colourTag = coloursTagAttr.EvaluatedValue;
                }
                else
                    haveAll = false;

                if (haveAll)
                {
                    // The colour name is passed as read; it is not checked here against the
                    // defined colours.
                    visDef.AddSetColour(setTag, colourTag);
                }

                // Cleared so the next line's checks see only its own entries.
                entries.Clear();
            }
        }
        #endregion
        #region Create Guide Surfaces

        /// <summary>
        /// Read guide surfaces.
        /// </summary>
        private void AddGuideSurfaces(IModelDescription visDef)
        {
            // Guide surfaces come from the first GUIDE_SURFACES keyword under MESH; without it,
            // nothing is added.
            var guideSurf = keyStore.FindFirstKeywordStorage(FlexKnownKeywords.GUIDE_SURFACES, FlexKnownKeywords.MESH);
            if (guideSurf == null) return;

            var lines = guideSurf.GetMatchedLineList();
            var entries = new Dictionary<string, KeywordEntryStorage>();
            // There are two running indices. entryCounter is shared by the floater, gauge, wake,
            // vortex and mooring kinds, and entryCounterFsi by blade and tower. Both are passed by
            // ref so a handler can advance them; the wave-gauge and FSI handlers below pass the
            // index to AddGuideSurfaceBox and increment it only after adding a box.
            var entryCounter = 0;
            var entryCounterFsi = 0;

            // A line with none of the marker keys is not cleared, so its entries remain in the
            // dictionary when the next line is read.
            foreach (var gsDesc in lines)
            {
                // Reset on each line; handlers set it false when a required value is missing.
                var haveAll = true;

                // Collect data.
                foreach (var entry in gsDesc.Content)
                {
                    var entryName = entry.EntrySyntax.Name;
                    entries[entryName] = entry;
                }

                // Check for FSI setup.
                if (entries.ContainsKey(FlexKnownKeywords.FLOATER))
                {
                    // Each handler gets the shared dictionary and reads only the keys it needs;
                    // the caller clears it afterwards.
                    CreateGuideSurfaceFromFsi(visDef, entries, ref entryCounter, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.GAUGE_FLOW))
                {
                    CreateGuideSurfaceGauge(visDef, entries, ref entryCounter, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.GAUGE_WAVE))
                {
                    CreateGuideSurfaceGaugeWave(visDef, entries, ref entryCounter, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.WAKE_ALIGNMENT))
                {
                     CreateGuideSurfaceWakeAlign(visDef, entries, ref entryCounter, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.VORTEX_INDUCED_MOTION))
                {
                    CreateGuideSurfaceVortexInducedMotion(visDef, entries, ref entryCounter, ref haveAll);     
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.MOORING_MESH))
                {
                    CreateGuideSurfaceMooringMesh(visDef, entries, ref entryCounter, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.BLADE))
                {
                    CreateGuideSurfaceBlade(visDef, entries, ref entryCounterFsi, ref haveAll);
                    entries.Clear();
                }
                else if (entries.ContainsKey(FlexKnownKeywords.TOWER))
                {
                    CreateGuideSurfaceTower(visDef, entries, ref entryCounterFsi, ref haveAll);
                    entries.Clear();
                }
            }
        }

        /// <summary>
        /// Builds an unnamed box guide surface from a wave-gauge line. The six bounds, three
        /// translations, the GAUGE_WAVE value and ANGLE are required, while ELEMENT_SIZE is
        /// optional with a default of 0.1. Any missing required value sets haveAll false, and no
        /// box is added.
        /// </summary>
        private void CreateGuideSurfaceGaugeWave(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            var x_min = +0.0f;
            var x_max = +0.0f;
            var y_min = +0.0f;
            var y_max = +0.0f; 
            var z_min = +0.0f;  
            var z_max = +0.0f;
            var trsX  = +0.0f;
            var trsY  = +0.0f; 
            var trsZ  = +0.0f;
            var gauge = +0.0f;
            var angle = +0.0f;

            // Typed double, so the default stays 0.1 as a double and a value read from the line is
            // a float widened to double.
            var element_size = 0.1;

            var xMinAttr = entries.ItemOrDefault(FlexKnownKeywords.X_MIN);
            if (xMinAttr != null && xMinAttr.EvaluatedValueAsFloat.HasValue)
                x_min = (float)xMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var xMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.X_MAX);
            if (xMaxAttr != null && xMaxAttr.EvaluatedValueAsFloat.HasValue)
                x_max = (float)xMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var yMinAttr = entries.ItemOrDefault(FlexKnownKeywords.Y_MIN);
            if(yMinAttr != null && yMinAttr.EvaluatedValueAsFloat.HasValue)
                y_min = (float)yMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var yMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.Y_MAX);
            if (yMaxAttr != null && yMaxAttr.EvaluatedValueAsFloat.HasValue)
                y_max = (float)yMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var zMinAttr = entries.ItemOrDefault(FlexKnownKeywords.Z_MIN);
            if (zMinAttr != null && zMinAttr.EvaluatedValueAsFloat.HasValue)
                z_min = (float)zMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var zMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.Z_MAX);
            if (zMaxAttr != null && zMaxAttr.EvaluatedValueAsFloat.HasValue)
                z_max = (float)zMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsXAttr = entries.ItemOrDefault(FlexKnownKeywords.TRS_X);
            if(trsXAttr != null && trsXAttr.EvaluatedValueAsFloat.HasValue)
                trsX = (float)trsXAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsYAttr = entries.ItemOrDefault(FlexKnownKeywords.TRS_Y);
            if(trsYAttr != null && trsYAttr.EvaluatedValueAsFloat.HasValue)
                trsY = (float)trsYAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsZAttr = entries.ItemOrDefault(FlexKnownKeywords.TRS_Z);
            if (trsZAttr != null && trsZAttr.EvaluatedValueAsFloat.HasValue)
                trsZ = (float)trsZAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            // GAUGE_WAVE must evaluate to a number for the box to be created.
            var gaugeAttr = entries.ItemOrDefault(FlexKnownKeywords.GAUGE_WAVE);
            if (gaugeAttr != null && gaugeAttr.EvaluatedValueAsFloat.HasValue)
                gauge = (float)gaugeAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var rotAttr = entries.ItemOrDefault(FlexKnownKeywords.ANGLE);
            if (rotAttr != null && rotAttr.EvaluatedValueAsFloat.HasValue)
                angle = (float)rotAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var elementSizeAttr = entries.ItemOrDefault(FlexKnownKeywords.ELEMENT_SIZE);
            if (elementSizeAttr != null && elementSizeAttr.EvaluatedValueAsFloat.HasValue)
                element_size = (float)elementSizeAttr.EvaluatedValueAsFloat;

            // The counter advances only when a box is added, so indices stay consecutive across
            // skipped lines. For example, valid, incomplete and valid lines of this kind give
            // indices 0 and 1 when no other kind comes between them.
            if (haveAll)
            {
                // Passes null as the name; the FSI variant passes its surface name instead.
                AddGuideSurfaceBox(visDef, entryCounter, null, x_min, x_max, y_min, y_max, z_min, z_max, trsX, trsY, trsZ, angle, element_size);
                entryCounter++;
            }
        }

        /// <summary>
        /// Builds a named box guide surface from a floater line. It uses the FSI_-prefixed bounds,
        /// translations and angle plus the FLOATER value, and FSI_ELEMENT_SIZE is optional with a
        /// default of 0.1.
        /// </summary>
        private static void CreateGuideSurfaceFromFsi(IModelDescription visDef, Dictionary<string, KeywordEntryStorage> entries, ref int entryCounter, ref bool haveAll)
        {
            var x_min = +0.0f;
            var x_max = +0.0f;
            var y_min = +0.0f;
            var y_max = +0.0f;
            var z_min = +0.0f;
            var z_max = +0.0f;
            var trsX  = +0.0f;
            var trsY  = +0.0f;
            var trsZ  = +0.0f;
            var floater = +0.0f;
            var angle = +0.0f;

            var element_size = 0.1;

            // A line without FSI_NAME gets an empty name.
            var surfaceName = entries.ContainsKey(FlexKnownKeywords.FSI_NAME) ? entries.ItemOrDefault(FlexKnownKeywords.FSI_NAME).EvaluatedValue : string.Empty;
            // An empty name ends the method before any value is read, leaving haveAll and the
            // counter unchanged.
            if (surfaceName == string.Empty) return;

            var xMinAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_X_MIN);
            if (xMinAttr != null && xMinAttr.EvaluatedValueAsFloat.HasValue)
                x_min = (float)xMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var xMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_X_MAX);
            if (xMaxAttr != null && xMaxAttr.EvaluatedValueAsFloat.HasValue)
                x_max = (float)xMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var yMinAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_Y_MIN);
            if (yMinAttr != null && yMinAttr.EvaluatedValueAsFloat.HasValue)
                y_min = (float)yMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var yMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_Y_MAX);
            if (yMaxAttr != null && yMaxAttr.EvaluatedValueAsFloat.HasValue)
                y_max = (float)yMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var zMinAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_Z_MIN);
            if (zMinAttr != null && zMinAttr.EvaluatedValueAsFloat.HasValue)
                z_min = (float)zMinAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var zMaxAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_Z_MAX);
            if (zMaxAttr != null && zMaxAttr.EvaluatedValueAsFloat.HasValue)
                z_max = (float)zMaxAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsXAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_TRS_X);
            if (trsXAttr != null && trsXAttr.EvaluatedValueAsFloat.HasValue)
                trsX = (float)trsXAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsYAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_TRS_Y);
            if (trsYAttr != null && trsYAttr.EvaluatedValueAsFloat.HasValue)
                trsY = (float)trsYAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var trsZAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_TRS_Z);
            if (trsZAttr != null && trsZAttr.EvaluatedValueAsFloat.HasValue)
                trsZ = (float)trsZAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            // FLOATER is the dispatch marker and must also evaluate to a number.
            var floaterAttr = entries.ItemOrDefault(FlexKnownKeywords.FLOATER);
            if (floaterAttr != null && floaterAttr.EvaluatedValueAsFloat.HasValue)
                floater = (float)floaterAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var rotAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_ANGLE);
            if (rotAttr != null && rotAttr.EvaluatedValueAsFloat.HasValue)
                angle = (float)rotAttr.EvaluatedValueAsFloat;
            else
                haveAll = false;

            var elementSizeAttr = entries.ItemOrDefault(FlexKnownKeywords.FSI_ELEMENT_SIZE);
            if (elementSizeAttr != null && elementSizeAttr.EvaluatedValueAsFloat.HasValue)
                element_size = (float)elementSizeAttr.EvaluatedValueAsFloat;

            // Same rule as the gauge variant: when every required value is present, one box is
            // added and the shared counter moves on.
            if (haveAll)
            {
                AddGuideSurfaceBox(visDef, entryCounter, surfaceName, x_min, x_max, y_min, y_max, z_min, z_max, trsX, trsY, trsZ, angle, element_size);
                entryCounter++;
            }
        }

        #endregion
    }
}
