// Stand-in for the DbArchive client library's search request buffer and the server's evaluation
// of it. Buffer layout: int32 operation count, int32 bytes used, then per operation: byte kind
// (1 text, 2 integer, 3 float), int32 field index, int32 SearchOperations code, and the operand
// (int16 length + UTF-8 text, int32, or double).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace V1Common
{
    internal class SearchOperation
    {
        public int Field;
        public int Code;
        public string Text;
    }

    internal static class SearchRequest
    {
        public const int SO_EQ = 0, SO_NE = 1, SO_LT = 2, SO_LE = 3, SO_GT = 4, SO_GE = 5, SO_BEGINS = 6,
            SO_NOT_BEGINS = 7, SO_CONTAINS = 8, SO_NOT_CONTAINS = 9, SO_INRANGE = 10, SO_NOT_INRANGE = 11;
        private const int Header = 8;
        private static readonly DateTime DayZero = new DateTime(1900, 1, 1);

        public static void Init(byte[] buffer)
        {
            Array.Clear(buffer, 0, buffer.Length);
            BitConverter.GetBytes(Header).CopyTo(buffer, 4);
        }

        /// <summary>
        /// Appends one operation; false when the buffer is full or not initialised.
        /// </summary>
        public static bool Add(byte[] buffer, byte kind, int field, int code, byte[] operand)
        {
            int used = BitConverter.ToInt32(buffer, 4);
            if (used < Header || used + 9 + operand.Length > buffer.Length)
                return false;
            buffer[used] = kind;
            BitConverter.GetBytes(field).CopyTo(buffer, used + 1);
            BitConverter.GetBytes(code).CopyTo(buffer, used + 5);
            operand.CopyTo(buffer, used + 9);
            BitConverter.GetBytes(BitConverter.ToInt32(buffer, 0) + 1).CopyTo(buffer, 0);
            BitConverter.GetBytes(used + 9 + operand.Length).CopyTo(buffer, 4);
            return true;
        }

        public static byte[] TextOperand(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            return BitConverter.GetBytes((short)bytes.Length).Concat(bytes).ToArray();
        }

        /// <summary>
        /// The operations of a buffer, each operand as text in the stored form of its field.
        /// </summary>
        public static List<SearchOperation> Read(byte[] buffer, ArchiveType type)
        {
            List<SearchOperation> operations = new List<SearchOperation>();
            int count = buffer == null || buffer.Length < Header ? 0 : BitConverter.ToInt32(buffer, 0);
            int at = Header;
            for (int i = 0; i < count; i++)
            {
                SearchOperation op = new SearchOperation { Field = BitConverter.ToInt32(buffer, at + 1), Code = BitConverter.ToInt32(buffer, at + 5) };
                int fieldType = op.Field >= 0 && op.Field < type.Fields.Count ? type.Fields[op.Field].Type : Archive.FT_STRING;
                switch (buffer[at])
                {
                    case 1:
                        int length = BitConverter.ToInt16(buffer, at + 9);
                        op.Text = Encoding.UTF8.GetString(buffer, at + 11, length);
                        at += 11 + length;
                        break;
                    case 2:
                        op.Text = NumberText(fieldType, BitConverter.ToInt32(buffer, at + 9));
                        at += 13;
                        break;
                    default:
                        op.Text = NumberText(fieldType, BitConverter.ToDouble(buffer, at + 9));
                        at += 17;
                        break;
                }
                operations.Add(op);
            }
            return operations;
        }

        public static int DirectDate(DateTime date)
        {
            return (date.Date - DayZero).Days + 1;
        }

        public static int DirectTime(DateTime date)
        {
            return (int)date.TimeOfDay.TotalSeconds;
        }

        /// <summary>
        /// Dates and times travel as day and second numbers; they are turned back into text here.
        /// </summary>
        private static string NumberText(int fieldType, double number)
        {
            if (fieldType == Archive.FT_DATE)
                return DayZero.AddDays(number - 1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            if (fieldType == Archive.FT_TIME)
                return TimeSpan.FromSeconds(number).ToString(@"hh\:mm\:ss");
            return number.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the entry meets every operation.
        /// </summary>
        public static bool Matches(Archive archive, ArchiveType type, ArchiveEntry entry, List<SearchOperation> operations)
        {
            foreach (SearchOperation op in operations)
            {
                if (op.Field < 0 || op.Field >= type.Fields.Count)
                    return false;
                ArchiveField field = type.Fields[op.Field];
                bool ok;
                if (field.Name == "FTS")
                    ok = FullTextMatch(archive.FullText(entry), op.Text) != (op.Code == SO_NE || op.Code == SO_NOT_CONTAINS || op.Code == SO_NOT_BEGINS);
                else
                    ok = Test(field.Type, field.Name == "BLOB" ? entry.Blob.ToString() : entry[field.Name], op.Code, op.Text);
                if (!ok)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Every word of the query occurs in the text, case ignored.
        /// </summary>
        public static bool FullTextMatch(string text, string query)
        {
            string[] words = (query ?? "").Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 && words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool Test(int fieldType, string value, int code, string operand)
        {
            switch (code)
            {
                case SO_BEGINS:
                    return value.StartsWith(operand, StringComparison.OrdinalIgnoreCase);
                case SO_NOT_BEGINS:
                    return !value.StartsWith(operand, StringComparison.OrdinalIgnoreCase);
                case SO_CONTAINS:
                    return value.IndexOf(operand, StringComparison.OrdinalIgnoreCase) >= 0;
                case SO_NOT_CONTAINS:
                    return value.IndexOf(operand, StringComparison.OrdinalIgnoreCase) < 0;
                case SO_INRANGE:
                case SO_NOT_INRANGE:
                    // "low,high"; a single operand is a range of one value.
                    string[] bounds = operand.Split(',');
                    int? low = Compare(fieldType, value, bounds[0].Trim());
                    int? high = Compare(fieldType, value, bounds[bounds.Length - 1].Trim());
                    bool inside = low >= 0 && high <= 0;
                    return code == SO_INRANGE ? inside : !inside;
            }
            int? c = Compare(fieldType, value, operand);
            switch (code)
            {
                case SO_EQ: return c == 0;
                case SO_NE: return c != 0;
                case SO_LT: return c < 0;
                case SO_LE: return c <= 0;
                case SO_GT: return c > 0;
                case SO_GE: return c >= 0;
            }
            return false;
        }

        /// <summary>
        /// Compares a stored value with an operand by the field's type; null when either is not
        /// of that type.
        /// </summary>
        private static int? Compare(int fieldType, string value, string operand)
        {
            if (Archive.IsNumberType(fieldType))
            {
                double a, b;
                if (!Archive.TryNumber(value, out a) || !Archive.TryNumber(operand, out b))
                    return null;
                return a.CompareTo(b);
            }
            if (fieldType == Archive.FT_DATE)
            {
                DateTime a, b;
                if (!Archive.TryDate(value, out a) || !Archive.TryDate(operand, out b))
                    return null;
                return a.Date.CompareTo(b.Date);
            }
            if (fieldType == Archive.FT_TIME)
            {
                TimeSpan a, b;
                if (!TimeSpan.TryParse(value, out a) || !TimeSpan.TryParse(operand, out b))
                    return null;
                return a.CompareTo(b);
            }
            return string.Compare(value, operand, StringComparison.OrdinalIgnoreCase);
        }
    }
}
