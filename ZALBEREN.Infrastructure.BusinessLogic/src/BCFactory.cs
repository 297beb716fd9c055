using ZALBEREN.Infrastructure.Common.Factory;

namespace ZALBEREN.Infrastructure.BusinessLogic
{
    /// <summary>
    /// Business component factory; creates business components by entity name
    /// </summary>
    public class BCFactory : CompositeFactory
    {
        /// <summary>
        /// Built once by the static initializer; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly BCFactory _instance = new BCFactory();
        private BCFactory() { }

        public static BCFactory Instance
        {
            get { return BCFactory._instance; }
        }
    }
}
