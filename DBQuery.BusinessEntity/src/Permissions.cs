using System;
using System.Collections.Generic;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Holds one Permission for each PermissionType name, each starting as false.
    /// </summary>
    public class Permissions : System.Collections.Generic.List<Permission>
    {
        /*! \brief Class constructor
         *         Initializes the type and name for each permission instance in this class.
         ****/
        public Permissions()
        {
            // GetNames returns names in enum value order, so ViewDocument is at index 0.
            foreach (string  temp in System.Enum.GetNames(typeof(PermissionType)))
            {
                Permission permission = new Permission();
                permission.PermissionName = temp;
                permission.Value = false;
                this.Add(permission);
            }
        }

        /*! \property this    
         *  \brief Finds a permission object by name.
         *  \return A Permission object with the provided name.
         ****/
        public Permission this[string name]
        {
            get
            {
                Permission permission = null;

                foreach (Permission temp in this)
                {
                    if(temp.PermissionName == name)
                    {
                        permission = temp;
                        break;
                    }
                }

                return permission;
            }
        }
    }
}
