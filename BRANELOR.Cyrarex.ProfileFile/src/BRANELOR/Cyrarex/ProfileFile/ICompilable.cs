/*
 * Contract for profile items that write and read a binary form and hold nested child items.
 */
using System.Collections.Generic;
using System.IO;

namespace BRANELOR.Cyrarex.ProfileFile {
 public interface ICompilable {
  bool Compile (MemoryStream ms);
  IEnumerable<ICompilable> GetSubItems ();
  byte GetRevision ();
  bool Decompile (byte[] content, ref int offset, int totalLength);
  void AddSubItem (ICompilable subItem);
 }
}
