/*
 * Every method except DeleteSlotFromReg and DbCSSetFieldInSearchBufferFromString forwards its
 * arguments to the matching ServerDAC call and returns that call's result unchanged.
 * DeleteSlotFromReg instead edits registry settings through InstanceSlots and SystemUtil, and
 * DbCSSetFieldInSearchBufferFromString writes a search-buffer field through a new FieldDAC. The
 * class keeps no state of its own beyond the _dac field, so any order between calls, such as
 * clearing, filling and sending the blob array, is kept by the data layer.
 */
using System; 
using System.Collections.Generic;
using System.Text; 
using DBQuery.BusinessEntity; 
using DBQuery.DataAccess; 
using DBQuery.Common; 
using ZALBEREN.Infrastructure.BusinessLogic;

namespace DBQuery.BusinessLogic 
{ 
	/// <summary>
	/// Thin wrapper over ServerDAC for sessions, settings, instance messaging, attachment export,
	/// fax and mail.
	/// </summary>
	public class ServerBC : RootEntityBC<Server> 
	{ 
		/// <summary>
		/// Created with each ServerBC, so every instance uses its own ServerDAC; anything shared
		/// between instances, such as the blob array, is held by the data layer and not here.
		/// </summary>
		private ServerDAC _dac = new ServerDAC(); 
            
		public Server GetDefaultServer()
        {
            return _dac.GetDefault();
        }

		/// <summary>
		/// defaultValue is passed to the data layer as given, and the result comes back typed as
		/// object, so the caller must cast it to the type that was saved.
		/// </summary>
		public object GetCustomSetting(string applicationName, string section, string entry, object defaultValue)
		{
            return _dac.GetCustomSetting(applicationName, section, entry, defaultValue);
        }

		/// <summary>
		/// Writes under the same applicationName, section and entry keys that GetCustomSetting
		/// reads.
		/// </summary>
		public void SaveCustomSetting(string applicationName, string section, string entry, object value)
		{
			_dac.SaveCustomSetting(applicationName, section, entry, value);
		}

        public void UpdateDefault(Server server)
		{  
			_dac.UpdateDefault(server);
		}

        public int ArchiveRetrieveMaxRows()
		{
			return _dac.ArchiveRetrieveMaxRows();
		}
        
		public int Lookup(int server, string fileName, string tagBuffer, int command)
		{
			return _dac.Lookup(server, fileName, tagBuffer, command);
		}

		#region Session Methods

		public int DbCSConnect(Server server)
		{
			return _dac.DbCSConnect(server);
		}

        public void DbCSDisconnect(int connection)
		{  
			_dac.DbCSDisconnect(connection);
		}

		/// <summary>
		/// failReason is filled in by the data layer, so check it when the returned value shows the
		/// logon failed.
		/// </summary>
		public int DbCSLogon(int server, string username, string password, ref int failReason)
		{
			return _dac.DbCSLogon(server, username, password, ref failReason);
		}
		
		/// <summary>
		/// Follows the same failReason contract as DbCSLogon, but the logon uses sid in place of a
		/// user name and password.
		/// </summary>
		public int DbCSSIDLogon(int server, string sid, ref int failReason)
		{
			return _dac.DbCSSIDLogon(server, sid, ref failReason);
		}

		public int DbCSLogoff(int server)
		{
   			return _dac.DbCSLogoff(server);
		}

		public int DbCSServerVersion(int server)
		{
			return _dac.DbCSServerVersion(server); 
		}

		#endregion Session Methods

		public string ServerAccountInstanceExists(Server server)
		{
			return _dac.ServerAccountInstanceExists(server);
		}

		/// <summary>
		/// Because progId is an out parameter, it is always assigned, even when the method returns
		/// false.
		/// </summary>
		public bool GetDbQueryProgID(out int progId, string regSection)
		{
			return _dac.GetDbQueryProgID(out progId, regSection);
		}

		public string InstanceSlotOf(int dbQueryProgID)
		{
			return _dac.InstanceSlotOf(dbQueryProgID);
		}

		/// <summary>
		/// GetDirectDate and GetDirectTime each turn the same DateTime into a separate int, one for
		/// the date part and one for the time part.
		/// </summary>
		public int GetDirectDate(DateTime date)
		{
            return _dac.GetDirectDate(date);
		}

