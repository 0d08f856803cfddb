/*
 * Draws a named template in place by looking it up in the templates dictionary and calling its
 * GenerateTemplate with the same transform stack and template history, so the recursion check
 * covers chains of references. Its binary form is the base data, a revision byte and the template
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
namespace BRANELOR.Cyrarex.ProfileFile {
 [Serializable]
 [XmlRoot (Namespace = "", IsNullable = false)]
 [XmlType (Namespace = "", AnonymousType = true)]
 public class TemplatedItem: ProfileBaseItem {
  string _templateNameField;
  public TemplatedItem () {}
  [XmlAttribute]
  public string TemplateName {
   get {
    return this._templateNameField;
    }
   set {
    this._templateNameField = value;
    }
   }
  public override bool Generate (AuxiliaryInfo ai, BRANELORColour? currentColour, byte? currentAlpha, Stack<BRANELORTransform> transformStack, Dictionary<string, Template> templates, Stack<Template> templateHistory) {
   // An empty name, or a name missing from the dictionary, fails and produces no geometry.
   if (string.IsNullOrEmpty (TemplateName) || !templates.ContainsKey (TemplateName)) {
    return false;
    }
   var template = templates [TemplateName];
   // The inherited colour and alpha are passed on unchanged, and the template may replace them for
   // its own children.
   return template.GenerateTemplate (ai, currentColour, currentAlpha, transformStack, templates, templateHistory);
   }
  public override bool Compile (MemoryStream ms) {
   if (!base.Compile (ms)) {
    return false;
    }
   ProfileSerializer.WriteValue<byte> (ms, GetRevision ());
   ProfileSerializer.WriteString (ms, this._templateNameField);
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
   ProfileSerializer.ReadString (content, ref offset, out _templateNameField);
   UpdateValidity ();
   return true;
   }
  public byte GetRevision () {
   return 0x00;
   }
  }
 }
