/*
 * Holds one user's session state: a user name, an integer token and a DocumentTypes collection.
 * The properties perform no checks, and DocumentTypes stays null until a caller assigns it.
 */
using System;

namespace DBQuery.BusinessEntity
{
    public class Session : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private String _username;
        private Int32 _token;
        private DocumentTypes _documentTypes;

        public String Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public Int32 Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public DocumentTypes DocumentTypes
        {
            get { return _documentTypes; }
            set { _documentTypes = value; }
        }
    }
}
