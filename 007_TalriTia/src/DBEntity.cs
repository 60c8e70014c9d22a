using System;
using System.Collections;
using System.Runtime.InteropServices;

using wdbnet20;
using WDBUIHlps.Helpers;
using WDBUIHlps.UI.Helpers;
using peltatix;

namespace TalriTia
{
	/// <summary>
	/// This Entity encapsulates an IMF Setup file.
	/// </summary>
	public sealed class DBEntity : IDisposable
	{
		/// <summary>
		/// The underlying WDBMS Engine.
		/// </summary>
		public WDBFileClass WDB { get { return m_wdb; } }
		/// <summary>
		/// Indicate whether the database is open.
		/// </summary>
		public bool IsOpen { get { return m_dbopen; } }
		/// <summary>
		/// Indicated whether the database has changed since last save.
		/// </summary>
		public bool IsChanged { get { return (bool)m_wdb.get_PropDat(WDBID.DID_FILEMODIFIED); } }

		private WDBFileClass m_wdb = new WDBFileClass();
		private bool	m_dbopen = false;
		/// <summary>
		/// Construct from a given setup file ("xyz.imf").
		/// </summary>
		/// <remarks>The database is created if not exists.</remarks>
		/// <param name="srelpath">The relative (or full) path to the setup file..</param>
		public DBEntity(string srelpath)
		{
			string	spath = PathHelpers.NormalizePath(srelpath);
			string	sMsgErrorOpen = "";
			try 
			{
				m_wdb.Initialize(spath, WDBInitFlags.WDBINIT_DEFAULTS);
				m_dbopen = true;
				return;
			} 
			catch (Exception ex) 
			{
				sMsgErrorOpen = string.Format("Unexpected Error. Please notify Vendor Support on support@vendor.example\n\n"
				                               + "Exception: {0}\n\n{1}", ex.Message, spath);
			}
			
			// now, try open in edit-mode
			try
			{
				// The second attempt creates the store; the error box is shown only when it fails
				// too.
				m_wdb.Initialize( spath, WDBInitFlags.WDBINIT_CREATENEW | WDBInitFlags.WDBINIT_FILEMUSTEXIST | WDBInitFlags.WDBINIT_READWRITE);
				m_dbopen = true;
			}
			catch (Exception) 
			{ 
				if (sMsgErrorOpen.Length > 0) MsgBoxHlps.MsgBoxError(sMsgErrorOpen);
			}
		}

		
		/// <summary>
		/// Read the first record of a Record-Type.
		/// </summary>
		/// <exception cref="COMException">May throw exception if the record cannot be read.</exception>
		public WDBRecClass this[WDBID dbid]
		{
			get	{ return GetFirstRecord(dbid); }
		}

		/// <summary>
		/// A utility routine to get sub-record from within a record.
		/// </summary>
		/// <param name="dbrec">The record container.</param>
		/// <param name="dbid">The sub-record Record-Type.</param>
		public static IWDBRec GetSubRecord (WDBRecClass dbrec, WDBID dbid)
		{
			object oSubRec = dbrec.get_PropDat(dbid);
			// A collection-valued property yields its first element (an empty one gets a new
			// record first); anything that is not a record gives null.
			if (oSubRec is IWDBCollection)
			{
				if (((IWDBCollection)oSubRec).Count == 0)
					((IWDBCollection)oSubRec).Add(new WDBRecClass());
				oSubRec = ((IWDBCollection)oSubRec)[0];
			}
			if (oSubRec is IWDBRec)
				return (IWDBRec)oSubRec;
			else
				return null;
		}

		/// <summary>
		/// A utility routine to get sub-record within the Rule Record.
		/// </summary>
		/// <param name="dbid">The sub-record Record-Type.</param>
		/// <exception cref="COMException">May throw exception if the record cannot be read.</exception>
		public IWDBRec GetRuleSubRecord (WDBID dbid)
		{
			return DBEntity.GetSubRecord(this[WDBID.DID_RULE], dbid); 
		}
		
		/// <summary>
		/// Builds a list that points to all occurrences of a Record-Type
		/// </summary>
		/// <example>
		///	ArrayList list = m_db.GetRecordList( WDBID.DID_MEMBER );
		///	foreach( WDBRec dbrec in list )
		///	{
		///	    string sname = (string)dbrec.get_PropDat( WDBID.DID_MEMBERNAME ); 
		///	    ... continue
		///	}
		/// </example>
		/// <returns>Arraylist instance of WDBRec.</returns>
		public ArrayList GetRecordList(WDBID dbid)
		{
			ArrayList list = new ArrayList();
			
			WDBRecClass dbrec = new WDBRecClass();
			try
			{
				// ReadFirst and ReadNext reuse one buffer record, so each hit is copied into its
				// own WDBRecClass before the next read overwrites it.
				m_wdb.ReadFirst( dbrec, dbid, 0 );
				while ( true ) 
				{
					WDBRecClass dbrecStore = new WDBRecClass() ;
					dbrecStore.Copy(dbrec);
					list.Add(dbrecStore);
			        
					// The end of the list is signalled by ReadNext throwing; any failure here
					// simply ends the list.
					try { m_wdb.ReadNext(dbrec, dbid); }
					catch { break; }
				}
			}
			catch { }

			return list;
		}
	
		private SortedList m_firstRecordCache = new SortedList();

