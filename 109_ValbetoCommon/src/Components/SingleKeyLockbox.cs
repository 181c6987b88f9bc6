using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbeto.Common.Components
{
	/// <summary>
	/// A lockbox that returns values based on it's single primary key.
	/// </summary>
	/// <typeparam name="TPrimaryKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
    [Serializable]
    public abstract class SingleKeyLockbox<TPrimaryKey, TValue>
    {
        #region contructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SingleKeyLockbox&lt;TPrimaryKey, TValue&gt;"/> class.
		/// </summary>
		public SingleKeyLockbox() : this(0, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleKeyLockbox&lt;TPrimaryKey, TValue&gt;"/> class.
		/// </summary>
		/// <param name="size">The size.</param>
		public SingleKeyLockbox(int size) : this(size, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleKeyLockbox&lt;TPrimaryKey, TValue&gt;"/> class.
		/// </summary>
		/// <param name="comparer">The comparer.</param>
		public SingleKeyLockbox(IEqualityComparer<TPrimaryKey> comparer) : this(0, comparer) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleKeyLockbox&lt;TPrimaryKey, TValue&gt;"/> class.
		/// </summary>
		/// <param name="size">The size.</param>
		/// <param name="comparer">The comparer.</param>
        public SingleKeyLockbox(int size, IEqualityComparer<TPrimaryKey> comparer)
        {
            _primaryLockbox = new Dictionary<TPrimaryKey, TValue>(size, comparer);
            // One lock object is kept per hash code and never removed, not even by Clear or
            // RemoveByPrimary, so this map grows with every distinct hash ever requested.
            _monitorLockbox = new Dictionary<int, object>(size);
        }
        #endregion

        #region protected members

		#region objects used for locking

        /// <summary>
        /// Lock order is per-key lock first, then _singleKeyLocker; GetValueByPrimary holds both at
        /// once, so taking them the other way round elsewhere could deadlock.
        /// </summary>
        private readonly object _monitorLocker = new object();
        private readonly object _singleKeyLocker = new object();

        private readonly IDictionary<int, object> _monitorLockbox;

        private readonly IDictionary<TPrimaryKey, TValue> _primaryLockbox;

		/// <summary>
		/// Gets the single key locker.
		/// </summary>
		/// <value>The single key locker.</value>
        protected object _SingleKeyLocker { get { return _singleKeyLocker; } }
		/// <summary>
		/// Gets the primary lockbox.
		/// </summary>
		/// <value>The primary lockbox.</value>
        protected IDictionary<TPrimaryKey, TValue> _PrimaryLockbox { get { return _primaryLockbox; } }
		#endregion

		/// <summary>
		/// Gets the primary key from value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
        protected abstract TPrimaryKey GetPrimaryKeyFromValue(TValue value);

		/// <summary>
		/// Tries the load by primary key.
		/// </summary>
		/// <param name="pkey">The pkey.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
        protected abstract bool TryLoadByPrimaryKey(TPrimaryKey pkey, out TValue value);
        #endregion

        #region public members
		/// <summary>
		/// Clears this instance.
		/// </summary>
        public virtual void Clear()
        {
            lock (_SingleKeyLocker)
            {
                _PrimaryLockbox.Clear();
            }
        }

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
        public virtual int Count { get { return _PrimaryLockbox.Count; } }

		/// <summary>
		/// Removes the by primary.
		/// </summary>
		/// <param name="pkey">The pkey.</param>
		/// <returns></returns>
        public virtual bool RemoveByPrimary(TPrimaryKey pkey)
        {
            bool removed;
            lock (_SingleKeyLocker)
            {
                removed = _PrimaryLockbox.Remove(pkey);
            }
            return removed;
        }

		/// <summary>
		/// Removes the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
        public bool Remove(TValue value)
        {
            // The key comes from GetPrimaryKeyFromValue, so the entry is removed by key even when
            // the stored value is a different object.
            TPrimaryKey pkey = GetPrimaryKeyFromValue(value);
            return RemoveByPrimary(pkey);
        }

		/// <summary>
		/// Gets the TValue with the specified pkey.
		/// </summary>
		/// <value></value>
        public TValue this[TPrimaryKey pkey] { get { return GetValueByPrimary(pkey); } }

		/// <summary>
		/// Gets the value by primary.
		/// </summary>
		/// <param name="pkey">The pkey.</param>
		/// <returns></returns>
        public TValue GetValueByPrimary(TPrimaryKey pkey)
        {
            TValue value;
            lock (_SingleKeyLocker)
            {
                if (_PrimaryLockbox.TryGetValue(pkey, out value))
                    return value;
            }

            // Loads are serialized per key hash, not per key: two keys with equal hash codes share
            // one lock and wait on each other. A null key throws here on GetHashCode before any
            // load starts.
            lock (GetPrimaryKeyLock(pkey.GetHashCode()))
            {
                lock (_SingleKeyLocker)
                {
                    // Checked again under the per-key lock because another thread may have loaded
                    // and stored the value while this one waited; without this recheck the same
                    // key would load twice.
                    if (_PrimaryLockbox.TryGetValue(pkey, out value))
                        return value;
                }

                // The load runs outside _SingleKeyLocker, so reads and writes of other keys keep
                // going during a slow load. A failed load stores nothing and returns whatever
                // TryLoadByPrimaryKey left in value, so the next call tries to load again.
                if (TryLoadByPrimaryKey(pkey, out value))
                    SetValueForPrimary(pkey, value);
            }
            return value;
        }

		/// <summary>
		/// Sets the value for primary.
		/// </summary>
		/// <param name="pkey">The pkey.</param>
		/// <param name="value">The value.</param>
        protected virtual void SetValueForPrimary(TPrimaryKey pkey, TValue value)
        {
            lock (_SingleKeyLocker)
            {
                // The indexer overwrites, so adding a value whose key is already cached replaces
                // the old entry instead of throwing.
                _PrimaryLockbox[pkey] = value;
            }
        }

		/// <summary>
		/// Gets the primary key lock.
		/// </summary>
		/// <param name="hash">The hash.</param>
		/// <returns></returns>
        protected object GetPrimaryKeyLock(int hash)
        {
            return GetKeyLock(hash, _monitorLocker, _monitorLockbox);
        }

		/// <summary>
		/// Gets the key lock.
		/// </summary>
		/// <param name="hash">The hash.</param>
		/// <param name="monitorLocker">The monitor locker.</param>
		/// <param name="monitorLockbox">The monitor lockbox.</param>
		/// <returns></returns>
        protected object GetKeyLock(int hash, object monitorLocker, IDictionary<int, object> monitorLockbox)
        {
            object keylock;
            lock (monitorLocker)
            {
                // Creating and storing the lock object under monitorLocker makes every caller with
                // the same hash get the same object; if two threads created their own, both could
                // load at once.
                if (!monitorLockbox.TryGetValue(hash, out keylock))
                {
                    keylock = new object();
                    monitorLockbox[hash] = keylock;
                }
            }
            return keylock;
        }

		/// <summary>
		/// Contains the primary key.
		/// </summary>
		/// <param name="pkey">The pkey.</param>
		/// <returns></returns>
        public bool ContainsPrimaryKey(TPrimaryKey pkey)
        {
            lock (_SingleKeyLocker)
            {
                return _PrimaryLockbox.ContainsKey(pkey);
            }
        }

		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
        public virtual void Add(TValue value)
        {
            SetValueForPrimary(GetPrimaryKeyFromValue(value), value);
        }

		/// <summary>
		/// Fors the each.
		/// </summary>
		/// <param name="action">The action.</param>
        public void ForEach(Action<TValue> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            lock (_SingleKeyLocker)
            {
                // The action runs while _singleKeyLocker is held, so every other cache call waits
                // until it returns; an action that reaches back into this cache on another thread
                // would deadlock, and one that adds or removes entries on this thread breaks the
                // enumeration.
                foreach (var value in _PrimaryLockbox)
                    action(value.Value);
            }
        }
        #endregion
    }
}
