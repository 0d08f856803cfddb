namespace BRANELOR.Cyrarex.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using BRANELOR.Cyrarex.Util;
	using Wintellect.Threading.ResourceLocks;
	
	
	/// <summary>
	/// A collection of defined items mapped by item's type.
	/// Each key (a item type) in this colleciton is unique. However, duplicated
	/// items with the same item type are allowed.Note that whether items
	/// are unique or not depends on their type.
	/// For instance, the follwing object:
	/// Key=Var, Items=[n, np,jCount]
	/// </summary>
	public class DefinedItemsCollection {
		/// <summary>
		/// A container (a dictionary) that holds a collection of defined items mapped by item's type.
		/// Each key (a item type) in this colleciton is unique. However, duplicated
		/// items with the same item type are allowed.Note that whether items
		/// are unique or not depends on their type.
		/// For instance, the follwing object:
		/// Key=Var, Items=[n, np,jCount]
		/// </summary>
		private Dictionary<string, Definitions> mCollection;
		
		/// <summary>
		/// Reader-writer lock guarding mCollection; every public and internal member takes it,
		/// while the private Internal helpers assume the caller already holds it.
		/// </summary>
		private ResourceLock mLock;
		
		#region Constructor
		
		/// <summary>
		/// Takes ownership of the given dictionary without copying it, so GetDefinitionsByScope
		/// returns a collection whose Definitions objects are shared with the source.
		/// </summary>
		private DefinedItemsCollection(Dictionary<string, Definitions> collection) {
			this.mCollection = collection;
			this.mLock = new ReaderWriterResourceLock();
		}
		
		public DefinedItemsCollection() : this(new Dictionary<string, Definitions>()) {
		}
		
		#endregion
	
		#region Properties
		/// <summary>
		/// item types included in this collection
		/// </summary>
		public List<string> ItemTypes {
			get {
				using (this.mLock.WaitToRead()) {
					// Returns a snapshot copy of the keys, so callers can iterate it while other
					// threads add types.
					return this.mCollection.Keys.ToList();
				}
			}
		}
		#endregion
		
		#region Methods to update tables and definitions
	
		/// <summary>
		/// Add or update an item into this collection.
		/// </summary>
		/// <param item type ="type">The item type to be added or updated.
		/// If the item (Key/Value pair) already exsiting into the collection,
		/// then the item will then be updated.</param>
		/// <param item type ="scope">The item's scope</param>
		/// <param item type ="value">The item's value to be added or updated</param>
		internal void UpdateTypeValue(string type, DefinitionScopes scope, string value) {
			// Null type or a blank value is ignored silently rather than stored.
			if ((type == null) || (String.IsNullOrWhiteSpace(value))) {
				return;
			}
			
			using (this.mLock.WaitToWrite()) {
				// The lookup and the Add happen under one write lock, so two threads cannot both
				// add the same type.
				if (!ContainsKeyInternal(type)) {
					this.mCollection.Add(type, new Definitions(type, scope));
				}
				
				// When the type already exists with a different scope, the value is dropped; the
				// first scope registered for a type is kept.
				if (this.mCollection[type].GetScope() == scope) {
					this.mCollection[type].AddItem(value);
				}
			}
		}
		
		
		/// <summary>
		/// Add or update an item into this collection.
		/// An item with a type not existing in this collection will be added;
		/// an existing one with the same scope will have its values updated.
		/// </summary>
		/// <param item type ="type">The item type to be added or updated.
		/// If the item (Key/Value pair) already exsiting into the collection,
		/// then the item will then be updated.</param>
		/// <param item type ="scope">The item's scope</param>
		/// <param item type ="values">The item's values to be added or updated</param>
		internal void UpdateTypeValueRange(string type, DefinitionScopes scope, IEnumerable<string> values) {
			if ((type == null) || (values == null)) {
				return;
			}
			
			// An empty range creates no entry, so a type never exists here with zero values; this
			// also means Append skips types whose values are all filtered out.
			if (values.Count() == 0) {
				return;
			}
			
			using (this.mLock.WaitToWrite()) {
				if (!ContainsKeyInternal(type)) {
					this.mCollection.Add(type, new Definitions(type, scope, values));
					// A new type is seeded from the values directly; since AddItemRange rejects
					// the whole range if any value is blank, the type can still end up present but
					// empty.
					return;
				}
				
				if (this.mCollection[type].GetScope() == scope) {
					this.mCollection[type].AddItemRange(values);
				}
			}
		}
		
		
		/// <summary>
		/// Merge another DefinedItemsCollection into current one
		/// An item with a type not existing in this collection will be added;
		/// otherwise its values will be merged.
		/// </summary>
		/// <param item type ="type">The item type to be added or updated.
		/// If the item (Key/Value pair) already exsiting into the collection,
		/// then the item will then be updated.</param>
		/// <param item type ="scope">The item's scope</param>
		/// <param item type ="values">The item's values to be added or updated</param>
		internal void MergeTypeValueRange(string type, DefinitionScopes scope, IEnumerable<string> values) {
			if ((type == null) || (values == null)) {
				return;
			}

			if (values.Count() == 0) {
				return;
			}
			
			using (this.mLock.WaitToWrite()) {
				if (!ContainsKeyInternal(type)) {
					this.mCollection.Add(type, new Definitions(type, scope, values));
					return;
				}
				
				// Unlike UpdateTypeValueRange, merging ignores scope, so values are added even
				// when the incoming scope differs, and the existing scope is kept.
				this.mCollection[type].MergeItemRange(values);
			}
		}
		
		/// <summary>
		/// Returns the terms strictly after firstValue, stepping by increment while still short of
		/// count (count acts as an exclusive bound, not a number of terms). Example: 1, 10, 3 gives
		/// {4, 7}; 10, 1, -3 gives {7, 4}. Zero increment returns an empty set to avoid an endless
		/// loop.
		/// </summary>
		internal static HashSet<string> CalculateAdditiveSequenceValues(int firstValue, int count, int increment) {
			HashSet<string> collection = new HashSet<string>();
			
			if (increment == 0) {
				return collection;
			}
			
			if (increment > 0) {
				// firstValue is advanced before the comparison, so the first value itself is never
				// included.
				while (count > (firstValue += increment)) {
					collection.Add(firstValue.ToString());
				}
			} else {
				while (count < (firstValue += increment)) {
					collection.Add(firstValue.ToString());
				}
			}
			
			return collection;
		}
		
		/// <summary>
		/// Produces firstValue + i*multiplier for i from 1, ending at count-1 when omitFirstValue
		/// is set or at count otherwise. Example: 2, 3, 5, false gives {7, 12, 17}; with true gives
		/// {7, 12}. firstValue itself is never produced.
		/// </summary>
		internal static HashSet<string> CalculateMultiplierSequenceValues(
			int firstValue, int count, int multiplier, bool omitFirstValue) {
			HashSet<string> collection = new HashSet<string>();
			
			for (int i = 1; (omitFirstValue && i < count) || (!omitFirstValue && i <= count); i++) {
				collection.Add((firstValue + (i * multiplier)).ToString());
			}
			
			return collection;
		}
	
		
		/// <summary>
		/// The left-closed series start, start+increment, ... up to end (excluded), or, with
		/// isCount, the first endOrCount terms of it.
		/// </summary>
		internal static List<string> GeneratedIndexSeries(int start, int endOrCount, int increment, bool isCount = false) {
			List<string> series = new List<string>();
			if (isCount ? endOrCount < 1 : (increment == 0 || (increment > 0 ? start >= endOrCount : start <= endOrCount))) {
				return series;
			}
			series.Add(start.ToString());
			series.AddRange(isCount ? CalculateMultiplierSequenceValues(start, endOrCount, increment, true) : CalculateAdditiveSequenceValues(start, endOrCount, increment));
			return series;
		}

		/// <summary>
		/// Check if item data (a particular type-value pair) matching
		/// its scope exists in this collection.
		/// </summary>
		/// <param name="type">item type of item to be checked</param>
		/// <param name="value">item value to be checked</param>
		/// <returns>true if item type-value matching itsscope exists in this collection</returns>
		internal bool ContainsTypeValue(string type, string value) {
			if ((type == null) || (String.IsNullOrWhiteSpace(value))) {
				return false;
			}

			using (this.mLock.WaitToRead()) {
				return ContainsKeyInternal(type) && ContainsValueInternal(type, value);
			}
		}
		
		internal bool ContainsTypeValueRange(string type, IEnumerable<string> values) {
			if ((type == null) || (values == null) || (values.Count() == 0)) {
				return false;
			}
			
			using (this.mLock.WaitToRead()) {
				return ContainsKeyInternal(type) && ContainsValueRangeInternal(type, values);
			}
		}
		
		/// <summary>
		/// True only when the value exists and has been added exactly once; a second add marks it
		/// as no longer a single assignment.
		/// </summary>
		internal bool ContainsTypeValueAndDetermineAssignment(string type, string value) {
			if ((type == null) || (String.IsNullOrWhiteSpace(value))) {
				return false;
			}
			
			using (this.mLock.WaitToRead()) {
				return ContainsKeyInternal(type) && ContainsValueAndDetermineAssignmentInternal(type, value);
			}
		}
		
		/// <summary>
		/// True only when every value in the range was added exactly once; an empty or null range
		/// gives false.
		/// </summary>
		internal bool ContainsTypeValueRangeAndDetermineAssignment(string type, IEnumerable<string> values) {
			if ((type == null) || (values == null) || (values.Count() == 0)) {
				return false;
			}
			
			using (this.mLock.WaitToRead()) {
				return ContainsKeyInternal(type) && ContainsValueRangeAndDetermineAssignmentInternal(type, values);
			}
		}
		
		/// <summary>
		/// Clear all item types and their values within this collection
		/// </summary>
		internal void Clear() {
			using (this.mLock.WaitToWrite()) {
				this.mCollection.Clear();
			}
		}
		#endregion
		
		#region Methods for low level retrieval and query on collection
		/// <summary>
		/// Get another collection which only contains those with the specified scope
		/// </summary>
		internal DefinedItemsCollection GetDefinitionsByScope(DefinitionScopes scope) {
			DefinitionScopes queryScope = scope;
			using (this.mLock.WaitToRead()) {
				return new DefinedItemsCollection(
					this.mCollection
					.Where(x => x.Value.GetScope() == queryScope)
					.ToDictionary(x => x.Key, y =>  y.Value));
			}
		}
		
		/// <summary>
		/// Get scope of a given type of items
		/// </summary>
		/// <param name="type">item type the scope of which is requested</param>
		/// <returns>scope of the definition with the specified type</returns>
		internal DefinitionScopes GetDefinitionScope(string type) {
			using (this.mLock.WaitToRead()) {
				if (!ContainsKeyInternal(type)) {
					// Throws rather than returning a default scope, so callers must check
					// ContainsType first.
					throw new InvalidOperationException(StringTable.ItemWithSequenceTypeNotExist);
				}
				return this.mCollection[type].GetScope();
			}
		}
		#endregion

		#region Methods to query and retrieve data
		/// <summary>
		/// Check if a given item type exists in this collection.
		/// </summary>
		/// <param name="type">The item type to be searched</param>
		/// <returns>true if the specified sequence type exists in current collection</returns>
		public bool ContainsType(string type) {
			if (type == null) {
				return false;
			}

			using (this.mLock.WaitToRead()) {
				return ContainsKeyInternal(type);
			}
		}
		
		/// <summary>
		/// Get a sequence list of a given item type
		/// </summary>
		/// <param name="type">The item type that is to be searched</param>
		/// <returns>All values of a item type</returns>
		public List<string> GetValues(string type) {
			using (this.mLock.WaitToRead()) {
				if (ContainsKeyInternal(type)) {
					// Returns a copy of the values so callers can enumerate it outside the lock.
					return this.mCollection[type].GetValues().ToList();
				}
			}
			// Null, not an empty list, signals an unknown type; UpdateTypeValueRange and
			// MergeTypeValueRange treat null values as a no-op.
			return null;
		}
		
		/// <summary>
		/// Append another DefinedItemsCollection to current one
		/// </summary>
		/// <param name="other">the other DefinedItemsCollection to be appended to current one</param>
		public void Append(DefinedItemsCollection other) {
			// Each read on other takes its own lock, so other can change between reading its types
			// and reading each type's scope and values; a type removed meanwhile makes
			// GetDefinitionScope throw.
			foreach (string type in other.ItemTypes) {
				UpdateTypeValueRange(type, other.GetDefinitionScope(type), other.GetValues(type));
			}
		}
		
		/// <summary>
		/// Merge current DefinedItemsCollection with another one
		/// </summary>
		/// <param name="other">the other DefinedItemsCollection to be merged with current one</param>
		public void Merge(DefinedItemsCollection other) {
			foreach (string type in other.ItemTypes) {
				MergeTypeValueRange(type, other.GetDefinitionScope(type), other.GetValues(type));
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Equal when both hold the same set of type keys and each Definitions has equal scope and
		/// value set.
		/// </summary>
		public override bool Equals(object obj) {
			DefinedItemsCollection otherCollection = obj as DefinedItemsCollection;
			
			if (this == otherCollection) {
				return true;
			}
			
			if (otherCollection == null) {
				return false;
			}
		
			// Only this collection's lock is taken; the other collection's dictionary is read
			// without its lock.
			using (this.mLock.WaitToRead()) {
				if (!AreCollectionsEqualInternal(this.mCollection.Keys, otherCollection.mCollection.Keys, false)) {
					return false;
				}
				
				foreach (string type in this.mCollection.Keys) {
					if (!this.mCollection[type].Equals(otherCollection.mCollection[type])) {
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Kept as reference hashing, so two collections that are Equal may hash differently; do
		/// not use as dictionary keys by content.
		/// </summary>
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		#endregion

		#region Private methods to abstract low level functionalities
		/// <summary>
		/// Check if a given item type already exists (or is contained)
		/// in this collection
		/// </summary>
		/// <param name="type">The item type to be searched</param>
		/// <returns>true if the specified sequence type exists in current collection</returns>
		private bool ContainsKeyInternal(string type) {
			return this.mCollection.ContainsKey(type);
		}
		
		/// <summary>
		/// Check if a given value of a item type already exists within this collection
		/// </summary>
		/// <param name="type">The item type that is to be searched</param>
		/// <param name="value">The value of a item type that is to be examined</param>
		/// <returns>true if the specified value exists in current collection</returns>
		private bool ContainsValueInternal(string type, string value) {
			return this.mCollection[type].HasValueInSet(value);
		}
		
		private bool ContainsValueRangeInternal(string type, IEnumerable<string> values) {
			return this.mCollection[type].HasValueRangeInSet(values);
		}
		
		private bool ContainsValueAndDetermineAssignmentInternal(string type, string value) {
			return this.mCollection[type].HasValueRange(value);
		}
		
		private bool ContainsValueRangeAndDetermineAssignmentInternal(string type, IEnumerable<string> values) {
			return this.mCollection[type].HasValueRangeAndDetermineAssignment(values);
		}
		#endregion
		
		#region Utilities
		/// <summary>
		/// Checks if two collections are equal regardless of the order of their elements.
		/// Similar to Enumerable.SequenceEqual() but order of elements in two collections
		/// are not treated as significant.
		/// SequenceEqual() compares the element at index 0 in first collection with the
		/// element at index 0 in the second collection.
		/// AreCollectionsEqualInternal() checks whether the first collection contains
		/// the second. They are equal if they have each other.
		/// </summary>
		/// <param name="collA">first collection to check</param>
		/// <param name="collB">second collection to check</param>
		/// <param name="caseSensitive">if token comparison is case sensitive</param>
		private static bool AreCollectionsEqualInternal(IEnumerable<string> collA, IEnumerable<string> collB, bool caseSensitive) {
			int lengthA = collA.Count();
			int lengthB = collB.Count();
			if (lengthB != lengthA) {
				return false;
			}
			
			if (lengthA == 0) {
				return true;
			}
			
			// caseSensitive selects positional SequenceEqual; the other branch still compares with
			// Ordinal, so both are case sensitive and differ only in whether order matters.
			if (caseSensitive) {
				return Enumerable.SequenceEqual(collA, collB);
			} else {
				// matched marks elements of collB already paired, so duplicates must appear the
				// same number of times on both sides. Example: {a, a, b} against {a, b, b} fails
				// on the second a.
				bool[] matched = new bool[lengthB];
				foreach (string strA in collA) {
					int i = 0;
					bool found = false;
					foreach (string strB in collB) {
						if (!matched[i] && strA.Equals(strB, StringComparison.Ordinal)) {
							matched[i] = true;
							found = true;
							break;
						}
						i++;
					}
					
					if (!found) {
						return false;
					}
				}
				return true;
			}
		}
		#endregion
		
		
		/// <summary>
		/// Values of one item type with one scope; value lookups trim whitespace and ignore case.
		/// </summary>
		private sealed class Definitions {
			#region Fields and Properties
			/// <summary>
			/// Gets the name of definitions.
			/// Name is the key (item type) in the DefinedItemsCollection
			/// </summary>
			private string Name{ get; set; }
			
			/// <summary>
			/// Gets the scope of definitions.
			/// </summary>
			private DefinitionScopes Scope{ get; set; }
			
			/// <summary>
			/// Whether each item value has been added only once
			/// </summary>
			private Dictionary<string, bool> HasAssignment { get; set; }
	
			/// <summary>
			/// Gets the Values which contain no duplicated items
			/// </summary>
			private HashSet<string> Values{ get; set; }
			#endregion
		
			internal Definitions(
				string name,
				DefinitionScopes scope,
				IEnumerable<string> values = null) {
				this.Name = name;
				this.Scope = scope;
				// Both sets share the trimming, case-insensitive comparer so " N" and "n" count as
				// the same value in Values and HasAssignment.
				this.Values = new HashSet<string>(TrimmingStringComparer.OrdinalIgnoreCase);
				this.HasAssignment = new Dictionary<string, bool>(TrimmingStringComparer.OrdinalIgnoreCase);
					
					
				if (values != null) {	
					AddItemRange(values);
				}
			}
			
			#region Access Properties
			internal string GetName() { 
				return this.Name; 
			}
			
			internal void SetName(string name) { 
				this.Name = name; 
			}
			
			internal DefinitionScopes GetScope() { 
				return this.Scope; 
			}
			
			internal void SetScope(DefinitionScopes scope) { 
				this.Scope = scope; 
			}

			internal HashSet<string> GetValues() { 
				return this.Values; 
			}

			private void SetValues(HashSet<string> values) { 
				this.Values = values; 
			}
			#endregion
			
			#region Public methods
			/// <summary>
			/// Add a single itme value
			/// Value is not added if it is null or white space
			/// </summary>
			/// <param name="value"></param>
			internal void AddItem(string value) {
				if (String.IsNullOrWhiteSpace(value)) {
					return;
				}
		
				AddItemInternal(value);
			}
			
			/// <summary>
			/// Add a range of item values
			/// No value is added if any of them is null or white space
			/// </summary>
			/// <param name="values">values to be added</param>
			internal void AddItemRange(IEnumerable<string> values) {
				if (values == null) {
					return;
				}
				
				List<string> valuesList = values.ToList();
				
				// FirstOrDefault returns null both for "no blank value" and for a null element
				// found, so a null inside the range is not caught here; any whitespace-only value
				// does reject the whole range.
				if (valuesList.FirstOrDefault(x => String.IsNullOrWhiteSpace(x)) != null) {
					return;
				}
				
				foreach (string item in valuesList) {
					AddItemInternal(item);
				}
			}

			
			internal void MergeItemRange(IEnumerable<string> values) {
				if (values == null) {
					return;
				}
				
				List<string> valuesList = values.ToList();
				
				if (valuesList.FirstOrDefault(x => String.IsNullOrWhiteSpace(x)) != null) {
					return;
				}
				
				foreach (string item in valuesList) {
					// Skipping values already present means a merged duplicate keeps its
					// single-assignment flag, whereas AddItemRange would clear it.
					if (!Values.Contains(item)) {
						AddItemInternal(item);
					} 
				}
			}
			
			/// <summary>
			/// Check if a given value already exists within this collection
			/// </summary>
			/// <param name="value">The value of a item type that is to be examined</param>
			/// <returns>true if the specified value exists in current collection</returns>
			internal bool HasValueInSet(string value) {
				return !String.IsNullOrWhiteSpace(value) && Values.Contains(value);
			}
			
			internal bool HasValueRangeInSet(IEnumerable<string> values) {
				if (values == null) {
					return false;
				}
				
				int count = values.Distinct(Values.Comparer).Count();
				// Counts the distinct intersection against the distinct count, both under the
				// set's comparer, so repeated values still match when all are present.
				// Example: {"a","a"} against {"a"} gives 1 versus 1, true.
				return (count > 0) && (Values.Intersect(values, Values.Comparer).Count() == count);
			}
			
			internal bool HasValueRange(string value) {
				// ContainsKey guards the indexer, which would otherwise throw for a value never
				// added.
				return !String.IsNullOrWhiteSpace(value) && HasAssignment.ContainsKey(value) && HasAssignment[value];
			}
			
			internal bool HasValueRangeAndDetermineAssignment(IEnumerable<string> values) {
				return values != null &&
					values.Count() > 0 &&
					values.FirstOrDefault(x => !HasValueRange(x)) == null;
			}

			
			public override bool Equals(object obj) {
				Definitions otherDef = obj as Definitions;
				
				if (this == otherDef) {
					return true;
				}
				
				if (otherDef == null) {
					return false;
				}
				
				if (Scope != otherDef.Scope) {
					return false;
				}
				
				// Compares Values with ordinal equality rather than the set's own comparer, so "A"
				// and "a" make two Definitions unequal even though each set treats them as the
				// same.
				return AreCollectionsEqualInternal(this.Values, otherDef.Values, false);
			}
			
			public override int GetHashCode() {
				return base.GetHashCode();
			}
			#endregion
			
			#region Private and presentation methods
			private void AddItemInternal(string value) {
				Values.Add(value);
				// The first add sets true; any later add of the same value sets false and it stays
				// false. Example: add "n" gives true, add "n" again gives false, a third add keeps
				// false.
				HasAssignment[value] = !HasAssignment.ContainsKey(value);
			}
			#endregion
		}
	}
}
