/*
 * Wraps a List<T> so that each member runs inside a scope on one recursive ReaderWriterLockSlim:
 * queries use _sync.Read() and changes use _sync.Write(). Every member that changes the elements
 * or their order also increments _version. The struct enumerator checks _version on each step and
 * throws when the list changed between steps. Each call locks on its own, so a sequence such as
 * reading Count and then the indexer is not atomic. InternalList and the conversion to List<T>
 * return copies, while AsReadOnly wraps the live inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Brimelio.Manager.Toolkit
{
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public class ConcurrentList<T> : IList<T>, ICollection, IList, IReadOnlyList<T>
    {
        /// <summary>
        /// Walks the list by index, fetching each element through the locked indexer. It holds no
        /// lock between steps and sees live contents rather than a snapshot. Because it is a
        /// struct, foreach on a ConcurrentList&lt;T&gt; uses it without boxing, and copying it
        /// copies its position.
        /// </summary>
        [Serializable]
        public struct ConcurrentEnumerator : IEnumerator<T>, System.Collections.IEnumerator
        {
            private ConcurrentList<T> list;
            /// <summary>
            /// Position of the next element to read: 0 before the first MoveNext, and Count + 1
            /// once the end has been reached.
            /// </summary>
            private int index;
            /// <summary>
            /// The list's _version when this enumerator was created; any later change to the list
            /// makes MoveNext and Reset throw.
            /// </summary>
            private int version;
            private T current;
            internal ConcurrentEnumerator(ConcurrentList<T> list)
            {
                this.list = list;
                this.index = 0;
                this.version = list._version;
                this.current = default;
            }

            public void Dispose() { }

            public bool MoveNext()
            {
                ConcurrentList<T> concurrent = list;
                if (version == concurrent._version && (uint)index < (uint)concurrent.Count)
                {
                    current = concurrent[index];
                    index++;
                    return true;
                }
                return MoveNextRare();
            }

            /// <summary>
            /// Runs at the end or after a change. A changed version throws; otherwise index is
            /// parked at Count + 1 so the non-generic Current throws. With two elements, the third
            /// MoveNext sees index 2, which is not below 2, and sets index to 3.
            /// </summary>
            private bool MoveNextRare()
            {
                if (version != list._version)
                {
                    throw new InvalidOperationException("InvalidOperation_EnumFailedVersion");
                }
                index = list.Count + 1;
                current = default;
                return false;
            }

            /// <summary>
            /// Does no state check, so it returns default before the first MoveNext and after the
            /// end.
            /// </summary>
            public T Current => current;
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (index == 0 || index == list.Count + 1)
                    {
                        throw new InvalidOperationException("InvalidOperation_EnumOpCantHappen");
                    }
                    return Current;
                }
            }

            /// <summary>
            /// Rewinds only while the list is unchanged since this enumerator was created.
            /// </summary>
            void System.Collections.IEnumerator.Reset()
            {
                if (version != list._version)
                {
                    throw new InvalidOperationException("InvalidOperation_EnumFailedVersion");
                }
                index = 0;
                current = default;
            }
        }

        /// <summary>
        /// Copies the elements inside the read scope; changes to the returned list do not reach
        /// this one.
        /// </summary>
        public List<T> InternalList
        {
            get
            {
                using (_sync.Read())
                    return new List<T>(_list);
            }
        }
        public int Capacity
        {
            get
            {
                using (_sync.Read())
                    return _list.Capacity;
            }
            // A value below Count makes List<T> throw ArgumentOutOfRangeException. Capacity
            // changes leave _version alone because the elements stay the same.
            set
            {
                using (_sync.Write())
                    _list.Capacity = value;
            }
        }
        public int Count
        {
            get
            {
                using (_sync.Read())
                    return _list.Count;
            }
        }
        bool System.Collections.IList.IsFixedSize => false;
        bool ICollection<T>.IsReadOnly => false;
        bool System.Collections.IList.IsReadOnly => false;
        bool System.Collections.ICollection.IsSynchronized => true;
        /// <summary>
        /// This is the inner list's SyncRoot, not _sync, so locking on it does not exclude the
        /// members of this class.
        /// </summary>
        object System.Collections.ICollection.SyncRoot => (_list as ICollection).SyncRoot;

        public T this[int index]
        {
            get
            {
                using (_sync.Read())
                    return _list[index];
            }
            set
            {
                // Replacing an element counts as a change, so a running enumerator throws on its
                // next step.
                using (_sync.Write())
                {
                    _list[index] = value;
                    ++_version;
                }
            }
        }
        /// <summary>
        /// True for a T, or for null when T can hold null (a reference type or Nullable&lt;T&gt;).
        /// </summary>
        private static bool IsCompatibleObject(object value) => value is T || (value == null && default(T) == null);
        object System.Collections.IList.this[int index]
        {
            get => this[index];
            set
            {
                // A value of another type is silently ignored instead of throwing.
                if (IsCompatibleObject(value))
                    this[index] = (T)value;
            }
        }

        public void Add(T item)
        {
            using (_sync.Write())
            {
                _list.Add(item);
                ++_version;
            }
        }
        int System.Collections.IList.Add(object item)
        {
            // A value that is not a T makes the cast throw InvalidCastException.
            Add((T)item);
            return Count - 1;
        }
        public void AddRange(IEnumerable<T> collection)
        {
            using (_sync.Write())
            {
                _list.AddRange(collection);
                ++_version;
            }
        }
        /// <summary>
        /// ReadOnlyCollection&lt;T&gt; wraps the current inner list without copying it. Its reads
        /// take no lock and see later changes, and after UnionWith replaces the inner list it keeps
        /// showing the old one.
        /// </summary>
        public ReadOnlyCollection<T> AsReadOnly()
        {
            using (_sync.Read())
                return new ReadOnlyCollection<T>(_list);
        }
        /// <summary>
        /// The range must already be sorted by the same comparer; a null comparer means
        /// Comparer&lt;T&gt;.Default.
        /// </summary>
        public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
        {
            using (_sync.Read())
                return _list.BinarySearch(index, count, item, comparer);
        }
        public int BinarySearch(T item) => BinarySearch(item, null);
        public int BinarySearch(T item, IComparer<T> comparer)
        {
            using (_sync.Read())
                return _list.BinarySearch(item, comparer);
        }
        public void Clear()
        {
            using (_sync.Write())
            {
                _list.Clear();
                ++_version;
            }
        }
        public bool Contains(T item)
        {
            using (_sync.Read())
                return _list.Contains(item);
        }
        bool System.Collections.IList.Contains(object item) => IsCompatibleObject(item) && Contains((T)item);
        /// <summary>
        /// Converts inside the read scope and copies the results into a new, independent
        /// ConcurrentList with its own lock.
        /// </summary>
        public ConcurrentList<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter)
        {
            using (_sync.Read())
                return new ConcurrentList<TOutput>(_list.ConvertAll(converter));
        }
        public void CopyTo(T[] array)
        {
            using (_sync.Read())
                _list.CopyTo(array);
        }
        void System.Collections.ICollection.CopyTo(Array array, int arrayIndex)
        {
            using (_sync.Read())
                (_list as ICollection).CopyTo(array, arrayIndex);
        }
        public void CopyTo(int index, T[] array, int arrayIndex, int count)
        {
            using (_sync.Read())
                _list.CopyTo(index, array, arrayIndex, count);
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            using (_sync.Read())
                _list.CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// The predicate runs while the read scope is held. SupportsRecursion lets it call other
        /// read members, but calling a mutating member would ask ReaderWriterLockSlim for the write
        /// lock while this thread holds the read lock, which the lock refuses. The same holds for
        /// every predicate, action and converter passed to the query members.
        /// </summary>
        public bool Exists(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.Exists(match);
        }
        public T Find(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.Find(match);
        }
        public List<T> FindAll(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindAll(match);
        }
        public int FindIndex(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindIndex(match);
        }
        public int FindIndex(int startIndex, Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindIndex(startIndex, match);
        }
        public int FindIndex(int startIndex, int count, Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindIndex(startIndex, count, match);
        }
        public T FindLast(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindLast(match);
        }
        public int FindLastIndex(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindLastIndex(match);
        }
        public int FindLastIndex(int startIndex, Predicate<T> match) => FindLastIndex(startIndex, Count - startIndex, match);
        public int FindLastIndex(int startIndex, int count, Predicate<T> match)
        {
            using (_sync.Read())
                return _list.FindLastIndex(startIndex, count, match);
        }
        /// <summary>
        /// Unlike foreach over this list, the whole walk sees one unchanging state, since writers
        /// wait until the action has run for every element.
        /// </summary>
        public void ForEach(Action<T> action)
        {
            using (_sync.Read())
                _list.ForEach(action);
        }
        /// <summary>
        /// The two interface versions below return the same enumerator, boxed.
        /// </summary>
        public ConcurrentEnumerator GetEnumerator() => new ConcurrentEnumerator(this);
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => new ConcurrentEnumerator(this);
        System.Collections.IEnumerator IEnumerable.GetEnumerator() => new ConcurrentEnumerator(this);
        /// <summary>
        /// Returns a shallow copy of the range, not a view onto it.
        /// </summary>
        public List<T> GetRange(int index, int count)
        {
            using (_sync.Read())
                return _list.GetRange(index, count);
        }
        public int IndexOf(T item)
        {
            using (_sync.Read())
                return _list.IndexOf(item);
        }
        int System.Collections.IList.IndexOf(object item) => IsCompatibleObject(item) ? IndexOf((T)item) : -1;
        public int IndexOf(T item, int index)
        {
            using (_sync.Read())
                return _list.IndexOf(item, index);
        }
        public int IndexOf(T item, int index, int count)
        {
            using (_sync.Read())
                return _list.IndexOf(item, index, count);
        }
        public void Insert(int index, T item)
        {
            using (_sync.Write())
            {
                _list.Insert(index, item);
                ++_version;
            }
        }
        void System.Collections.IList.Insert(int index, object item) => Insert(index, (T)item);
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            using (_sync.Write())
            {
                _list.InsertRange(index, collection);
                ++_version;
            }
        }
        public int LastIndexOf(T item)
        {
            using (_sync.Read())
                return _list.LastIndexOf(item);
        }
        public int LastIndexOf(T item, int index)
        {
            using (_sync.Read())
                return _list.LastIndexOf(item, index);
        }
        public int LastIndexOf(T item, int index, int count)
        {
            using (_sync.Read())
                return _list.LastIndexOf(item, index, count);
        }
        public bool Remove(T item)
        {
            using (_sync.Write())
            {
                // _version changes only when an element was actually removed.
                if (_list.Remove(item))
                {
                    ++_version;
                    return true;
                }
            }
            return false;
        }
        void System.Collections.IList.Remove(object item)
        {
            if(IsCompatibleObject(item))
                Remove((T)item);
        }
        public int RemoveAll(Predicate<T> match)
        {
            using (_sync.Write())
            {
                var result = _list.RemoveAll(match);
                ++_version;
                return result;
            }
        }
        public void RemoveAt(int index)
        {
            using (_sync.Write())
            {
                _list.RemoveAt(index);
                ++_version;
            }
        }
        public void RemoveRange(int index, int count)
        {
            using (_sync.Write())
            {
                _list.RemoveRange(index, count);
                ++_version;
            }
        }
        public void Reverse()
        {
            using (_sync.Write())
            {
                _list.Reverse();
                ++_version;
            }
        }
        public void Reverse(int index, int count)
        {
            using (_sync.Write())
            {
                _list.Reverse(index, count);
                ++_version;
            }
        }
        public void Sort() => Sort((IComparer<T>)null);
        public void Sort(IComparer<T> comparer)
        {
            using (_sync.Write())
            {
                _list.Sort(comparer);
                ++_version;
            }
        }
        public void Sort(int index, int count, IComparer<T> comparer)
        {
            using (_sync.Write())
            {
                _list.Sort(index, count, comparer);
                ++_version;
            }
        }
        public void Sort(Comparison<T> comparison)
        {
            using (_sync.Write())
            {
                _list.Sort(comparison);
                ++_version;
            }
        }
        public T[] ToArray()
        {
            using (_sync.Read())
                return _list.ToArray();
        }
        public void TrimExcess()
        {
            // Leaves _version alone: trimming changes capacity only.
            using (_sync.Write())
                _list.TrimExcess();
        }
        public bool TrueForAll(Predicate<T> match)
        {
            using (_sync.Read())
                return _list.TrueForAll(match);
        }
        public void UnionWith(IEnumerable<T> collection)
        {
            using (_sync.Write())
            {
                // Enumerable.Union keeps the first copy of each element of the current list and
                // then appends the elements of collection not yet seen, so duplicates already
                // present are dropped too; [1, 1, 2] united with [2, 3] becomes [1, 2, 3]. The
                // inner list is replaced by a new object.
                _list = _list.Union(collection).ToList();
                ++_version;
            }
        }
        //
        // Summary:
        //     clones a List<T> into a ConcurrentList
        public static implicit operator ConcurrentList<T>(List<T> list)
        {
            // A null list makes the List<T> constructor throw ArgumentNullException.
            return new ConcurrentList<T>(list);
        }
        //
        // Summary:
        //     clones a ConcurrentList into a List<T>
        public static implicit operator List<T>(ConcurrentList<T> concurrent)
        {
            // Takes the read scope through InternalList; a null ConcurrentList throws
            // NullReferenceException here.
            return concurrent.InternalList;
        }

        public ConcurrentList()
        {
            _list = new List<T>();
        }
        public ConcurrentList(int capacity)
        {
            _list = new List<T>(capacity);
        }
        /// <summary>
        /// Copies the collection, so later changes to it are not seen here.
        /// </summary>
        public ConcurrentList(IEnumerable<T> collection)
        {
            _list = new List<T>(collection);
        }
        /// <summary>
        /// SupportsRecursion lets a thread already inside a scope enter another, such as a
        /// predicate reading Count during Find. It does not allow taking the write lock while
        /// holding only the read lock.
        /// </summary>
        private ReaderWriterLockSlim _sync = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// After construction, only UnionWith replaces this object.
        /// </summary>
        private List<T> _list;
        /// <summary>
        /// Incremented by each change to the elements or their order; ConcurrentEnumerator compares
        /// it with its saved copy.
        /// </summary>
        private int _version;
    }
}
