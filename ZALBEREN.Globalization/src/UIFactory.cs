using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace ZALBEREN.Globalization
{
    /// <summary>
    /// UI language of the program: the thread's UI culture and the texts of registered forms.
    /// A control's text comes from the resource UIText under the key "FormName.ControlName".
    /// </summary>
    public class UIFactory
    {
        private static readonly UIFactory _instance = new UIFactory();
        private readonly List<Form> _forms = new List<Form>();
        private ResourceManager _texts;

        public static UIFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Starts the UI thread in the language of the operating system.
        /// </summary>
        public static void SetLocalization()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
        }

        /// <summary>
        /// Loads the UI texts; throws when the resource is missing.
        /// </summary>
        public void InitializeResource()
        {
            ResourceManager texts = new ResourceManager("ZALBEREN.Globalization.Resources.UIText", typeof(UIFactory).Assembly);
            texts.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            _texts = texts;
        }

        /// <summary>
        /// Translates the form now and again on each ApplyCulture until it closes.
        /// </summary>
        public void AddForm(Form form)
        {
            if (_forms.Contains(form))
            {
                return;
            }
            _forms.Add(form);
            form.FormClosed += delegate { _forms.Remove(form); };
            ApplyTexts(form.Name, form.Controls);
        }

        /// <summary>
        /// Switches the UI thread to the culture (the invariant culture stands for the Windows
        /// default) and re-translates the registered forms.
        /// </summary>
        public void ApplyCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture.Name.Length == 0 ? CultureInfo.InstalledUICulture : culture;
            foreach (Form form in _forms.ToArray())
            {
                ApplyTexts(form.Name, form.Controls);
            }
        }

        private void ApplyTexts(string formName, Control.ControlCollection controls)
        {
            if (_texts == null)
            {
                InitializeResource();
            }
            foreach (Control control in controls)
            {
                string text = _texts.GetString(formName + "." + control.Name);
                if (text != null)
                {
                    control.Text = text;
                }
                ApplyTexts(formName, control.Controls);
            }
        }

        /// <summary>
        /// The server's text form of an edited cell: numbers without currency sign or group
        /// separators and with a point for decimals, times as HH:mm:ss. Other types and text that
        /// does not parse come back as they are.
        /// </summary>
        public static string GetCorrectValue(string fieldType, string text)
        {
            string value = (text ?? string.Empty).Trim();
            switch (fieldType)
            {
                case "integer":
                case "int32":
                case "int16":
                case "int8":
                case "byte":
                case "word":
                case "dword":
                case "floating_point":
                case "currency":
                    decimal number;
                    if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
                    {
                        return number.ToString(CultureInfo.InvariantCulture);
                    }
                    return value;
                case "time":
                    DateTime time;
                    if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out time))
                    {
                        return time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    return value;
                default:
                    return text;
            }
        }
    }
}
