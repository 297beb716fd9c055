using ZALBEREN.Infrastructure.DataAccess;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Maps entity names to the DACs of this assembly; DACFactory takes it from the appSettings
    /// key "DACFactory".
    /// </summary>
    public class DataAccessFactory : BaseDACFactory
    {
    }
}
