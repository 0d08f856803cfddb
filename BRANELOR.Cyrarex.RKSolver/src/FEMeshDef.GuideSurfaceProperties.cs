/*
 * Turns parsed guide-surface keyword entries into surfaces on an IModelDescription. There is one
 * reader for flat surfaces and three for curved ones: an unnamed curved form, a cylindrical form
 * and a spherical form. Each reader takes a dictionary of KeywordEntryStorage keyed by
 * ProfileInterface names, pulls out numeric fields, converts angles from degrees to radians and
 * then calls AddGuideSurfaceFlat or AddGuideSurfaceCurved. The caller's two ref values are shared
 * state: initialGuideSurface numbers the next surface and rises by one only when a surface is
 * added, while readSuccessfull is only ever cleared here. Once it is false, this reader and any
 * later reader given the same flag add nothing until the caller resets it.
 */
using BRANELOR.Cyrarex.Common;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;
using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    public partial class FEMeshDef
    {
        /// <summary>
        /// Adds at most one flat guide surface. Without a non-empty gsfId the method returns at
        /// once and touches neither ref value. With one, the origin, the normal, the first edge and
        /// the dxDist and dyDist values are all required, and eltLength is the only optional field.
        /// </summary>
        private static void AddGuideSurfaceFlatProperty(IModelDescription model, Dictionary<string, KeywordEntryStorage> gsf, ref int initialGuideSurface, ref bool readSuccessfull)
        {
            // Element length used when eltLength is absent or not numeric. A numeric eltLength
            // entry read further down replaces it.
            double defaultEltLength = 0.1;
            // The id both gates the whole read and is passed to the model as the surface's name. A
            // missing key yields string.Empty, which skips everything below.
            string currGSF = gsf.ContainsKey(ProfileInterface.gsfId) ? gsf.ItemOrDefault(ProfileInterface.gsfId).EvaluatedValue : string.Empty;
            if (currGSF != string.Empty)
            {
                // Each required field follows the same pattern. The entry must exist and carry a
                // numeric value; otherwise the flag is cleared and the field keeps 0.0. Reading
                // carries on after a failure, so all fields are visited even though no surface
                // will be added.
                double orgX = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.origX) != null && gsf.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat != null)
                {
                    // The value is cast to float before it is stored in a double, so it reaches
                    // the model with single precision only.
                    orgX = (float)gsf.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat;
                }
                else
                {
                    // Only clears the shared flag; there is no message or early return, so the
                    // caller sees the failure only through readSuccessfull.
                    readSuccessfull = false;
                }

                double orgY = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.origY) != null && gsf.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat != null)
                {
                    orgY = (float)gsf.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double orgZ = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.origZ) != null && gsf.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat != null)
                {
                    orgZ = (float)gsf.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // Normal vector components. They are passed on exactly as read, with no
                // normalisation or zero-length check in this method.
                double xNorm = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.xNorm) != null && gsf.ItemOrDefault(ProfileInterface.xNorm).EvaluatedValueAsFloat != null)
                {
                    xNorm = (float)gsf.ItemOrDefault(ProfileInterface.xNorm).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yNorm = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.yNorm) != null && gsf.ItemOrDefault(ProfileInterface.yNorm).EvaluatedValueAsFloat != null)
                {
                    yNorm = (float)gsf.ItemOrDefault(ProfileInterface.yNorm).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zNorm = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.zNorm) != null && gsf.ItemOrDefault(ProfileInterface.zNorm).EvaluatedValueAsFloat != null)
                {
                    zNorm = (float)gsf.ItemOrDefault(ProfileInterface.zNorm).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // First edge direction. The flat form reads only this one edge, while the curved
                // readers also require a second edge.
                double xEdge1 = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.xEdge1) != null && gsf.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat != null)
                {
                    xEdge1 = (float)gsf.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yEdge1 = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.yEdge1) != null && gsf.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat != null)
                {
                    yEdge1 = (float)gsf.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zEdge1 = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.zEdge1) != null && gsf.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat != null)
                {
                    zEdge1 = (float)gsf.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The dxDist and dyDist entries are stored as upDx and upDy and passed right after
                // the edge vector, before the element length.
                double upDx = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.dxDist) != null && gsf.ItemOrDefault(ProfileInterface.dxDist).EvaluatedValueAsFloat != null)
                {
                    upDx = (float)gsf.ItemOrDefault(ProfileInterface.dxDist).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double upDy = 0.0;
                if (gsf.ItemOrDefault(ProfileInterface.dyDist) != null && gsf.ItemOrDefault(ProfileInterface.dyDist).EvaluatedValueAsFloat != null)
                {
                    upDy = (float)gsf.ItemOrDefault(ProfileInterface.dyDist).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // Optional field: a missing or non-numeric eltLength keeps the 0.1 default and,
                // unlike the fields above, never clears the flag.
                KeywordEntryStorage eltLength = gsf.ItemOrDefault(ProfileInterface.eltLength);
                if (eltLength != null && eltLength.EvaluatedValueAsFloat != null)
                {
                    defaultEltLength = (float)eltLength.EvaluatedValueAsFloat;
                }

                // Tests the shared flag rather than a local one. A failure left by an earlier call
                // with the same flag therefore also blocks this surface.
                if (readSuccessfull)
                {
                    // The current counter value becomes this surface's number. The counter is then
                    // increased, so two surfaces added in a row starting at 5 get 5 and 6.
                    model.AddGuideSurfaceFlat(initialGuideSurface, currGSF, orgX, orgY, orgZ, xNorm, yNorm, zNorm, xEdge1, yEdge1, zEdge1, upDx, upDy, defaultEltLength);
                    initialGuideSurface++;
                }
            }
        }

        /// <summary>
        /// Reads one curved guide surface. Unlike the other three readers it is an instance method
        /// and has no gsfId gate: it always reads its fields and, if the flag holds, calls the
        /// AddGuideSurfaceCurved overload that takes no name argument.
        /// </summary>
        private void AddGuideSurfaceCurvedProperty(IModelDescription model, Dictionary<string, KeywordEntryStorage> gsc, ref int initialGuideSurface, ref bool readSuccessfull)
        {
            // Element length default, replaced only by a numeric eltLength entry further down.
            double defaultEltLength = 0.1;
            bool defaultExpand = false;
            // expand1 turns on only when its text equals ProfileInterface.yes, ignoring case. Any
            // other text, or no entry at all, leaves it false, and this field never clears the
            // flag.
            KeywordEntryStorage expand = gsc.ItemOrDefault(ProfileInterface.expand1);
            if (expand != null && string.Equals(expand.EvaluatedValue, ProfileInterface.yes, StringComparison.OrdinalIgnoreCase))
            {
                defaultExpand = true;
            }

            // Required origin coordinates. Each missing or non-numeric entry clears the flag and
            // leaves that coordinate at 0.0.
            double orgX = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.origX) != null && gsc.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat != null)
            {
                orgX = (float)gsc.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double orgY = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.origY) != null && gsc.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat != null)
            {
                orgY = (float)gsc.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double orgZ = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.origZ) != null && gsc.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat != null)
            {
                orgZ = (float)gsc.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            // First edge vector, required component by component like the origin.
            double xEdge1 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.xEdge1) != null && gsc.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat != null)
            {
                xEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double yEdge1 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.yEdge1) != null && gsc.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat != null)
            {
                yEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double zEdge1 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.zEdge1) != null && gsc.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat != null)
            {
                zEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            // Second edge vector, also required; the curved forms need two edges against the flat
            // form's one.
            double xEdge2 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.xEdge2) != null && gsc.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat != null)
            {
                xEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double yEdge2 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.yEdge2) != null && gsc.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat != null)
            {
                yEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            double zEdge2 = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.zEdge2) != null && gsc.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat != null)
            {
                zEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            // Radius is required and is passed as read, with no check on its sign or size here.
            double radius = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.rad) != null && gsc.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat != null)
            {
                radius = (float)gsc.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            // The margin entry is stored in dis and is passed to the model right after the radius.
            double dis = 0.0;
            if (gsc.ItemOrDefault(ProfileInterface.margin) != null && gsc.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat != null)
            {
                dis = (float)gsc.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat;
            }
            else
            {
                readSuccessfull = false;
            }

            // The start angle is required and is given in degrees. It is converted to radians, and
            // the float casts keep the result at single precision.
            double ctrla = 0.0;
            KeywordEntryStorage startAngle = gsc.ItemOrDefault(ProfileInterface.startAng);
            if (startAngle != null && startAngle.EvaluatedValueAsFloat != null)
            {
                ctrla = (float)AngleConversion.DegreesToRadians((float)startAngle.EvaluatedValueAsFloat);
            }
            else
            {
                readSuccessfull = false;
            }

            // The span angle is optional. Without it the span is set to minus half the start angle
            // in radians: a start of 60 degrees gives ctrla about 1.0472 and ctrls about -0.5236.
            // This fallback reads ctrla, so it must stay after the start-angle block. If the start
            // angle was missing too, both stay 0 but the flag is already cleared.
            double ctrls;
            KeywordEntryStorage spanAngle = gsc.ItemOrDefault(ProfileInterface.spanAngle);
            if (spanAngle != null && spanAngle.EvaluatedValueAsFloat != null)
            {
                ctrls = (float)AngleConversion.DegreesToRadians((float)spanAngle.EvaluatedValueAsFloat);
            }
            else
            {
                ctrls = ctrla / (-2);
            }

            // Optional element length; a missing or non-numeric entry keeps 0.1 and leaves the
            // flag as it was.
            KeywordEntryStorage eltLength = gsc.ItemOrDefault(ProfileInterface.eltLength);
            if (eltLength != null && eltLength.EvaluatedValueAsFloat != null)
            {
                defaultEltLength = (float)eltLength.EvaluatedValueAsFloat;
            }

            // Adds the surface only while the shared flag still holds, whether this call or an
            // earlier one cleared it.
            if (readSuccessfull)
            {
                // ctrls is passed before ctrla, the reverse of the order in which they were read.
                // The counter supplies the surface number and is then increased by one.
                model.AddGuideSurfaceCurved(initialGuideSurface, orgX, orgY, orgZ, xEdge1, yEdge1, zEdge1, xEdge2, yEdge2, zEdge2, radius, dis, defaultEltLength, ctrls, ctrla, defaultExpand);
                initialGuideSurface++;
            }
        }

        /// <summary>
        /// Reads one cylindrical guide surface. It has the same fields, defaults and angle handling
        /// as the unnamed curved reader, but, like the flat reader, it runs only for a non-empty
        /// gsfId. That id is passed to the AddGuideSurfaceCurved overload that takes a name.
        /// </summary>
        private static void AddGuideSurfaceCylindricalProperty(IModelDescription model, Dictionary<string, KeywordEntryStorage> gsc, ref int initialGuideSurface, ref bool readSuccessfull)
        {
            // Element length default for this surface, replaced only by a numeric eltLength entry.
            double defaultEltLength = 0.1;
            bool defaultExpand = false;
            // expand is worked out before the id check, so it is computed even when no surface
            // follows. Only a case-insensitive match with ProfileInterface.yes sets it.
            KeywordEntryStorage expand = gsc.ItemOrDefault(ProfileInterface.expand1);
            if (expand != null && string.Equals(expand.EvaluatedValue, ProfileInterface.yes, StringComparison.OrdinalIgnoreCase))
            {
                defaultExpand = true;
            }

            // A missing gsfId key gives string.Empty, and the whole read is skipped without
            // touching the counter or the flag.
            string currGSF = gsc.ContainsKey(ProfileInterface.gsfId) ? gsc.ItemOrDefault(ProfileInterface.gsfId).EvaluatedValue : string.Empty;
            if (currGSF != string.Empty)
            {
                // The origin, both edge vectors, the radius and the margin are required. Each
                // failure clears the flag, keeps 0.0 and lets reading continue.
                double orgX = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.origX) != null && gsc.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat != null)
                {
                    orgX = (float)gsc.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double orgY = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.origY) != null && gsc.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat != null)
                {
                    orgY = (float)gsc.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double orgZ = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.origZ) != null && gsc.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat != null)
                {
                    orgZ = (float)gsc.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // First edge vector, read component by component with the same required-field
                // pattern.
                double xEdge1 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.xEdge1) != null && gsc.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat != null)
                {
                    xEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yEdge1 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.yEdge1) != null && gsc.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat != null)
                {
                    yEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zEdge1 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.zEdge1) != null && gsc.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat != null)
                {
                    zEdge1 = (float)gsc.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // Second edge vector; the cylindrical form needs both edges, like the other curved
                // readers.
                double xEdge2 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.xEdge2) != null && gsc.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat != null)
                {
                    xEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yEdge2 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.yEdge2) != null && gsc.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat != null)
                {
                    yEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zEdge2 = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.zEdge2) != null && gsc.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat != null)
                {
                    zEdge2 = (float)gsc.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The radius is passed on as read, with no range check in this method.
                double radius = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.rad) != null && gsc.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat != null)
                {
                    radius = (float)gsc.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The margin entry is stored in dis and reaches the model right after the radius.
                double dis = 0.0;
                if (gsc.ItemOrDefault(ProfileInterface.margin) != null && gsc.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat != null)
                {
                    dis = (float)gsc.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The start angle is required, and its value in degrees is converted to radians at
                // float precision.
                double ctrla = 0.0;
                KeywordEntryStorage startAngle = gsc.ItemOrDefault(ProfileInterface.startAng);
                if (startAngle != null && startAngle.EvaluatedValueAsFloat != null)
                {
                    ctrla = (float)AngleConversion.DegreesToRadians((float)startAngle.EvaluatedValueAsFloat);
                }
                else
                {
                    readSuccessfull = false;
                }

                // A missing span angle falls back to minus half the start angle. For example, a
                // start of 90 degrees gives ctrla about 1.5708 and ctrls about -0.7854. This
                // depends on ctrla being set first.
                double ctrls;
                KeywordEntryStorage spanAngle = gsc.ItemOrDefault(ProfileInterface.spanAngle);
                if (spanAngle != null && spanAngle.EvaluatedValueAsFloat != null)
                {
                    ctrls = (float)AngleConversion.DegreesToRadians((float)spanAngle.EvaluatedValueAsFloat);
                }
                else
                {
                    ctrls = ctrla / (-2);
                }

                // Optional element length; it keeps 0.1 when absent and never clears the flag.
                KeywordEntryStorage eltLength = gsc.ItemOrDefault(ProfileInterface.eltLength);
                if (eltLength != null && eltLength.EvaluatedValueAsFloat != null)
                {
                    defaultEltLength = (float)eltLength.EvaluatedValueAsFloat;
                }

                // The shared flag gates the add, so an earlier failure in the same run also stops
                // this surface.
                if (readSuccessfull)
                {
                    // Same argument order as the unnamed curved call, with the id inserted after
                    // the surface number. ctrls again comes before ctrla, and the counter rises
                    // only after a successful add.
                    model.AddGuideSurfaceCurved(initialGuideSurface, currGSF, orgX, orgY, orgZ, xEdge1, yEdge1, zEdge1, xEdge2, yEdge2, zEdge2, radius, dis, defaultEltLength, ctrls, ctrla, defaultExpand);
                    initialGuideSurface++;
                }
            }
        }

        /// <summary>
        /// Reads one spherical guide surface. Its id gate, required fields, defaults, angle
        /// handling and model call match the cylindrical reader's, including the use of the named
        /// AddGuideSurfaceCurved overload. Only the dictionary it is given and the name of the
        /// margin variable differ.
        /// </summary>
        private static void AddGuideSurfaceSphericalProperty(IModelDescription model, Dictionary<string, KeywordEntryStorage> gss, ref int initialGuideSurface, ref bool readSuccessfull)
        {
            // Element length default, replaced only by a numeric eltLength entry.
            double defaultEltLength = 0.1;
            bool defaultExpand = false;
            // expand1 is set only for a case-insensitive match with ProfileInterface.yes, and it
            // is read before the id check.
            KeywordEntryStorage expand = gss.ItemOrDefault(ProfileInterface.expand1);
            if (expand != null && string.Equals(expand.EvaluatedValue, ProfileInterface.yes, StringComparison.OrdinalIgnoreCase))
            {
                defaultExpand = true;
            }

            // Without a non-empty gsfId, nothing below runs and both ref values keep their
            // incoming state.
            string currGSF = gss.ContainsKey(ProfileInterface.gsfId) ? gss.ItemOrDefault(ProfileInterface.gsfId).EvaluatedValue : string.Empty;
            if (currGSF != string.Empty)
            {
                // Origin, edges, radius, margin and start angle are required. Each one that is
                // missing or not numeric clears the flag and stays 0.0.
                double orgX = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.origX) != null && gss.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat != null)
                {
                    orgX = (float)gss.ItemOrDefault(ProfileInterface.origX).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double orgY = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.origY) != null && gss.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat != null)
                {
                    orgY = (float)gss.ItemOrDefault(ProfileInterface.origY).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double orgZ = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.origZ) != null && gss.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat != null)
                {
                    orgZ = (float)gss.ItemOrDefault(ProfileInterface.origZ).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // First edge vector, required like the origin.
                double xEdge1 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.xEdge1) != null && gss.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat != null)
                {
                    xEdge1 = (float)gss.ItemOrDefault(ProfileInterface.xEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yEdge1 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.yEdge1) != null && gss.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat != null)
                {
                    yEdge1 = (float)gss.ItemOrDefault(ProfileInterface.yEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zEdge1 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.zEdge1) != null && gss.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat != null)
                {
                    zEdge1 = (float)gss.ItemOrDefault(ProfileInterface.zEdge1).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // Second edge vector, also required.
                double xEdge2 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.xEdge2) != null && gss.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat != null)
                {
                    xEdge2 = (float)gss.ItemOrDefault(ProfileInterface.xEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double yEdge2 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.yEdge2) != null && gss.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat != null)
                {
                    yEdge2 = (float)gss.ItemOrDefault(ProfileInterface.yEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                double zEdge2 = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.zEdge2) != null && gss.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat != null)
                {
                    zEdge2 = (float)gss.ItemOrDefault(ProfileInterface.zEdge2).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The radius is passed to the model unchanged; there is no range check here.
                double radius = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.rad) != null && gss.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat != null)
                {
                    radius = (float)gss.ItemOrDefault(ProfileInterface.rad).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The margin is held in dist here, but it fills the same argument position as dis
                // in the other curved readers.
                double dist = 0.0;
                if (gss.ItemOrDefault(ProfileInterface.margin) != null && gss.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat != null)
                {
                    dist = (float)gss.ItemOrDefault(ProfileInterface.margin).EvaluatedValueAsFloat;
                }
                else
                {
                    readSuccessfull = false;
                }

                // The start angle is required and is converted from degrees to radians at float
                // precision.
                double ctrla = 0.0;
                KeywordEntryStorage startAngle = gss.ItemOrDefault(ProfileInterface.startAng);
                if (startAngle != null && startAngle.EvaluatedValueAsFloat != null)
                {
                    ctrla = (float)AngleConversion.DegreesToRadians((float)startAngle.EvaluatedValueAsFloat);
                }
                else
                {
                    readSuccessfull = false;
                }

                // A missing span falls back to minus half the start angle in radians. For example,
                // a start of 30 degrees gives ctrla about 0.5236 and ctrls about -0.2618, so this
                // block has to follow the start-angle block.
                double ctrls;
                KeywordEntryStorage spanAngle = gss.ItemOrDefault(ProfileInterface.spanAngle);
                if (spanAngle != null && spanAngle.EvaluatedValueAsFloat != null)
                {
                    ctrls = (float)AngleConversion.DegreesToRadians((float)spanAngle.EvaluatedValueAsFloat);
                }
                else
                {
                    ctrls = ctrla / (-2);
                }

                // Optional element length: it keeps 0.1 unless a numeric eltLength entry is
                // present, and it never clears the flag.
                KeywordEntryStorage eltLength = gss.ItemOrDefault(ProfileInterface.eltLength);
                if (eltLength != null && eltLength.EvaluatedValueAsFloat != null)
                {
                    defaultEltLength = (float)eltLength.EvaluatedValueAsFloat;
                }

                // Adds the surface only while the shared flag holds; a failure here or in an
                // earlier call with the same flag blocks it.
                if (readSuccessfull)
                {
                    // Passes ctrls before ctrla, as the other curved calls do. The counter is
                    // increased only after the surface has been added.
                    model.AddGuideSurfaceCurved(initialGuideSurface, currGSF, orgX, orgY, orgZ, xEdge1, yEdge1, zEdge1, xEdge2, yEdge2, zEdge2, radius, dist, defaultEltLength, ctrls, ctrla, defaultExpand);
                    initialGuideSurface++;
                }
            }
        }
    }
}
