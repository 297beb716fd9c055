/*
 * Fills a Session for a server by passing it by reference to the data layer's Build method.
 */
using ZALBEREN.Infrastructure.BusinessLogic; 
using DBQuery.Common; 
using DBQuery.BusinessEntity; 
using DBQuery.DataAccess; 

namespace DBQuery.BusinessLogic 
{ 
	public class SessionBC : RootEntityBC<Session> 
	{ 
        private SessionDAC _dac = new SessionDAC(); 

		public void Build(int server, ref Session session) 
		{ 
			_dac.Build(server, ref session); 
		} 
	} 
} 
