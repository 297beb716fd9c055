/*
 * Base for entity data access classes: each operation is virtual and by default returns null, or
 * -1 for writes, so subclasses override only what they support.
 */
using System.Data.SqlClient;
using ZALBEREN.Infrastructure.BusinessEntities;

namespace ZALBEREN.Infrastructure.DataAccess
{
    /// <summary>
    /// BaseDACFactory maps each public concrete subclass under the name of its TEntity argument.
    /// </summary>
    public abstract class RootEntityDAC<TEntity> where TEntity : BaseEntity
    {
        public virtual BaseEntity[] GetAll()
        {            
            return null;  
        }

        public virtual BaseEntity Get(int id)
        {            
            return null;            
        }

        public virtual int Insert(BaseEntity entity)
        {            
            return -1;            
        }       
        
        public virtual int Delete(BaseEntity entity)
        {           
            return -1;            
        }

        public virtual int Update(BaseEntity entity)
        {           
            return -1;             
        }
    }
}
