// Stand-in for the DbArchive document archive server: the archive it keeps, read from and
// written back to a data folder (archive.xml for users, types, fields and blobs, <TYPE>.xml for
// the entries of each type, blobs/ for the blob files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace V1Common
{
    internal class ArchiveField
    {
        public string Name;
        public string Display;
        public int Type;
        public int MaxLen;
        public int Flags;
    }

    internal class ArchiveEntry
    {
        public Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public int Blob;
        public bool Deleted;

        public string this[string field]
        {
            get { string v; return Values.TryGetValue(field, out v) ? v : ""; }
        }
    }

    internal class ArchiveType
    {
        public string Name;
        public string Display;
        public int Flags;
        /// <summary>
        /// The declared fields followed by the pseudo-fields BLOB and FTS, as clients see them.
        /// </summary>
        public List<ArchiveField> Fields = new List<ArchiveField>();
        public List<ArchiveEntry> Entries = new List<ArchiveEntry>();

        public int FieldIndex(string name)
        {
            return Fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    internal class ArchiveUser
    {
        public string Sid;
        public string Name;
        public string Password;
        public int Level;
        public Dictionary<string, int> Rights = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    }

    internal class ArchiveBlob
    {
        public int Id;
        public int Type;
        public string File;
        public List<int> Entries = new List<int>();
    }

    internal class MimeType
    {
        public int Code;
        public string Name;
        public string Extension;
    }

    internal class Archive
    {
        public const int FT_BLOB = 12, FT_STRING = 9, FT_DATE = 10, FT_TIME = 11;
        public const int FF_SYSTEM = 1, FF_HIDDEN = 2, FF_REQUIRED = 4;

        /// <summary>
        /// The DP_* permission bits by name, bit 1 first.
        /// </summary>
        public static readonly string[] RightNames =
        {
            "VIEW_DOCUMENT", "ADD_DOCUMENT_ENTRY", "FILL_BLANK_TAGS", "MODIFY_ENTRY", "DELETE_ENTRY",
            "TEMP_ANNOTATE", "ANNOTATE_GROUP_1", "ANNOTATE_GROUP_2", "ANNOTATE_GROUP_3", "BURN_ANNOTATION",
            "MODIFY_ANNOTATION", "DELETE_ANNOTATION", "EXPORT_IMAGE_DATA", "EXPORT_TAG_DATA"
        };

        public static readonly CultureInfo DateCulture = new CultureInfo("en-GB");

        public string Folder;
        public int Version;
        public int MaxUsers;
        public List<ArchiveUser> Users = new List<ArchiveUser>();
        public List<ArchiveType> Types = new List<ArchiveType>();
        public Dictionary<int, ArchiveBlob> Blobs = new Dictionary<int, ArchiveBlob>();
        public List<MimeType> Mime = new List<MimeType>();

        public static Archive Load(string folder)
        {
            XElement root = XElement.Load(Path.Combine(folder, "archive.xml"));
            Archive archive = new Archive();
            archive.Folder = folder;
            archive.Version = (int?)root.Attribute("version") ?? 0;
            archive.MaxUsers = (int?)root.Attribute("maxUsers") ?? int.MaxValue;
            foreach (XElement u in root.Elements("User"))
            {
                ArchiveUser user = new ArchiveUser { Sid = (string)u.Attribute("sid"), Name = (string)u.Attribute("name"), Password = (string)u.Attribute("password") ?? "", Level = (int?)u.Attribute("level") ?? 1 };
                foreach (XElement r in u.Elements("Rights"))
                {
                    int bits = 0;
                    foreach (string word in r.Value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        bits |= 1 << Array.IndexOf(RightNames, word.ToUpperInvariant());
                    user.Rights[(string)r.Attribute("type")] = bits;
                }
                archive.Users.Add(user);
            }
            foreach (XElement t in root.Elements("Type"))
            {
                ArchiveType type = new ArchiveType { Name = (string)t.Attribute("name"), Display = (string)t.Attribute("display") ?? (string)t.Attribute("name"), Flags = (int?)t.Attribute("flags") ?? 0 };
                foreach (XElement f in t.Elements("Field"))
                {
                    type.Fields.Add(new ArchiveField { Name = (string)f.Attribute("name"), Display = (string)f.Attribute("display") ?? (string)f.Attribute("name"), Type = (int)f.Attribute("type"), MaxLen = (int?)f.Attribute("maxLen") ?? 0, Flags = (int?)f.Attribute("flags") ?? 0 });
                }
                type.Fields.Add(new ArchiveField { Name = "BLOB", Display = "BLOB", Type = FT_BLOB, MaxLen = 10, Flags = FF_SYSTEM | FF_HIDDEN });
                type.Fields.Add(new ArchiveField { Name = "FTS", Display = "Full text", Type = FT_STRING, MaxLen = 255, Flags = FF_SYSTEM });
                string file = Path.Combine(folder, type.Name + ".xml");
                if (File.Exists(file))
                {
                    foreach (XElement e in XElement.Load(file).Elements("Entry"))
                    {
                        ArchiveEntry entry = new ArchiveEntry { Blob = (int?)e.Attribute("blob") ?? 0, Deleted = (bool?)e.Attribute("deleted") ?? false };
                        foreach (XElement v in e.Elements())
                            entry.Values[v.Name.LocalName] = v.Value;
                        type.Entries.Add(entry);
                    }
                }
                archive.Types.Add(type);
            }
            foreach (XElement b in root.Elements("Blob"))
            {
                ArchiveBlob blob = new ArchiveBlob { Id = (int)b.Attribute("id"), Type = (int)b.Attribute("type"), File = (string)b.Attribute("file") ?? "" };
                blob.Entries.AddRange(((string)b.Attribute("entries") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
                archive.Blobs[blob.Id] = blob;
            }
            foreach (XElement m in root.Elements("Mime"))
                archive.Mime.Add(new MimeType { Code = (int)m.Attribute("code"), Name = (string)m.Attribute("name"), Extension = (string)m.Attribute("ext") });
            return archive;
        }

        /// <summary>
        /// Writes the entries of the type back to its file.
        /// </summary>
        public void SaveEntries(ArchiveType type)
        {
            XElement root = new XElement("Entries");
            foreach (ArchiveEntry entry in type.Entries)
            {
                XElement e = new XElement("Entry");
                if (entry.Blob != 0)
                    e.SetAttributeValue("blob", entry.Blob);
                if (entry.Deleted)
                    e.SetAttributeValue("deleted", "true");
                foreach (ArchiveField field in type.Fields.Where(f => f.Name != "BLOB" && f.Name != "FTS"))
                    e.Add(new XElement(field.Name, entry[field.Name]));
                root.Add(e);
            }
            root.Save(Path.Combine(Folder, type.Name + ".xml"));
        }

        public ArchiveType FindType(string name)
        {
            return Types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public string BlobPath(ArchiveBlob blob)
        {
            return Path.Combine(Folder, "blobs", blob.File);
        }

        /// <summary>
        /// The text a full-text search looks in: the field values and a text blob's content.
        /// </summary>
        public string FullText(ArchiveEntry entry)
        {
            string text = string.Join(" ", entry.Values.Values);
            ArchiveBlob blob;
            if (Blobs.TryGetValue(entry.Blob, out blob) && (blob.Type == 3 || blob.Type >= 1000) && File.Exists(BlobPath(blob)))
                text += " " + File.ReadAllText(BlobPath(blob));
            return text;
        }

        public static bool TryDate(string text, out DateTime date)
        {
            return DateTime.TryParse(text, DateCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
        }

        public static bool TryNumber(string text, out double number)
        {
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number)
                || double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number);
        }

        public static bool IsNumberType(int type)
        {
            return (type >= 1 && type <= 8) || type == FT_BLOB || type == 13;
        }

        /// <summary>
        /// "" when the value suits the field, else the reason it does not.
        /// </summary>
        public static string Check(ArchiveField field, string value)
        {
            DateTime date;
            double number;
            value = value ?? "";
            if (value.Length == 0)
                return (field.Flags & FF_REQUIRED) != 0 ? "a value is required" : "";
            if (field.MaxLen > 0 && value.Length > field.MaxLen)
                return string.Format("the value is longer than {0} characters", field.MaxLen);
            if (IsNumberType(field.Type) && !TryNumber(value, out number))
                return "the value is not a number";
            if (field.Type >= 1 && field.Type <= 7 && (!TryNumber(value, out number) || number != Math.Floor(number)))
                return "the value is not a whole number";
            if (field.Type == FT_DATE && !TryDate(value, out date))
                return "the value is not a date";
            if (field.Type == FT_TIME && !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
                return "the value is not a time";
            return "";
        }

        /// <summary>
        /// The stored form of a valid value: dates as day/month/year.
        /// </summary>
        public static string Normalise(ArchiveField field, string value)
        {
            DateTime date;
            if (field.Type == FT_DATE && !string.IsNullOrEmpty(value) && TryDate(value, out date))
                return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            return value ?? "";
        }
    }
}