		public int GetDirectTime(DateTime date)
		{
			return _dac.GetDirectTime(date);
		}

		public int MailBlob(int server, int blobHandle, string address, string subject, string message)
		{
			return _dac.MailBlob(server, blobHandle, address, subject, message); 
		}
        
		public string TestFieldValidExNew(int rfs, int n, string fieldValue, bool useInternalNames)
		{
			return _dac.TestFieldValidExNew(rfs, n, fieldValue, useInternalNames);
		}

		public string FELookup(int connection, string tagList, int tagArrayPos)
		{
			return _dac.FELookup(connection, tagList, tagArrayPos); 
		}
        
		public string GetDocumentTypeName(int typeHandle)
		{
			return _dac.GetDocumentTypeName(typeHandle); 
		}

        public int GetCachedDocumentTypeN(int n)
		{
			return _dac.GetCachedDocumentTypeN(n);
		}

		
		#region History Methods
		/// <summary>
		/// The three lists are forwarded as given; no check is made here that their lengths match.
		/// </summary>
		public void SaveFieldSearchParams(string uniqueNo, string section, List<string> fieldNames, List<string> fieldOPs, List<string> fieldValues)
		{
			_dac.SaveFieldSearchParams( uniqueNo, section, fieldNames, fieldOPs, fieldValues);
		}

		public void SaveParams(string uniqueNo, string section, Server serverInfo, string docTypeName, string fieldName,string fieldValue)
		{
			_dac.SaveParams(uniqueNo, section, serverInfo, docTypeName, fieldName, fieldValue);
		} 

		#endregion History Methods

		/// <summary>
		/// SendMessageDbQ and PostMessage take the same arguments but call different data-layer
		/// methods; both return the int result unchanged.
		/// </summary>
		public int SendMessageDbQ(int dbQueryProgID, long uniqueNo)
		{
			return _dac.SendMessageDbQ(dbQueryProgID, uniqueNo);
		}

		public string TargetInstanceBusy(string slotRegName)
		{
			return _dac.TargetInstanceBusy(slotRegName);
		}
		         
		public string GetUserName()
		{
			return _dac.GetUserName(); 
		}
         
		public int PostMessage(int dbQueryProgID, long uniqueNo)
		{
			return _dac.PostMessage(dbQueryProgID, uniqueNo); 
		}
        
		public void SaveDbQueryPath(string path)
		{ 
			_dac.SaveDbQueryPath(path);
		}

		public int ServerValidate(int server, string tagFileName, string tagBlock, int userAddDoc)
		{
			return _dac.ServerValidate(server, tagFileName, tagBlock, userAddDoc);
		}
         
		/// <summary>
		/// err is a StringBuilder so that the data layer can write error text into it; the caller
		/// reads that text after the call returns.
		/// </summary>
		public int GetBlobMineArray(int server, StringBuilder err)
		{
			return _dac.GetBlobMineArray(server, err);		
		}

		public int GetBlobMineArrayCount()
		{
			return _dac.GetBlobMineArrayCount();
		}
        
		public int EReadMineArrayFile(string fileName)
		{
			return _dac.EReadMineArrayFile(fileName);
		}
         
		public int EWriteMineArrayFile(string fileName, StringBuilder err)
		{
			return _dac.EWriteMineArrayFile(fileName, err);
		}
         
		/// <summary>
		/// extn receives the extension text for blobType through the StringBuilder, while the int
		/// result comes back separately.
		/// </summary>
		public int GetExtnFromBlobType(int blobType, StringBuilder extn)
		{
			return _dac.GetExtnFromBlobType(blobType, extn);
		}
		
		/// <summary>
		/// name is filled through the StringBuilder for the given index; the int result is returned
		/// unchanged.
		/// </summary>
		public int GetBMSName(int index, StringBuilder name)
		{
			return _dac.GetBMSName(index, name);
		}
         
		public int TiffSingleToMulti(string fileNames, string fileOut)
		{
			return _dac.TiffSingleToMulti(fileNames, fileOut);
		}
        
		public int FaxToTif(string faxName, string tifName)
		{
			return _dac.FaxToTif(faxName, tifName);
		}
         
