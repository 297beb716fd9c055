using System;
using System.Windows.Forms;

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Base of the program's forms: restores the form's saved state when it loads and saves it
    /// when it closes.
    /// </summary>
    public class BaseForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            LoadFormState();
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SaveFormState();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Stores the form's position, size and state; a form that keeps them overrides this.
        /// </summary>
        protected virtual void SaveFormState()
        {
        }

        /// <summary>
        /// Restores what SaveFormState stored.
        /// </summary>
        protected virtual void LoadFormState()
        {
        }
    }
}
