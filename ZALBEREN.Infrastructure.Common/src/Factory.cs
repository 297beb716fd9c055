using System;
using System.Collections.Generic;
using ZALBEREN.Infrastructure.Common.Configuration;

namespace ZALBEREN.Infrastructure.Common.Factory
{
    /// <summary>
    /// Creates an instance by name.
    /// </summary>
    public interface IFactory
    {
        object Create(string name);
    }

    /// <summary>
    /// Asks each child factory in turn; the children are the types the configuration names
    /// under the key of the subclass's name (e.g. "DACFactory").
    /// </summary>
    public class CompositeFactory : IFactory
    {
        private readonly List<IFactory> _factories = new List<IFactory>();

        protected CompositeFactory()
        {
            foreach (Type type in FactoryConfiguration.GetFactoryTypes(GetType().Name))
            {
                _factories.Add((IFactory)Activator.CreateInstance(type));
            }
        }

        public object Create(string name)
        {
            foreach (IFactory factory in _factories)
            {
                object created = factory.Create(name);
                if (created != null)
                {
                    return created;
                }
            }
            return null;
        }
    }

    public static class ReflectionHelper
    {
        public static Type GetGenericArgumentType(Type type)
        {
            return type.GetGenericArguments()[0];
        }
    }
}
