/*
 * Exposes the native BRANELORDynDisp.dll display engine to managed code as a flat set of static
 * calls, each a public Safe wrapper over a private extern that uses the Cdecl convention and ANSI
 * strings. The calls fall into program lifetime (start, exit, device reset), model building keyed
 * by modelId, views keyed by viewId that are created against a model and then driven by render,
 * camera, mouse and option calls, and queries that read counts, labels and states back. The class
 * holds no fields, so models and views live only on the native side and are named by the integer
 * ids passed in. Most wrappers forward their arguments unchanged. A few add a zero window handle,
 * build flag arrays of ones, or turn a returned char pointer into a string.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BRANELOR.Cyrarex.DynDispImage;

/// <summary>
/// Static P/Invoke bridge to BRANELORDynDisp.dll. Each public Safe* method wraps one native entry
/// point in a try/catch and returns a fixed fallback when the call throws, for example when the DLL
/// or entry point cannot be loaded. Callers therefore learn of failure only through the fallback
/// value, never through an exception.
/// </summary>
internal static class DynDispInterop
{
    /// <summary>
    /// Passes the parent window handle straight to the native start routine. Because the call is
    /// void and the catch is empty, callers cannot tell whether start-up ran. The handle is neither
    /// owned nor released here.
    /// </summary>
    public static void SafeOnProgramStart(IntPtr hParentWindow)
    {
        try
        {
            OnProgramStart(hParentWindow);
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Cdecl has the caller clear the arguments, and on 32-bit x86 it must match the convention of
    /// the native export. On x64 there is a single convention, so the setting has no effect there.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void OnProgramStart(IntPtr hParentWindow);

    /// <summary>
    /// Counterpart of SafeOnProgramStart for shutdown. Like it, it swallows any exception and
    /// reports nothing back.
    /// </summary>
    public static void SafeOnProgramExit()
    {
        try { OnProgramExit_I(); }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// EntryPoint binds the managed name OnProgramExit_I to the native export OnProgramExit, so the
    /// managed method name need not match the symbol. ResetDevice_I further down uses the same
    /// mapping.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", EntryPoint = "OnProgramExit", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void OnProgramExit_I();

    /// <summary>
    /// Registers a model under modelId with a dialog box rectangle and a run of colour values, all
    /// as 32-bit ints. The native int result is returned unchanged. Arguments are positional, so
    /// swapping two of them here or in the extern still compiles but sends values to the wrong
    /// native slots.
    /// </summary>
    public static int SafeCreateNewModel(
        int modelId,
        int dialogBoxX,
        int dialogBoxY,
        int dialogBoxWidth,
        int dialogBoxHeight,
        int boldTextColour,
        int fgShadowColour,
        int bgShadowColour,
        int outsideBorderColor,
        int insideBorderColor,
        int elementHighlightColour,
        int boldSelectionArea,
        int statusBarColour,
        int staticTextColour,
        int nodeHighlightColour,
        int lineHighlightColour,
        int headerRowColour,
        int headerPartailRowColour,
        int headerTextColour,
        int headerWidgetColour,
        int groupBoxEdgeColour)
    {
        try
        {
            // Forwards all 21 ints in declaration order. This order must match the extern below
            // one for one.
            return CreateNewModel(
                modelId,
                dialogBoxX,
                dialogBoxY,
                dialogBoxWidth,
                dialogBoxHeight,
                boldTextColour,
                fgShadowColour,
                bgShadowColour,
                outsideBorderColor,
                insideBorderColor,
                elementHighlightColour,
                boldSelectionArea,
                statusBarColour,
                staticTextColour,
                nodeHighlightColour,
                lineHighlightColour,
                headerRowColour,
                headerPartailRowColour,
                headerTextColour,
                headerWidgetColour,
                groupBoxEdgeColour);
        }
        catch (Exception ex)
        {
        }

        // Reached only when the native call threw. The caller then sees -1 and no exception.
        return -1;
    }

    /// <summary>
    /// The native export must take exactly these 21 ints in this order. ResetModel below takes the
    /// same list plus groupBoxTextColour at the end.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int CreateNewModel(
        int modelId,
        int dialogBoxX,
        int dialogBoxY,
        int dialogBoxWidth,
        int dialogBoxHeight,
        int boldTextColour,
        int fgShadowColour,
        int bgShadowColour,
        int outsideBorderColor,
        int insideBorderColor,
        int elementHighlightColour,
        int boldSelectionArea,
        int statusBarColour,
        int staticTextColour,
        int nodeHighlightColour,
        int lineHighlightColour,
        int headerRowColour,
        int headerPartailRowColour,
        int headerTextColour,
        int headerWidgetColour,
        int groupBoxEdgeColour);

    /// <summary>
    /// Creates a view with viewId under modelId and parentId. The extern's fourth parameter, a
    /// window handle, is not exposed to callers of this wrapper.
    /// </summary>
    public static int SafeCreateNewModelView(int modelId, int viewId, int parentId)
    {
        try
        {
            // The hWnd argument is always IntPtr.Zero here, so no managed window handle reaches
            // the native view from this path.
            return CreateNewModelView(modelId, viewId, parentId, IntPtr.Zero);
        }
        catch (Exception ex)
        {
        }

        // Same -1 exception fallback as SafeCreateNewModel, which keeps the two creation calls
        // consistent for callers that test the result.
        return -1;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int CreateNewModelView(int modelId, int viewId, int parentId, IntPtr hWnd);

    /// <summary>
    /// Takes the colour list of SafeCreateNewModel plus a 22nd value, groupBoxTextColour, and
    /// returns the native bool rather than an int. False comes back both from a native failure and
    /// from an exception.
    /// </summary>
    public static bool SafeResetModel(
        int modelId,
        int dialogBoxX,
        int dialogBoxY,
        int dialogBoxWidth,
        int dialogBoxHeight,
        int boldTextColour,
        int fgShadowColour,
        int bgShadowColour,
        int outsideBorderColor,
        int insideBorderColor,
        int elementHighlightColour,
        int boldSelectionArea,
        int statusBarColour,
        int staticTextColour,
        int nodeHighlightColour,
        int lineHighlightColour,
        int headerRowColour,
        int headerPartailRowColour,
        int headerTextColour,
        int headerWidgetColour,
        int groupBoxEdgeColour,
        int groupBoxTextColour
        )
    {
        try
        {
            // All 22 values are forwarded positionally, in the same order as the extern.
            return ResetModel(
                modelId,
                dialogBoxX,
                dialogBoxY,
                dialogBoxWidth,
                dialogBoxHeight,
                boldTextColour,
                fgShadowColour,
                bgShadowColour,
                outsideBorderColor,
                insideBorderColor,
                elementHighlightColour,
                boldSelectionArea,
                statusBarColour,
                staticTextColour,
                nodeHighlightColour,
                lineHighlightColour,
                headerRowColour,
                headerPartailRowColour,
                headerTextColour,
                headerWidgetColour,
                groupBoxEdgeColour,
                groupBoxTextColour);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    /// <summary>
    /// With no MarshalAs, a P/Invoke bool return is read as a 4-byte Win32 BOOL, where any nonzero
    /// value means true. Every bool-returning extern in this class carries no return MarshalAs, so
    /// the same rule applies to each of them.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool ResetModel(
        int modelId,
        int dialogBoxX,
        int dialogBoxY,
        int dialogBoxWidth,
        int dialogBoxHeight,
        int boldTextColour,
        int fgShadowColour,
        int bgShadowColour,
        int outsideBorderColor,
        int insideBorderColor,
        int elementHighlightColour,
        int boldSelectionArea,
        int statusBarColour,
        int staticTextColour,
        int nodeHighlightColour,
        int lineHighlightColour,
        int headerRowColour,
        int headerPartailRowColour,
        int headerTextColour,
        int headerWidgetColour,
        int groupBoxEdgeColour,
        int groupBoxTextColour);

    /// <summary>
    /// Removes the model named by modelId on the native side. False from the exception path looks
    /// the same as a native refusal.
    /// </summary>
    public static bool SafeDeleteModel(int modelId)
    {
        try
        {
            return DeleteModel(modelId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool DeleteModel(int modelId);

    /// <summary>
    /// Views are deleted by viewId alone, with no modelId, so a view id must be unique across
    /// models for this call to name one view.
    /// </summary>
    public static bool SafeDeleteView(int viewId)
    {
        try
        {
            return DeleteView(viewId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool DeleteView(int viewId);

    /// <summary>
    /// Returns the native answer directly. A false result may mean the native side declined, or
    /// that the call threw, and callers cannot tell which.
    /// </summary>
    public static bool SafeFinalizeModelDefinition(int modelId)
    {
        try
        {
            return FinalizeModelDefinition(modelId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool FinalizeModelDefinition(int modelId);

    /// <summary>
    /// An unloadable library reads the same as a model that is not finalized, because both yield
    /// false.
    /// </summary>
    public static bool SafeIsFinalized(int modelId)
    {
        try
        {
            return IsFinalized(modelId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool IsFinalized(int modelId);

    /// <summary>
    /// depth crosses as a 32-bit float, so a caller holding a double narrows it first and keeps
    /// about seven significant digits.
    /// </summary>
    public static bool SafeDefineWaterDepth(int modelId, float depth)
    {
        try
        {
            return DefineWaterDepth(modelId, depth);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool DefineWaterDepth(int modelId, float depth);

    /// <summary>
    /// Adds one node with a tag, float coordinates and a colour int. The wrapper checks none of
    /// them, so duplicate tags or out-of-range colours are the native side's concern.
    /// </summary>
    public static bool SafeAddNode(int modelId, int tag, float x, float y, float z, int colour)
    {
        try
        {
            return AddNode(modelId, tag, x, y, z, colour);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddNode(int modelId, int tag, float x, float y, float z, int colour);

    /// <summary>
    /// CharSet.Ansi converts cText to a null-terminated ANSI copy for the call. Characters the
    /// system code page cannot hold may be best-fit mapped or replaced, and a null string crosses
    /// as a null pointer.
    /// </summary>
    public static bool SafeAddNodeLabel(int modelId, string cText, int nodeID)
    {
        try
        {
            return AddNodeLabel(modelId, cText, nodeID);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddNodeLabel(int modelId, string cText, int nodeID);

    /// <summary>
    /// Same string rules as SafeAddNodeLabel, with the label attached by elementId instead of a
    /// node id.
    /// </summary>
    public static bool SafeAddElementLabel(int modelId, string cText, int elementId)
    {
        try
        {
            return AddElementLabel(modelId, cText, elementId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddElementLabel(int modelId, string cText, int elementId);

    /// <summary>
    /// Adds an element joining eN1 and eN2 with a float diameter and an eProps int, all forwarded
    /// unchanged. The result is the native bool, or false if the call threw.
    /// </summary>
    public static bool SafeAddElement(int modelId, int tag, int eN1, int eN2, float diameter, int eProps)
    {
        try
        {
            return AddElement(modelId, tag, eN1, eN2, diameter, eProps);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddElement(int modelId, int tag, int eN1, int eN2, float diameter, int eProps);

    /// <summary>
    /// Unlike SafeAddNode, an auxiliary node carries no colour argument, only its tag and
    /// coordinates.
    /// </summary>
    public static bool SafeAddAuxNode(int modelId, int nodeTag, float x, float y, float z)
    {
        try
        {
            return AddAuxNode(modelId, nodeTag, x, y, z);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddAuxNode(int modelId, int nodeTag, float x, float y, float z);

    /// <summary>
    /// Same argument shape as SafeAddElement, sent to the separate AddAuxElement export.
    /// </summary>
    public static bool SafeAddAuxElement(int modelId, int elementTag, int eN1, int eN2, float diameter, int eProps)
    {
        try
        {
            return AddAuxElement(modelId, elementTag, eN1, eN2, diameter, eProps);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddAuxElement(int modelId, int elementTag, int eN1, int eN2, float diameter, int eProps);

    /// <summary>
    /// The three counts travel separately from the four arrays, and nothing here compares them with
    /// the array lengths. The native side reads the arrays according to whatever counts the caller
    /// passes.
    /// </summary>
    public static bool SafeAddSeabedMesh(int modelId, int nNodes, int nElements, int nTriangleVertices, float[] nodes, float[] triangles, int[] elements, int[] showElement)
    {
        try
        {
            // float[] and int[] are blittable, so the marshaller pins each one for the call and
            // passes a pointer to its first element. A null array crosses as a null pointer.
            return AddSeabedMesh(modelId, nNodes, nElements, nTriangleVertices, nodes, triangles, elements, showElement);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddSeabedMesh(int modelId, int nNodes, int nElements, int nTriangleVertices, float[] nodes, float[] triangles, int[] elements, int[] showElement);

    /// <summary>
    /// Void call, so a failure is silent. The angle is taken in radians, as the parameter name
    /// states, and no degree conversion happens here.
    /// </summary>
    public static void SafeDefineWaveDominantDirection(int modelId, float dominantDirectionInRadians)
    {
        try
        {
            DefineWaveDominantDirection(modelId, dominantDirectionInRadians);
        }
        catch (Exception ex)
        {
        }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void DefineWaveDominantDirection(int modelId, float dominantDirectionInRadians);

    /// <summary>
    /// Same six-float signature as SafeAddWaveHarmonicActual; only the native export differs.
    /// Callers choose between the two by method, not by a flag.
    /// </summary>
    public static bool SafeAddWaveHarmonicEstimated(int modelId, float f, float t, float direction, float a, float l)
    {
        try
        {
            return AddWaveHarmonicEstimated(modelId, f, t, direction, a, l);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddWaveHarmonicEstimated(int modelId, float f, float t, float direction, float a, float l);

    /// <summary>
    /// Counterpart of SafeAddWaveHarmonicEstimated, with identical argument order and the same
    /// false fallback.
    /// </summary>
    public static bool SafeAddWaveHarmonicActual(int modelId, float f, float t, float direction, float a, float l)
    {
        try
        {
            return AddWaveHarmonicActual(modelId, f, t, direction, a, l);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddWaveHarmonicActual(int modelId, float f, float t, float direction, float a, float l);

    /// <summary>
    /// nTags is sent exactly as given next to Tags, and Tags.Length is never consulted. For
    /// example, Tags = {4, 7, 9} goes with nTags = 3. cName follows the same ANSI rules as the
    /// label calls.
    /// </summary>
    public static bool SafeAddElementSet(int modelId, string cName, int nTags, int[] Tags)
    {
        try
        {
            return AddElementSet(modelId, cName, nTags, Tags);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddElementSet(int modelId, string cName, int nTags, int[] Tags);

    /// <summary>
    /// Marks a node, by tag, as carrying a point mass. Only the tag is sent, with no mass value.
    /// </summary>
    public static bool SafeAddPointMass(int modelId, int nodeTag)
    {
        try
        {
            return AddPointMass(modelId, nodeTag);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddPointMass(int modelId, int nodeTag);

    /// <summary>
    /// applied is a bool parameter with no MarshalAs, so it crosses as a 4-byte BOOL of 0 or 1.
    /// type is an int passed as given.
    /// </summary>
    public static bool SafeAddPointLoad(int modelId, int nodeTag, int type, bool applied)
    {
        try
        {
            return AddPointLoad(modelId, nodeTag, type, applied);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddPointLoad(int modelId, int nodeTag, int type, bool applied);

    /// <summary>
    /// Same two-argument shape as SafeAddPointMass, sent to a different export.
    /// </summary>
    public static bool SafeAddBoundaryNode(int modelId, int nodeTag)
    {
        try
        {
            return AddBoundaryNode(modelId, nodeTag);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddBoundaryNode(int modelId, int nodeTag);

    /// <summary>
    /// Three floats are forwarded in the order crinel, crinex, criney. Reordering them here would
    /// still compile.
    /// </summary>
    public static bool SafeAddCurrentData(int modelId, float crinel, float crinex, float criney)
    {
        try
        {
            return AddCurrentData(modelId, crinel, crinex, criney);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddCurrentData(int modelId, float crinel, float crinex, float criney);

    /// <summary>
    /// Defines a panel from four node values n1 to n4 in the order given. Any reordering changes
    /// the panel that the native side builds.
    /// </summary>
    public static bool SafeAddPanel(int modelId, int panelTag, int n1, int n2, int n3, int n4)
    {
        try
        {
            return AddPanel(modelId, panelTag, n1, n2, n3, n4);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddPanel(int modelId, int panelTag, int n1, int n2, int n3, int n4);

    /// <summary>
    /// Sends three tag ints in a fixed order: nozzle, chain, plem.
    /// </summary>
    public static bool SafeSetAuxGenInfo(int modelId, int nozzleTag, int chainTag, int plemTag)
    {
        try
        {
            return SetAuxGenInfo(modelId, nozzleTag, chainTag, plemTag);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetAuxGenInfo(int modelId, int nozzleTag, int chainTag, int plemTag);

    /// <summary>
    /// vesselname crosses as an ANSI string. Position and the pitch, roll and heading angles cross
    /// as floats, and no units are converted here.
    /// </summary>
    public static bool SafeAddVessel(int modelId,  string vesselname, float X, float Y, float Z, float pitch, float roll, float heading)
    {
        try
        {
            return AddVessel(modelId, vesselname, X, Y, Z, pitch, roll, heading);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddVessel(int modelId, string vesselname, float X, float Y, float Z, float pitch, float roll, float heading);

    /// <summary>
    /// Line profile: point count, size, spacing, origin and colour, with no orientation.
    /// SafeAddProfilePoly adds pitch, roll and heading between the origin and the colour.
    /// </summary>
    public static bool SafeAddProfileLine(int modelId, int profileID, int nPnts, float width, float height, float spacing, float X, float Y, float Z, int colour)
    {
        try
        {
            return AddProfileLine(modelId, profileID, nPnts, width, height, spacing, X, Y, Z, colour);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddProfileLine(int modelId, int profileID, int nPnts, float width, float height, float spacing, float X, float Y, float Z, int colour);

    /// <summary>
    /// Same leading arguments as SafeAddProfileLine, with the three orientation floats inserted
    /// before colour. The extern must keep that position.
    /// </summary>
    public static bool SafeAddProfilePoly(int modelId, int profileID, int nPnts, float width, float height, float spacing, float X, float Y, float Z, float pitch, float roll, float heading, int colour)
    {
        try
        {
            return AddProfilePoly(modelId, profileID, nPnts, width, height, spacing, X, Y, Z, pitch, roll, heading, colour);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddProfilePoly(int modelId, int profileID, int nPnts, float width, float height, float spacing, float X, float Y, float Z, float pitch, float roll, float heading, int colour);

    /// <summary>
    /// Builds two flag arrays of ones and passes them to the native call along with the caller's
    /// coordinate arrays. As a result, callers of this wrapper cannot pass a partial selection.
    /// </summary>
    public static bool SafeSetProfilePositions(int modelId, int profileID, float[] X, float[] Z, int nnodes, float[] inX, float[] inZ)
    {
        try
        {
            // new int[n] throws OverflowException for a negative count, which the catch below
            // turns into false. A count of 0 gives an empty array.
            var profileFlags = new int[profileID];
            var nodeFlags = new int[nnodes];

            // Each entry is set to 1. For example, profileID = 3 and nnodes = 2 send {1, 1, 1} and
            // {1, 1}.
            for (int a = 0; a < profileID; a++)
            {
                profileFlags[a] = 1;
            }

            for (int a = 0; a < nnodes; a++)
            {
                nodeFlags[a] = 1;
            }

            // X, Z, inX and inZ pass through untouched. Only the two flag arrays are made here,
            // appended after inZ in the extern's parameter order.
            return SetProfilePositions(modelId, profileID, X, Z, nnodes, inX, inZ, profileFlags, nodeFlags);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    /// <summary>
    /// The managed wrapper has seven parameters while the native export takes nine. The trailing
    /// pProfileFlags and pNodeFlags are the arrays filled above.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetProfilePositions(int modelId, int profileID, float[] X, float[] Z, int nnodes, float[] inX, float[] inZ, int[] pProfileFlags, int[] pNodeFlags);

    /// <summary>
    /// Forwards the surface extents, z offset, node and property arrays, the x and y minimums, and
    /// hasProperty unchanged. hasProperty crosses as a 4-byte BOOL next to the property array.
    /// </summary>
    public static bool SafeAddGuideSurface(
        int modelId,
        int guideId, 
        float xExtent, 
        float yExtent, 
        float zOffset,
        float[] nodes, 
        float[] property,
        float xMin,
        float yMin,
        bool hasProperty)
    {
        try
        {
            // Argument order here matches the extern exactly. The array lengths are not checked
            // against the extents before the call.
            return AddGuideSurface(
                modelId,
                guideId,
                xExtent,
                yExtent,
                zOffset,
                nodes,
                property,
                xMin,
                yMin,
                hasProperty);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool AddGuideSurface(
        int modelId, 
        int guideId, 
        float xExtent, 
        float yExtent, 
        float zOffset, 
        float[] nodes, 
        float[] property, 
        float xMin,
        float yMin,
        bool hasProperty);

    /// <summary>
    /// Passes a frame's orientation, source types, per-element and per-node arrays and their
    /// counts. It inserts two flag arrays of ones that the caller never supplies: one per shown set
    /// and one per allowable element.
    /// </summary>
    public static bool SafeSetFrameInfo(
        int modelId,
        float pitch, 
        float roll, 
        float heading, 
        bool mudEnable, 
        int bathymetrySourceType, 
        int seabedSourceType, 
        float[] elementsRiser3DTensions,
        int nElementsRiser3DTensions,
        float[] elementsSurfaceVesselBendingStresses,
        int nElementsSurfaceVesselBendingStresses,
        int[] elementsToShow,
        int nElementsToShow,
        int[] setsToShow,
        int nSetsToShow,
        float[] nodesToShow,
        float[] nodesFatiguePerCycleOutput,
        int nAllowableElements,
        float[] allowableElementsRiser3DTensions,
        float[] allowableElementsSurfaceVesselBendingStresses,
        int nAllowableNodes,
        float[] allowableNodesToShow,
        float[] allowableNodesFatiguePerCycleOutput
        )
    {
        try
        {
            // Sized from the caller's counts, not from setsToShow.Length or any array length. A
            // negative count throws OverflowException, and the wrapper then returns false.
            var setFlags = new int[nSetsToShow];
            var allowableElementFlags = new int[nAllowableElements];

            // With nSetsToShow = 2 and nAllowableElements = 4, the native side receives {1, 1} and
            // {1, 1, 1, 1}. No flag array is built for nAllowableNodes.
            for (int a = 0; a < nSetsToShow; a++)
            {
                setFlags[a] = 1;
            }

            for (int a = 0; a < nAllowableElements; a++)
            {
                allowableElementFlags[a] = 1;
            }

            // The wrapper takes 23 parameters while the extern takes 25. setFlags goes in after
            // nodesFatiguePerCycleOutput, and allowableElementFlags after
            // allowableElementsSurfaceVesselBendingStresses. Any edit must keep both insertion
            // points.
            return SetFrameInfo(
                modelId,
                pitch,
                roll,
                heading,
                mudEnable,
                bathymetrySourceType,
                seabedSourceType,
                elementsRiser3DTensions,
                nElementsRiser3DTensions,
                elementsSurfaceVesselBendingStresses,
                nElementsSurfaceVesselBendingStresses,
                elementsToShow,
                nElementsToShow,
                setsToShow,
                nSetsToShow,
                nodesToShow,
                nodesFatiguePerCycleOutput,
                setFlags,
                nAllowableElements,
                allowableElementsRiser3DTensions,
                allowableElementsSurfaceVesselBendingStresses,
                allowableElementFlags,
                nAllowableNodes,
                allowableNodesToShow,
                allowableNodesFatiguePerCycleOutput);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    /// <summary>
    /// The parameter order must match the native export one for one. The array arguments are pinned
    /// or converted for the call, and the ints and floats go by value.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetFrameInfo(
        int modelId,
        float pitch, 
        float roll, 
        float heading, 
        bool mudEnable, 
        int bathymetrySourceType, 
        int seabedSourceType, 
        float[] elementsRiser3DTensions,
        int nElementsRiser3DTensions, 
        float[] elementsSurfaceVesselBendingStresses,
        int nElementsSurfaceVesselBendingStresses,
        int[] elementsToShow,
        int nElementsToShow,
        int[] setsToShow,
        int nSetsToShow,
        float[] nodesToShow,
        float[] nodesFatiguePerCycleOutput,
        int[] setFlags,
        int nAllowableElements,
        float[] allowableElementsRiser3DTensions,
        float[] allowableElementsSurfaceVesselBendingStresses,
        int[] allowableElementFlags,
        int nAllowableNodes,
        float[] allowableNodesToShow,
        float[] allowableNodesFatiguePerCycleOutput);

    /// <summary>
    /// Here setsToShow is an int count, not an array, sent beside toggles. Because bool is not
    /// blittable, the marshaller converts the toggles array to 4-byte BOOL entries instead of
    /// pinning it.
    /// </summary>
    public static bool SafeSetAllElementVisibility(int modelId, int setsToShow, bool[] toggles)
    {
        try
        {
            return SetAllElementVisibility(modelId, setsToShow, toggles);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetAllElementVisibility(int modelId, int setsToShow, bool[] toggles);


    /// <summary>
    /// The fallback of 0 makes a loop from 0 up to this count run no times when the library cannot
    /// be called.
    /// </summary>
    public static int SafeGetNumSets(int modelId)
    {
        try
        {
            return GetNumSets(modelId);
        }
        catch (Exception ex)
        {
        }

        return 0;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int GetNumSets(int modelId);

    /// <summary>
    /// setTag is passed as given. Its valid range relative to SafeGetNumSets is decided on the
    /// native side.
    /// </summary>
    public static string SafeGetSetName(int modelId, int setTag)
    {
        try
        {
            // PtrToStringAnsi copies characters up to the first null byte and returns null for a
            // zero pointer. This code does not free the native buffer.
            return Marshal.PtrToStringAnsi(GetSetName(modelId, setTag));
        }
        catch (Exception ex)
        {
        }

        // The exception fallback is null, the same value a zero pointer from the native call
        // produces.
        return null;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static IntPtr GetSetName(int modelId, int setTag);

    /// <summary>
    /// False on exception, so an unreachable library reports every set as hidden.
    /// </summary>
    public static bool SafeIsSetVisible(int modelId, int setTag)
    {
        try
        {
            return IsSetVisible(modelId, setTag);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool IsSetVisible(int modelId, int setTag);

    /// <summary>
    /// Selects the set by its ANSI name rather than by tag, so the name must match the one given to
    /// SafeAddElementSet.
    /// </summary>
    public static bool SafeChangeElementSetVisibility(int modelId, string setName, bool isVisible)
    {
        try
        {
            return ChangeElementSetVisibility(modelId, setName, isVisible);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool ChangeElementSetVisibility(int modelId, string setName, bool isVisible);

    /// <summary>
    /// Applies one visibility value to every set of the model in a single native call, with no
    /// per-set names.
    /// </summary>
    public static bool SafeChangeAllElementSetVisibility(int modelId, bool isVisible)
    {
        try
        {
            return ChangeAllElementSetVisibility(modelId, isVisible);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool ChangeAllElementSetVisibility(int modelId, bool isVisible);

    /// <summary>
    /// Same 0 fallback pattern as SafeGetNumSets, intended to pair with SafeGetNodeLabel.
    /// </summary>
    public static int SafeGetNumNodeLabels(int modelId)
    {
        try
        {
            return GetNumNodeLabels(modelId);
        }
        catch (Exception ex)
        {
        }

        return 0;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int GetNumNodeLabels(int modelId);

    /// <summary>
    /// Same pointer-to-string conversion and null fallback as SafeGetSetName, indexed by labelID.
    /// </summary>
    public static string SafeGetNodeLabel(int modelId, int labelID)
    {
        try
        {
            return Marshal.PtrToStringAnsi(GetNodeLabel(modelId, labelID));
        }
        catch (Exception ex)
        {
        }

        return null;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static IntPtr GetNodeLabel(int modelId, int labelID);

    /// <summary>
    /// Element-label counterpart of SafeGetNumNodeLabels, with the same 0 fallback.
    /// </summary>
    public static int SafeGetNumElementLabels(int modelId)
    {
        try
        {
            return GetNumElementLabels(modelId);
        }
        catch (Exception ex)
        {
        }

        return 0;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int GetNumElementLabels(int modelId);

    /// <summary>
    /// Same conversion rules as SafeGetNodeLabel. A null result can mean an exception or a zero
    /// pointer.
    /// </summary>
    public static string SafeGetElementLabel(int modelId, int labelID)
    {
        try
        {
            return Marshal.PtrToStringAnsi(GetElementLabel(modelId, labelID));
        }
        catch (Exception ex)
        {
        }

        return null;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static IntPtr GetElementLabel(int modelId, int labelID);

    /// <summary>
    /// nColours is sent alongside colourTable without comparing it to colourTable.Length. Each
    /// entry is a 32-bit int colour.
    /// </summary>
    public static bool SafeSetElementColourTable(int modelId, int nColours, int[] colourTable)
    {
        try
        {
            return SetElementColourTable(modelId, nColours, colourTable);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetElementColourTable(int modelId, int nColours, int[] colourTable);

    /// <summary>
    /// unitSystem is a plain int, so no enum restricts which values reach the native side.
    /// </summary>
    public static bool SafeDefineUnitSystem(int modelId, int unitSystem)
    {
        try
        {
            return DefineUnitSystem(modelId, unitSystem);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool DefineUnitSystem(int modelId, int unitSystem);

    /// <summary>
    /// Takes only a unit selector and no model or view id. Its fallback is string.Empty, unlike the
    /// other string getters here, which fall back to null, although a zero pointer from the native
    /// side still yields null.
    /// </summary>
    public static string SafeGetDistanceDimensionSuffix(int metricOrImperial)
    {
        try
        {
            return Marshal.PtrToStringAnsi(GetDistanceDimensionSuffix(metricOrImperial));
        }
        catch (Exception ex)
        {
        }

        return string.Empty;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static IntPtr GetDistanceDimensionSuffix(int metricOrImperial);

    /// <summary>
    /// Void call, so a failed selection is silent. rubberband crosses as a 4-byte BOOL.
    /// </summary>
    public static void SafeSetSelectedElement(int modelId, int tag, bool rubberband)
    {
        try
        {
            SetSelectedElement(modelId, tag, rubberband);
        }
        catch (Exception ex)
        {
        }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void SetSelectedElement(int modelId, int tag, bool rubberband);

    /// <summary>
    /// A false result covers both an unknown id and a library that could not be called.
    /// </summary>
    public static bool SafeIsValidViewId(int viewId)
    {
        try
        {
            return IsValidViewId(viewId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool IsValidViewId(int viewId);

    /// <summary>
    /// Returns a raw native pointer that is neither owned nor released here. Callers must check for
    /// IntPtr.Zero, the exception fallback, before using it.
    /// </summary>
    public static IntPtr SafeGet3D3Surface(int viewId)
    {
        try
        {
            return Get3D3Surface(viewId);
        }
        catch (Exception ex)
        {
        }

        return IntPtr.Zero;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static IntPtr Get3D3Surface(int viewId);

    /// <summary>
    /// Renders one frame for the model and view. The two ref bools carry the native side's redraw
    /// and speed requests back to the caller.
    /// </summary>
    public static bool SafeRenderScene(int modelId, int viewId, int isExternal, ref bool requestRedraw, ref bool renderSlowly)
    {
        try
        {
            // Each ref bool is marshalled as a pointer to a 4-byte BOOL, and its value is copied
            // back to the caller's variable when the call returns.
            return RenderScene(modelId, viewId, isExternal, ref requestRedraw, ref renderSlowly);
        }
        catch (Exception ex)
        {
            // On exception, requestRedraw is forced to true so the caller sees a redraw request
            // even though rendering failed. renderSlowly keeps whatever value the caller passed
            // in.
            requestRedraw = true;
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool RenderScene(int modelId, int viewId, int isExternal, ref bool requestRedraw, ref bool renderSlowly);

    /// <summary>
    /// Void wrapper for the device reset export, swallowing any exception like the other void
    /// calls.
    /// </summary>
    public static void SafeResetDevice()
    {
        try
        {
            ResetDevice_I();
        }
        catch (Exception ex)
        {
        }
    }

    [DllImport("BRANELORDynDisp.dll", EntryPoint = "ResetDevice", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void ResetDevice_I();

    /// <summary>
    /// Sends a new client size for one view. The width and height ints are forwarded without
    /// clamping.
    /// </summary>
    public static bool SafeOnSize(int viewId, int width, int height)
    {
        try
        {
            return OnSize(viewId, width, height);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnSize(int viewId, int width, int height);

    /// <summary>
    /// Called by the parent window to ask the DynDisp module to rotate the view
    /// </summary>
    /// <param name="viewId">used to identify the child window</param>
    /// <param name="rotation">The direction to rotate in</param>
    /// <returns>whether it worked</returns>
    public static bool SafeOnRotate(int viewId, RotationTypes rotation)
    {
        // RotationTypes crosses as an unsigned 32-bit value through MarshalAs U4, so the enum's
        // numbering must match what the native side expects.
        try
        {
            return OnRotate(viewId, rotation);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    /// <summary>
    /// Called by the parent window to ask the DynDisp module to rotate the view
    /// </summary>
    /// <param name="viewId">used to identify the child window</param>
    /// <param name="rotation">The direction to rotate in</param>
    /// <returns>whether it worked</returns>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnRotate(int viewId, [MarshalAs(UnmanagedType.U4)] RotationTypes rotation);

    /// <summary>
    /// Same U4 enum marshalling as SafeOnRotate, applied to PanTypes.
    /// </summary>
    public static bool SafeOnPan(int viewId, PanTypes pan)
    {
        try
        {
            return OnPan(viewId, pan);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnPan(int viewId, [MarshalAs(UnmanagedType.U4)] PanTypes pan);

    /// <summary>
    /// Same U4 enum marshalling as SafeOnRotate, applied to ZoomTypes.
    /// </summary>
    public static bool SafeOnZoom(int viewId, ZoomTypes zoom)
    {
        try
        {
            return OnZoom(viewId, zoom);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnZoom(int viewId, [MarshalAs(UnmanagedType.U4)] ZoomTypes zoom);

    /// <summary>
    /// The false fallback is indistinguishable from a zoom control that is off.
    /// </summary>
    public static bool SafeGetZoomControl(int viewId)
    {
        try
        {
            return GetZoomControl(viewId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetZoomControl(int viewId);

    /// <summary>
    /// Returns the native bool from the setter, not the new state.
    /// </summary>
    public static bool SafeSetZoomControl(int viewId, bool showZoomControl)
    {
        try
        {
            return SetZoomControl(viewId, showZoomControl);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetZoomControl(int viewId, bool showZoomControl);

    /// <summary>
    /// Like SafeGetZoomControl, false covers both a hidden border and a failed call.
    /// </summary>
    public static bool SafeGetActiveBorder(int viewId)
    {
        try
        {
            return GetActiveBorder(viewId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetActiveBorder(int viewId);

    /// <summary>
    /// showActiveBorder crosses as a 4-byte BOOL.
    /// </summary>
    public static bool SafeSetActiveBorder(int viewId, bool showActiveBorder)
    {
        try
        {
            return SetActiveBorder(viewId, showActiveBorder);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetActiveBorder(int viewId, bool showActiveBorder);

    /// <summary>
    /// Passes a start point (xInit, yInit) and a current point (x, y) in the same call, so the
    /// native side receives both corners of the drag every time.
    /// </summary>
    public static bool SafeZoomTracker(int viewId, int xInit, int yInit, int x, int y)
    {
        try
        {
            return ZoomTracker(viewId, xInit, yInit, x, y);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool ZoomTracker(int viewId, int xInit, int yInit, int x, int y);

    /// <summary>
    /// Takes only a viewId, so any colour cycling applies per view, not per model.
    /// </summary>
    public static bool SafeCycleColours(int viewId)
    {
        try
        {
            return CycleColours(viewId);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool CycleColours(int viewId);

    /// <summary>
    /// renderingPointer is passed raw and is not allocated or freed here, so the caller owns that
    /// buffer. bufferSize, width, height and colorDepth are ref ints that the native call can
    /// overwrite.
    /// </summary>
    public static bool SafeGetScreenShotA8R8G8B8(int viewId, int rectType, IntPtr renderingPointer, ref int bufferSize, ref int width, ref int height, ref int colorDepth)
    {
        try
        {
            return GetScreenShotA8R8G8B8(viewId, rectType, renderingPointer, ref bufferSize, ref width, ref height, ref colorDepth);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetScreenShotA8R8G8B8(int viewId, int rectType, IntPtr renderingPointer, ref int bufferSize, ref int width, ref int height, ref int colorDepth);


    /// <summary>
    /// ViewTypes crosses as U4, in the same way as the other enum parameters.
    /// </summary>
    public static bool SafeOnViewChange(int viewId, ViewTypes view)
    {
        try
        {
            return OnViewChange(viewId, view);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnViewChange(int viewId, [MarshalAs(UnmanagedType.U4)] ViewTypes view);

    /// <summary>
    /// Sets a single ViewOptions entry. SafeSetViewOptions below sends a whole BRANELORDynDispProps
    /// structure instead.
    /// </summary>
    public static bool SafeSetViewOption(int viewId, ViewOptions option, bool value)
    {
        try
        {
            return SetViewOption(viewId, option, value);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetViewOption(int viewId, [MarshalAs(UnmanagedType.U4)] ViewOptions option, bool value);

    public static bool SafeSetViewOptions(int viewId, ref BRANELORDynDispProps props)
    {
        try
        {
            // The structure is passed by reference, so its managed layout must match the native
            // one field for field. Values can flow in both directions.
            return SetViewOptions(viewId, ref props);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetViewOptions(int viewId, ref BRANELORDynDispProps options);

    /// <summary>
    /// False is returned for both an option that is off and a failed call.
    /// </summary>
    public static bool SafeGetViewOption(int viewId, ViewOptions option)
    {
        try
        {
            return GetViewOption(viewId, option);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetViewOption(int viewId, [MarshalAs(UnmanagedType.U4)] ViewOptions option);

    /// <summary>
    /// Fills the caller's BRANELORDynDispProps through the ref parameter. On exception, the
    /// structure keeps whatever the caller passed in.
    /// </summary>
    public static bool SafeGetViewOptions(int viewId, ref BRANELORDynDispProps props)
    {
        try
        {
            return GetViewOptions(viewId, ref props);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetViewOptions(int viewId, ref BRANELORDynDispProps props);

    /// <summary>
    /// BackgroundTypes crosses as U4.
    /// </summary>
    public static bool SafeSetBackground(int viewId, BackgroundTypes background)
    {
        try
        {
            return SetBackground(viewId, background);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetBackground(int viewId, [MarshalAs(UnmanagedType.U4)] BackgroundTypes background);

    /// <summary>
    /// The native 32-bit result is read into BackgroundTypes. A value with no matching member still
    /// becomes an enum value, because C# enums accept any value of their underlying type.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U4)]
    private extern static BackgroundTypes GetBackground(int viewId);

    /// <summary>
    /// Falls back to BackgroundTypes.Black, which callers cannot tell apart from a real black
    /// background.
    /// </summary>
    public static BackgroundTypes SafeGetBackground(int viewId)
    {
        try
        {
            return GetBackground(viewId);
        }
        catch (Exception ex)
        {
        }

        return BackgroundTypes.Black;
    }

    /// <summary>
    /// The angle is forwarded as a float in radians, as the parameter name states.
    /// </summary>
    public static bool SafeSetRotationAngle(int viewId, float angleInRadians)
    {
        try
        {
            return SetRotationAngle(viewId, angleInRadians);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetRotationAngle(int viewId, float angleInRadians);

    /// <summary>
    /// 0f on failure, which is also a valid angle, so a zero result does not prove that the call
    /// succeeded.
    /// </summary>
    public static float SafeGetRotationAngle(int viewId)
    {
        try
        {
            return GetRotationAngle(viewId);
        }
        catch (Exception ex)
        {
        }

        return 0f;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static float GetRotationAngle(int viewId);

    /// <summary>
    /// factor is forwarded without range checks.
    /// </summary>
    public static bool SafeSetElementWidthFactor(int viewId, float factor)
    {
        try
        {
            return SetElementWidthFactor(viewId, factor);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetElementWidthFactor(int viewId, float factor);

    /// <summary>
    /// The 0f fallback is outside what a width scale would normally be, but it is still returned as
    /// if it were a real value.
    /// </summary>
    public static float SafeGetElementWidthFactor(int viewId)
    {
        try
        {
            return GetElementWidthFactor(viewId);
        }
        catch (Exception ex)
        {
        }

        return 0f;
    }
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static float GetElementWidthFactor(int viewId);

    /// <summary>
    /// Sends the colour mode, scale visibility, the scale minimum and maximum, and the envelope
    /// flag together. The minimum and maximum are not checked for order here.
    /// </summary>
    public static bool SafeSetElementColourChoice(int viewId, ElementColourChoice mode, bool showColorScale, float elementColorScaleMin, float elementColorScaleMax, bool onlyShowInEnvelope)
    {
        try
        {
            return SetElementColourChoice(viewId, mode, showColorScale, elementColorScaleMin, elementColorScaleMax, onlyShowInEnvelope);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetElementColourChoice(int viewId, [MarshalAs(UnmanagedType.U4)] ElementColourChoice mode, bool showColorScale, float elementColorScaleMin, float elementColorScaleMax, bool onlyShowInEnvelope);

    /// <summary>
    /// Same U4 return marshalling as GetBackground, so unmatched native values still become
    /// ElementColourChoice values.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U4)]
    private extern static ElementColourChoice GetElementColourChoice(int viewId);

    /// <summary>
    /// Falls back to ElementColourChoice.standard.
    /// </summary>
    public static ElementColourChoice SafeGetElementColourChoice(int viewId)
    {
        try
        {
            return GetElementColourChoice(viewId);
        }
        catch (Exception ex)
        {
        }

        return ElementColourChoice.standard;
    }

    /// <summary>
    /// HeatmapPalettes crosses as U4.
    /// </summary>
    public static bool SafeSetHeatmapPalette(int viewId, HeatmapPalettes mode)
    {
        try
        {
            return SetHeatmapPalette(viewId, mode);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetHeatmapPalette(int viewId, [MarshalAs(UnmanagedType.U4)] HeatmapPalettes mode);

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.U4)]
    private extern static HeatmapPalettes GetHeatmapPalette(int viewId);

    /// <summary>
    /// Falls back to HeatmapPalettes.standard, mirroring the colour-choice getter.
    /// </summary>
    public static HeatmapPalettes SafeGetHeatmapPalette(int viewId)
    {
        try
        {
            return GetHeatmapPalette(viewId);
        }
        catch (Exception ex)
        {
        }

        return HeatmapPalettes.standard;
    }

    /// <summary>
    /// Stores a default view type, separate from SafeOnViewChange, which switches the current one.
    /// </summary>
    public static bool SafeSetDefaultView(int viewId, ViewTypes defaultView)
    {
        try
        {
            return SetDefaultView(viewId, defaultView);
        }
        catch (Exception ex)
        {
        }
        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetDefaultView(int viewId, [MarshalAs(UnmanagedType.U4)] ViewTypes defaultView);

    /// <summary>
    /// The camera structure's layout must match the native one.
    /// </summary>
    public static bool SafeSetViewCameraDetails(int viewId, ref BRANELORDynDispViewCameraDetails viewCameraDetails)
    {
        // Sends the camera structure by reference. Its layout must match the native one.
        try
        {
            return SetViewCameraDetails(viewId, ref viewCameraDetails);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetViewCameraDetails(int viewId, ref BRANELORDynDispViewCameraDetails viewCameraDetails);

    public static bool SafeGetViewCameraDetails(int viewId, ref BRANELORDynDispViewCameraDetails viewCameraDetails)
    {
        // Fills the caller's camera structure. On exception, it keeps whatever the caller passed
        // in.
        try
        {
            return GetViewCameraDetails(viewId, ref viewCameraDetails);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool GetViewCameraDetails(int viewId, ref BRANELORDynDispViewCameraDetails viewCameraDetails);

    /// <summary>
    /// Used whenever a mouse button is clicked to perform rotation/pan/zoom within the scene
    /// </summary>
    /// <param name="viewId">The unique id assigned to this view of the model when it was created</param>
    /// <param name="action">The type of action to do based on the button that was clicked</param>
    /// <param name="dx">The x coordinate in the control where the click came from releative to 0 at the left</param>
    /// <param name="dy">The y coordinate in the control where the click came from releative to 0 at the top</param>
    /// <returns>whether it worked</returns>
    public static bool SafeOnMouseButton(int viewId, MouseButtonActions action, int dx, int dy)
    {
        // The action enum crosses as U4 alongside the pixel coordinates.
        try
        {
            return OnMouseButton(viewId, action, dx, dy);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnMouseButton(int viewId, [MarshalAs(UnmanagedType.U4)] MouseButtonActions action, int dx, int dy);

    /// <summary>
    /// Used whenever the mouse is moved
    /// </summary>
    /// <param name="viewId">The unique id assigned to this view of the model when it was created</param>
    /// <param name="dx">The x coordinate in the control where the click came from releative to 0 at the left</param>
    /// <param name="dy">The y coordinate in the control where the click came from releative to 0 at the top</param>
    /// <returns>whether it worked</returns>
    public static bool SafeOnMouseMove(int viewId, int dx, int dy)
    {
        // Coordinates are forwarded exactly as received, with no scaling for display DPI.
        try
        {
            return OnMouseMove(viewId, dx, dy);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnMouseMove(int viewId, int dx, int dy);

    /// <summary>
    /// delta is passed as a raw int, so any step size is applied on the native side.
    /// </summary>
    public static bool SafeOnMouseWheel(int viewId, int delta)
    {
        try
        {
            return OnMouseWheel(viewId, delta);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool OnMouseWheel(int viewId, int delta);

    /// <summary>
    /// Void, so a tag that matches nothing and a failed call look the same to the caller.
    /// </summary>
    public static void SafeFindNode(int modelId, int viewId, int tag)
    {
        try
        {
            FindNode(modelId, viewId, tag);
        }
        catch (Exception ex) { }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void FindNode(int modelId, int viewId, int tag);

    /// <summary>
    /// Same shape as SafeFindNode, for elements.
    /// </summary>
    public static void SafeFindElement(int modelId, int viewId, int tag)
    {
        try
        {
            FindElement(modelId, viewId, tag);
        }
        catch (Exception ex) { }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void FindElement(int modelId, int viewId, int tag);

    /// <summary>
    /// Same shape as SafeFindNode, for panels.
    /// </summary>
    public static void SafeFindPanel(int modelId, int viewId, int tag)
    {
        try
        {
            FindPanel(modelId, viewId, tag);
        }
        catch (Exception ex) { }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void FindPanel(int modelId, int viewId, int tag);

    /// <summary>
    /// Searches by ANSI label text and takes no viewId, unlike the tag-based find calls.
    /// </summary>
    public static void SafeFindNodeLabel(int modelId, string cText)
    {
        try
        {
            FindNodeLabel(modelId, cText);
        }
        catch (Exception ex) { }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void FindNodeLabel(int modelId, string cText);

    /// <summary>
    /// Element-label counterpart of SafeFindNodeLabel.
    /// </summary>
    public static void SafeFindElementLabel(int modelId, string cText)
    {
        try
        {
            FindElementLabel(modelId, cText);
        }
        catch (Exception ex) { }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static void FindElementLabel(int modelId, string cText);

    /// <summary>
    /// Returns -1 from inside the catch, the same fallback SafeCreateNewModel uses.
    /// </summary>
    public static int SafeGetElementAtPoint(int modelId, int viewId, int dx, int dy)
    {
        try
        {
            return GetElementAtPoint(modelId, viewId, dx, dy);
        }
        catch (Exception ex) { return -1; }
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static int GetElementAtPoint(int modelId, int viewId, int dx, int dy);

    /// <summary>
    /// Takes a modelId with no viewId, and two float screen points. The fallback of 0f equals the
    /// distance between identical points.
    /// </summary>
    public static float SafeDistanceBetweenTwoScreenPoints(int modelId, float dx1, float dy1, float dx2, float dy2)
    {
        try
        {
            return DistanceBetweenTwoScreenPoints(modelId, dx1, dy1, dx2, dy2);
        }
        catch (Exception ex) { }
        return 0f;
    }

    /// <summary>
    /// forceName and forceType cross as ANSI strings. colourMinMax is pinned and its length is not
    /// checked here.
    /// </summary>
    public static bool SafeSetElementForceRanges(int modelId, string forceName, string forceType, int colourRangeType, float[] colourMinMax)
    {
        try
        {
            return SetElementForceRanges(modelId, forceName, forceType, colourRangeType, colourMinMax);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetElementForceRanges(int modelId, string forceName, string forceType, int colourRangeType, float[] colourMinMax);

    /// <summary>
    /// The count is forwarded beside the array unchanged, as in SafeSetFrameInfo.
    /// </summary>
    public static bool SafeSetElementForceValues(int modelId, int nElementsRiser3DTensions, float[] elementsRiser3DTensions)
    {
        try
        {
            return SetElementForceValues(modelId, nElementsRiser3DTensions, elementsRiser3DTensions);
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static bool SetElementForceValues(int modelId, int nElementsRiser3DTensions, float[] elementsRiser3DTensions);

    /// <summary>
    /// Declared after the wrapper that calls it. Member order in a C# class does not affect
    /// binding.
    /// </summary>
    [DllImport("BRANELORDynDisp.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private extern static float DistanceBetweenTwoScreenPoints(int modelId, float dx1, float dy1, float dx2, float dy2);
}
