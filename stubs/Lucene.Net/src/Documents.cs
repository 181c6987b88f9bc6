// Stands in for Lucene.Net 2.x Lucene.Net.Documents (Document, Field, DateTools), handing on to Lucene.Net 4.8.
extern alias LN48;
using System;
using System.Collections.Generic;
using N = LN48::Lucene.Net;

namespace Lucene.Net.Documents
{
	/// <summary>A set of fields; the document boost is given to its tokenized fields when it is indexed.</summary>
	public class Document
	{
		internal readonly N.Documents.Document Native;
		private float boost = 1.0f;

		public Document() : this(new N.Documents.Document()) { }

		internal Document(N.Documents.Document native)
		{
			Native = native;
		}

		public void Add(Field field)
		{
			if (field.Native.FieldType.IsTokenized && boost != 1.0f)
				field.Native.Boost = boost;
			Native.Add(field.Native);
		}

		public void SetBoost(float boost)
		{
			this.boost = boost;
			foreach (N.Index.IIndexableField f in Native.Fields)
			{
				N.Documents.Field field = f as N.Documents.Field;
				if (field != null && field.FieldType.IsTokenized)
					field.Boost = boost;
			}
		}

		public float GetBoost() { return boost; }

		/// <summary>The first field of that name, or null.</summary>
		public Field GetField(string name)
		{
			N.Index.IIndexableField f = Native.GetField(name);
			return f == null ? null : new Field(f);
		}

		public string Get(string name) { return Native.Get(name); }

		/// <summary>The stored values of every field of that name, or null when there is none.</summary>
		public string[] GetValues(string name)
		{
			string[] values = Native.GetValues(name);
			return values == null || values.Length == 0 ? null : values;
		}
	}

	/// <summary>A named value, stored and/or indexed (tokenized or as one term).</summary>
	public class Field
	{
		public enum Store { YES, NO }
		public enum Index { NO, TOKENIZED, UN_TOKENIZED }
		public enum TermVector { NO, YES }

		internal readonly N.Documents.Field Native;
		private readonly N.Index.IIndexableField read;

		public Field(string name, string value, Store store, Index index)
			: this(name, value, store, index, TermVector.NO) { }

		public Field(string name, string value, Store store, Index index, TermVector termVector)
		{
			if (store == Store.NO && index == Index.NO)
				throw new ArgumentException("it doesn't make sense to have a field that is neither indexed nor stored");
			N.Documents.FieldType type = new N.Documents.FieldType();
			type.IsStored = store == Store.YES;
			type.IsIndexed = index != Index.NO;
			type.IsTokenized = index == Index.TOKENIZED;
			type.OmitNorms = index == Index.UN_TOKENIZED;
			if (index == Index.UN_TOKENIZED)
				type.IndexOptions = N.Index.IndexOptions.DOCS_ONLY;
			type.StoreTermVectors = termVector == TermVector.YES && index != Index.NO;
			type.Freeze();
			Native = new N.Documents.Field(name, value, type);
			read = Native;
		}

		internal Field(N.Index.IIndexableField read)
		{
			this.read = read;
		}

		public string Name() { return read.Name; }

		public string StringValue() { return read.GetStringValue(); }
	}

	/// <summary>
	/// Dates as sortable strings (yyyyMMdd... cut to the resolution). The date is taken as it is given: no
	/// time-zone shift, so the day written is the day of the value.
	/// </summary>
	public class DateTools
	{
		public enum Resolution { YEAR, MONTH, DAY, HOUR, MINUTE, SECOND, MILLISECOND }

		public static string DateToString(DateTime date, Resolution resolution)
		{
			return N.Documents.DateTools.DateToString(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), TimeZoneInfo.Utc, (N.Documents.DateResolution)Enum.Parse(typeof(N.Documents.DateResolution), resolution.ToString()));
		}

		public static DateTime StringToDate(string dateString)
		{
			return DateTime.SpecifyKind(N.Documents.DateTools.StringToDate(dateString), DateTimeKind.Unspecified);
		}
	}
}
