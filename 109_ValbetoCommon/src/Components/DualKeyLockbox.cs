using System;
using System.Collections.Generic;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Class used to lock and store individual objects that is capable of locking based on two unique, but equal
    /// and convertable, keys such as Id and Name values.
    /// This implementation of a lockbox is convenient for keeping a cache of objects such as Articles, Users, Blogs, etc and having
    /// none of them need to request access until another has released access.
    /// <b>Example:</b>
    /// <code>
    /// object _lock = _lockbox.GetLock(article.Id);
    /// lock(_lock)
    /// {
    ///    //...code to execute that would change the database...
    /// }
    /// </code>
    /// </summary>
    [Serializable]
    public abstract class DualKeyLockbox<TPrimaryKey, TSecondaryKey, TValue> : SingleKeyLockbox<TPrimaryKey, TValue>
    {
        /// <summary>
        /// Guards _monitorLockbox only; the key maps themselves are guarded by the base class
        /// _SingleKeyLocker.
        /// </summary>
        private readonly object _monitorLocker = new object();
        /// <summary>
        /// Per-hash monitor objects for loads by secondary key, so only loads of the same hash wait
        /// on each other.
        /// </summary>
        private readonly IDictionary<int, Object> _monitorLockbox;
        /// <summary>
        /// Maps secondary key to primary key; values are held only in the primary map, so both maps
        /// have to change together.
        /// </summary>
        private readonly IDictionary<TSecondaryKey, TPrimaryKey> _secondaryLockbox = null;

        protected abstract TSecondaryKey GetSecondaryKeyFromValue(TValue value);
        protected abstract bool TryLoadBySecondaryKey(TSecondaryKey skey, out TValue value);

        protected IDictionary<TSecondaryKey, TPrimaryKey> _SecondaryLockbox
        {
            get { return _secondaryLockbox; }
        }

        public DualKeyLockbox() : this(0) { }
        public DualKeyLockbox(int size) : this(size, null, null) { }
        public DualKeyLockbox(int size, IEqualityComparer<TPrimaryKey> pkComparer, IEqualityComparer<TSecondaryKey> skComparer)
            : base(size, pkComparer)
        {
            _secondaryLockbox = new Dictionary<TSecondaryKey, TPrimaryKey>(size, skComparer);
            _monitorLockbox = new Dictionary<int, object>(size);
        }

        /// <summary>
        /// The per-hash monitor table is kept; only the two key maps are emptied.
        /// </summary>
        public override void Clear()
        {
            lock (_SingleKeyLocker)
            {
                _PrimaryLockbox.Clear();
                _SecondaryLockbox.Clear();
            }
        }

        public override bool RemoveByPrimary(TPrimaryKey pkey)
        {
            TValue v;
            bool removed;
            lock (_SingleKeyLocker)
                if ((removed = _PrimaryLockbox.TryGetValue(pkey, out v)))
                {
                    _PrimaryLockbox.Remove(pkey);
                    // The secondary key is taken again from the stored value, so it has to be the
                    // same key that was used when the value was stored.
                    _SecondaryLockbox.Remove(GetSecondaryKeyFromValue(v));
                }
            return removed;
        }

        public virtual bool RemoveBySecondary(TSecondaryKey skey)
        {
            TPrimaryKey pk;
            bool removed;
            lock (_SingleKeyLocker)
                if ((removed = _SecondaryLockbox.TryGetValue(skey, out pk)))
                {
                    _PrimaryLockbox.Remove(pk);
                    _SecondaryLockbox.Remove(skey);
                }
            return removed;
        }

        protected override void SetValueForPrimary(TPrimaryKey pkey, TValue value)
        {
            // Base-class stores by primary key are routed here so that the secondary map is filled
            // as well.
            SetValueForSecondary(pkey, GetSecondaryKeyFromValue(value), value);
        }

        public virtual TValue GetValueBySecondary(TSecondaryKey skey)
        {
            TPrimaryKey pk; TValue v;
            // Fast path holding only the map lock; a hit does no load and takes no per-key
            // monitor.
            lock (_SingleKeyLocker)
                if (_SecondaryLockbox.TryGetValue(skey, out pk))
                    return _PrimaryLockbox[pk];

            //value isn't in lockbox
            lock (GetSecondaryKeyLock(skey.GetHashCode()))
            {
                // Checked again because another thread may have loaded the same key while this one
                // waited for the monitor.
                lock (_SingleKeyLocker)
                    if (_SecondaryLockbox.TryGetValue(skey, out pk))
                        return _PrimaryLockbox[pk];

                if (TryLoadBySecondaryKey(skey, out v))
                {
                    pk = GetPrimaryKeyFromValue(v);
                    SetValueForSecondary(pk, skey, v);
                }
                // When the load fails, v is whatever TryLoadBySecondaryKey left in it and nothing
                // is stored.
                return v;
            }
        }

        protected virtual void SetValueForSecondary(TPrimaryKey pkey, TSecondaryKey skey, TValue value)
        {
            lock (_SingleKeyLocker)
            {
                // Both writes sit under one lock so readers never see a secondary key without its
                // primary entry.
                _PrimaryLockbox[pkey] = value;
                _SecondaryLockbox[skey] = pkey;
            }
        }

        protected object GetSecondaryKeyLock(int hash) { return GetKeyLock(hash, _monitorLocker, _monitorLockbox); }

        public bool ContainsSecondaryKey(TSecondaryKey skey)
        {
            lock (_SingleKeyLocker) { return _SecondaryLockbox.ContainsKey(skey); }
        }

        /// <summary>
        /// Adds the item to the underlying lockbox
        /// </summary>
        public override void Add(TValue value)
        {
            SetValueForSecondary(GetPrimaryKeyFromValue(value), GetSecondaryKeyFromValue(value), value);
        }
    }
}
