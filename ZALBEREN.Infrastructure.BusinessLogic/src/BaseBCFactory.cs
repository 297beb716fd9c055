/*
 * Finds the concrete public business component classes in the assembly of the runtime factory type
 * by reflection, keys each by the simple name of its entity type, and then lets subclasses add
 * further entries. Create looks a name up in that map and builds a fresh instance on every call,
 * returning null for unknown names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZALBEREN.Infrastructure.Common.Factory;
using ZALBEREN.Infrastructure.BusinessEntities;

namespace ZALBEREN.Infrastructure.BusinessLogic
{
    /// <summary>
    /// Factory of business components that extend RootEntityBC. Can be extended with InitializeManualBC()
    /// </summary>
    public class BaseBCFactory : IBCFactory
    {
        IDictionary<string, System.Type> _mapping = new Dictionary<string, System.Type>();

        /// <summary>
        /// Open definition RootEntityBC&lt;&gt;, taken from a closed form so it can be compared
        /// with base type definitions found during the scan.
        /// </summary>
        static readonly System.Type rootEntityBCTypeDef = typeof(RootEntityBC<BaseEntity>).GetGenericTypeDefinition();

        public BaseBCFactory() 
        {
            // Runs before InitializeManualBC so manual entries see the scanned ones; adding an
            // existing key there throws.
            InitializeBCMap();
            InitializeManualBC(_mapping);
        }

        #region IBCFactory Members

        public object CreateBC(string entityName)
        {
            return Create(entityName);
        }

        #endregion

        #region IFactory Members

        public object Create(string entityName)
        {
            if (_mapping.ContainsKey(entityName))
            {
                System.Type instanceType = _mapping[entityName];
                // Needs a public parameterless constructor; no instance is cached here.
                return Activator.CreateInstance(instanceType);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Compares generic base definitions up the chain: for EmployeeBC :
        /// RootEntityBC&lt;Employee&gt;, the base definition is RootEntityBC&lt;&gt;, so true.
        /// Otherwise it recurses from the base definition, and returns false once that definition's
        /// base is null or not generic.
        /// </summary>
        bool HasInheritFromRootEntityBC(Type typeDef)
        {
            Type baseTypeDef = typeDef.BaseType.GetGenericTypeDefinition();
            if (baseTypeDef == rootEntityBCTypeDef)
                return true;

            if (baseTypeDef.BaseType == null || 
                (baseTypeDef.BaseType!=null && baseTypeDef.BaseType.IsGenericType == false))
                return false;

            return HasInheritFromRootEntityBC(baseTypeDef);

        }

        //maps by the entity type name, since dac name and entity name may differ
        protected void InitializeBCMap()
        {
            Assembly assembly = this.GetType().Assembly;
            foreach (System.Type type in assembly.GetTypes())
            {
                if (type.IsAbstract == false && type.IsPublic == true
                    && type.BaseType.IsGenericType == true//e.g.  EmployeeBC:RootEntityBC<Employee>
                    )
                {
                        Type genericTypeDef = type.BaseType.GetGenericTypeDefinition();
                        if (genericTypeDef.IsGenericType == true
                            && HasInheritFromRootEntityBC(type))
                        { 
                            // Dictionary.Add throws if two components map to entity types with the
                            // same simple name, even across namespaces.
                            Type typeEntity = ReflectionHelper.GetGenericArgumentType(type.BaseType);
                            _mapping.Add(typeEntity.Name, type);

                        }

                }
            }
        }

        /// <summary>
        /// In case special mapping rule is required, can override this method
        /// Eg.
        /// mapping.Add("AnotherEntity-Name", typeof(AnotherEntityBC));
        /// </summary>
        /// <param name="mapping"></param>
        protected virtual void InitializeManualBC(IDictionary<string, System.Type> mapping)
        {}

    }

}
