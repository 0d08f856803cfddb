/*
 * Holds a camera's state (eye point, look point, a projection flag, an extent value and a 4×4
 * world matrix) as a plain struct of floats, and converts it to and from XML. Serialize writes a
 * CameraDetails element with two attributes and three child elements. Deserialize reads that same
 * layout back into a zero-initialised value and skips anything it does not recognise. Interpolate
 * blends two instances field by field, IsEmpty tests for a zero-like state, and Equals compares
 * fields through DoubleComparer.AlmostEquals.
 */
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.DynDispImage
{
  /// <summary>
  /// Being a struct, every copy is independent, and default gives every float 0 and
  /// bViewPerspective false; that is the value Deserialize starts from and returns on unusable
  /// input.
  /// </summary>
  public struct BRANELORDynDispViewCameraDetails
  {
    #region Public field definitions

    // This is used in persistence: below static functions must be edit whenever any changes are done here
    public const string XMLElementName = "CameraDetails";

    /// <summary>
    /// Eye point coordinates, written by Serialize as the x, y and z attributes of the eyePoint
    /// child element; lookPoint below is stored the same way.
    /// </summary>
    public float eyePointX;
    public float eyePointY;
    public float eyePointZ;

    public float lookPointX;
    public float lookPointY;
    public float lookPointZ;

    /// <summary>
    /// Written as an attribute of the root element; IsEmpty does not look at it.
    /// </summary>
    public bool bViewPerspective;

    /// <summary>
    /// Written as an attribute of the root element and blended linearly by Interpolate, but ignored
    /// by IsEmpty.
    /// </summary>
    public float currentExtView;

    /// <summary>
    /// The 16 world matrix entries, named row then column like the M11..M44 properties of Matrix3D;
    /// each becomes its own attribute of the worldMatrix child element.
    /// </summary>
    public float worldM11;
    public float worldM12;
    public float worldM13;
    public float worldM14;
    public float worldM21;
    public float worldM22;
    public float worldM23;
    public float worldM24;
    public float worldM31;
    public float worldM32;
    public float worldM33;
    public float worldM34;
    public float worldM41;
    public float worldM42;
    public float worldM43;
    public float worldM44;

    #endregion //Public field definitions

    #region Public methods

    //
    // interpolates the camera between two viewpoints
    // 
    public static BRANELORDynDispViewCameraDetails Interpolate(BRANELORDynDispViewCameraDetails p1, BRANELORDynDispViewCameraDetails p2, float delta)
    {
      // Every field of result must be assigned below before a struct local can be returned, so a
      // field added to the struct has to be added here too or this method stops compiling.
      BRANELORDynDispViewCameraDetails result;
      // Linear blend p1 + (p2 - p1) * delta: delta 0 gives p1 and 1 gives p2. With eyePointX 2 and
      // 10 and delta 0.25, the result is 2 + 8 * 0.25 = 4. Delta is not clamped, so values outside
      // 0..1 extrapolate past either end.
      result.eyePointX = p1.eyePointX + (p2.eyePointX - p1.eyePointX) * delta;
      result.eyePointY = p1.eyePointY + (p2.eyePointY - p1.eyePointY) * delta;
      result.eyePointZ = p1.eyePointZ + (p2.eyePointZ - p1.eyePointZ) * delta;

      result.lookPointX = p1.lookPointX + (p2.lookPointX - p1.lookPointX) * delta;
      result.lookPointY = p1.lookPointY + (p2.lookPointY - p1.lookPointY) * delta;
      result.lookPointZ = p1.lookPointZ + (p2.lookPointZ - p1.lookPointZ) * delta;

      // A flag cannot be blended, so the result is perspective only when both inputs are; one
      // non-perspective input makes every blended value non-perspective, even at delta 0 or 1.
      result.bViewPerspective = p1.bViewPerspective && p2.bViewPerspective;

      result.currentExtView = p1.currentExtView + (p2.currentExtView - p1.currentExtView) * delta;

      // The matrix is blended entry by entry, so in-between matrices are averages of entries, not
      // an interpolated rotation.
      result.worldM11 = p1.worldM11 + (p2.worldM11 - p1.worldM11) * delta;
      result.worldM12 = p1.worldM12 + (p2.worldM12 - p1.worldM12) * delta;
      result.worldM13 = p1.worldM13 + (p2.worldM13 - p1.worldM13) * delta;
      result.worldM14 = p1.worldM14 + (p2.worldM14 - p1.worldM14) * delta;

      result.worldM21 = p1.worldM21 + (p2.worldM21 - p1.worldM21) * delta;
      result.worldM22 = p1.worldM22 + (p2.worldM22 - p1.worldM22) * delta;
      result.worldM23 = p1.worldM23 + (p2.worldM23 - p1.worldM23) * delta;
      result.worldM24 = p1.worldM24 + (p2.worldM24 - p1.worldM24) * delta;

      result.worldM31 = p1.worldM31 + (p2.worldM31 - p1.worldM31) * delta;
      result.worldM32 = p1.worldM32 + (p2.worldM32 - p1.worldM32) * delta;
      result.worldM33 = p1.worldM33 + (p2.worldM33 - p1.worldM33) * delta;
      result.worldM34 = p1.worldM34 + (p2.worldM34 - p1.worldM34) * delta;

      result.worldM41 = p1.worldM41 + (p2.worldM41 - p1.worldM41) * delta;
      result.worldM42 = p1.worldM42 + (p2.worldM42 - p1.worldM42) * delta;
      result.worldM43 = p1.worldM43 + (p2.worldM43 - p1.worldM43) * delta;
      result.worldM44 = p1.worldM44 + (p2.worldM44 - p1.worldM44) * delta;

      return result;
    }

    /// <summary>
    /// True when the eye point, the look point and the first fifteen matrix entries are exactly
    /// zero and worldM44 is 0 or 1, so a matrix holding only a trailing 1 still counts as empty.
    /// The test is exact, so a tiny value such as 1e-7 makes it false.
    /// </summary>
    public bool IsEmpty()
    {
      return eyePointX == 0.0 && eyePointY == 0.0 && eyePointZ == 0.0 && lookPointX == 0.0 && lookPointY == 0.0 &&
             lookPointZ == 0.0 && worldM11 == 0.0 && worldM12 == 0.0 && worldM13 == 0.0 && worldM14 == 0.0
             && worldM21 == 0.0 && worldM22 == 0.0 && worldM23 == 0.0 && worldM24 == 0.0 && worldM31 == 0.0
             && worldM32 == 0.0 && worldM33 == 0.0 && worldM34 == 0.0 && worldM41 == 0.0 && worldM42 == 0.0
             && worldM43 == 0.0 && (worldM44 == 0.0 || worldM44 == 1.0);
    }

    public XElement Serialize()
    {
      // LINQ to XML formats float and bool values through XmlConvert, so numbers are written
      // independently of culture and the flag as "true" or "false". The names used here must match
      // the strings Deserialize switches on.
      return new XElement(XMLElementName,
                          new XAttribute("bViewPerspective", bViewPerspective),
                          new XAttribute("currentExtView", currentExtView),
                          new XElement("eyePoint",
                            new XAttribute("x", eyePointX),
                            new XAttribute("y", eyePointY),
                            new XAttribute("z", eyePointZ)),
                          new XElement("lookPoint",
                            new XAttribute("x", lookPointX),
                            new XAttribute("y", lookPointY),
                            new XAttribute("z", lookPointZ)),
                          new XElement("worldMatrix",
                            new XAttribute("worldM11", worldM11), new XAttribute("worldM12", worldM12), new XAttribute("worldM13", worldM13), new XAttribute("worldM14", worldM14),
                            new XAttribute("worldM21", worldM21), new XAttribute("worldM22", worldM22), new XAttribute("worldM23", worldM23), new XAttribute("worldM24", worldM24),
                            new XAttribute("worldM31", worldM31), new XAttribute("worldM32", worldM32), new XAttribute("worldM33", worldM33), new XAttribute("worldM34", worldM34),
                            new XAttribute("worldM41", worldM41), new XAttribute("worldM42", worldM42), new XAttribute("worldM43", worldM43), new XAttribute("worldM44", worldM44)));
    }

    /// <summary>
    /// Attributes and child elements may come in any order, unknown names are skipped, and any
    /// value that is missing keeps 0 or false.
    /// </summary>
    public static BRANELORDynDispViewCameraDetails Deserialize(XElement element)
    {
      BRANELORDynDispViewCameraDetails val = default(BRANELORDynDispViewCameraDetails);
      // A null element, or one with another name, returns the all-zero default instead of
      // throwing. The root name is compared as an XName with no namespace, while children below
      // are matched by local name only.
      if (element != null && element.Name == XMLElementName)
      {
        foreach (var attr in element.Attributes())
        {
          switch (attr.Name.LocalName)
          {
            case "bViewPerspective":
              // bool.TryParse ignores case and sets the field to false on text it cannot read.
              bool.TryParse(attr.Value, out val.bViewPerspective);
              break;
            case "currentExtView":
              // The parser writes straight into the field of the local copy through out, so
              // whatever it assigns on failure is what the field keeps.
              BRANELORFloatParser.TryParse(attr.Value, out val.currentExtView);
              break;
          }
        }

        // If a child element appears twice, the later one is read last and its values win.
        foreach (var element2 in element.Elements())
        {
          switch (element2.Name.LocalName)
          {
            case "eyePoint":
              // Fields are passed by ref so ExtractXyz writes into val itself; an absent x, y or z
              // attribute leaves that coordinate at 0.
              ExtractXyz(element2, ref val.eyePointX, ref val.eyePointY, ref val.eyePointZ);
              break;
            case "lookPoint":
              ExtractXyz(element2, ref val.lookPointX, ref val.lookPointY, ref val.lookPointZ);
              break;
            case "worldMatrix":
              // Each entry is a separate attribute, so a partial worldMatrix element fills only
              // the entries it names and leaves the rest at 0.
              foreach (var attr in element2.Attributes())
              {
                switch (attr.Name.LocalName)
                {
                  case "worldM11":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM11);
                    break;
                  case "worldM12":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM12);
                    break;
                  case "worldM13":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM13);
                    break;
                  case "worldM14":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM14);
                    break;
                  case "worldM21":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM21);
                    break;
                  case "worldM22":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM22);
                    break;
                  case "worldM23":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM23);
                    break;
                  case "worldM24":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM24);
                    break;
                  case "worldM31":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM31);
                    break;
                  case "worldM32":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM32);
                    break;
                  case "worldM33":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM33);
                    break;
                  case "worldM34":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM34);
                    break;
                  case "worldM41":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM41);
                    break;
                  case "worldM42":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM42);
                    break;
                  case "worldM43":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM43);
                    break;
                  case "worldM44":
                    BRANELORFloatParser.TryParse(attr.Value, out val.worldM44);
                    break;
                }
              }

              break;
          }
        }
      }

      return val;
    }

    /// <summary>
    /// Because the parameters are ref rather than out, an attribute that is not present leaves the
    /// caller's value unchanged, while one that is present replaces it with the parser's result.
    /// </summary>
    private static void ExtractXyz(XElement e, ref float x, ref float y, ref float z)
    {
      foreach (var attr in e.Attributes())
      {
        switch (attr.Name.LocalName)
        {
          case "x":
            BRANELORFloatParser.TryParse(attr.Value, out x);
            break;
          case "y":
            BRANELORFloatParser.TryParse(attr.Value, out y);
            break;
          case "z":
            BRANELORFloatParser.TryParse(attr.Value, out z);
            break;
        }
      }
    }

    /// <summary>
    /// Returns false at the first pair that DoubleComparer.AlmostEquals rejects, so its tolerance
    /// decides how close floats must be; bViewPerspective is compared exactly.
    /// </summary>
    public bool Equals(BRANELORDynDispViewCameraDetails other)
    {
      if (!DoubleComparer.AlmostEquals(eyePointX, other.eyePointX))
        return false;
      if (!DoubleComparer.AlmostEquals(eyePointY, other.eyePointY))
        return false;
      if (!DoubleComparer.AlmostEquals(eyePointZ, other.eyePointZ))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointX, other.lookPointX))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointY, other.lookPointY))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointZ, other.lookPointZ))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointX, other.lookPointX))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointY, other.lookPointY))
        return false;
      if (!DoubleComparer.AlmostEquals(lookPointZ, other.lookPointZ))
        return false;
      if (bViewPerspective != other.bViewPerspective)
        return false;
      if (!DoubleComparer.AlmostEquals(currentExtView, other.currentExtView))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM11, other.worldM11))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM12, other.worldM12))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM13, other.worldM13))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM14, other.worldM14))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM21, other.worldM21))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM22, other.worldM22))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM23, other.worldM23))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM24, other.worldM24))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM31, other.worldM31))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM32, other.worldM32))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM33, other.worldM33))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM34, other.worldM34))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM41, other.worldM41))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM42, other.worldM42))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM43, other.worldM43))
        return false;
      if (!DoubleComparer.AlmostEquals(worldM44, other.worldM44))
        return false;

      return true;
    }
    #endregion //Public methods
  }

}
