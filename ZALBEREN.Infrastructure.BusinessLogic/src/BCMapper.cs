using System.Collections.Generic;

namespace ZALBEREN.Infrastructure.BusinessLogic{
    /// <summary>
    /// entity name maps to business component instance
    /// </summary>
    /// 
    public class BCMapper
    {
        private Dictionary<string, object> _mapper = new Dictionary<string, object>();
        private BCMapper(){}
        private static readonly BCMapper _instance = new BCMapper();
        public static BCMapper Instance
        {
            get { return BCMapper._instance; }
        }

        /// <summary>
        /// Creates a component on first request for a name and returns that same instance on every
        /// later call. Concurrent first requests are serialised by a lock on the map.
        /// </summary>
        public object GetBC(string entityName)
        {
            lock (_mapper)
            {
                if (!_mapper.ContainsKey(entityName))
                {
                    object bc =  BCFactory.Instance.Create(entityName);
                    if(bc!=null)
                        _mapper.Add(entityName, bc);
                }
                // If the factory returns null for this name, nothing is stored and null is
                // returned.
                object found;
                _mapper.TryGetValue(entityName, out found);
                return found;
            }
        }
    }
}
