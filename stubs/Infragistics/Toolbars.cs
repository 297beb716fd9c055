// Stand-in for the Infragistics toolbars manager: builds a MenuStrip/ToolStrip per toolbar in the
// form's top dock area from the tools registered by key, and raises ToolClick for them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum DockedPosition { Left, Right, Top, Bottom }
    public enum RuntimeCustomizationOptions { Default, None }
    public enum ToolDisplayStyle { Default, ImageOnlyOnToolbars }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolClickEventArgs : EventArgs
    {
        internal ToolClickEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; private set; }
    }

    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        internal readonly List<UltraToolbarsDockArea> DockAreas = new List<UltraToolbarsDockArea>();
        private ShortcutFilter _filter;

        public UltraToolbarsManager(IContainer container)
        {
            container?.Add(this);
        }

        public RootToolsCollection Tools { get; } = new RootToolsCollection();
        public UltraToolbarsCollection Toolbars { get; } = new UltraToolbarsCollection();
        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public ContainerControl DockWithinContainer { get; set; }
        public Type DockWithinContainerBaseType { get; set; }
        /// <summary>
        /// These settings are kept but nothing in this stub reads them, so menus, locking,
        /// customizing and the quick-customize button behave the same whatever their value, unlike
        /// Infragistics.
        /// </summary>
        public DefaultableBoolean AlwaysShowMenusExpanded { get; set; }
        public int DesignerFlags { get; set; }
        public bool LockToolbars { get; set; }
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
        public int ShowFullMenusDelay { get; set; }
        public bool ShowQuickCustomizeButton { get; set; }
        public bool UseLargeImagesOnToolbar { get; set; }
        public bool Office2007UICompatibility { get; set; }

        public event ToolClickEventHandler ToolClick;

        public void BeginInit()
        {
        }

        /// <summary>Shows the toolbars, first row at the top, in the top dock area.</summary>
        public void EndInit()
        {
            // Every toolbar goes into the top dock area here and DockedColumn is ignored, whereas
            // Infragistics docks each toolbar at its own position and column.
            Control host = DockAreas.Find(a => a.DockedPosition == DockedPosition.Top) ?? (Control)DockWithinContainer;
            if (host == null)
            {
                return;
            }
            List<UltraToolbar> toolbars = new List<UltraToolbar>(Toolbars.List);
            toolbars.Sort((a, b) => a.DockedRow.CompareTo(b.DockedRow));
            int height = 0;
            // Docked controls added last are placed first, so the rows are added bottom up.
            for (int i = toolbars.Count - 1; i >= 0; i--)
            {
                UltraToolbar toolbar = toolbars[i];
                ToolStrip strip = toolbar.IsMainMenuBar ? new MenuStrip() : new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
                strip.Dock = DockStyle.Top;
                strip.Text = toolbar.Text;
                foreach (ToolBase tool in toolbar.NonInheritedTools.List)
                {
                    strip.Items.Add(CreateItem(tool, false, toolbar.IsMainMenuBar));
                }
                host.Controls.Add(strip);
                height += strip.PreferredSize.Height;
                Form form = DockWithinContainer as Form;
                if (form != null && strip is MenuStrip)
                {
                    form.MainMenuStrip = (MenuStrip)strip;
                }
            }
            if (host is UltraToolbarsDockArea)
            {
                host.Height = height;
            }
            if (_filter == null && Tools.List.Exists(t => t.SharedProps.Shortcut != Shortcut.None))
            {
                _filter = new ShortcutFilter(this);
                Application.AddMessageFilter(_filter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_filter != null)
            {
                Application.RemoveMessageFilter(_filter);
                _filter = null;
            }
            base.Dispose(disposing);
        }

        internal void OnToolClick(ToolBase tool)
        {
            ToolClick?.Invoke(this, new ToolClickEventArgs(tool));
        }

        /// <summary>One shown instance of a tool; the root tool of the same key gives its settings.</summary>
        private ToolStripItem CreateItem(ToolBase instance, bool inMenu, bool onMenuBar)
        {
            ToolBase root = Tools[instance.Key] ?? instance;
            SharedProps props = root.SharedProps;
            Image small = props.AppearancesSmall.Appearance?.Image as Image;
            Image large = props.AppearancesLarge.Appearance?.Image as Image;
            Image image = inMenu || !UseLargeImagesOnToolbar ? small ?? large : large ?? small;
            ToolStripItem item;
            PopupMenuTool popup = root as PopupMenuTool;
            if (popup != null)
            {
                ToolStripDropDownItem drop = inMenu || onMenuBar ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
                foreach (ToolBase child in popup.Tools.List)
                {
                    drop.DropDownItems.Add(CreateItem(child, true, false));
                }
                item = drop;
            }
            else if (root is LabelTool)
            {
                item = new ToolStripLabel();
            }
            else
            {
                item = inMenu ? new ToolStripMenuItem { ShortcutKeyDisplayString = props.Shortcut == Shortcut.None ? null
                    : new KeysConverter().ConvertToString((Keys)props.Shortcut) } : (ToolStripItem)new ToolStripButton();
                item.Click += (s, e) => OnToolClick(root);
            }
            item.Text = props.Caption ?? root.Key;
            item.Image = onMenuBar ? null : image;
            if (!inMenu && !onMenuBar)
            {
                item.ToolTipText = item.Text.Replace("&", "");
                item.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text
                    : props.DisplayStyle == ToolDisplayStyle.ImageOnlyOnToolbars ? ToolStripItemDisplayStyle.Image
                    : ToolStripItemDisplayStyle.ImageAndText;
            }
            item.Enabled = props.Enabled;
            item.Visible = props.Visible;
            props.Items.Add(item);
            return item;
        }
    }

    /// <summary>Raises ToolClick for a key pressed in the manager's form that is an enabled tool's shortcut.</summary>
    internal sealed class ShortcutFilter : IMessageFilter
    {
        private readonly UltraToolbarsManager _manager;

        public ShortcutFilter(UltraToolbarsManager manager)
        {
            _manager = manager;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != 0x100 && m.Msg != 0x104)
            {
                return false;
            }
            Control target = Control.FromChildHandle(m.HWnd);
            if (target == null || target.FindForm() != _manager.DockWithinContainer)
            {
                return false;
            }
            Keys keys = (Keys)(int)m.WParam | Control.ModifierKeys;
            ToolBase tool = _manager.Tools.List.Find(t => t.SharedProps.Shortcut != Shortcut.None && (Keys)t.SharedProps.Shortcut == keys);
            if (tool == null || !tool.SharedProps.Enabled)
            {
                return false;
            }
            _manager.OnToolClick(tool);
            return true;
        }
    }

    public class ToolbarSettings
    {
        /// <summary>
        /// Nothing in this stub reads these settings, so hiding, customizing and row filling stay
        /// the same whatever their value, unlike Infragistics.
        /// </summary>
        public DefaultableBoolean AllowCustomize { get; set; }
        public DefaultableBoolean AllowHiding { get; set; }
        public DefaultableBoolean FillEntireRow { get; set; }
    }

    public class UltraToolbarsCollection
    {
        internal readonly List<UltraToolbar> List = new List<UltraToolbar>();

        public void AddRange(UltraToolbar[] toolbars)
        {
            List.AddRange(toolbars);
        }
    }

    public class ToolsCollection
    {
        internal readonly List<ToolBase> List = new List<ToolBase>();

        public void AddRange(ToolBase[] tools)
        {
            List.AddRange(tools);
        }
    }

    /// <summary>The manager's tools by key; every shown instance takes its settings from these.</summary>
    public class RootToolsCollection : ToolsCollection
    {
        public ToolBase this[string key] => List.Find(t => t.Key == key);
    }

    public class UltraToolbar
    {
        /// <summary>
        /// This stub drops the key, while the Infragistics toolbar keeps it as its Key.
        /// </summary>
        public UltraToolbar(string key)
        {
        }

        public ToolsCollection NonInheritedTools { get; } = new ToolsCollection();
        public ToolbarSettings Settings { get; } = new ToolbarSettings();
        public int DockedColumn { get; set; }
        public int DockedRow { get; set; }
        public bool IsMainMenuBar { get; set; }
        public string Text { get; set; }
    }

    public class ToolAppearances
    {
        public Appearance Appearance { get; set; }
    }

    /// <summary>Settings shared by every shown instance of a tool; Enabled and Visible act on all of them.</summary>
    public class SharedProps
    {
        internal readonly List<ToolStripItem> Items = new List<ToolStripItem>();
        private bool _enabled = true, _visible = true;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Items.ForEach(i => i.Enabled = value); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Items.ForEach(i => i.Visible = value); }
        }

        public string Caption { get; set; }
        public string CustomizerCaption { get; set; }
        public ToolAppearances AppearancesLarge { get; } = new ToolAppearances();
        public ToolAppearances AppearancesSmall { get; } = new ToolAppearances();
        public Shortcut Shortcut { get; set; }
        public ToolDisplayStyle DisplayStyle { get; set; }
    }

    public class ToolBase
    {
        public ToolBase(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
        public SharedProps SharedProps { get; } = new SharedProps();
        public SharedProps SharedPropsInternal => SharedProps;
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key)
        {
        }
    }

    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key)
        {
        }
    }

    public class PopupMenuTool : ToolBase
    {
        public PopupMenuTool(string key) : base(key)
        {
        }

        public ToolsCollection Tools { get; } = new ToolsCollection();
    }

    /// <summary>A side of the form where the manager's toolbars dock.</summary>
    public class UltraToolbarsDockArea : Control
    {
        private DockedPosition _position;
        private UltraToolbarsManager _manager;

        public DockedPosition DockedPosition
        {
            get { return _position; }
            set
            {
                _position = value;
                Dock = value == DockedPosition.Top ? DockStyle.Top : value == DockedPosition.Bottom ? DockStyle.Bottom
                    : value == DockedPosition.Left ? DockStyle.Left : DockStyle.Right;
            }
        }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return _manager; }
            set
            {
                _manager?.DockAreas.Remove(this);
                _manager = value;
                _manager?.DockAreas.Add(this);
            }
        }
    }
}
