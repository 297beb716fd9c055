using DBQuery.BusinessEntity;
using DBQuery.Common;
using V1Common;
using ZALBEREN.Infrastructure.DataAccess;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Fills a session with the server's document types.
    /// </summary>
    public class SessionDAC : RootEntityDAC<Session>
    {
        /// <summary>
        /// System tables (DF_SYSTEM) go to SystemTables; other types the user may view go to
        /// DocumentTypeList, each with its server position.
        /// </summary>
        public void Build(int server, ref Session session)
        {
            if (session.DocumentTypes == null)
                session.DocumentTypes = new DocumentTypes();
            for (int i = 0; i < DBCSArchiveLib.DbCSGetNumDocumentTypes(server); i++)
            {
                int hDocumentType = DBCSArchiveLib.GetDocumentType(server, i);
                DocumentType docType = new DocumentType();
                docType.DocumentTypeName = DBCSArchiveLib.GetDocumentTypeName(hDocumentType);
                docType.DocumentTypeDisplay = DBCSArchiveLib.GetDocumentTypeDisplayName(hDocumentType);
                docType.Position = i;
                int flags = DBCSArchiveLib.GetDocumentTypeFlags(hDocumentType);
                int rights = DBCSArchiveLib.GetDocumentTypePermissions(hDocumentType);
                DBCSArchiveLib.ReleaseDocumentTypeHandle(hDocumentType);
                if ((flags & ConstantData.DF_SYSTEM) != 0)
                    session.DocumentTypes.AddSystemtables(docType);
                else if ((rights & ConstantData.DP_VIEW_DOCUMENT) != 0)
                    session.DocumentTypes.AddDocumentTypes(docType);
            }
        }
    }
}
