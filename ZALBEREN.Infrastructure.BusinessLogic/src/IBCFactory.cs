using ZALBEREN.Infrastructure.Common.Factory;

namespace ZALBEREN.Infrastructure.BusinessLogic
{
    /// <summary>
    /// Business component factory
    /// </summary>
    public interface IBCFactory: IFactory
    {
        /// <summary>
        /// instantiate bc by entity's name
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        object CreateBC(string entityName);
    }
}