		public int MakeSureDirectoryPathExists(string path)
		{
			return _dac.MakeSureDirectoryPathExists(path); 
		}
        
        /// <summary>
        /// Returns false when no target directory was produced; targetDir is assigned either way,
        /// as any out parameter must be.
        /// </summary>
        public bool GetTargetDirectory(string selectedPath, DocumentType docType, Document doc, 
                                            int selectedIdx, out string targetDir) 
		{
			return _dac.GetTargetDirectory(selectedPath, docType, doc, selectedIdx, out targetDir);
		}
        
		public int HasServerDefFile(int server, string docTypeName)
		{
			return _dac.HasServerDefFile(server, docTypeName); 
		}

	    public void ClearBlobArray()
		{
			_dac.ClearBlobArray(); 
		}

		/// <summary>
		/// Handles collect in the data layer's shared array until FaxMultipleBlob or
		/// EmailMultipleBlob sends them; call ClearBlobArray first to start a new batch.
		/// </summary>
		public void AddBlobToArray(int blobHandle)
		{
			_dac.AddBlobToArray(blobHandle); 
		}

		/// <summary>
		/// errBuffer collects error text from the data layer while the blobs added by
		/// AddBlobToArray are sent.
		/// </summary>
		public int FaxMultipleBlob(int server, string para, string message, StringBuilder errBuffer)
		{
			return _dac.FaxMultipleBlob(server, para, message, errBuffer); 
		}
		 
		public int FaxBlob(int server, int blobHandle, string faxName, string faxNumber, string company, string subject, 
							                   string message, int rotation, string username)
		{
			return _dac.FaxBlob(server, blobHandle, faxName, faxNumber, company, subject, message, rotation, 
							      username); 
		}

		/// <summary>
		/// The DAC method is spelled EMailMultipleBlob, and errBuffer receives error text the same
		/// way as in FaxMultipleBlob.
		/// </summary>
		public int EmailMultipleBlob(int server, string contactAddress, string subject, 
										      string message, StringBuilder errBuffer)
		{
			return _dac.EMailMultipleBlob(server, contactAddress, subject, message, 
											errBuffer);
		}
        
		/// <summary>
		/// The last character of the slot's registry name (DbQueryInst\slot<x>) is its slot key. The
		/// slot list (one leading character, then the letters in use, as InstanceSlots reads it) is
		/// saved before the slot's own registry section is deleted.
		/// </summary>
		public void DeleteSlotFromReg(InstanceSlots slots, string oldSlotRegName)
		{
			 // For DbQueryInst\slotB, Right(oldSlotRegName, 1) gives B, which is the key removed
			 // from slots; DeleteSlot returns the remaining slot list as a string.
			 string slotRegString = slots.DeleteSlot(StringHelper.Right(oldSlotRegName, 1));
			 // The "-" is added in front of the list returned by DeleteSlot before it is saved.
			 SystemUtil.SaveSetting("DbQueryInst", "InstanceSlots", "-" + slotRegString);
			 // For DbQueryInst\slotB, LastIndexOf finds the backslash and Substring leaves slotB,
			 // the section that is deleted; a name with no backslash gives -1 + 1 = 0, so the
			 // whole name is used.
			 SystemUtil.DeleteSetting("DbQueryInst", oldSlotRegName.Substring(oldSlotRegName.LastIndexOf('\\') + 1), true); 
		}
        
		public int ShellExecute(int handle, string operation, string file, int para, string directory, int cmd)
		{
			return _dac.ShellExecute(handle, operation, file, para, directory, cmd);
		}

		public int DbCSSetFieldInSearchBufferFromString(int docTypeHandle, string fieldName, int rowBuffer, int rowNum, 
			string fieldValue)
		{
			// The catch rethrows with throw exc, which resets the stack trace to this method.
			try
			{
				// A new FieldDAC is created on each call, separate from _dac; it performs the same
				// write that DocumentBC.SetFieldInSearchBuffer makes.
				FieldDAC fielddac = new FieldDAC(); 
				return fielddac.SetFieldInSearchBuffer(docTypeHandle, fieldName, rowBuffer, rowNum, fieldValue);
			}
			catch(Exception exc)
			{
				throw exc;
			} 
		}
	} 
} 