		/// <summary>
		/// Read the first record of a Record-Type
		/// </summary>
		/// <exception cref="COMException">May throw exception if the record cannot be read</exception>
		public WDBRecClass GetFirstRecord(WDBID dbid)
		{
			// Every later call for the same type returns that one cached instance, not a fresh
			// read from the file.
			if (m_firstRecordCache.ContainsKey(dbid))
				return ((MD5Record)m_firstRecordCache[dbid]).DBR;
			
			WDBRecClass dbrec = new WDBRecClass();
			try 
			{
				m_wdb.ReadFirst( dbrec, dbid, 0 );
			} 
			catch (COMException ex)
			{
				// Only a missing record is turned into a fresh empty record of this type; any other
				// COM error propagates to the caller.
				if (ex.ErrorCode == WDBFileClass.WDB_E_NOT_FOUND)
				{
					dbrec.SetType(dbid);
					if (dbid == WDBID.DID_PATHS)
					{
						dbrec.set_PropDat(WDBID.DID_INPUTDATAPATH, (decimal)DateTime.Now.ToFileTime());
						dbrec.set_PropDat(WDBID.DID_OUTPUTDATAPATH, (decimal)DateTime.Now.ToFileTime());
					}
				} else
					throw;
			}
			
			if (dbid == WDBID.DID_PATHS) 
			{
				// Empty report or archive paths are filled from defaults on every uncached read,
				// changing the record without saving it.
				if ((string)dbrec.get_PropDat(WDBID.DID_RPTPATH) == string.Empty) 
				{
					// The default-path helpers fill a caller-supplied buffer up to its capacity.
					System.Text.StringBuilder sbuf = new System.Text.StringBuilder(4096);
					wdbdefs.DefaultRptPath(sbuf, sbuf.Capacity);
					dbrec.set_PropDat(WDBID.DID_RPTPATH, sbuf.ToString());
				}
				if ((string)dbrec.get_PropDat(WDBID.DID_RULEARCPATH) == string.Empty) 
				{
					System.Text.StringBuilder sbuf = new System.Text.StringBuilder(4096);
					wdbdefs.DefaultArcPath(sbuf, sbuf.Capacity);
					dbrec.set_PropDat(WDBID.DID_RULEARCPATH, sbuf.ToString());
				}
			}
			
			// The cached MD5Record keeps the same record instance the caller receives, so edits
			// made through it are seen by SaveCachedRecords when it compares hashes.
			m_firstRecordCache[dbid] = new MD5Record(dbrec);

			return dbrec;
		}

		/// <summary>
		/// Save a record.
		/// </summary>
		/// <param name="dbrec">The record to save.</param>
		/// <returns>True if saved successfully.</returns>
		public bool SaveRecord(WDBRecClass dbrec)
		{
			try 
			{
				// A positive offset means the record already sits in the file; the old copy is
				// deleted first and the new one appended, so a save never updates in place.
				int ofs = (int)dbrec.get_PropDat(WDBID.DID_IN_RECORDOFFSET);
				if (ofs > 0) m_wdb.Delete((uint)ofs);
				
				m_wdb.Append(dbrec);
				
				return true;
			} 
			catch { return false; }
		}

		/// <summary>
		/// Delete a record.
		/// </summary>
		/// <param name="dbrec">The record to delete.</param>
		/// <returns>True if deleted successfully.</returns>
		public bool DeleteRecord(WDBRecClass dbrec)
		{
			try 
			{ 
				int ofs = (int)dbrec.get_PropDat(WDBID.DID_IN_RECORDOFFSET);
				if (ofs > 0) m_wdb.Delete((uint)ofs);
				return true;
			}
			catch { return false; }
		}

		/// <summary>
		/// Save all records in the first-record cache, that have been changed.
		/// </summary>
		public void SaveCachedRecords()
		{
			foreach(MD5Record md5rec in this.m_firstRecordCache.Values)
			{
				// Saved() runs only when nothing changed or SaveRecord succeeded, so a failed
				// save is retried on the next call.
				if (!md5rec.Changed || SaveRecord(md5rec.DBR))
					md5rec.Saved();
			}
		}

		/// <summary>
		/// Cleanly close the database (if open).
		/// </summary>
		public void Dispose()
		{
			if (m_dbopen) 
			    m_wdb.Close();
			// The engine object is released every time Dispose runs (when it is a COM object), so
			// the engine must not be used after disposal.
			m_dbopen = false;
			if (Marshal.IsComObject(m_wdb))
				Marshal.ReleaseComObject(m_wdb);
		}
	}
	
	public class MD5Record
	{
		private WDBRecClass m_dbrec;
		private string		m_md5;               

		public MD5Record()
		{
		}
		public MD5Record(WDBRecClass dbrec)
		{
			m_dbrec = dbrec;
			m_md5 = (string)dbrec.get_PropDat(WDBID.DID_IN_MD5);
		}
		public MD5Record(WDBRecClass dbrec, string md5)
		{
			m_dbrec = dbrec;
			m_md5 = md5;
		}

		public WDBRecClass DBR
		{
			get	{ return m_dbrec; }
			set 
			{
				m_dbrec = value;
				m_md5 = (string)m_dbrec.get_PropDat(WDBID.DID_IN_MD5);
			}
		}
		public string MD5
		{
			get	{ return m_md5; }
		}
		public bool Changed
		{
			get	
			{
				// Changed compares the hash stored at construction or last Saved() with the
				// record's current DID_IN_MD5 value.
				return m_md5 != (string)m_dbrec.get_PropDat(WDBID.DID_IN_MD5);
			}
		}
		public void Saved()
		{
			m_md5 = (string)m_dbrec.get_PropDat(WDBID.DID_IN_MD5);
		}
	}
}
