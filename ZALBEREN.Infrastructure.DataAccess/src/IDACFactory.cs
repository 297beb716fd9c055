/*
 * Factory contract for building a data access object from an entity name.
 */
using ZALBEREN.Infrastructure.Common.Factory;

namespace ZALBEREN.Infrastructure.DataAccess
{
    public interface IDACFactory : IFactory
    {
        object CreateDAC(string entityName);
    }    

}
