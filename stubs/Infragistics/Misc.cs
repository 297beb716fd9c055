// Stand-in for the Infragistics Misc controls (panel, group box, button, label) and the
// grid-bag layout manager, on plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.Layout;

namespace Infragistics.Win.Misc
{
    /// <summary>A panel whose children live in its ClientArea.</summary>
    public class UltraPanel : Control
    {
        private UIElementBorderStyle _borderStyle;

        public UltraPanel()
        {
            Controls.Add(ClientArea);
        }

        public UltraPanelClientArea ClientArea { get; } = new UltraPanelClientArea { Dock = DockStyle.Fill };

        public bool AutoScroll
        {
            get { return ClientArea.AutoScroll; }
            set { ClientArea.AutoScroll = value; }
        }

        public UIElementBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                // Only Inset and Solid get a border in this stub, and every other border style
                // shows none, whereas the Infragistics panel draws each border style.
                ClientArea.BorderStyle = value == UIElementBorderStyle.Inset ? System.Windows.Forms.BorderStyle.Fixed3D
                    : value == UIElementBorderStyle.Solid ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.None;
            }
        }
    }

    public class UltraPanelClientArea : Panel
    {
    }

    public class UltraButton : Button
    {
    }

    public class UltraLabel : Label
    {
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Places the container's children on a grid by their constraint (column OriginX, row
    /// OriginY): each column as wide as its widest child, each row as high as its highest; again
    /// whenever the container lays out or a child changes size.
    /// </summary>
    public class UltraGridBagLayoutManager : Component, ISupportInitialize
    {
        private readonly Dictionary<Control, GridBagConstraint> _constraints = new Dictionary<Control, GridBagConstraint>();
        private Control _container;
        private bool _arranging;

        public UltraGridBagLayoutManager(IContainer container)
        {
            container?.Add(this);
        }

        public Margins Margins { get; } = new Margins();
        public bool ExpandToFitWidth { get; set; }

        public Control ContainerControl
        {
            get { return _container; }
            set
            {
                if (_container != null)
                {
                    _container.Layout -= Container_Layout;
                }
                _container = value;
                if (_container != null)
                {
                    _container.Layout += Container_Layout;
                }
            }
        }

        public void SetGridBagConstraint(Control control, GridBagConstraint constraint)
        {
            if (!_constraints.ContainsKey(control))
            {
                control.SizeChanged += (s, e) => Arrange();
            }
            _constraints[control] = constraint;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void Container_Layout(object sender, LayoutEventArgs e)
        {
            Arrange();
        }

        private void Arrange()
        {
            if (_container == null || _arranging)
            {
                return;
            }
            _arranging = true;
            List<int> widths = new List<int>(), heights = new List<int>();
            foreach (Control child in _container.Controls)
            {
                GridBagConstraint c;
                // Only the constraint's OriginX and OriginY count in this stub: spans, weights,
                // fill and insets are ignored, and only Margins.Left is applied. The Infragistics
                // grid-bag layout honours all of these.
                if (_constraints.TryGetValue(child, out c))
                {
                    Grow(widths, c.OriginX, child.Width);
                    Grow(heights, c.OriginY, child.Height);
                }
            }
            int total = Margins.Left;
            widths.ForEach(w => total += w);
            ScrollableControl scrollable = _container as ScrollableControl;
            System.Drawing.Point offset = scrollable != null ? scrollable.AutoScrollPosition : System.Drawing.Point.Empty;
            int extra = ExpandToFitWidth && widths.Count > 0 ? Math.Max(0, _container.ClientSize.Width - total) / widths.Count : 0;
            foreach (Control child in _container.Controls)
            {
                GridBagConstraint c;
                if (_constraints.TryGetValue(child, out c))
                {
                    int x = Margins.Left, y = 0;
                    for (int i = 0; i < c.OriginX; i++)
                    {
                        x += widths[i] + extra;
                    }
                    for (int i = 0; i < c.OriginY; i++)
                    {
                        y += heights[i];
                    }
                    child.Location = new System.Drawing.Point(x + offset.X, y + offset.Y);
                }
            }
            _arranging = false;
        }

        private static void Grow(List<int> sizes, int index, int size)
        {
            while (sizes.Count <= index)
            {
                sizes.Add(0);
            }
            sizes[index] = Math.Max(sizes[index], size);
        }
    }
}
