// Stand-in for the Tablet PC ink library (Microsoft.Ink): application data kept with ink and
// strokes (extended properties by Guid) and named stroke sets (custom strokes).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Ink
{
    public class ExtendedProperty
    {
        internal ExtendedProperty(Guid id, object data)
        {
            Id = id;
            Data = data;
        }

        public Guid Id { get; private set; }
        public object Data { get; set; }
    }

    public class ExtendedProperties : IEnumerable
    {
        private readonly List<ExtendedProperty> _properties = new List<ExtendedProperty>();

        public int Count
        {
            get { return _properties.Count; }
        }

        /// <summary>Throws ArgumentException when no property has this id.</summary>
        public ExtendedProperty this[Guid id]
        {
            get
            {
                ExtendedProperty property = Find(id);
                if (property == null)
                    throw new ArgumentException("No extended property " + id);
                return property;
            }
        }

        /// <summary>Adds the property, or gives an existing one of that id the new data.</summary>
        public ExtendedProperty Add(Guid id, object data)
        {
            ExtendedProperty property = Find(id);
            if (property == null)
            {
                property = new ExtendedProperty(id, data);
                _properties.Add(property);
            }
            else
            {
                property.Data = data;
            }
            return property;
        }

        public bool Contains(Guid id)
        {
            return Find(id) != null;
        }

        public bool DoesPropertyExist(Guid id)
        {
            return Contains(id);
        }

        public void Remove(Guid id)
        {
            _properties.Remove(this[id]);
        }

        public void Clear()
        {
            _properties.Clear();
        }

        private ExtendedProperty Find(Guid id)
        {
            foreach (ExtendedProperty property in _properties)
                if (property.Id == id)
                    return property;
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return _properties.ToArray().GetEnumerator();
        }
    }

    public class CustomStrokes : IEnumerable
    {
        private readonly Ink _ink;
        private readonly Dictionary<string, Strokes> _sets = new Dictionary<string, Strokes>();
        private readonly List<string> _names = new List<string>();

        internal CustomStrokes(Ink ink)
        {
            _ink = ink;
        }

        public int Count
        {
            get { return _names.Count; }
        }

        /// <summary>The stored set of that name; throws ArgumentException for an unknown name.</summary>
        public Strokes this[string name]
        {
            get
            {
                Strokes strokes;
                if (!_sets.TryGetValue(name, out strokes))
                    throw new ArgumentException("No custom strokes named " + name);
                return strokes;
            }
        }

        /// <summary>Stores a copy of the strokes under the name; for a name already used the strokes join its set.</summary>
        public void Add(string name, Strokes strokes)
        {
            Strokes set;
            if (!_sets.TryGetValue(name, out set))
            {
                set = new Strokes(_ink, null);
                _sets.Add(name, set);
                _names.Add(name);
            }
            set.Add(strokes);
        }

        public void Remove(string name)
        {
            if (_sets.Remove(name))
                _names.Remove(name);
        }

        public void Clear()
        {
            _sets.Clear();
            _names.Clear();
        }

        internal IEnumerable<string> Names
        {
            get { return _names.ToArray(); }
        }

        public IEnumerator GetEnumerator()
        {
            return _names.ToArray().GetEnumerator();
        }
    }
}
