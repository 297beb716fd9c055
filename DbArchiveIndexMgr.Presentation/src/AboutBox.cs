using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Shows the program's product name and version from its assembly.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            // Without an AssemblyProduct attribute, the assembly's simple name is shown instead.
            string productName = product != null ? product.Product : assembly.GetName().Name;

            Text = "About " + productName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // CenterParent takes effect only when the box is shown as a dialog with an owner.
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 100);

            Label text = new Label();
            text.SetBounds(12, 12, 316, 40);
            text.Text = productName + Environment.NewLine
                + "Version " + assembly.GetName().Version;

            Button ok = new Button();
            ok.Text = "OK";
            ok.SetBounds(253, 64, 75, 25);
            ok.DialogResult = DialogResult.OK;
            // The same button accepts and cancels, so both Enter and Esc close the box with
            // DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
            Controls.AddRange(new Control[] { text, ok });
        }
    }
}
