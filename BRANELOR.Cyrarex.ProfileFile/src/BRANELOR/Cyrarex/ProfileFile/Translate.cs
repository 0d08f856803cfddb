using System;
using System.IO;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot (Namespace = "", IsNullable = false)]
 [XmlType (Namespace = "", AnonymousType = true)]
 public class Translate: TransformBaseItem {
	BRANELORPos _offset;
  public Translate () {
   _offset = new BRANELORPos (0.0, 0.0, 0.0);
   _transform=new BRANELORTransform ();
   }
  [XmlAttribute]
  public string Offset {
   get {
    // The components are joined by '/' in X/Y/Z order.
    return string.Format ("{0}/{1}/{2}", _offset.X, _offset.Y, _offset.Z);
    }
   set {
    var array = PointsFromString (value);
    // Anything other than exactly one point resets the offset to zero and marks the item invalid,
    // and UpdateTransform then installs the identity transform.
    if (array == null || array.Length != 1) {
     _offset= new BRANELORPos (0.0, 0.0, 0.0);
     Valid=false;
     }
    else {
	   _offset = array[0];
	   Valid = true;
     }
    UpdateTransform ();
    }
   }
  private void UpdateTransform () {
   if (Valid) {
	   _transform = BRANELORTransform.TranslateTransform(_offset);
    } else {
     _transform=new BRANELORTransform ();
    }
   }
  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   // This GetRevision hides the base one, so this byte follows the one that base.Compile already
   // wrote.
   ProfileSerializer.WriteValue<byte>(ms, GetRevision());
	 ProfileSerializer.WritePosition(ms, _offset);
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
   // The transform is rebuilt here because the Offset setter is not used.
   ProfileSerializer.ReadPosition(content, ref offset, out _offset);
   UpdateTransform ();
   UpdateValidity();
   return true;
   }
  public new byte GetRevision () {
   return 0x00;
   }
  }
 }
