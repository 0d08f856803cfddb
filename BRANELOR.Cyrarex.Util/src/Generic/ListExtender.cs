using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Util.Generic
{
  public static class ListExtender
  {
    /// <summary>
    /// A single-item call still resolves to List&lt;T&gt;.Add, because instance methods win over
    /// extensions; this method handles calls with several items or with an array.
    /// </summary>
    public static void Add<T>(this List<T> @this, params T[] lineDescriptor)
    {
      @this.AddRange(lineDescriptor);
    }
  }
}
