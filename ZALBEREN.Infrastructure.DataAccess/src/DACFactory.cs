using System;
using System.Collections.Generic;
using ZALBEREN.Infrastructure.Common.Configuration;
using ZALBEREN.Infrastructure.Common.Factory;
using System.Reflection;
using ZALBEREN.Infrastructure.BusinessEntities;

namespace ZALBEREN.Infrastructure.DataAccess
{
    /// <summary>
    /// A single shared factory; CompositeFactory supplies its Create behaviour.
    /// </summary>
    public class DACFactory : CompositeFactory
    {
        private static readonly DACFactory _instance = new DACFactory();
        private DACFactory()
        {
        }

        public static DACFactory Instance
        {
            get { return _instance; }
        }
    }    
    

    public class BaseDACFactory : IDACFactory
    {       
        /// <summary>
        /// Mapping of EntityName to DAC Type
        /// </summary>
        private IDictionary<string, Type> _dacMapping = new Dictionary<string, Type>();

        /// <summary>
        /// Generic type definition of RootEntityDAC
        /// </summary>
        private static readonly Type rootEntityDACTypeDef = typeof(RootEntityDAC<BaseEntity>).GetGenericTypeDefinition();

        /// <summary>
        /// Default constructor, initialize DAC class mapping
        /// </summary>
        public BaseDACFactory()
        {
            // The scan runs first so that scanned DACs take priority over manual ones.
            InitializeDACMap();
            // Manual added DAC that doesn't follow the naming convention <EntityName> + DAC            
            InitializeManualDAC(_dacMapping);
        }
        
        /// <summary>
        /// Add DAC to mapping. Only add if key wasn't exist before. 
        /// Exist Mapping has higher priority
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="dac"></param>
        protected void AddDAC(string entityName, Type dac)
        {
            // Manual mappings are added after the assembly scan, so a scanned DAC keeps its entry
            // and a manual one for the same entity name is ignored.
            if (!_dacMapping.ContainsKey(entityName))
            {
                _dacMapping.Add(entityName, dac);
            }
        }

        /// <summary>
        /// Determine if the input type is inherited from the RootEntityDAC
        /// </summary>
        /// <param name="typeDef">Type input to determine</param>
        /// <returns></returns>
        private bool HasInheritFromRootEntityDAC(Type typeDef)
        {
            //Get the base type of input type
            //If there is no base type, means this is the basic class object, return false
            Type baseType = typeDef.BaseType.GetGenericTypeDefinition();
             // Compares open generic definitions, so any closed RootEntityDAC<T> matches whatever
             // its entity argument is.
             if (baseType == rootEntityDACTypeDef)
                return true;
            else if (baseType.BaseType == null || (baseType.BaseType != null && !baseType.BaseType.IsGenericType))
                return false;

            // Recursion climbs one level up the chain; it stops once a base is not generic.
            return HasInheritFromRootEntityDAC(baseType);
        }

      
        /// <summary>
        /// Initialize DAC Mapping
        /// </summary>
        protected void InitializeDACMap()
        {
            //Get the current executing assembly (is the definition assembly where this is excecuting)
            Assembly currentAssembly = this.GetType().Assembly; 

            Type typeDef;
            Type genericEntityType;
            // Add all class that inherit from RootEntityDAC
            foreach (Type dac in currentAssembly.GetTypes())
            {                                
                // The base must be generic here, because HasInheritFromRootEntityDAC calls
                // GetGenericTypeDefinition on it and would throw for a non-generic base.
                if (dac.IsAbstract == false && dac.IsPublic == true && dac.BaseType.IsGenericType == true)
                {                    
                    //Check if inherited from RootEntityDAC
                    typeDef = dac.BaseType.GetGenericTypeDefinition();
                    if (typeDef.IsGenericType == true)
                    {
                        // A DAC that derives through a generic intermediate base is also found,
                        // because the check walks up the chain.
                        if (HasInheritFromRootEntityDAC(dac))
                        {
                            //Get the entity type in the generic arg
                            genericEntityType = ReflectionHelper.GetGenericArgumentType(dac.BaseType);
                            //Add to mapping   
                            AddDAC(genericEntityType.Name, dac);
                        }
                    }
                }                
            }                        
        }

        /// <summary>
        /// Virtual method for adding mapping than can't be initialized through above method
        /// </summary>
        protected virtual void InitializeManualDAC(IDictionary<string, Type> mapping)
        {
        }

        #region IDACFactory Members

        public object CreateDAC(string entityName)
        {
            return Create(entityName);
        }

        #endregion

        #region IFactory Members

        public object Create(string name)
        {
            // An unknown name gives null instead of throwing, so callers must check the result.
            if (_dacMapping.ContainsKey(name) == true)
            {
                Type dacType = _dacMapping[name];
                // Each call builds a new instance through the public parameterless constructor; a
                // DAC without one throws here.
                return Activator.CreateInstance(dacType);
            }


            return null;
        }

        #endregion
    }
    
    /// <summary>
    /// Keeps one shared DAC instance per entity name for the life of the process.
    /// </summary>
    public class DACMapper
    {
        private static readonly DACMapper _instance = new DACMapper();        
        private System.Collections.Generic.Dictionary<string, object> _mapper = new Dictionary<string, object>();

        private DACMapper() { }

        public static DACMapper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Get from mapping, if not exist, create new object from DACFactory and add to Mapping and return the object
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        public object GetDAC(string entityName)
        {
            // The lock keeps concurrent first calls for one entity from racing on Add.
            lock (_mapper)
            {
                if (_mapper.ContainsKey(entityName) == false)
                {
                    object dac = DACFactory.Instance.Create(entityName);
                    if (dac != null)
                    {
                        // Null results are not cached, so an unknown entity is looked up again on
                        // every call.
                        _mapper.Add(entityName, dac);
                    }
                }
                // For an entity with no DAC, null is returned.
                object found;
                _mapper.TryGetValue(entityName, out found);
                return found;
            }

        }
    }
}
