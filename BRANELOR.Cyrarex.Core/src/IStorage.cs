using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// Models an item that stores synchronization stuffs
	/// </summary>
	public interface ISynchronizable
	{
		/// <summary>
		/// Acquires a multi-reader lock on the current object.
		/// </summary>
		/// <remarks>
		/// <para>Only one thread is capable of blocking and awaiting a multi-reader lock exists at a time
		/// (and while blocking, the blocked thread can't do anything else until it resumes). However, it
		/// is possible to have multiple multi-reader locks while only one single-writer lock.</para>
		/// <para>It's up to the developer to 'end reader session'; that is, when the calling thread 
		/// have finished all operations that requires a multi-reader lock *on the current object*, 
		/// then it MUST dispose the returned object</para>
		/// <para>Calling this inside a ReusableReaderWriterLock._lock.WaitToWriteLock() is OK</para>
		/// </remarks>
		IDisposable WaitToReadLock();

		/// <summary>
		/// Acquires a single-writer lock on the current object.
		/// </summary>
		/// <remarks>
		/// <para>Only one thread is capable of blocking and awaiting a multi-reader lock exists at a time
		/// (and while blocking, the blocked thread can't do anything else until it resumes). However, it
		/// is possible to have multiple multi-reader locks while only one single-writer lock.</para>
		/// 
		/// <para>It's up to the developer to 'end writer session'; that is, when the calling thread 
		/// have finished all operations that requires a single-writer lock on the *current object*, 
		/// then it MUST dispose the returned object</para>
		/// 
		/// <para>Calling this inside a ReusableReaderWriterLock.WaitToReadLock() is OK.
		/// This 'hierarchically exclusion' will only take place if the single-writer lock is acquired
		/// on the same thread context-wise; e.g, if thread 'A' has acquired a multi-reader lock 'a', then
		/// thread 'A' hasn't the rights for acquiring a single-writer lock, at this stage. On the other
		/// hand, if thread 'A' execution context is updated to thread 'B' (ie, thread 'A'
		/// switches context to thread 'B'), then thread 'B' will be excluded (that is, it'll block)
		/// while thread 'A' hasn't finished.</para>
		/// 
		/// <para>Calling ReusableReaderWriterLock.WaitToWriteLock() inside a ReusableReaderWriterLock.WaitToWriteLock() 
		/// 'remarks exclusion' will only take place if the single-writer lock is acquired
		/// on the same thread context-wise as specified by WaitToReadLock() method. The main difference
		/// is that the hierarchycally check is different, as specified above</para>
		/// <para>Calling this inside a ReusableReaderWriterLock.WaitToReadLock() is OK.</para>
		/// </remarks>
		IDisposable WaitToWriteLock();
	}

    /// <summary>
    /// Models a container that holds 'IStorageContent'
    /// </summary>
    public interface IStorageContainer
    {
        /// <summary>
        /// Gets a value indicating whether 'this' container is empty or not
        /// </summary>
        bool IsEmpty { get; }
    }


	/// <summary>
	/// Models a content in a storage container
	/// </summary>
	public interface IStorageContent
	{
		/// <summary>
		/// Gets (or sets) the parend container where this content resides in
		/// </summary>
        IStorageContainer Parent { get; set; }
	}

	/// <summary>
	/// Models the items that stores contents
	/// </summary>
	/// <typeparam name="childT">content type</typeparam>
    public interface IStorageContainer<childT> : IStorageContainer
		where childT : IStorageContent
	{
		/// <summary>
		/// Gets the 'T' collection content of 'this' container
		/// </summary>
		ObservableStorageCollection<childT> Content { get; }

		/// <summary>
		/// Appends a new collection content to the current container
		/// </summary>
		/// <param name="newContent">new content</param>
		void SetContent(System.Collections.Generic.IEnumerable<childT> newContent);
	}
}
