/*
 * Non-generic CRUD contract, so a component found by name is usable through BaseEntity alone.
 */
using ZALBEREN.Infrastructure.BusinessEntities;

namespace ZALBEREN.Infrastructure.BusinessLogic{
    public interface IRootEntityBC {
        BaseEntity[] GetAll();
        BaseEntity Get(int id);
        int Insert(BaseEntity entity);
        int Delete(BaseEntity entity);
        int Update(BaseEntity entity);

    }
}
