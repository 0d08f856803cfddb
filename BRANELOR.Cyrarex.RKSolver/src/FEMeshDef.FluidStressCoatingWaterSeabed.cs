/*
 * Turns parsed keyword lines into model data: internal fluid sets, loaded stress properties, pipe
 * coatings, ocean depth, density and gravity, current profiles, and seabed definitions. The public
 * static Generate methods read one KeywordStorage and return (set name, info) pairs or out values.
 * The private HelpFill methods look up the first matching storage in the instance's keyStore under
 * a head keyword and pass the results to an IModelDescription. Most readers copy each line's
 * entries into a dictionary keyed by entry syntax name and clear it before the next line. A
 * SETNAME line, and for coatings a TOPFACE line, sets state that later data lines inherit until
 * another such line replaces it.
 */
using System;
using System.Collections.Generic;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Represents the finite element mesh definition.
    /// </summary>
    public partial class FEMeshDef
    {
        /// <summary>
        /// Builds (set name, fluid info) pairs in input order. A SETNAME line replaces the current
        /// name, and a later line without SETNAME that has numeric ID and DENSITY adds a pair under
        /// that name. Example: lines [SETNAME=A], [ID=1, DENSITY=1025], [ID=2, DENSITY=900] give
        /// two pairs, both named A. Data lines before the first SETNAME are skipped because setName
        /// is still null. A null store gives an empty list, and duplicate set names are kept as
        /// separate pairs.
        /// </summary>
        public static List<Tuple<string, InternalFluidInfo>> GenerateInternalFluidSets( KeywordStorage keyLineStore )
        {
            List<Tuple<string, InternalFluidInfo>> tempInfoSets = new List<Tuple<string, InternalFluidInfo>>();

            if ( null == keyLineStore )
            {
                return tempInfoSets;
            }

            List<KeywordLineStorage> kwLineStorageList = keyLineStore.GetMatchedLineList();

            // One dictionary is reused for every line, so it is cleared at the end of each pass.
            // Within a single line, a repeated entry name keeps the last entry because the indexer
            // overwrites.
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();
            // Carried across loop passes, so each data line belongs to the most recent SETNAME
            // line above it.
            string setName = null;


            foreach ( KeywordLineStorage aKeywordLineStorage in kwLineStorageList )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in aKeywordLineStorage.Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }


                // SETNAME takes priority: a line that also carries ID and DENSITY only updates the
                // name and adds no fluid pair.
                if ( entryDicForGetter.ContainsKey( "SETNAME" ) )
                {
                    // If the evaluated value is null, setName becomes null again and the following
                    // data lines are skipped until the next SETNAME.
                    setName = entryDicForGetter.ItemOrDefault( "SETNAME" ).EvaluatedValue;
                }
                else if ( null != setName )
                {
                    if ( entryDicForGetter.ContainsKey( "ID" )
                        && entryDicForGetter.ContainsKey( "DENSITY" ) )
                    {
                        // Each value stays null unless its entry is present and numeric, so a
                        // non-numeric ID or DENSITY drops the row without notice.
                        float? tempId = null;
                        float? tempDensity = null;
                        var idEntry = entryDicForGetter.ItemOrDefault( "ID" );
                        if ( null != idEntry )
                        {
                            if ( idEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                tempId = idEntry.EvaluatedValueAsFloat;
                            }
                        }

                        var densityEntry = entryDicForGetter.ItemOrDefault( "DENSITY" );
                        if ( null != densityEntry )
                        {
                            if ( densityEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                tempDensity = densityEntry.EvaluatedValueAsFloat;
                            }
                        }

                        if ( tempId.HasValue && tempDensity.HasValue )
                        {
                            InternalFluidInfo aInfo = new InternalFluidInfo( (float)tempId.Value, (float)tempDensity.Value );

                            tempInfoSets.Add( new Tuple<string, InternalFluidInfo>( setName, aInfo ) );
                        }
                    }
                }
                // need to clear for next loop.
                entryDicForGetter.Clear();
            }

            return tempInfoSets;
        }

        /// <summary>
        /// Builds (set name, stress property) pairs in the same SETNAME-driven way as the fluid
        /// reader, with two differences. A row is accepted when it has any one of the six stress
        /// keys, and absent or non-numeric values are passed on as null. The current set name is
        /// not checked, so rows before any SETNAME are added with a null name. Example:
        /// [SETNAME=S1], [YOUNG_S_MODULUS=2.1e11, POISSON_S_RATIO=0.3] gives one pair ("S1", info)
        /// whose yield, Lame, factor and shear values are null.
        /// </summary>
        public static List<Tuple<string, StressPropertyInfo>> GenerateStressPropertySets( KeywordStorage keyLinesStore )
        {
            List<Tuple<string, StressPropertyInfo>> tempInfoSets = new List<Tuple<string, StressPropertyInfo>>();

            if ( null == keyLinesStore )
            {
                return tempInfoSets;
            }

            List<KeywordLineStorage> kwLineStorageList = keyLinesStore.GetMatchedLineList();

            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();
            string setName = null;


            foreach ( KeywordLineStorage aKeywordLineStorage in kwLineStorageList )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in aKeywordLineStorage.Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }


                // A SETNAME line only changes the name, even if it also carries stress keys.
                if ( entryDicForGetter.ContainsKey( "SETNAME" ) )
                {
                    setName = entryDicForGetter.ItemOrDefault( "SETNAME" ).EvaluatedValue;
                }
                else if ( entryDicForGetter.ContainsKey( "YIELD_STRESS" )
                            || entryDicForGetter.ContainsKey( "LAME" )
                            || entryDicForGetter.ContainsKey( "YOUNG_S_MODULUS" )
                            || entryDicForGetter.ContainsKey( "FACTOR" )
                            || entryDicForGetter.ContainsKey( "POISSON_S_RATIO" )
                            || entryDicForGetter.ContainsKey( "SHEAR_MODULUS" ) )
                {
                    // Each of the six values stays null unless its entry exists and evaluates to a
                    // number; a row whose keys are all non-numeric still produces an all-null
                    // info.
                    float? tempYieldValue = null;
                    float? tempLameValue = null;
                    float? tempYoungValue = null;
                    float? tempFactorValue = null;
                    float? tempPoissonValue = null;
                    float? tempShearValue = null;

                    var tempYieldEntry = entryDicForGetter.ItemOrDefault( "YIELD_STRESS" );
                    if ( null != tempYieldEntry )
                    {
                        if ( tempYieldEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempYieldValue = tempYieldEntry.EvaluatedValueAsFloat;
                        }
                    }

                    var tempLameEntry = entryDicForGetter.ItemOrDefault( "LAME" );
                    if ( null != tempLameEntry )
                    {
                        if ( tempLameEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempLameValue = tempLameEntry.EvaluatedValueAsFloat;
                        }
                    }

                    var tempYoungEntry = entryDicForGetter.ItemOrDefault( "YOUNG_S_MODULUS" );
                    if ( null != tempYoungEntry )
                    {
                        if ( tempYoungEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempYoungValue = tempYoungEntry.EvaluatedValueAsFloat;
                        }
                    }

                    var tempFactorEntry = entryDicForGetter.ItemOrDefault( "FACTOR" );
                    if ( null != tempFactorEntry )
                    {
                        if ( tempFactorEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempFactorValue = tempFactorEntry.EvaluatedValueAsFloat;
                        }
                    }

                    var tempPoissonEntry = entryDicForGetter.ItemOrDefault( "POISSON_S_RATIO" );
                    if ( null != tempPoissonEntry )
                    {
                        if ( tempPoissonEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempPoissonValue = tempPoissonEntry.EvaluatedValueAsFloat;
                        }
                    }

                    var tempShearEntry = entryDicForGetter.ItemOrDefault( "SHEAR_MODULUS" );
                    if ( null != tempShearEntry )
                    {
                        if ( tempShearEntry.EvaluatedValueAsFloat.HasValue )
                        {
                            tempShearValue = tempShearEntry.EvaluatedValueAsFloat;
                        }
                    }
                    // The constructor takes the values in the order yield, Lame, Young's modulus,
                    // factor, Poisson's ratio, shear modulus, which differs from the order the
                    // keys are tested above.
                    StressPropertyInfo aInfo = new StressPropertyInfo( tempYieldValue, tempLameValue,
                        tempYoungValue, tempFactorValue,
                        tempPoissonValue, tempShearValue );

                    tempInfoSets.Add( new Tuple<string, StressPropertyInfo>( setName, aInfo ) );
                }
                // need to clear for next loop.
                entryDicForGetter.Clear();
            }
            return tempInfoSets;
        }

        /// <summary>
        /// Reads the first LOADED_STRESS storage under the mesh head keyword and registers each
        /// pair with the description in input order. If there is no such storage, nothing is added.
        /// </summary>
        private void HelpFillElementSetLoadedStress( IModelDescription targetDescription )
        {
            KeywordStorage aKwStorage = keyStore.FindFirstKeywordStorage( "LOADED_STRESS", Global.HeadKw_MESH );
            if ( null == aKwStorage )
            {
                return;
            }


            // Pairs may carry a null set name when stress rows precede any SETNAME line; they are
            // passed on unchanged.
            List<Tuple<string, StressPropertyInfo>> tempInfoSets = GenerateStressPropertySets( aKwStorage );

            foreach ( Tuple<string, StressPropertyInfo> aItem in tempInfoSets )
            {
                targetDescription.AddStressProperty( aItem.Item1, aItem.Item2 );
            }
        }

        /// <summary>
        /// Builds (set name, coating) pairs from three kinds of line. SETNAME sets the current
        /// name. TOPFACE sets the coating type. A line with any of COATING_MATERIAL, THICKNESS or
        /// REA_DENSITY builds a coating. Name and type both carry over to later lines until
        /// replaced. Example: [SETNAME=P1], [TOPFACE=INTCOAT], [COATING_MATERIAL=M, THICKNESS=0.05,
        /// REA_DENSITY=1300] gives ("P1", Internal, M, 0.05, 1300). Because the dictionary is
        /// cleared per line, every coating line must carry all three values itself.
        /// </summary>
        public static List<Tuple<string, CoatingInfo>> GenerateCoatingInfoSets( KeywordStorage keyLinesStore )
        {
            List<Tuple<string, CoatingInfo>> tempInfoSets = new List<Tuple<string, CoatingInfo>>();

            if ( null == keyLinesStore )
            {
                return tempInfoSets;
            }

            List<KeywordLineStorage> kwLineStorageList = keyLinesStore.GetMatchedLineList();

            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();
            string setName = null;
            // Persists across lines like setName and is only ever overwritten by a later TOPFACE
            // line. It is null until the first TOPFACE, which blocks every coating row before it.
            CoatingInfo.CoatingType? tempType = null;
            foreach ( KeywordLineStorage aKeywordLineStorage in kwLineStorageList )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in aKeywordLineStorage.Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }

                // Checks run in the order SETNAME, TOPFACE, coating values, so a line carrying
                // several of these is handled only by the first that matches.
                if ( entryDicForGetter.ContainsKey( "SETNAME" ) )
                {
                    setName = entryDicForGetter.ItemOrDefault( "SETNAME" ).EvaluatedValue;
                }
                else if ( entryDicForGetter.ContainsKey( "TOPFACE" ) )
                {
                    string tempTypeString = entryDicForGetter.ItemOrDefault( "TOPFACE" ).EvaluatedValue;
                    // string.Equals here is ordinal and case-sensitive: only the exact value
                    // INTCOAT gives Internal. Any other value, including a differently cased one
                    // or null, gives External.
                    if ( string.Equals( "INTCOAT", tempTypeString ) )
                    {
                        tempType = CoatingInfo.CoatingType.Internal;
                    }
                    else
                    {
                        tempType = CoatingInfo.CoatingType.External;
                    }
                }
                else if ( entryDicForGetter.ContainsKey( "COATING_MATERIAL" )
                            || entryDicForGetter.ContainsKey( "THICKNESS" )
                            || entryDicForGetter.ContainsKey( "REA_DENSITY" ) )
                {
                    string tempCoatingMaterial = null;
                    float? tempThickness = null;
                    float? tempReaDensity = null;

                    var tempCoatingMaterialEntry = entryDicForGetter.ItemOrDefault( "COATING_MATERIAL" );
                    if ( null != tempCoatingMaterialEntry )
                    {
                        tempCoatingMaterial = tempCoatingMaterialEntry.EvaluatedValue;
                    }
                    var tempThicknessEntry = entryDicForGetter.ItemOrDefault( "THICKNESS" );
                    if ( null != tempThicknessEntry )
                    {
                        {
                            // Assigned as-is and may be null when THICKNESS is non-numeric; the
                            // combined check below rejects that case.
                            tempThickness = tempThicknessEntry.EvaluatedValueAsFloat;
                        }
                    }
                    var tempReaDensityEntry = entryDicForGetter.ItemOrDefault( "REA_DENSITY" );
                    if ( null != tempReaDensityEntry )
                    {
                        tempReaDensity = tempReaDensityEntry.EvaluatedValueAsFloat;
                    }

                    // A coating row needs a coating type, a current set name, a material, and numeric
                    // thickness and density. Otherwise it is dropped without notice.
                    if ( tempType.HasValue && null != setName && null != tempCoatingMaterial && tempThickness.HasValue && tempReaDensity.HasValue )
                    {
                        CoatingInfo aInfo = new CoatingInfo( tempType.Value, tempCoatingMaterial,
                            (float)tempThickness.Value, (float)tempReaDensity.Value );

                        tempInfoSets.Add( new Tuple<string, CoatingInfo>( setName, aInfo ) );
                    }
                }
                // need to clear for next loop.
                entryDicForGetter.Clear();
            }
            return tempInfoSets;
        }

        /// <summary>
        /// Reads the first COATING_PROPERTY storage under the mesh head keyword and registers each
        /// coating pair in input order. Without that storage, nothing is added.
        /// </summary>
        private void HelpFillElementSetCoating( IModelDescription targetDescription )
        {
            KeywordStorage aKwStorage = keyStore.FindFirstKeywordStorage( "COATING_PROPERTY", Global.HeadKw_MESH );
            if ( null == aKwStorage )
            {
                return;
            }

            List<Tuple<string, CoatingInfo>> tempInfoSets = GenerateCoatingInfoSets( aKwStorage );
            foreach ( Tuple<string, CoatingInfo> aItem in tempInfoSets )
            {
                targetDescription.AddElementSetCoating( aItem.Item1, aItem.Item2 );
            }
        }

        /// <summary>
        /// Always calls AddOceanInfo, even when HYDRO_GENERAL is missing or incomplete. In that
        /// case the values that were not read are passed as 0. Example: DEPTH=100 present and
        /// DENSITY missing gives AddOceanInfo(100, 0, 0).
        /// </summary>
        private void HelpFillWaterInfo( IModelDescription targetDescription )
        {
            double tempDepth;
            double tempDensity;
            double tempGravity;

            GenerateOcean( keyStore.FindFirstKeywordStorage( "HYDRO_GENERAL", Global.HeadKw_MESH ),
                            out tempDepth, out tempDensity, out tempGravity );

            targetDescription.AddOceanInfo( tempDepth, tempDensity, tempGravity );
        }

        /// <summary>
        /// Reads depth, density and gravity from the first matched line only, with every output
        /// starting at 0.0. The values are read in the order DEPTH, DENSITY, GRAVITY. The first one
        /// that is missing or non-numeric returns at once, so it and every later value stay 0 even
        /// if present. Example: DEPTH=50, DENSITY=abc, GRAVITY=9.81 gives depth 50, density 0,
        /// gravity 0.
        /// </summary>
        public static void GenerateOcean( KeywordStorage keyLineStore, out double depth, out double density, out double gravity )
        {
            // The out parameters must be assigned before any return, and these zeros are also the
            // documented result for a null store or an empty line list.
            depth = 0.0;
            density = 0.0;
            gravity = 0.0;

            if ( null == keyLineStore )
            {
                return;
            }

            List<KeywordLineStorage> kwLineStorageList = keyLineStore.GetMatchedLineList();

            if ( kwLineStorageList.Count == 0 )
            {
                return;
            }
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();

            // Only the first matched line is used; further HYDRO_GENERAL lines are ignored.
            foreach ( KeywordEntryStorage aKwEntryStorage in kwLineStorageList[0].Content )
            {
                string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                entryDicForGetter[tempEntryName] = aKwEntryStorage;
            }

            {// DEPTH
                var tempEntry = entryDicForGetter.ItemOrDefault( "DEPTH" );
                if ( null != tempEntry )
                {
                    if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                    {
                        // The float value widens to double without loss.
                        depth = tempEntry.EvaluatedValueAsFloat.Value;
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

            {// DENSITY
                var tempEntry = entryDicForGetter.ItemOrDefault( "DENSITY" );
                if ( null != tempEntry )
                {
                    if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                    {
                        density = tempEntry.EvaluatedValueAsFloat.Value;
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

            {// GRAVITY
                var tempEntry = entryDicForGetter.ItemOrDefault( "GRAVITY" );
                if ( null != tempEntry )
                {
                    if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                    {
                        gravity = tempEntry.EvaluatedValueAsFloat.Value;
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
        }

        /// <summary>
        /// Adds current definitions only when the first HYDRO_GENERAL line has a numeric DEPTH and
        /// a CURRENTLOAD storage exists under the environment head keyword. Each CURRENTLOAD line
        /// is classified by which key it contains, tested in the order SURFACE_FACTION,
        /// MAX_CURRENT, DEPTH_UNIFORM_CURRENT. Lines with none of these keys are ignored. Each kind
        /// needs all three of its values to be numeric before anything is added.
        /// </summary>
        private void HelpFillCurrentSets( IModelDescription targetDescription )
        {
            KeywordStorage aKwGeneral = keyStore.FindFirstKeywordStorage( "HYDRO_GENERAL", Global.HeadKw_MESH );
            if ( null == aKwGeneral )
            {
                return;
            }

            List<KeywordLineStorage> kwLineStorageList = aKwGeneral.GetMatchedLineList();

            if ( kwLineStorageList.Count == 0 )
            {
                return;
            }
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();

            // Definitely assigned after the DEPTH block, because every other path through it
            // returns.
            double depth;
            // DEPTH is read again here, rather than taken from GenerateOcean, because the
            // linear-variation current below needs it.
            foreach ( KeywordEntryStorage aKwEntryStorage in kwLineStorageList[0].Content )
            {
                string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                entryDicForGetter[tempEntryName] = aKwEntryStorage;
            }
            {// DEPTH
                var tempEntry = entryDicForGetter.ItemOrDefault( "DEPTH" );
                if ( null != tempEntry )
                {
                    if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                    {
                        depth = tempEntry.EvaluatedValueAsFloat.Value;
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
            // Clears the HYDRO_GENERAL entries so they do not mix into the lookup for the first
            // CURRENTLOAD line.
            entryDicForGetter.Clear();

            KeywordStorage aKwCurrentLoad = keyStore.FindFirstKeywordStorage( "CURRENTLOAD", Global.HeadKw_ENVIRONMENT );
            if ( null == aKwCurrentLoad )
            {
                return;
            }

            var currentLoads = aKwCurrentLoad.GetMatchedLineList();

            foreach ( var currentLine in currentLoads )
            {
                // Flag for what is the current sets containing.
                bool bContainCurrentSets = true;

                // The flag is reset to true for each line. Any missing or non-numeric value in the
                // chosen branch turns it false, and that line adds nothing.
                foreach ( KeywordEntryStorage aKwEntryStorage in currentLine.Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }
                // check whether it is surface current or linear variation current or depth-uniform current.

                if ( entryDicForGetter.ContainsKey( "SURFACE_FACTION" ) )
                {
                    // Both values default to 0.0 but are only used when the flag stays true, so
                    // the defaults never reach the description.
                    double surfaceFraction = 0.0;
                    double topValue = 0.0;

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "SURFACE_FACTION" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                surfaceFraction = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "TOP_VALUE" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                topValue = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    if ( bContainCurrentSets )
                    {
                        // A surface current is passed with 0.0 as the first argument, then the
                        // surface fraction and the top value.
                        targetDescription.AddCurrentInfo( 0.0, surfaceFraction, topValue );
                    }
                    // Leaves the whole method after the first surface-current line, whether or not
                    // it was valid, so later CURRENTLOAD lines are not processed.
                    return;

                }
                else if ( entryDicForGetter.ContainsKey( "MAX_CURRENT" ) )
                {
                    // Linear-variation branch: needs numeric MAX_CURRENT, WATER_DEPTH and
                    // HEIGHT_SCALE on the same line.
                    double max_current = 0.0;
                    double water_depth = 0.0;
                    double height_scale_factor = 0.0;

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "MAX_CURRENT" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                max_current = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "WATER_DEPTH" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                water_depth = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "HEIGHT_SCALE" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                height_scale_factor = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    if ( bContainCurrentSets )
                    {
                        // The first argument is the HYDRO_GENERAL depth minus MAX_CURRENT.
                        // Example: depth 100 and MAX_CURRENT 1.5 give 98.5, followed by the
                        // WATER_DEPTH and HEIGHT_SCALE values as read.
                        targetDescription.AddCurrentInfo( depth - max_current, water_depth, height_scale_factor ); // used to Linear Varitation.
                    }

                }
                else if ( entryDicForGetter.ContainsKey( "DEPTH_UNIFORM_CURRENT" ) )
                {
                    // Depth-uniform branch: the current value, then UPPER_END read into h1 and
                    // LOWER_END read into hT, passed in that order.
                    double uniform_current = 0.0;
                    double h1 = 0.0;
                    double hT = 0.0;
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "DEPTH_UNIFORM_CURRENT" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                uniform_current = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "UPPER_END" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                h1 = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "LOWER_END" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                hT = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                            else
                            {
                                bContainCurrentSets = false;
                            }
                        }
                        else
                        {
                            bContainCurrentSets = false;
                        }
                    }

                    if ( bContainCurrentSets )
                    {
                        // Unlike the surface branch, the valid linear and uniform branches
                        // continue with the next line, so several such currents can be added.
                        targetDescription.AddCurrentInfo( uniform_current, h1, hT );
                    }

                }

                // need to clear for next loop.
                entryDicForGetter.Clear();
            }
        }

        /// <summary>
        /// Picks one seabed source. The element relation storage wins if present, otherwise the 2D
        /// linear profile, otherwise the 3D linear profile. Only one of them is ever used. When
        /// none of the three exists, nothing is added, even if a PROPERTY_SEABED storage is
        /// present.
        /// </summary>
        private void HelpFillSeabed( IModelDescription targetDescription, string baseFolder )
        {
            KeywordStorage aKwSeabedRelation = keyStore.FindFirstKeywordStorage( "ELEMENT_RELATION_SEABED", Global.HeadKw_MESH );
            KeywordStorage aKwProperty = keyStore.FindFirstKeywordStorage( "PROPERTY_SEABED", Global.HeadKw_MESH );
            KeywordStorage aLinear2DGeneral = keyStore.FindFirstKeywordStorage( "SEABED_PROFILE_2D_LINEAR", Global.HeadKw_MESH );
            KeywordStorage aLinear3DGeneral = keyStore.FindFirstKeywordStorage( "SEABED_PROFILE_3D_LINEAR", Global.HeadKw_MESH );
            if ( null == aKwSeabedRelation && null == aLinear2DGeneral && null == aLinear3DGeneral )
            {
                return;
            }

            if ( null != aKwSeabedRelation )
            {
                // The property storage is passed even when null; the callee then falls back to a
                // default seabed.
                HelpFillElementSetSeabed( aKwSeabedRelation, aKwProperty, targetDescription, baseFolder );
            }
            else if ( null != aLinear2DGeneral )
            {
                HelpFillLinearSeabed2D( aLinear2DGeneral, targetDescription );
            }
            else
            {
                HelpFillLinearSeabed3D( aLinear3DGeneral, targetDescription );
            }
        }

        /// <summary>
        /// The relation storage is only checked for null and its lines are not read here. Without a
        /// property storage, a default AddSeabed() is registered. Otherwise the property lines are
        /// scanned in order. The first line containing pyl, FILE_2D or FILE_3D, tested in that
        /// order within a line, chooses the reader, which receives the whole line list. If no line
        /// has any of the three, no seabed is added.
        /// </summary>
        private void HelpFillElementSetSeabed( KeywordStorage keyLinesStore, KeywordStorage propertyStore,
                                                IModelDescription targetDescription, string baseFolder )
        {
            if ( null == keyLinesStore )
            {
                return;
            }

            if ( null == propertyStore )
            {
                targetDescription.AddSeabed();
                return;
            }

            List<KeywordLineStorage> kwLineStorageList = propertyStore.GetMatchedLineList();
            for ( int i = 0; i < kwLineStorageList.Count; i++ )
            {
                if ( kwLineStorageList[i].ContainsEntry( "pyl" ) )
                {
                    HelpFillPylType( kwLineStorageList, targetDescription );
                    return;
                }
                else if ( kwLineStorageList[i].ContainsEntry( "FILE_2D" ) )
                {
                    HelpFillFile2DType( kwLineStorageList, targetDescription, baseFolder );
                    return;
                }
                else if ( kwLineStorageList[i].ContainsEntry( "FILE_3D" ) )
                {
                    HelpFillFile3DType( kwLineStorageList, targetDescription, baseFolder );
                    return;
                }
            }

        }

        /// <summary>
        /// Walks the property lines from the start and keeps the latest numeric OFFSET. At the
        /// first line containing Z0, it adds a seabed with that intercept and the offset seen so
        /// far, then stops. An OFFSET must therefore appear on the same line as Z0 or on an earlier
        /// one to take effect. Example: [OFFSET=2], [Z0=-50] gives AddSeabed(-50, 2).
        /// </summary>
        private void HelpFillPylType( List<KeywordLineStorage> kwLineStorageList, IModelDescription targetDescription )
        {
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();

            double pylOffset = 0;
            double pylIntercept = 0;
            for ( int i = 0; i < kwLineStorageList.Count; i++ )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in kwLineStorageList[i].Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }

                {// read offset z value.
                    if ( entryDicForGetter.ContainsKey( "OFFSET" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "OFFSET" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                pylOffset = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                        }
                    }
                }

                {// read z0 value
                    if ( entryDicForGetter.ContainsKey( "Z0" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "Z0" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                pylIntercept = tempEntry.EvaluatedValueAsFloat.Value;
                                // Arguments are intercept first, then offset.
                                targetDescription.AddSeabed( pylIntercept, pylOffset );
                            }
                        }
                        // Returns on the first Z0 line even when its value is non-numeric, in
                        // which case no seabed is added.
                        return;
                    }
                }

                // For loop clear.
                entryDicForGetter.Clear();
            }
        }

        /// <summary>
        /// Collects METRIC_TYPE and OFFSET from the lines up to and including the first one
        /// containing FILE_2D. It then resolves that file against baseFolder and loads it through
        /// the seabed file cache. The metric chooses the interpolation: BESSEL gives cubic Bessel,
        /// CSPLINE gives cubic spline, both compared case-insensitively. Any other value, or no
        /// METRIC_TYPE at all, gives linear. Example: [METRIC_TYPE=cspline, OFFSET=1.5],
        /// [FILE_2D=...] gives a cubic spline seabed with offset 1.5.
        /// </summary>
        private void HelpFillFile2DType( List<KeywordLineStorage> kwLineStorageList, IModelDescription targetDescription, string baseFolder )
        {
            
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();

            double pylOffset = 0;
            string metricType = null;
            for ( int i = 0; i < kwLineStorageList.Count; i++ )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in kwLineStorageList[i].Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }

                {// read metric type.
                    if ( entryDicForGetter.ContainsKey( "METRIC_TYPE" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "METRIC_TYPE" );
                        if ( null != tempEntry )
                        {
                            metricType = tempEntry.EvaluatedValue;
                        }
                    }
                }

                {// read offset z value.
                    if ( entryDicForGetter.ContainsKey( "OFFSET" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "OFFSET" );
                        if ( null != tempEntry )
                        {
                            if ( tempEntry.EvaluatedValueAsFloat.HasValue )
                            {
                                pylOffset = tempEntry.EvaluatedValueAsFloat.Value;
                            }
                        }
                    }
                }

                {// read file name value
                    if ( entryDicForGetter.ContainsKey( "FILE_2D" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "FILE_2D" );
                        if ( null != tempEntry )
                        {
                            // Relative paths in the input are resolved against the folder passed
                            // in by the caller.
                            string tempFilePath = CommonOperations.ResolveFileRelativeFilePath( tempEntry.EvaluatedValue, baseFolder );
                            var aSeabedFile = RKSolver.Seabed.SeabedFileCache.GetSeabedFile( tempFilePath );
                            // When the cache returns null, no seabed is added and the method still
                            // returns below.
                            if ( null != aSeabedFile )
                            {
                                if ( string.Equals( metricType, "BESSEL", StringComparison.OrdinalIgnoreCase ) )
                                {
                                    targetDescription.AddSeabedCubicBessel2D( aSeabedFile, pylOffset );
                                }
                                else if ( string.Equals( metricType, "CSPLINE", StringComparison.OrdinalIgnoreCase ) )
                                {
                                    targetDescription.AddSeabedCubicSpline2D( aSeabedFile, pylOffset );
                                }
                                else
                                {
                                    targetDescription.AddSeabedLinear2D( aSeabedFile, pylOffset );
                                }
                            }
                        }
                        // Stops at the first FILE_2D line, so any later METRIC_TYPE, OFFSET or
                        // FILE_2D lines are ignored.
                        return;
                    }
                }

                // For loop clear.
                entryDicForGetter.Clear();
            }
        }

        /// <summary>
        /// Follows the same scan as the 2D reader, stopping at the first FILE_3D line. CUBIC_3D,
        /// compared case-insensitively, gives a cubic surface; any other metric or none gives
        /// linear. OFFSET entries are not read here.
        /// </summary>
        private void HelpFillFile3DType( List<KeywordLineStorage> kwLineStorageList, IModelDescription targetDescription, string baseFolder )
        {
            Dictionary<string, KeywordEntryStorage> entryDicForGetter = new Dictionary<string, KeywordEntryStorage>();

            // Never changed in this method, so every 3D seabed is registered with an offset of 0.
            double pylOffset = 0;
            string metricType = null;
            for ( int i = 0; i < kwLineStorageList.Count; i++ )
            {
                foreach ( KeywordEntryStorage aKwEntryStorage in kwLineStorageList[i].Content )
                {
                    string tempEntryName = aKwEntryStorage.EntrySyntax.Name;
                    entryDicForGetter[tempEntryName] = aKwEntryStorage;
                }

                {// read metric type.
                    if ( entryDicForGetter.ContainsKey( "METRIC_TYPE" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "METRIC_TYPE" );
                        if ( null != tempEntry )
                        {
                            metricType = tempEntry.EvaluatedValue;
                        }
                    }
                }

                {// read file name value
                    if ( entryDicForGetter.ContainsKey( "FILE_3D" ) )
                    {
                        var tempEntry = entryDicForGetter.ItemOrDefault( "FILE_3D" );
                        if ( null != tempEntry )
                        {
                            // Relative paths in the input are resolved against the folder passed
                            // in by the caller, as in the 2D reader.
                            string tempFilePath = CommonOperations.ResolveFileRelativeFilePath( tempEntry.EvaluatedValue, baseFolder );
                            var aSeabedFile = RKSolver.Seabed.SeabedFileCache.GetSeabedFile( tempFilePath );
                            if ( null != aSeabedFile )
                            {
                                if ( string.Equals( metricType, "CUBIC_3D", StringComparison.OrdinalIgnoreCase ) )
                                {
                                    targetDescription.AddSeabedCubic3D( aSeabedFile, pylOffset );
                                }
                                else
                                {
                                    targetDescription.AddSeabedLinear3D( aSeabedFile, pylOffset );
                                }
                            }
                        }
                        // Returns on the first FILE_3D line whether or not the file loaded, so at
                        // most one 3D seabed is added.
                        return;
                    }
                }

                // For loop clear.
                entryDicForGetter.Clear();
            }
        }
    }
}
