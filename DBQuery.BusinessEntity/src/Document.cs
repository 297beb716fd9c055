using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// One found document row: its blob handle and its field values.
    /// </summary>
    public class Document : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _hBlob;
        private List<FieldValue> _fieldValues;

        public Document()
        {
            _fieldValues = new List<FieldValue>();
        }

        /*! \property HBlob
         *  \brief Setter and getter for the _hBlob. BLOB handle (Int32)
         ****/
        public Int32 HBlob
        {
            get { return _hBlob; }
            set { _hBlob = value; }
        }

        /*! \property FieldValues
         *  \brief Setter and getter for the _fieldValues.
         ****/
        public List<FieldValue> FieldValues
        {
            get { return _fieldValues; }
            set { _fieldValues = value; }
        }

        /*! \brief Find a document by field number
         *  \return The value of the matched field
         ****/
        public String GetFieldData(
            Int32 sourceFieldNo)
        {
            String retVal = String.Empty;

            foreach (FieldValue field in _fieldValues)
            {
                if (sourceFieldNo.Equals(field.Position))
                {
                    retVal = field.Value;
                    break;
                }
            }

            return retVal;
        }

        /*! \brief Find a field by name
         *  \return The matched field index
         ****/
        public Int32 FindIndexByName(String name)
        {
            Int32 index = 0;

            foreach (FieldValue temp in this.FieldValues)
            {
                // Throws NullReferenceException if an entry has a null FieldName before a match is
                // found.
                if (temp.FieldName.Equals(name))
                    break;
                index++;
            }

            return index;
        }


        
    }
}
