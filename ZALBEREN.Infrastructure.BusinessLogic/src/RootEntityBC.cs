/*
 * Forwards each CRUD operation unchanged to a data access component shared by every instance for
 * the same entity type; subclasses may override any operation.
 */
using ZALBEREN.Infrastructure.BusinessEntities;
using ZALBEREN.Infrastructure.DataAccess;

namespace ZALBEREN.Infrastructure.BusinessLogic
{
    /// <summary>
    /// Root business component that simply delegate all job to  ZALBEREN.Infrastructure.DataAccess.RootEntityDAC<TEntity>
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public abstract class RootEntityBC<TEntity>
        : IRootEntityBC
        where TEntity: BaseEntity
    {
        /// <summary>
        /// Static in a generic class, so there is one field per closed TEntity, filled on first use
        /// by the entity's simple name. A wrong object type makes the cast throw; a null result
        /// stays null until the first call.
        /// </summary>
        static RootEntityDAC<TEntity> _theDAC = (RootEntityDAC<TEntity>)DACMapper.Instance.GetDAC(typeof(TEntity).Name);

        protected ZALBEREN.Infrastructure.DataAccess.RootEntityDAC<TEntity> DAC
        {
            get { return _theDAC; }
        }

        #region IRootEntityBC Members

        public virtual BaseEntity[] GetAll()
        {
            return this.DAC.GetAll();
        }

        public virtual BaseEntity Get(int id)
        {
            return this.DAC.Get(id);
        }

        /// <summary>
        /// Returns whatever count or value the data access component reports.
        /// </summary>
        public virtual int Insert(BaseEntity entity)
        {
            return this.DAC.Insert(entity);
        }

        public virtual int Delete(BaseEntity entity)
        {
            return this.DAC.Delete(entity);
        }

        public virtual int Update(BaseEntity entity)
        {
            return this.DAC.Update(entity);
        }
        #endregion
    }
}
