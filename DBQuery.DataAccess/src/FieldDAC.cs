using System.Text;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using V1Common;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Field definitions of a type and field values of fetched rows.
    /// </summary>
    public class FieldDAC
    {
        /// <summary>
        /// Puts the field text (cut to bufferSize - 1 characters) in buffer; returns its length.
        /// </summary>
        public int GetStringField(int docTypeHandle, int fieldIndex, int searchBuffer, int rowIndex, StringBuilder buffer, int bufferSize)
        {
            string text = DBCSArchiveLib.DbCSGetStringField(docTypeHandle, fieldIndex, searchBuffer, rowIndex);
            if (text.Length > bufferSize - 1)
                text = text.Substring(0, bufferSize - 1);
            buffer.Length = 0;
            buffer.Append(text);
            return text.Length;
        }

        public int SetFieldInSearchBuffer(int docTypeHandle, string fieldName, int rowBuffer, int rowNum, string fieldValue)
        {
            return DBCSArchiveLib.SetFieldInSearchBuffer(docTypeHandle, fieldName, rowBuffer, rowNum, fieldValue);
        }

        /// <summary>
        /// Sets a field of the first row of a buffer.
        /// </summary>
        public int SetFieldValueFromString(int docTypeHandle, string fieldName, int rowBuffer, string fieldValue)
        {
            return DBCSArchiveLib.SetFieldInSearchBuffer(docTypeHandle, fieldName, rowBuffer, 0, fieldValue);
        }

        /// <summary>
        /// The fields of the type at position, the pseudo-fields BLOB and FTS included; empty when
        /// the type cannot be opened.
        /// </summary>
        public Fields GetDocumentTypeFields(int server, int position)
        {
            Fields fields = new Fields();
            int hDocumentType = DBCSArchiveLib.GetDocumentType(server, position);
            for (int i = 0; i < DBCSArchiveLib.GetNumFields(hDocumentType); i++)
            {
                int flags = DBCSArchiveLib.GetFieldFlags(hDocumentType, i);
                Field field = new Field();
                field.FieldNum = i;
                field.FieldName = DBCSArchiveLib.GetFieldName(hDocumentType, i);
                field.FieldDisplayName = DBCSArchiveLib.GetFieldDisplayName(hDocumentType, i);
                field.FieldType = DBCSArchiveLib.GetFieldType(hDocumentType, i);
                field.FieldMaxLen = DBCSArchiveLib.GetFieldMaxLen(hDocumentType, i);
                field.IsSystem = (flags & ConstantData.FF_SYSTEM) != 0;
                field.IsHidden = (flags & ConstantData.FF_HIDDEN) != 0;
                fields.Add(field);
            }
            DBCSArchiveLib.ReleaseDocumentTypeHandle(hDocumentType);
            return fields;
        }
    }
}
