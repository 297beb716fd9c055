using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// One named permission and whether the user has it.
    /// </summary>
    public class Permission : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private Int32 _permissionId;
        private String _permissionName;
        private Boolean _value;

        /*! \property PermissionId
         *  \brief Setter and getter for the _permissionId.
         *         (Int32)
         ****/
        public Int32 PermissionId
        {
            get { return _permissionId; }
            set { _permissionId = value; }
        }

        /*! \property PermissionName
         *  \brief Setter and getter for the _permissionName. Permission type name
         *         (String)
         ****/
        public String PermissionName
        {
            get { return _permissionName; }
            set { _permissionName = value; }
        }

        /*! \property Value
         *  \brief Setter and getter for the _value.
         *         permission value
         *         (Boolean)
         ****/
        public Boolean Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
