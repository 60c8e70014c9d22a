/*
 * Wraps one message received over SMTP so the IMFTCoreNet40 filter core can read its properties
 * and apply verdicts through the IWDIMFMsg indexer. Reads build WDB records for the message
 * (sender, recipients, HELO domain, client IP, SCL from the MIME headers, authentication) and for
 * the envelope, and serialize them to COM IStreams through AH.Rec2Stream; a read can also expose
 * the MIME content as a stream. Writes add a recipient, reject or reroute the message through the
 * receive event source, or replace the MIME content from an IStream. Verdict writes set
 * m_bFiltered, which the caller reads back through Filtered().
 */
namespace ZaldeRia.IMFTune.Agents
{
   using System;
   using ZaldeRia.Diagnostics;
   using Microsoft.Exchange.Data;
   using Microsoft.Exchange.Data.Mime;
   using Microsoft.Exchange.Data.Transport;
   using Microsoft.Exchange.Data.Transport.Smtp;
   using IMFTCoreNet40;
   using System.Runtime.InteropServices;
   using wdb64net40;

   class IMFScanMessage : IWDIMFMsg
   {
      /// <summary>
      /// The event source, session and mail item are the ones passed to the constructor, and writes
      /// act on them directly, so every effect lands on that single received message.
      /// </summary>
      ReceiveMessageEventSource m_source;
      SmtpSession m_session;
      MailItem m_mail;
      /// <summary>
      /// DELETE, REJECT and REROUTE set this flag before the value is checked, so it stays true
      /// even when the write then throws for a wrong value type. BCC and EMAIL writes leave it
      /// unchanged.
      /// </summary>
      bool m_bFiltered;

      public IMFScanMessage(
        ReceiveMessageEventSource rr,
        SmtpSession ss,
        MailItem mm)
      {
         this.m_source = rr;
         this.m_session = ss;
         this.m_mail = mm;
      }

      /// <summary>
      /// WDIMF_MSGPROPS and WDIMF_ENVPROPS return newly built record streams, WDIMF_EMAIL returns
      /// the MIME content as a ComStream, and WDIMF_PROCTYPE returns the boxed int 1. Any other ID
      /// throws ArgumentException, which is logged and rethrown.
      /// </summary>
      public object this[WDIMFPROP PropID]
      {
         get
         {
            object objRet = null;

            try
            {
               AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFScanMessage::get(" + PropID + ")");

               switch (PropID)
               {
                  case WDIMFPROP.WDIMF_MSGPROPS:
                     objRet = GetMsgProps();
                     break;

                  case WDIMFPROP.WDIMF_ENVPROPS:
                     objRet = GetEnvProps();
                     break;

                  case WDIMFPROP.WDIMF_EMAIL:
                     objRet = GetEmailStrm();
                     break;

                  case WDIMFPROP.WDIMF_PROCTYPE:
                     objRet = 1;
                     break;

                  default:
                     throw new ArgumentException("Invalid Parameter Property ID");
               }
            }
            catch (Exception ex)
            {
               AH.m_log.LogMessage(LogType.ERROR, "EXCEPTION!!");
               AH.m_log.LogMessage(LogType.ERROR, "  Message:  " + ex.Message);
               AH.m_log.LogMessage(LogType.ERROR, "  Source:   " + ex.Source);

               throw ex;
            }
            finally
            {
               AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFScanMessage::get()");
            }

            return objRet;
         }
         set
         {
            try
            {
               // A null value throws NullReferenceException here, before any case runs, and goes
               // through the same log-and-rethrow path.
               AH.m_log.LogMessage(LogType.DEBUG,
                   "Begin IMFScanMessage::set(" + PropID +
                   ", Value Type: " + value.GetType().ToString() + ")");

               switch (PropID)
               {
                  // Adds the string as an extra envelope recipient and keeps the existing ones;
                  // any non-string value throws.
                  case WDIMFPROP.WDIMF_BCC:
                     if (value.GetType() == typeof(string))
                     {
                        m_mail.Recipients.Add(
                          new RoutingAddress((string)value));
                     }
                     else
                     {
                        throw new ArgumentException("Invalid Value String (BSTR) Expected.");
                     }
                     break;

                  // DELETE ignores the value and ends the transaction through RejectMessage, using
                  // the queued-for-delivery response built from the message ID instead of a
                  // refusal code.
                  case WDIMFPROP.WDIMF_DELETE:
                     m_bFiltered = true;

                     m_source.RejectMessage(
                       SmtpResponse.QueuedMailForDelivery(m_mail.Message.MessageId));
                     break;

                  // DBNull gives the default 550 5.7.1 refusal text, and a string replaces that
                  // text while keeping the same codes. Any other type throws after m_bFiltered is
                  // already set.
                  case WDIMFPROP.WDIMF_REJECT:
                     m_bFiltered = true;

                     if (value.GetType() == typeof(DBNull))
                     {
                        m_source.RejectMessage(
                          new SmtpResponse("550", "5.7.1", 
                            "Requested action not taken: message refused"));
                     }
                     else if (value.GetType() == typeof(string))
                     {
                        m_source.RejectMessage(new SmtpResponse("550", "5.7.1", (string)value));
                     }
                     else
                     {
                        throw new ArgumentException("Invalid Value String (BSTR) Expected.");
                     }
                     break;

                  // Clears every recipient and leaves the given address as the only one, so a
                  // message for three recipients goes only to the new address.
                  case WDIMFPROP.WDIMF_REROUTE:
                     m_bFiltered = true;

                     if (value.GetType() == typeof(string))
                     {
                        m_mail.Recipients.Clear();
                        m_mail.Recipients.Add(
                          new RoutingAddress((string)value));
                     }
                     else
                     {
                        throw new ArgumentException("Invalid Value String (BSTR) Expected.");
                     }
                     break;

                  // Setting the SCL is not supported and always throws NotImplementedException.
                  case WDIMFPROP.WDIMF_SETSCL:
                     throw new NotImplementedException("Property Not supported");

                  // The value must be a COM object and is then cast to IStream. A COM object that
                  // does not provide IStream fails at that cast with InvalidCastException.
                  case WDIMFPROP.WDIMF_EMAIL:
                     if (System.Runtime.InteropServices.Marshal.IsComObject(value))
                     {
                        SetEmailStrm((System.Runtime.InteropServices.ComTypes.IStream)value);
                     }
                     else
                     {
                        throw new ArgumentException("Invalid Value COM Object (IStream) expected.");
                     }
                     break;

                  default:
                     throw new ArgumentException("Invalid Parameter Property ID");
               }
            }
            catch (Exception ex)
            {
               AH.m_log.LogMessage(LogType.ERROR, "EXCEPTION!!");
               AH.m_log.LogMessage(LogType.ERROR, "  Message:  " + ex.Message);
               AH.m_log.LogMessage(LogType.ERROR, "  Source:   " + ex.Source);

               throw ex;
            }
            finally
            {
               AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFScanMessage::set()");
            }
         }
      }

