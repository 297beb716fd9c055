using System;
using System.Collections.Generic;
using System.Configuration;

namespace ZALBEREN.Infrastructure.Common.Configuration
{
    /// <summary>
    /// Reads the child factories of a composite factory from the appSettings: the key is the
    /// factory's name, the value a ';'-separated list of assembly-qualified type names.
    /// </summary>
    public static class FactoryConfiguration
    {
        public static IEnumerable<Type> GetFactoryTypes(string factoryName)
        {
            string setting = ConfigurationManager.AppSettings[factoryName] ?? "";
            foreach (string typeName in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                yield return Type.GetType(typeName.Trim(), true);
            }
        }
    }
}
