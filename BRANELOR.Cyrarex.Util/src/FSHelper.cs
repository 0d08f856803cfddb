/*
 * Abstract snapshot of a file-system entry, plus a factory that picks a directory or file subclass
 * by what exists on disk; the properties have protected setters for subclasses to fill.
 */
using System;
using System.IO;

namespace BRANELOR.Cyrarex.Util
{
  public abstract class FSHelper
  {
    // Methods
    protected FSHelper()
    {
    }

    /// <summary>
    /// The path is first made absolute against the current directory. Directories are checked
    /// before files, and null is returned when neither exists.
    /// </summary>
    public static FSHelper MakeFSHelper(string FileOrDirPath)
    {
      var fullPath = Path.GetFullPath(FileOrDirPath);
      if (Directory.Exists(fullPath))
      {
        return new DirectoryHelper(fullPath);
      }
      if (File.Exists(fullPath))
      {
        return new FileHelper(fullPath);
      }
      return null;
    }

    public abstract void Update();

    public override string ToString()
    {
      return FullPath;
    }

    // Properties
    public string FullPath { get; protected set; }

    public bool Exists { get; protected set; }

    public DateTime CreationTime { get; protected set; }

    public DateTime ModificationTime { get; protected set; }

    public bool IsDirectory { get; protected set; }
  }
}
