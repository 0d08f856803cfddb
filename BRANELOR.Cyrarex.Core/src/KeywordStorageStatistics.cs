/*
 * Tallies how many storages a container holds for each keyword syntax, together with the maximum
 * count a syntax reports, and compares that tally with another one. ContainsUnexpected uses this
 * instance's maximums with the other instance's counts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
  internal sealed class KeywordStorageStatistics
  {
    #region Fields

    private Dictionary<KeywordSyntaxBase, Int32> m_keywordStorageCount;
    private Dictionary<KeywordSyntaxBase, Int32> m_keywordMaximumAllowed;

    #endregion

    #region Construction and Initialisation

    public KeywordStorageStatistics(KeywordStorageContainer KeywordStorageContainer)
    {
      m_keywordStorageCount = new Dictionary<KeywordSyntaxBase, Int32>();
      m_keywordMaximumAllowed = new Dictionary<KeywordSyntaxBase, Int32>();

      // Storages without a syntax are not counted. The maximum is asked for only on a syntax's
      // first occurrence and is recorded only when GetMaximumAllowed reports one.
      foreach (KeywordStorageBase kevwordstoragebase in KeywordStorageContainer.Content)
      {
        KeywordSyntaxBase syntax = kevwordstoragebase.GetSyntax();
        if (syntax != null)
        {
          if (!m_keywordStorageCount.ContainsKey(syntax))
          {
            m_keywordStorageCount.Add(syntax, 1);
            int maxEntries = 0;

            if (syntax.GetMaximumAllowed(out maxEntries))
            {
              m_keywordMaximumAllowed.Add(syntax, maxEntries);
            }
          }
          else
          {
            m_keywordStorageCount[syntax]++;
          }
        }
      }
    }

    public Boolean ContainsUnexpected(KeywordStorageStatistics other)
    {
      // Different numbers of syntaxes, or of limited syntaxes, count as unexpected at once.
      if((m_keywordStorageCount.Count != other.m_keywordStorageCount.Count) ||
         (m_keywordMaximumAllowed.Count != other.m_keywordMaximumAllowed.Count))
      {
        return true;
      }

      foreach(KeywordSyntaxBase ksb in other.m_keywordStorageCount.Keys)
      {
        if (m_keywordStorageCount.ContainsKey(ksb) == false)
        {
          return true;
        }

        // Reaching the maximum counts, not only passing it: with a maximum of 2, an other count of
        // 2 returns true.
        if (m_keywordMaximumAllowed.ContainsKey(ksb) && (other.m_keywordStorageCount[ksb] >= m_keywordMaximumAllowed[ksb]))
        {
          return true;
        }
      }

      return false;
    }

    #endregion

    #region Helper Methods

    #endregion
  }
}
