// Stand-in for the Infragistics UltraDataSource: an in-memory table (columns by key, rows with
// cell values and a Tag) that tells the grid bound to it when rows or columns change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinDataSource
{
    public class UltraDataSource : Component, ISupportInitialize
    {
        public UltraDataSource(IContainer container)
        {
            container?.Add(this);
            Band = new UltraDataBand(this);
            Rows = new UltraDataRowsCollection(this);
        }

        public UltraDataBand Band { get; private set; }
        public UltraDataRowsCollection Rows { get; private set; }

        /// <summary>Counts changes so a bound grid can tell whether it must re-read.</summary>
        internal int Version { get; private set; }
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            Version++;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class UltraDataBand
    {
        internal UltraDataBand(UltraDataSource source)
        {
            Columns = new UltraDataColumnsCollection(source);
        }

        public UltraDataColumnsCollection Columns { get; private set; }
    }

    public class UltraDataColumn
    {
        public UltraDataColumn(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
        public Type DataType { get; set; } = typeof(string);
    }

    public class UltraDataColumnsCollection : IEnumerable
    {
        private readonly UltraDataSource _source;
        private readonly List<UltraDataColumn> _columns = new List<UltraDataColumn>();

        internal UltraDataColumnsCollection(UltraDataSource source)
        {
            _source = source;
        }

        public int Count => _columns.Count;

        /// <summary>
        /// A key with no column gives null in this stub, unlike Infragistics, which throws for an
        /// unknown key; Exists depends on that null.
        /// </summary>
        public UltraDataColumn this[string key] => _columns.Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));

        public bool Exists(string key)
        {
            return this[key] != null;
        }

        public UltraDataColumn Add(string key)
        {
            // A key already in the collection is added again here without any check, unlike
            // Infragistics, which refuses a duplicate key.
            UltraDataColumn column = new UltraDataColumn(key);
            _columns.Add(column);
            _source.OnChanged();
            return column;
        }

        public void AddRange(object[] columns)
        {
            foreach (UltraDataColumn column in columns)
            {
                _columns.Add(column);
            }
            _source.OnChanged();
        }

        public void Clear()
        {
            _columns.Clear();
            _source.OnChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return _columns.GetEnumerator();
        }
    }

    public class UltraDataRowsCollection : IEnumerable
    {
        private readonly UltraDataSource _source;
        private readonly List<UltraDataRow> _rows = new List<UltraDataRow>();

        internal UltraDataRowsCollection(UltraDataSource source)
        {
            _source = source;
        }

        internal int Count => _rows.Count;

        public UltraDataRow Add()
        {
            UltraDataRow row = new UltraDataRow(_source);
            _rows.Add(row);
            _source.OnChanged();
            return row;
        }

        public void Clear()
        {
            _rows.Clear();
            _source.OnChanged();
        }

        /// <summary>Adds empty rows or drops rows from the end until there are count rows.</summary>
        public void SetCount(int count)
        {
            if (count < _rows.Count)
            {
                _rows.RemoveRange(count, _rows.Count - count);
            }
            while (_rows.Count < count)
            {
                _rows.Add(new UltraDataRow(_source));
            }
            _source.OnChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }
    }

    public class UltraDataRow
    {
        private readonly UltraDataSource _source;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal UltraDataRow(UltraDataSource source)
        {
            _source = source;
        }

        public object Tag { get; set; }
        public UltraDataBand Band => _source.Band;

        public void SetCellValue(string key, object value)
        {
            _values[key] = value;
            // Any cell write bumps the version of the whole source. A bound grid then re-reads
            // every row and raises InitializeLayout again, unless the write came through the
            // grid's own field setter, which resyncs the version. Infragistics refreshes only the
            // changed row instead.
            _source.OnChanged();
        }

        internal object GetCellValue(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
    }
}
