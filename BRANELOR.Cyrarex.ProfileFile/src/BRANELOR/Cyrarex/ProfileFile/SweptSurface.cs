using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot (Namespace="", IsNullable=false)]
 [XmlType (Namespace="", AnonymousType=true)]
 public class SweptSurface: ProfileBaseItem {
  /// <summary>
  /// Each text field and its parsed array are kept in step by the setters; when the text gives
  /// fewer than two points, the text is empty and the array is null.
  /// </summary>
  string _centreLineString;
  BRANELORPos[] _centreLine;
  string _positions;
  BRANELORPos[] _vertices;
  /// <summary>
  /// Both constructors go through the property setters, so parsing and the Valid flag are set up
  /// exactly as for XML input.
  /// </summary>
  public SweptSurface () {
   CentreLine=string.Empty;
   Positions = string.Empty;
   }
  public SweptSurface (string centreLine, string positions) {
   CentreLine=centreLine;
   Positions=positions;
   }
  [XmlAttribute]
  public string CentreLine {
   get {
    return _centreLineString;
    }
   set {
    // Text that does not parse, or gives a single point, clears both the text and the array, so
    // the getter then returns an empty string instead of the rejected input.
    var pos=PointsFromString (value);
    if (pos != null && pos.Count () > 1) {
     _centreLineString=value;
     _centreLine=pos;
     } else {
     _centreLineString=string.Empty;
     _centreLine=null;
     }
    UpdateValidity ();
    }
   }
  [XmlAttribute]
  public string Positions {
   get {
    return _positions;
    }
   set {
    var pos = PointsFromString (value);
    if (pos != null && pos.Count () > 1) {
     _positions=value;
     _vertices=pos;
     } else {
     _positions=string.Empty;
     _vertices=null;
     }
    UpdateValidity ();
    }
   }
  protected override void UpdateValidity () {
   Valid = _centreLine!=null && _vertices != null;
   }
  public override bool Generate (AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   if (!Valid) {
    return false;
    }
   return Generate (_centreLine, _vertices, ColourSpecified ? Colour : null, OpacitySpecified ? Opacity : null, ai, currentColour, currentAlpha, transformStack, templates, templateHistory);
   }
  /// <summary>
  /// The instance overload only adds the validity check and supplies the item's own colour and
  /// opacity strings; this static form takes any pair of point arrays.
  /// </summary>
  public static bool Generate (BRANELORPos[] centreLine, BRANELORPos[] points, string itemColour, string itemOpacity, AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   int centreLineCount = centreLine!=null ? centreLine.Count () : 0;
   int pointCount = points!=null ? points.Count () : 0;
   if (centreLineCount < 2 || pointCount < 2) {
    return false;
    }
   // This is the direction of the first segment, and every later section's rotation is measured
   // from it, not from the previous segment.
   var refAxis=centreLine [1] - centreLine [0];
   refAxis.Normalize ();
   // N centre points give N-1 segments, two profile copies per segment (at its start and end) and
   // one panel strip between each neighbouring pair of copies; for N = 3 that is 2 segments, 4
   // sections and 3 strips.
   int visibleSectionCount = centreLineCount - 1;
   int sectionCount = visibleSectionCount * 2;
   int panelCount = visibleSectionCount * 2 - 1;
   BRANELORTransform[][] sectionTransforms = new BRANELORTransform[sectionCount][];
   for (int i = 0; i < sectionCount; ++i) {
    // Even i is the start of segment j and chooses a rotation, and odd i is the end of segment j
    // and reuses it. For N = 3, sections 0 to 3 sit at c0, c1, c1, c2 with rotations identity,
    // identity, turn of segment 1, turn of segment 1, so strip 1 joins the two copies at c1 and
    // fills the corner.
    int j = i / 2;
    bool isRotationSegment = i % 2 == 0;
    sectionTransforms [i] = new BRANELORTransform[2];
    if (isRotationSegment) {
     // The first segment defines the reference axis, so its sections need no rotation.
     if (j == 0) {
      sectionTransforms [i] [0] = new BRANELORTransform ();
      }
     else {
      var dir2 = centreLine [j+1] - centreLine [j];
      dir2.Normalize ();
      var axis = BRANELORPos.Cross (refAxis, dir2);
      // The cross-product length and the dot product give the true turn from the first segment, 0
      // to pi.
      var angle = Math.Atan2 (axis.Length, BRANELORPos.Dot (refAxis, dir2));
      // A zero cross product means the segment is parallel or opposite to the first one, and both
      // cases get the identity rotation.
      if (axis.Length==0 || Math.Abs (angle) < -2) {
       sectionTransforms [i] [0] = new BRANELORTransform ();
       }
      else {
       sectionTransforms [i] [0] = BRANELORTransform.AxisAngleTransform (axis, angle);
       }
      }
     } else {
     sectionTransforms [i] [0] = sectionTransforms [i - 1] [0];
     }
    // Even sections sit at the segment's start point and odd sections at its end point.
    var offset = centreLine [j + (isRotationSegment ? 0 : 1)];
    sectionTransforms [i] [1] = BRANELORTransform.TranslateTransform (offset);
    }
   BRANELORPos[] positions = new BRANELORPos[pointCount * sectionCount];
   int[] positionIndices = new int[pointCount * sectionCount];
   var index = 0;
   for (int i = 0; i < sectionCount; ++i) {
    // The translation is pushed first and the rotation last, and both are popped after each
    // section so the caller's stack is returned as it came.
    transformStack.Push (sectionTransforms [i][1]);
    transformStack.Push (sectionTransforms [i][0]);
    var transformedPoints = GetTransformedVertices (transformStack, points);
    foreach (var pt in transformedPoints) {
     positions [index] = pt;
     // Node ids are stored section by section, so section i's points occupy indices pointCount*i
     // through pointCount*i+pointCount-1.
     int nodeIndex = ai.AddNode (pt);
     positionIndices [index] = nodeIndex;
     index++;
     }
    transformStack.Pop ();
    transformStack.Pop ();
    }
   // The item's own colour and opacity replace the inherited values; these parameters are local
   // copies, so the caller's values stay unchanged.
   if (!string.IsNullOrEmpty (itemColour)) {
    currentColour = ColourParser.ParseColour (itemColour);
    }
   if (!string.IsNullOrEmpty (itemOpacity)) {
    currentAlpha=PercentParser.ParsePercentToByte (itemOpacity);
    }
   var defaultColour = GetEffectiveColour (currentColour, currentAlpha);
   for (int i = 0; i < panelCount; ++i) {
    for (int j = 0; j < pointCount - 1; ++j) {
     // Each quad between profile points j and j+1 of sections i and i+1 is split into two
     // triangles. With pointCount = 3, i = 1 and j = 0, indices 3, 4, 6 and 7 give triangles (3,
     // 6, 4) and (6, 7, 4).
     int i00 = positionIndices [pointCount * i + j];
     int i01 = positionIndices [pointCount * i + j + 1];
     int i10 = positionIndices [pointCount * (i + 1) + j];
     int i11 = positionIndices [pointCount * (i + 1) + j + 1];
     ai.AddPanel (i00, i10, i01, defaultColour);
     ai.AddPanel (i10, i11, i01, defaultColour);
     }
    }
   return true;
   }
  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   ProfileSerializer.WriteValue<byte>(ms, GetRevision ());
   // A null array is written as a count of 0, so an invalid item still compiles.
   int cnt = _centreLine != null ? _centreLine.Length : 0;
   ProfileSerializer.WriteValue<int>(ms, cnt);
   for (int i = 0; i < cnt; ++i) {
    ProfileSerializer.WritePosition(ms, _centreLine[i]);
    }
   int vertCnt = _vertices != null ? _vertices.Length : 0;
   ProfileSerializer.WriteValue<int>(ms, vertCnt);
   for (int i = 0; i < vertCnt; ++i) {
    ProfileSerializer.WritePosition(ms, _vertices[i]);
    }
   return true;
   }
  public override bool Decompile (byte[] content, ref int offset, int totalLength) {
   if (!base.Decompile (content, ref offset, totalLength)) {
    return false;
    }
   byte revision;
   ProfileSerializer.ReadValue<byte> (content, ref offset, out revision);
   if (revision != GetRevision ()) {
    return false;
    }
   int cnt;
   ProfileSerializer.ReadValue<int> (content, ref offset, out cnt);
   // Negative counts, and counts larger than the bytes left, are rejected before the array is
   // allocated.
   if (cnt < 0 || cnt > content.Length - offset) {
    return false;
    }
   _centreLine = new BRANELORPos[cnt];
   for (int i = 0; i < cnt; ++i) {
    BRANELORPos v;
    ProfileSerializer.ReadPosition(content, ref offset, out v);
    _centreLine[i] = v;
    }
   // The text form is rebuilt from the read points because the setters, which normally keep text
   // and points in step, are not used here.
   _centreLineString = StringFromPoints (_centreLine);
   int vertCnt;
   ProfileSerializer.ReadValue<int> (content, ref offset, out vertCnt);
   if (vertCnt < 0 || vertCnt > content.Length - offset) {
    return false;
    }
   _vertices = new BRANELORPos[vertCnt];
   for (int i = 0; i < vertCnt; ++i) {
    BRANELORPos v;
    ProfileSerializer.ReadPosition (content, ref offset, out v);
    _vertices [i] = v;
    }
   _positions=StringFromPoints (_vertices);
   // Valid is recomputed from the arrays because the setters were not used.
   UpdateValidity ();
   return true;
   }
  public byte GetRevision () {
   return 0x00;
   }
  }
 }
