using System.Globalization;
using System.Resources;

namespace ZALBEREN.Globalization
{
    /// <summary>
    /// Message texts by key from the resource Messages, in the culture last applied.
    /// </summary>
    public class MessageFactory
    {
        private static readonly MessageFactory _instance = new MessageFactory();
        private ResourceManager _messages;
        private CultureInfo _culture;

        public static MessageFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Loads the message texts; throws when the resource is missing.
        /// </summary>
        public void InitializeResource()
        {
            ResourceManager messages = new ResourceManager("ZALBEREN.Globalization.Resources.Messages", typeof(MessageFactory).Assembly);
            messages.GetResourceSet(CultureInfo.InvariantCulture, true, false);
            _messages = messages;
        }

        /// <summary>
        /// Texts from now on come in this culture; the invariant culture stands for the Windows
        /// default. Keys the culture lacks fall back to English.
        /// </summary>
        public void ApplyCulture(CultureInfo culture)
        {
            _culture = culture.Name.Length == 0 ? CultureInfo.InstalledUICulture : culture;
        }

        /// <summary>
        /// The text for the key, or the key itself when no text has it.
        /// </summary>
        public static string GetString(string key)
        {
            return GetString(key, key);
        }

        public static string GetString(string key, string defaultValue)
        {
            if (_instance._messages == null)
            {
                _instance.InitializeResource();
            }
            return _instance._messages.GetString(key, _instance._culture) ?? defaultValue;
        }
    }
}