      /// <summary>
      /// Reports whether a DELETE, REJECT or REROUTE write has been made on this wrapper.
      /// </summary>
      public bool Filtered()
      {
         return m_bFiltered;
      }

      /// <summary>
      /// Parses the MIME headers with HdrParse.ProcessHeaders into a ParsingData collector and
      /// reads its SCL and report headers. Returns true only when the SCL header parses to an
      /// integer from -1 through 9; iSCLPos then gets the header's Pos and sReport gets the report
      /// value, or empty. An out-of-range value such as 12 is logged and reported as 0 with false.
      /// A non-numeric value or any parse error is caught and logged and also gives false, leaving
      /// iSCL 0 and iSCLPos -1.
      /// </summary>
      bool GetSCL(System.IO.Stream Mime, out int iSCL, out int iSCLPos, out string sReport)
      {
         bool bRet = false;

         iSCL = 0;
         iSCLPos = -1;
         sReport = "";
         try
         {
            AH.m_log.LogMessage(LogType.DEBUG, "Begin GetSCL()");

            ParsingData ws = new ParsingData();
            HdrParse.ProcessHeaders(Mime, ws.HEADERS,
                                    new HdrParse.FoundHeader(ws.HeaderProcess), (IWDHdrLink)null);
            if (ws.m_Scl != null)
            {
               iSCL = int.Parse(ws.m_Scl.Value, System.Globalization.NumberStyles.Integer);

               if ((iSCL < -1) || (iSCL > 9))
               {
                  AH.m_log.LogMessage(LogType.INFO, "Invalid SCL Value (ignoring):  " + iSCL);
                  iSCL = 0;
               }
               else
               {
                  bRet = true;
                  iSCLPos = ws.m_Scl.Pos;
                  if (ws.m_Report != null)
                  {
                     sReport = ws.m_Report.Value;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            bRet = false;

            AH.m_log.LogMessage(LogType.ERROR, "EXCEPTION!!");
            AH.m_log.LogMessage(LogType.ERROR, "  Message:  " + ex.Message);
            AH.m_log.LogMessage(LogType.ERROR, "  Source:   " + ex.Source);
         }
         finally
         {
            AH.m_log.LogMessage(LogType.DEBUG, "Ready GetSCL(" + iSCL + ") = " + bRet);
         }

         return bRet;
      }

      /// <summary>
      /// Builds the message record in a fixed order: type and version 2, HELO domain (empty when
      /// the session has none), sender, and one entry per envelope recipient. Then come the client
      /// IP and its family, the SCL data and WDBFLD_LICCRACK_ID. Last are authentication and
      /// WDBFLD_IMFTMSG_WHITE_ID, fixed to false, before the record is serialized and released.
      /// </summary>
      System.Runtime.InteropServices.ComTypes.IStream GetMsgProps()
      {
         System.Runtime.InteropServices.ComTypes.IStream strmProps = null;
         IWDBRec recMsg = null;
         IWDBRecList recList = null;
         IWDBRecStrm strmRec = null;
         System.Net.IPAddress add = null;
         int iSCL = 0;
         int iSCLPos = 0;
         string sReport = "";

         AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFScanMessage::GetMsgProps()");

         recMsg = AH.NewWDBRec();
         recMsg.SetType(WDBID.WDBREC_IMFTUNE_MSG_ID);
         recMsg[WDBID.WDBFLD_EXCHVER_ID] = 2;
         recMsg[WDBID.WDBFLD_IMFTMSG_EHLO_ID] = (
             (m_session.HelloDomain == null) ? "" : m_session.HelloDomain);
         recMsg[WDBID.WDBFLD_IMFTMSG_FROM_ID] = m_mail.FromAddress.ToString();

         recList = (IWDBRecList)recMsg;
         foreach (EnvelopeRecipient er in m_mail.Recipients)
         {
            recList.AddNew(WDBID.WDBFLD_IMFTMSG_RCPT_ID, er.Address.ToString());
         }
         recList = null;

         // The client IP prefers LastExternalIPAddress and falls back to the remote endpoint
         // address; with neither, the IP is stored as an empty string with an unknown type.
         if (m_session.LastExternalIPAddress != null)
         {
            add = m_session.LastExternalIPAddress;
         }
         else if (m_session.RemoteEndPoint != null)
         {
            add = m_session.RemoteEndPoint.Address;
         }
         else
         {
            add = null;
         }

         if (add != null)
         {
            recMsg[WDBID.WDBFLD_IMFTMSG_IP_ID] = add.ToString();
            // IPv4 maps to the v4 value, IPv6 to the v6 value, and any other address family to
            // unknown.
            if (add.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
               recMsg[WDBID.WDBFLD_IMFTMSG_IPTYPE_ID] = WDBIPType.WDBVAL_IMFTMSG_IPTYPE_v4;
            }
            else if (add.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
               recMsg[WDBID.WDBFLD_IMFTMSG_IPTYPE_ID] = WDBIPType.WDBVAL_IMFTMSG_IPTYPE_v6;
            }
            else
            {
               recMsg[WDBID.WDBFLD_IMFTMSG_IPTYPE_ID] = WDBIPType.WDBVAL_IMFTMSG_IPTYPE_UNK;
            }
         }
         else
         {
            recMsg[WDBID.WDBFLD_IMFTMSG_IP_ID] = "";
            recMsg[WDBID.WDBFLD_IMFTMSG_IPTYPE_ID] = WDBIPType.WDBVAL_IMFTMSG_IPTYPE_UNK;
         }

         // When the session bypasses antispam, short-circuit evaluation skips GetSCL entirely and
         // NOSCL is true; NOSCL is also true when no valid SCL header exists. Only with a valid
         // SCL are the score, its header position and the report written.
         if (m_session.AntispamBypass ||
             (!GetSCL(m_mail.GetMimeReadStream(), out iSCL, out iSCLPos, out sReport)))
         {
            recMsg[WDBID.WDBFLD_IMFTMSG_NOSCL_ID] = true;
         }
         else
         {
            recMsg[WDBID.WDBFLD_IMFTMSG_NOSCL_ID] = false;
            recMsg[WDBID.WDBFLD_IMFTMSG_SCL_ID] = iSCL;
            recMsg[WDBID.WDBFLD_IMFTMSG_SCLPOS_ID] = iSCLPos;
            recMsg[WDBID.WDBFLD_IMFTMSG_SCL_RPT_ID] = sReport;
         }

         // With AH.m_bAddr set, WDBFLD_LICCRACK_ID is false. Otherwise it becomes true once
         // AH.m_iScanCnt reaches AH.SCANLIMIT, read under AH.m_LockCnt, the same lock GetEnvProps
         // uses. For example, a limit of 100 with 100 scans counted gives true.
         if (AH.m_bAddr)
         {
            recMsg[WDBID.WDBFLD_LICCRACK_ID] = false;
         }
         else
         {
            lock (AH.m_LockCnt)
            {
               recMsg[WDBID.WDBFLD_LICCRACK_ID] = (AH.m_iScanCnt >= AH.SCANLIMIT);
            }
         }
         // Any authentication source other than Anonymous counts as authenticated.
         recMsg[WDBID.WDBFLD_IMFTMSG_AUTH_ID] = (
             m_session.AuthenticationSource == AuthenticationSource.Anonymous ? false : true);
         recMsg[WDBID.WDBFLD_IMFTMSG_WHITE_ID] = false;

         strmRec = (IWDBRecStrm)recMsg;
         strmProps = AH.Rec2Stream(strmRec);
         // The list and stream views share recMsg's wrapper, and the loop after this releases it
         // until its count reaches zero.
         strmRec = null;

         while (Marshal.ReleaseComObject(recMsg) > 0) { };
         AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFScanMessage::GetMsgProps()");

         return strmProps;
      }

      /// <summary>
      /// Builds the envelope record: type WDBREC_IMFTUNE_ENV_ID, version 2, the same
      /// WDBFLD_LICCRACK_ID rule as GetMsgProps, and WDBFLD_PROCAUTH_ID fixed to false. The record
      /// is released after AH.Rec2Stream.
      /// </summary>
      System.Runtime.InteropServices.ComTypes.IStream GetEnvProps()
      {
         System.Runtime.InteropServices.ComTypes.IStream strmProps = null;
         IWDBRec recEnv = null;
         IWDBRecStrm strmRec = null;

         AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFScanMessage::GetEnvProps()");

         recEnv = AH.NewWDBRec();
         recEnv.SetType(WDBID.WDBREC_IMFTUNE_ENV_ID);
         recEnv[WDBID.WDBFLD_EXCHVER_ID] = 2;

         if (AH.m_bAddr)
         {
            recEnv[WDBID.WDBFLD_LICCRACK_ID] = false;
         }
         else
         {
            lock (AH.m_LockCnt)
            {
               recEnv[WDBID.WDBFLD_LICCRACK_ID] = (AH.m_iScanCnt >= AH.SCANLIMIT);
            }
         }
         recEnv[WDBID.WDBFLD_PROCAUTH_ID] = false;

         strmRec = (IWDBRecStrm)recEnv;
         strmProps = AH.Rec2Stream(strmRec);
         strmRec = null;

         while (Marshal.ReleaseComObject(recEnv) > 0) { };
         AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFScanMessage::GetEnvProps()");

         return strmProps;
      }

      /// <summary>
      /// Each read returns a new ComStream over its own MIME read stream.
      /// </summary>
      System.Runtime.InteropServices.ComTypes.IStream GetEmailStrm()
      {
         return new ComStream(m_mail.GetMimeReadStream());
      }

      /// <summary>
      /// Replaces the message content by copying the whole COM stream into the mail item's MIME
      /// write stream in 100 KB chunks.
      /// </summary>
      unsafe void SetEmailStrm(System.Runtime.InteropServices.ComTypes.IStream strmIn)
      {
         int iBytesProcessed = 0;
         const int MAX_BYTES = 1024*100;   //100K
         byte[] buffFile = new byte[MAX_BYTES];

         AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFScanMessage::SetEmailStrm()");

         using (System.IO.Stream tempOutputStream = this.m_mail.GetMimeWriteStream())
         {
            // The count starts at 1 so the loop runs at least once. The stream is rewound to its
            // start (origin 0, no new-position output) so content is copied from the beginning
            // even if it was read before.
            iBytesProcessed = 1;
            strmIn.Seek(0, 0, new IntPtr(0));
            while (iBytesProcessed > 0)
            {
               iBytesProcessed = 0;
               // Read stores the count through the pointer to the local, and 0 means end of
               // stream, which ends the loop. For example, 250 KB of content is copied as 100 KB,
               // 100 KB and 50 KB, followed by a read of 0.
               strmIn.Read(buffFile, MAX_BYTES, new IntPtr(&iBytesProcessed));
               if (iBytesProcessed > 0)
               {
                  tempOutputStream.Write(buffFile, 0, iBytesProcessed);
               }
            }
            // Flushing inside the using block pushes the written content to the mail item before
            // the write stream is disposed.
            tempOutputStream.Flush();
         }

         AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFScanMessage::SetEmailStrm()");
      }

      #region IMFTCoreNet40.IWDIMFMsg Members

      /// <summary>
      /// Both get and set forward to the public indexer, so calls through IWDIMFMsg share its
      /// logging and validation.
      /// </summary>
      object IWDIMFMsg.this[WDIMFPROP PropID]
      {
         get
         {
            return this[PropID];
         }
         set
         {
            this[PropID] = value;
         }
      }

      #endregion
   }
}
