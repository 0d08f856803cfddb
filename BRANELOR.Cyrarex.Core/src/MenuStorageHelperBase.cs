/*
 * Holds state shared by menu storage helpers: map parameters with their cached evaluation results,
 * named tables linking a table menu to the item that refers to it, map variables, and integer
 * pointers keyed by string for map keywords. EvaluateAllMapParams must run before
 * MapParamIsAffected can report a named parameter as affected. Every table lookup scans
 * m_MapNamedTables in order and uses the first table whose table item lies in the given menu,
 * falling back to null or a default when there are no tables.
 */
namespace BRANELOR.Cyrarex.Core
{
    using BRANELOR.Cyrarex.MathsParser;
    using System.Collections.Generic;

    internal abstract class MenuStorageHelperBase
    {
        private MappingDirection m_MappingDirection;
        /// <summary>
        /// Parameter name mapped to the result of its last evaluation.
        /// </summary>
        protected Dictionary<string, bool> m_Cache_MapParams_AlreadyEvaluated;
        protected MapParam[] m_MapParams;
        protected Dictionary<string, int> m_MapKeywords_ListPointers;
        protected List<MapNamedTable> m_MapNamedTables;
        protected Dictionary<string, EqValue> m_MapVariables;

        public MenuStorageHelperBase(MapParam[] mapParams, MappingDirection mappingDirection, List<MapNamedTable> mapNamedTables, Dictionary<string, EqValue> mapVars)
        {
            this.m_MapParams = mapParams;
            this.m_MappingDirection = mappingDirection;
            this.m_MapNamedTables = mapNamedTables;
            this.m_MapVariables = mapVars;
            this.m_Cache_MapParams_AlreadyEvaluated = new Dictionary<string, bool>();
            this.m_MapKeywords_ListPointers = new Dictionary<string, int>();
        }

        internal abstract bool IsInProgress();

        internal MappingDirection GetMappingDirection()
        {
            return this.m_MappingDirection;
        }

        private void SetMappingDirection(MappingDirection mappingDirection)
        {
            this.m_MappingDirection = mappingDirection;
        }

        /// <summary>
        /// Re-evaluates every parameter and overwrites earlier results. If two parameters share a
        /// name, the later one wins, and a null array leaves the cache untouched.
        /// </summary>
        internal void EvaluateAllMapParams()
        {
            if (this.m_MapParams != null)
            {
                foreach (MapParam param in this.m_MapParams)
                {
                    this.m_Cache_MapParams_AlreadyEvaluated[param.Name] = param.Evaluate(this);
                }
            }
        }

        /// <summary>
        /// A parameter without a name always applies. A named one applies only when it has been
        /// evaluated and its result equals the expected result, so it reports false before
        /// evaluation.
        /// </summary>
        internal bool MapParamIsAffected(MapItemAndParam param)
        {
            if ((param.MapParamName == null) || (param.MapParamName.Length < 1))
            {
                return true;
            }
            return (this.m_Cache_MapParams_AlreadyEvaluated.ContainsKey(param.MapParamName) && (this.m_Cache_MapParams_AlreadyEvaluated[param.MapParamName] == param.EvalResExpected));
        }

        /// <summary>
        /// An existing key is incremented and newValue is ignored, while a new key is stored at
        /// newValue without incrementing. Example: ("k", 5) returns 5 on the first call and 6 on
        /// the next.
        /// </summary>
        public int IncrementPointerAndGetValue(string key, int newValue)
        {
            if (this.m_MapKeywords_ListPointers.ContainsKey(key))
            {
                this.m_MapKeywords_ListPointers[key]++;
            }
            else
            {
                this.m_MapKeywords_ListPointers.Add(key, newValue);
            }
            return this.m_MapKeywords_ListPointers[key];
        }

        /// <summary>
        /// A new key starts at 1.
        /// </summary>
        public int IncrementPointerAndGetValue(string key)
        {
            return this.IncrementPointerAndGetValue(key, 1);
        }

        /// <summary>
        /// Returns -1 for a key that has never been set.
        /// </summary>
        public int GetValueOfPointer(string key)
        {
            if (this.m_MapKeywords_ListPointers.ContainsKey(key))
            {
                return this.m_MapKeywords_ListPointers[key];
            }
            return -1;
        }

        /// <summary>
        /// True when any named table's table item lies in menuId.
        /// </summary>
        protected bool IsMenuTable(byte menuId)
        {
            if (this.m_MapNamedTables == null)
            {
                return false;
            }
            foreach (MapNamedTable table in this.m_MapNamedTables)
            {
                if (table.GetTableMenuItem().MenuId == menuId)
                {
                    return true;
                }
            }
            return false;
        }

        protected MenuItem GetTableItemForMenuId(byte menuId)
        {
            if (this.m_MapNamedTables == null)
            {
                return null;
            }
            foreach (MapNamedTable table in this.m_MapNamedTables)
            {
                MenuItem i = table.GetTableMenuItem();
                if (i.MenuId == menuId)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the referring item of the first table whose table item lies in menuId.
        /// </summary>
        protected MenuItem GetReferingItemForMenuId(byte menuId)
        {
            if (this.m_MapNamedTables == null)
            {
                return null;
            }
            foreach (MapNamedTable current in this.m_MapNamedTables)
            {
                MenuItem tableItem = current.GetTableMenuItem();
                MenuItem referingItem = current.GetReferingMenuItem();
                if (tableItem.MenuId == menuId)
                {
                    return referingItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to "1" when there are no tables or no table for menuId; otherwise it returns
        /// the first matching table's DefaultKey.
        /// </summary>
        protected string GetDefaultKeyForMenuId(byte menuId)
        {
            string defaultKey = "1";
            if (this.m_MapNamedTables == null)
            {
                return defaultKey;
            }
            foreach (MapNamedTable current in this.m_MapNamedTables)
            {
                if (current.GetTableMenuItem().MenuId == menuId)
                {
                    return current.DefaultKey;
                }
            }
            return defaultKey;
        }
    }
}
