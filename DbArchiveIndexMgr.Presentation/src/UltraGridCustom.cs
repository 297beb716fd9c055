using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Infragistics.Win.UltraWinGrid;

namespace ZALBEREN.CustomControls
{
    /// <summary>
    /// A grid that keeps the column layout of band 0 (order, width, hidden) in an XML file.
    /// </summary>
    public class UltraGridCustom : UltraGrid
    {
        public UltraGridCustom(IContainer container)
        {
            container?.Add(this);
        }

        /// <summary>
        /// Layout file name; a relative name is kept in the user's local application data folder.
        /// </summary>
        public string LayoutFile { get; set; }

        private string LayoutPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "DbArchiveIndexManager", LayoutFile);
            }
        }

        /// <summary>
        /// Restores the saved columns; nothing happens when there is no layout file yet.
        /// </summary>
        public void LoadLayout()
        {
            if (string.IsNullOrEmpty(LayoutFile) || !File.Exists(LayoutPath))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.Load(LayoutPath);
            ColumnsCollection columns = DisplayLayout.Bands[0].Columns;
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Column"))
            {
                string key = element.GetAttribute("Key");
                UltraGridColumn column = columns.Exists(key) ? columns[key] : columns.Add(key, element.GetAttribute("Caption"));
                column.Hidden = XmlConvert.ToBoolean(element.GetAttribute("Hidden"));
                column.Width = XmlConvert.ToInt32(element.GetAttribute("Width"));
                column.Header.VisiblePosition = XmlConvert.ToInt32(element.GetAttribute("Position"));
            }
        }

        /// <summary>
        /// Writes the columns in their shown order.
        /// </summary>
        public void SaveLayout()
        {
            if (string.IsNullOrEmpty(LayoutFile))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LayoutPath));
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("Layout");
            document.AppendChild(root);
            foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
            {
                XmlElement element = document.CreateElement("Column");
                element.SetAttribute("Key", column.Key);
                element.SetAttribute("Caption", column.Header.Caption);
                element.SetAttribute("Position", XmlConvert.ToString(column.Header.VisiblePosition));
                element.SetAttribute("Width", XmlConvert.ToString(column.Width));
                element.SetAttribute("Hidden", XmlConvert.ToString(column.Hidden));
                root.AppendChild(element);
            }
            document.Save(LayoutPath);
        }
    }
}
