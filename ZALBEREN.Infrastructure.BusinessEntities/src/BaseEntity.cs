namespace ZALBEREN.Infrastructure.BusinessEntities;

public abstract class BaseEntity {
  /// <summary>
  /// Subclasses can write this field directly, bypassing the Id setter.
  /// </summary>
  protected int _id;

  public int Id {
    get => _id;
    set {
      // Setting an equal value skips the assignment.
      if (_id != value) {
        _id = value;
      }
    }
  }

  protected BaseEntity() {
    _id = 0;
  }

  protected BaseEntity(int id) {
    _id = id;
  }
}
