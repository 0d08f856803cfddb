// Stand-in for Wintellect.Threading.ResourceLocks (Power Threading library), which is not served here.
// Only the members the Cyrarex code calls: WaitToRead/WaitToWrite (disposed to release), CurrentlyFree, Dispose.
// Written from the callers: a thread may take the write lock again while it holds it, and may read inside
// its own write lock (Communicator, AccessMonitor, AnalysisJobDM rely on that).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Wintellect.Threading.ResourceLocks
{
    /// <summary>A lock interface; AnalysisMonitor only names it (a using alias), so it holds no member.</summary>
    public interface IConcurrentLock
    {
    }

    /// <summary>Base of the locks: many readers or one (re-entrant) writer; with exclusive reads, one holder at a time.</summary>
    public abstract class ResourceLock : IDisposable
    {
        private readonly object _gate = new object();
        private readonly bool _exclusiveReads;
        private readonly Dictionary<int, int> _readers = new Dictionary<int, int>();
        private int _writerThread;
        private int _writeCount;

        protected ResourceLock(bool exclusiveReads)
        {
            _exclusiveReads = exclusiveReads;
        }

        public IDisposable WaitToRead()
        {
            if (_exclusiveReads)
                return WaitToWrite();
            int me = Thread.CurrentThread.ManagedThreadId;
            lock (_gate)
            {
                while (_writerThread != 0 && _writerThread != me)
                    Monitor.Wait(_gate);
                int count;
                _readers.TryGetValue(me, out count);
                _readers[me] = count + 1;
            }
            return new Releaser(this, false);
        }

        public IDisposable WaitToWrite()
        {
            int me = Thread.CurrentThread.ManagedThreadId;
            lock (_gate)
            {
                while (_writerThread != me && (_writerThread != 0 || OthersRead(me)))
                    Monitor.Wait(_gate);
                _writerThread = me;
                _writeCount++;
            }
            return new Releaser(this, true);
        }

        /// <summary>True when nobody holds the lock.</summary>
        public bool CurrentlyFree()
        {
            lock (_gate)
                return _writerThread == 0 && _readers.Count == 0;
        }

        public void Dispose()
        {
        }

        private bool OthersRead(int me)
        {
            foreach (int thread in _readers.Keys)
                if (thread != me)
                    return true;
            return false;
        }

        private void Done(bool write)
        {
            lock (_gate)
            {
                if (write)
                {
                    if (--_writeCount == 0)
                        _writerThread = 0;
                }
                else
                {
                    int me = Thread.CurrentThread.ManagedThreadId;
                    int count;
                    if (_readers.TryGetValue(me, out count))
                    {
                        if (count <= 1)
                            _readers.Remove(me);
                        else
                            _readers[me] = count - 1;
                    }
                }
                Monitor.PulseAll(_gate);
            }
        }

        private sealed class Releaser : IDisposable
        {
            private ResourceLock _owner;
            private readonly bool _write;

            public Releaser(ResourceLock owner, bool write)
            {
                _owner = owner;
                _write = write;
            }

            public void Dispose()
            {
                ResourceLock owner = Interlocked.Exchange(ref _owner, null);
                if (owner != null)
                    owner.Done(_write);
            }
        }
    }

    /// <summary>Many readers or one writer; the writer may re-enter and read.</summary>
    public class ReaderWriterResourceLock : ResourceLock
    {
        public ReaderWriterResourceLock() : base(false) { }
    }

    /// <summary>Many readers or one writer.</summary>
    public class OneManyResourceLock : ResourceLock
    {
        public OneManyResourceLock() : base(false) { }
    }

    /// <summary>One holder at a time (reads are exclusive too); the holder may re-enter.</summary>
    public class MutexResourceLock : ResourceLock
    {
        public MutexResourceLock() : base(true) { }
    }
}
