using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// One named value of a field in a document row. Position records where the value sits in the
    /// row.
    /// </summary>
    public class FieldValue
    {
        private String _fieldName;
        private String _value;
        private Int32 _position;

        /*! \property FieldName
         *  \brief Setter and getter for the _fieldName.
         ****/
        public String FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /*! \property Value
         *  \brief Setter and getter for the _value.
         ****/
        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /*! \property Position
         *  \brief Setter and getter for the _position.
         ****/
        public Int32 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Both strings stay null until they are set.
        /// </summary>
        public FieldValue()
        {

        }

        /*! \overload Constructor
         ****/
        public FieldValue(String name, String value, Int32 position)
        {
            _fieldName = name;
            _value = value;
            _position = position;
        }
    }
}
