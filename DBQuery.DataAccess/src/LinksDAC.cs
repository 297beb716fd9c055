/*
 * Pass-through wrappers over DBCSArchiveLib for links between document types; each method returns
 * the library's result unchanged. Two kinds of handle appear. hLinkForSearch is taken with the
 * server by GetLinks and EndLinkSearch. hLinkFound is taken with an index by the description,
 * source-field, destination-field and destination-table getters. GetLinks also reports a count
 * through its ref linksFound.
 */
using V1Common;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Links from a document type to other types.
    /// </summary>
    public class LinksDAC
    {
        public int CreateLink(int server, string tableName)
        {
            return DBCSArchiveLib.CreateLink(server, tableName);
        }

        public int GetLinks(int server, int hLinkForSearch, ref int linksFound)
        {
            return DBCSArchiveLib.GetLinks(server, hLinkForSearch, ref linksFound);
        }

        public string GetLinkDescription(int hLinkFound, int linkIndex)
        {
            return DBCSArchiveLib.GetLinkDescription(hLinkFound, linkIndex);
        }

        public int GetLinkSourceField(int hLinkFound, int linkIndex)
        {
            return DBCSArchiveLib.GetLinkSourceField(hLinkFound, linkIndex);
        }

        public int GetLinkDestField(int hLinkFound, int linkIndex)
        {
            return DBCSArchiveLib.GetLinkDestField(hLinkFound, linkIndex);
        }

        public string GetLinkDestTable(int hLinkFound, int linkIndex)
        {
            return DBCSArchiveLib.GetLinkDestTable(hLinkFound, linkIndex);
        }

        public void EndLinkSearch(int server, int hLinkForSearch)
        {
            DBCSArchiveLib.EndLinkSearch(server, hLinkForSearch);
        }
    }
}
