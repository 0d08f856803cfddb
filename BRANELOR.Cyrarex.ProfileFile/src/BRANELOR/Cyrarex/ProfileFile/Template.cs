/*
 * Holds a named, reusable list of child items whose geometry is produced only when
 * GenerateTemplate is called; in the code shown that call comes from a TemplatedItem that looks
 * the template up by name. The ordinary Generate emits nothing, so a template placed among other
 * items does not draw where it stands. GenerateTemplate keeps a stack of the templates being
 * expanded, which stops a template from expanding itself again, directly or through nested
 * references. The binary form stores only the name; children are exposed through GetSubItems and
 * added back one at a time through AddSubItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot(Namespace="", IsNullable=false)]
 [XmlType(Namespace="", AnonymousType=true)]
 public class Template: ProfileBaseItem {
  ProfileBaseItem[] _itemsField;
  string _nameField;

  public Template() {}

  /// <summary>
  /// Each element name maps to one item type, so child elements of any of these kinds are read into
  /// this single array in document order.
  /// </summary>
  [XmlElement("Box", typeof(Box))]
  [XmlElement("Strip", typeof(Strip))]
  [XmlElement("Template", typeof(Template))]
  [XmlElement("Line", typeof(Line))]
  [XmlElement("Rotate", typeof(Rotate))]
  [XmlElement("Fan", typeof(Fan))]
  [XmlElement("Scale", typeof(Scale))]
  [XmlElement("Cylinder", typeof(Cylinder))]
  [XmlElement("Quad", typeof(Quad))]
  [XmlElement("PolyMesh", typeof(PolyMesh))]
  [XmlElement("Polygon", typeof(Polygon))]
  [XmlElement("PolyLine", typeof(PolyLine))]
  [XmlElement("LineMesh", typeof(LineMesh))]
  [XmlElement("SweptSurface", typeof(SweptSurface))]
  [XmlElement("Translate", typeof(Translate))]
  [XmlElement("RotationSurface", typeof(RotationSurface))]
  [XmlElement("AutoPolyMesh", typeof(AutoPolyMesh))]
  [XmlElement("Group", typeof(Group))]
  [XmlElement("TemplatedItem", typeof(TemplatedItem))]
  public ProfileBaseItem[] Items {
   get {
    return this._itemsField;
    }
   set {
    this._itemsField = value;
    }
   }

  [XmlAttribute()]
  public string Name {
   get {
    return this._nameField;
    }
   set {
    this._nameField = value;
    }
   }

  /// <summary>
  /// This succeeds without doing anything; a template's content is produced only by
  /// GenerateTemplate.
  /// </summary>
  public override bool Generate (AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   return true;
   }
  public bool GenerateTemplate (AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   // A template with no children succeeds without touching the history stack.
   if (Items == null) {
    return true;
    }
   if (templateHistory.Contains (this)) {
    // Recursion detected - abort.
    return false;
    }
   // The template is pushed before its children and popped after them, so the history holds just
   // the current chain of expansions and sibling references to the same template stay allowed.
   templateHistory.Push (this);
   var rv=true;
   // The template's colour and opacity override the inherited values for all of its children.
   if (ColourSpecified) {
    currentColour = ColourParser.ParseColour (Colour);
    }
   if (OpacitySpecified) {
    currentAlpha=PercentParser.ParsePercentToByte (Opacity);
    }
   // Every child is generated even after one fails, and the result is false if any of them failed.
   foreach (var item in Items) {
    if (!item.Generate (ai, currentColour, currentAlpha, transformStack, templates, templateHistory)) {
     rv=false;
     }
    }
   templateHistory.Pop ();
   return rv;
   }
  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   ProfileSerializer.WriteValue<byte>(ms, GetRevision ());
	 ProfileSerializer.WriteString(ms, _nameField);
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
   ProfileSerializer.ReadString (content, ref offset, out _nameField);
   return true;
   }
  public override void AddSubItem (ICompilable subItem) {
   if (!(subItem is ProfileBaseItem)) {
    return;
    }
   // Each call copies the items into a new array one longer than before; arguments that are not a
   // ProfileBaseItem are ignored without notice.
   var subItems = new List<ProfileBaseItem> ();
   if (_itemsField != null) {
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
