/*
 * Base for items that apply one transform to a group of child items. Generate pushes the transform
 * set by a subclass onto the shared stack, generates each child under it and then pops it, so the
 * transform reaches only these children. The binary data written here is the base data plus a
 * revision byte, and subclasses append their own data after it. Children are handled through
 * GetSubItems and AddSubItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot (Namespace = "", IsNullable = false)]
 [XmlType (Namespace = "", AnonymousType = true)]
 public abstract class TransformBaseItem: ProfileBaseItem {
  ProfileBaseItem[] _itemsField;
  /// <summary>
  /// Subclasses set this; while it is null, children are generated without pushing anything.
  /// </summary>
  protected BRANELORTransform _transform;
  protected TransformBaseItem() {}
  [XmlElement ("PolyMesh", typeof (PolyMesh))]
  [XmlElement ("Translate", typeof (Translate))]
  [XmlElement ("TemplatedItem", typeof (TemplatedItem))]
  [XmlElement ("Line", typeof (Line))]
  [XmlElement ("PolyLine", typeof (PolyLine))]
  [XmlElement ("AutoPolyMesh", typeof (AutoPolyMesh))]
  [XmlElement ("LineMesh", typeof (LineMesh))]
  [XmlElement ("RotationSurface", typeof (RotationSurface))]
  [XmlElement ("SweptSurface", typeof (SweptSurface))]
  [XmlElement ("Group", typeof (Group))]
  [XmlElement ("Polygon", typeof (Polygon))]
  [XmlElement ("Template", typeof (Template))]
  [XmlElement ("Fan", typeof (Fan))]
  [XmlElement ("Box", typeof (Box))]
  [XmlElement ("Cylinder", typeof (Cylinder))]
  [XmlElement ("Strip", typeof (Strip))]
  [XmlElement ("Rotate", typeof (Rotate))]
  [XmlElement ("Quad", typeof (Quad))]
  [XmlElement ("Scale", typeof (Scale))]
  public ProfileBaseItem[] Items {
   get {
    return this._itemsField;
    }
   set {
    this._itemsField = value;
    }
   }
  public override bool Generate (AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   // With no children the call succeeds and nothing is pushed.
   if (Items == null) {
    return true;
    }

   if (_transform != null) {
    transformStack.Push (_transform);
    }
   var rv = true;
   foreach (var item in Items) {
    if (!item.Generate (ai, currentColour, currentAlpha, transformStack, templates, templateHistory)) {
     rv = false;
     }
    }
   // The transform is popped only if it was pushed, which keeps the stack balanced for the
   // caller's later siblings.
   if (_transform != null) {
    transformStack.Pop ();
    }
   return rv;
   }
  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   ProfileSerializer.WriteValue<byte>(ms, GetRevision());
   return true;
   }

  public override IEnumerable<ICompilable> GetSubItems () {
   return _itemsField;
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
   UpdateValidity ();
   return true;
   }
  public override void AddSubItem (ICompilable subItem) {
   if (!(subItem is ProfileBaseItem)) {
    return;
    }
   // This uses the same copy-and-extend step as Template.AddSubItem, and values that are not a
   // ProfileBaseItem are dropped.
   var subItems = new List<ProfileBaseItem> ();
   if (_itemsField!=null) {
    subItems.AddRange (_itemsField);
    }
   subItems.Add ((ProfileBaseItem)subItem);
   _itemsField = subItems.ToArray ();
   }
  public byte GetRevision () {
   return 0x00;
   }
  }
 }
