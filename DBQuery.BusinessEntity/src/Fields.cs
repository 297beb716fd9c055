using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// A list of fields that can also be looked up by field name.
    /// </summary>
    public class Fields : List<Field>
    {
        public Fields()
        { 
        
        }

        /*! \property this    
         *  \brief Find a field by name.
         *  \return A field object.
         ****/
        public Field this[string name]
        {
            get
            {
                Field field = null;

                foreach (Field temp in this)
                {
                    // The match is case-sensitive. This throws if a field reached before the match
                    // has a null FieldName.
                    if (temp.FieldName.Equals(name))
                    {
                        field = temp;
                        break;
                    }
                }

                return field;
            }
        }

        /*! \brief Gets a list of this as is.
         *  \return A List<Field> object.
         ****/
        public List<Field> FieldList
        {
            get { return this; }
        }
    }
}
