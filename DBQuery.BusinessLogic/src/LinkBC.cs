/*
 * Reads the links defined for a table from the server. GetLinks opens a link search, gets a result
 * buffer and a count through a ref argument, and reads each link by index with GetLink. It then
 * frees the buffer and ends the search.
 */
using System.Text;
using System.Collections.Generic;
using ZALBEREN.Infrastructure.BusinessEntities; 
using DBQuery.Common; 
using DBQuery.BusinessEntity; 
using DBQuery.DataAccess; 

namespace DBQuery.BusinessLogic 
{ 
	public class LinkBC
	{   
		private LinksDAC _linkDac = new LinksDAC();

		public Link GetLink(int server, int hLinkFound, int linkIndex)
		{
			StringBuilder dest = new StringBuilder(1024);
			Link link = new Link(); 
			// Id is set to the link's index within the result buffer.
			link.Id     = linkIndex;
			link.LinkDescription = _linkDac.GetLinkDescription(hLinkFound, linkIndex); 
			link.SourceFieldNo   = _linkDac.GetLinkSourceField(hLinkFound, linkIndex); 
			link.DestFieldNo     = _linkDac.GetLinkDestField(hLinkFound, linkIndex); 
            link.LinkDestTableName = _linkDac.GetLinkDestTable(hLinkFound, linkIndex); 
            return link;
		}

		public  List<Link> GetLinks(int server, string tableName) 
		{ 
            int linksFound      = 0;

            int hLinkForSearch  = _linkDac.CreateLink(server, tableName); 
			
			int linkSearch      = _linkDac.GetLinks(server, hLinkForSearch, ref linksFound);
			List<Link> _links    = new List<Link>(); 
			Link link           = null;

			if (linksFound > 0)
			{ 
				for (int i = 0; i < linksFound; i++) 
				{
					link = GetLink(server, linkSearch, i);
					_links.Add(link); 
				}
			} 
            
			// Each cleanup step runs only for a positive handle. The result buffer is freed before
			// the search that produced it is ended.
			if (linkSearch > 0)
				new ServerDAC().FreeBuffer(linkSearch);

			if (hLinkForSearch > 0) 
				_linkDac.EndLinkSearch(server, hLinkForSearch);
            
			return _links;
		}

	} 
} 
