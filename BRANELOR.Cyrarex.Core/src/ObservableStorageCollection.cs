/*
 * Keeps a list of storage contents in step with their Parent: an inserted or replacing item is
 * given the owning container as its parent, and an item removed by index loses it. While locked,
 * each insert, replace, remove, clear and move returns without error and leaves the list as it
 * was. GetByIndex and GetCount expose the items to the diff engine, and a content that is not
 * IComparable comes back as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DifferenceEngine;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
	public class ObservableStorageCollection<contentT> : ObservableList<contentT>, IDiffList
		where contentT : IStorageContent
	{
		private IStorageContainer _container;

		/// <summary>
		/// For the XML serializer; the collection is handed to its container by the container's setter.
		/// </summary>
		public ObservableStorageCollection()
			: this(null)
		{
		}

		public ObservableStorageCollection(IStorageContainer container)
		{
			_container = container;
			// Each constructor leaves the collection unlocked.
			UnLock();
		}

		public ObservableStorageCollection(IStorageContainer container, IEnumerable<contentT> collection)
			: base(collection)
		{
			_container = container;
			UnLock();
		}

		public ObservableStorageCollection(IStorageContainer container, List<contentT> list)
			: base(list)
		{
			_container = container;
			UnLock();
		}

		#region Lockable

		public bool IsLocked { get; private set; }

		#endregion

		protected override void InsertItem(int index, contentT item)
		{
			if (IsLocked)
			{
				return;
			}

			base.InsertItem(index, item);

			// The parent is set only after the base insert has succeeded.
			item.Parent = _container;
		}

		protected override void SetItem(int index, contentT item)
		{
			if (IsLocked)
			{
				return;
			}

			base.SetItem(index, item);

			item.Parent = _container;
		}

		protected override void RemoveItem(int index)
		{
			if (IsLocked)
			{
				return;
			}

			contentT contentElement = this[index];

			// Parent is cleared only if it still points here, so an item that has already joined
			// another container keeps its new parent.
			if (contentElement.Parent == _container)
			{
				contentElement = this[index];
				contentElement.Parent = null;
			}

			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			if (IsLocked)
			{
				return;
			}

			// Clearing goes through RemoveRange from index 0 instead of the base clear.
			base.RemoveRange(0);
		}

		protected override void MoveItem(int oldIndex, int newIndex)
		{
			if (IsLocked)
			{
				return;
			}

			// A move keeps the item in the same container, so its parent is left alone.
			base.MoveItem(oldIndex, newIndex);
		}

		#region Lockable

		public void Lock()
		{
			IsLocked = true;
		}

		public void UnLock()
		{
			IsLocked = false;
		}

		#endregion

		public IComparable GetByIndex(int index)
		{
			contentT contentElement = this[index];

			// Null when the element does not implement IComparable.
			return contentElement as IComparable;
		}

		public int GetCount()
		{
			return this.Count;
		}
	}
}
