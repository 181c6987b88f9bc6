namespace CommunityServer.Components
{

	using System;
	using System.Collections;

	/// <summary>
    /// A read-only, forward-only iterator for navigating elements(TimeZoneInternational) of TimeZoneInternationalCollection list.
	/// </summary>
	/// <example>
    /// This sample shows how to use the generated IEnumerator-derived collection class TimeZoneInternationalCollection.
	/// <code>
	/// TimeZoneInternationalCollection rc = new TimeZoneInternationalCollection();
	/// rc.Add(new TimeZoneInternational(...));
	/// rc.Add(new TimeZoneInternational(...));
	/// TimeZoneInternationalEnumerator e = rc.GetEnumerator();
	/// while (e.MoveNext()) 
	/// {
    ///		TimeZoneInternational element = e.Current;
	/// }
	/// </code>
	/// </example>
	///
    public interface ITimeZoneInternationalEnumerator
	{
        /// <summary>
        /// Returns the iterator's current element.  When the iterator is
        /// advanced to the end of collection, a NULL Nullable&lt;TimeZoneInternational&gt; object
        /// is returned.
        /// </summary>
        TimeZoneInternational Current
		{
			// Read only after MoveNext has returned true. Reset moves back to the sentinel before
			// the first element, so MoveNext must succeed again before Current holds a valid
			// element. Keep enumerating until MoveNext returns false rather than testing Current.
			get;
		}

		/// <summary>
		/// Advances the iterator over the collection of TimeZoneInternational elements.
		/// </summary>
		bool MoveNext();

		/// <summary>
		/// Reset the iterator to the initial sentinel position.
		/// </summary>
		void Reset();
	}

    /// <summary>
    /// The generated read-only TimeZoneInternationalCollection class is an unmodifiable custom collection whose elements can be read or traversed
    /// but not modified.  The collection is specifically designed to avoid risk of runtime exceptions
    /// (such as ArrayIndexOutOfBoundsException, InvalidCastException, NullPointerException, etc.)
    /// </summary>
    /// <inheritdoc cref="TimeZoneInternational" select="summary"/>
    /// <example>
    /// The generated read-only TimeZoneInternationalCollection is an unmodifiable custom collection whose elements can be read or traversed
    /// but not modified.  The collection is specifically designed to avoid risk of runtime exceptions
    /// (such as ArrayIndexOutOfBoundsException, InvalidCastException, NullPointerException, etc.)
    /// <code>
    /// TimeZoneInternationalCollection rc = new TimeZoneInternationalCollection();
    /// rc.Add(new TimeZoneInternational(...));
    /// rc.Add(new TimeZoneInternational(...));
    /// TimeZoneInternationalEnumerator e = rc.GetEnumerator();
    /// while (e.MoveNext())
    /// {
    ///     TimeZoneInternational element = e.Current;
    /// }
    /// </code>
    /// </example>
	public interface ITimeZoneInternationalCollection
	{
        /// <summary>
        /// The size of the collection.
        /// </summary>
        int Count
        {
            // Valid indexes run from 0 to Count - 1, so an empty collection has none. CopyTo needs
            // Count free slots from arrayIndex: with Count 5 and arrayIndex 3, the destination
            // array needs a length of at least 8.
            get;
        }

		/// <summary>
		/// Determines if the collection is synchronized
		/// </summary>
		bool IsSynchronized
		{
			// When this is false, callers sharing the collection across threads must lock SyncRoot
			// themselves. Hold the lock for a whole enumeration, not just for each call, so the
			// elements read stay consistent.
			get;
		}

		/// <summary>
		/// Returns an object used to synchronize access to the collection 
		/// </summary>
		object SyncRoot
		{
			// Lock this object rather than the collection instance, so that every caller agrees on
			// a single lock.
			get;
		}

		/// <summary>
		/// Copies the collection to one-dimensional Array instance beginning at the specified index.
		/// </summary>
		/// <param name="array">the one-dimensional Array that is the destination of the elements copied from collection.  The Array must have zero-based indexing.</param>
		/// <param name="arrayIndex">the index in Array at which copying begins</param>
		/// <exception cref="ArgumentNullException">Thrown when array is a null reference</exception>
		/// <exception cref="ArgumentOutOfRangeException">index is less than zero</exception>
		/// <exception cref="ArgumentException">
		///		<para>array is multidimensional  -or-</para>
		///		<para>arrayIndex is equal to or greater than the length of array  -or-</para>
		///		<para>The number of elements in the source collection is greater than the available space from index to the end of the destination array.</para>
		///	</exception>
        void CopyTo(TimeZoneInternational[] array, int arrayIndex);

		/// <summary>
		/// Retrieves an enumerator to enumerate read-only elements of TimeZoneInternationalCollection collection.
		/// </summary>
		/// <returns>An iterator used to enumerate the TimeZoneInternationalCollection instance</returns>
        ITimeZoneInternationalEnumerator GetEnumerator();
	}

    /// <summary>
    /// List interface for the generated TimeZoneInternationalCollection collection
    /// </summary>
    public interface ITimeZoneInternationalList : ITimeZoneInternationalCollection
	{
        /// <summary>
        /// Determines if the collection is of a fixed size.
        /// </summary>
        bool IsFixedSize
        {
            // Add, Clear, Insert, Remove and RemoveAt are documented to throw
            // NotSupportedException in all cases, so the size cannot change through this
            // interface. Check this flag before trying to grow or shrink the list.
            get ;
        }

        /// <summary>
        /// Determines if the collection is read-only
        /// </summary>
        bool IsReadOnly
        {
            // Check this before using the indexer setter, since the collection is described as
            // unmodifiable.
            get ;
        }

		// Declare the indexer property
		TimeZoneInternational this[int index] 
		{ 
			// index is zero-based and must lie between 0 and Count - 1.
			get;
			// The setter is declared for list compatibility, but the collection is described as
			// unmodifiable. Expect assignment to be rejected when IsReadOnly is true.
			set;
		}

        /// <summary>
        ///	 Adds an object to the end of the TimeZoneInternationalCollection list
        /// </summary>
        /// <param name="value">The TimeZoneInternational object to be added to the end of the TimeZoneInternational list.</param>
        /// <returns>Index to the inserted item</returns>
        /// <exception cref="NotSupportedException">Thrown in all cases</exception>
        int Add(
            TimeZoneInternational value
            );

        /// <summary>
        /// Removes all elements from the TimeZoneInternationalCollection list.
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown in all cases</exception>
        void Clear(
            );

        /// <summary>
        /// Determines whether a TimeZoneInternational object is in the TimeZoneInternationalCollection list.
        /// </summary>
        /// <param name="value">The Object to locate in the TimeZoneInternationalCollection list.</param>
        /// <returns>
        ///		<para>true if value  is found in the TimeZoneInternationalCollection list;</para>
        ///		<para>false if value is not found in the TimeZoneInternationalCollection list</para>
        /// </returns>
        bool Contains(
           TimeZoneInternational value
           );

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a TimeZoneInternational object
        /// in the TimeZoneInternationalCollection list
        /// </summary>
        /// <param name="value">The TimeZoneInternational object to locate in the TimeZoneInternationalCollection list.</param>
        /// <returns>
        ///		<para>The zero-based index of the first occurrence of value in the TimeZoneInternationalCollection, if found;</para>
        ///		<para>otherwise, -1</para>
        /// </returns>
        int IndexOf(
           TimeZoneInternational value
           );

        /// <summary>
        /// Inserts a TimeZoneInternational object to the TimeZoneInternationalCollection list at the specified
        /// zero-based index.
        /// </summary>
        /// <param name="index">The zero-based index location where value should be inserted.</param>
        /// <param name="value">The TimeZoneInternational object to insert into the TimeZoneInternationalCollection list.</param>
        /// <exception cref="NotSupportedException">Thrown in all cases</exception>
        void Insert(
            int index,
            TimeZoneInternational value
            );

        /// <summary>
        /// Removes the first occurrence of a specific TimeZoneInternational object from the
        /// TimeZoneInternationalCollection list
        /// </summary>
        /// <param name="value">The TimeZoneInternational object to remove from the TimeZoneInternationalCollection list.</param>
        /// <exception cref="NotSupportedException">Thrown in all cases</exception>
        void Remove(
           TimeZoneInternational value
            );

        /// <summary>
        ///	Removes the TimeZoneInternational list item at the specified index
        /// </summary>
        /// <param name="index">The zero-based index of the TimeZoneInternational object to remove.</param>
        /// <exception cref="NotSupportedException">Thrown in all cases</exception>
        void RemoveAt(
            int index
            );
	}
}
