using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot(Namespace="", IsNullable=false)]
 [XmlType(Namespace="", AnonymousType=true)]
 public abstract class VertexBasedItem: ProfileBaseItem {
  string _positions;
	protected BRANELORPos[] _vertices;

	[XmlAttribute]
  public string Positions {
   get {
    return _positions;
    }
   set {
    var array = PointsFromString (value);
    // VertexCountValid receives the parsed array, which may be null when the text does not parse.
    if (VertexCountValid (array)) {
     Valid = true;
     _positions=value;
	   _vertices = array;
     }
    else {
     Valid=false;
     _positions=string.Empty;
     _vertices=null;
     }
    }
   }

	protected BRANELORPos[] GetTransformedVertices (Stack<BRANELORTransform> transformStack) {
   return GetTransformedVertices (transformStack, _vertices);
   }
  protected abstract bool VertexCountValid (BRANELORPos[] vertices);
  protected override void UpdateValidity () {
   Valid = VertexCountValid (_vertices);
   }
  protected VertexBasedItem() {
   // This setter call runs the abstract VertexCountValid from inside the constructor, before the
   // subclass constructor body runs, so overrides must not depend on fields the subclass sets.
   Positions=string.Empty;
   }
  protected VertexBasedItem (string positions) {
   Positions = positions;
   }

  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   ProfileSerializer.WriteValue<byte>(ms, GetRevision());
   int cnt = _vertices!=null ? _vertices.Length : 0;
   ProfileSerializer.WriteValue<int>(ms, cnt);
   for (int i = 0; i < cnt; ++i) {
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
   // Negative counts, and counts larger than the bytes left in content, are rejected.
   if (cnt < 0 || cnt > content.Length - offset) {
    return false;
    }
	 _vertices = new BRANELORPos[cnt];
   for (int i = 0; i < cnt; ++i) {
    BRANELORPos v;
    ProfileSerializer.ReadPosition(content, ref offset, out v);
    _vertices[i] = v;
    }
   _positions=StringFromPoints (_vertices);
   // Validity is recomputed here because the Positions setter was not used.
   UpdateValidity ();
   return true;
   }
  public byte GetRevision () {
   return 0x00;
   }
  }
 }
