/*
 * Shows modal OK or Yes/No message boxes with error, warning, information or question icons; the
 * overloads without a caption use the program's product name.
 */
using System.Windows.Forms;

namespace ZALBEREN.Infrastructure.Common.MessageBoxEx
{
    /// <summary>
    /// Message boxes captioned with the application's name.
    /// </summary>
    public static class MessageBoxEx
    {
        /// <summary>
        /// Read on every call, so any box shown without its own caption carries the current
        /// Application.ProductName.
        /// </summary>
        private static string Caption
        {
            get { return Application.ProductName; }
        }

        public static void ShowErrorMessage(string message)
        {
            ShowErrorMessage(message, Caption);
        }

        public static void ShowErrorMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Warnings have no caption overload, so they always carry the product name.
        /// </summary>
        public static void ShowWarningMessage(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowInformationMessage(string message)
        {
            ShowInformationMessage(message, Caption);
        }

        public static void ShowInformationMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The Yes/No button set has no Cancel button, so the result is Yes or No.
        /// </summary>
        public static DialogResult ShowYesNoConfirmation(string message)
        {
            return MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
