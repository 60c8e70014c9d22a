/*
 * Exposes a received mail item to the IMFTCoreNet40 filter core through the IWDIMFMsg indexer, in
 * a reduced form that offers only the message properties and a processing type of 2. Reading
 * WDIMF_MSGPROPS builds a WDB record holding the Exchange version marker, the sender and every
 * envelope recipient. It serializes that record to a COM IStream through AH.Rec2Stream and then
 * releases the record. Each access is logged through AH.m_log, and errors are logged and rethrown.
 */
namespace ZaldeRia.IMFTune.Agents
{
   using System;
   using IMFTCoreNet40;
   using wdb64net40;
   using ZaldeRia.Diagnostics;
   using System.Runtime.InteropServices;
   using Microsoft.Exchange.Data.Transport;

   class IMFAddrMessage : IWDIMFMsg
   {
      /// <summary>
      /// The mail item is read again on each WDIMF_MSGPROPS request, and the class holds no other
      /// state, so every read reflects the recipients as they are at that moment.
      /// </summary>
      MailItem m_mail;

      public IMFAddrMessage(MailItem mm)
      {
         this.m_mail = mm;
      }

      /// <summary>
      /// Only two property IDs are readable: WDIMF_MSGPROPS returns a freshly built stream and
      /// WDIMF_PROCTYPE returns the boxed int 2, where IMFScanMessage returns 1. Any other ID
      /// throws ArgumentException, which the catch logs before rethrowing; the finally block logs
      /// completion on every path.
      /// </summary>
      public object this[WDIMFPROP PropID]
      {
         get
         {
            object objRet = null;

            try
            {
               AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFAddrMessage::get(" + PropID + ")");

               switch (PropID)
               {
                  case WDIMFPROP.WDIMF_MSGPROPS:
                     objRet = GetMsgProps();
                     break;

                  case WDIMFPROP.WDIMF_PROCTYPE:
                     objRet = 2;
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
               AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFAddrMessage::get()");
            }

            return objRet;
         }
         set
         {
            // No property can be written here, because the setter logs and throws
            // ArgumentException for every ID. A null value makes the GetType call in the log line
            // throw NullReferenceException instead, which is logged and rethrown the same way.
            try
            {
               AH.m_log.LogMessage(LogType.DEBUG,
                   "Begin IMFAddrMessage::set(" + PropID +
                   ", Value Type: " + value.GetType().ToString() + ")");

               throw new ArgumentException("Invalid Parameter Property ID");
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
               AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFAddrMessage::set()");
            }
         }
      }


      /// <summary>
      /// Builds a record of type WDBREC_IMFTUNE_MSG_ID with WDBFLD_EXCHVER_ID set to 2, the sender,
      /// and one WDBFLD_IMFTMSG_RCPT_ID entry per envelope recipient in order, so three recipients
      /// yield three entries. Unlike IMFScanMessage, it adds no EHLO, IP, SCL or authentication
      /// fields.
      /// </summary>
      System.Runtime.InteropServices.ComTypes.IStream GetMsgProps()
      {
         System.Runtime.InteropServices.ComTypes.IStream strmProps = null;
         IWDBRec recMsg = null;
         IWDBRecList recList = null;
         IWDBRecStrm strmRec = null;

         AH.m_log.LogMessage(LogType.DEBUG, "Begin IMFAddrMessage::GetMsgProps()");

         recMsg = AH.NewWDBRec();
         recMsg.SetType(WDBID.WDBREC_IMFTUNE_MSG_ID);
         recMsg[WDBID.WDBFLD_EXCHVER_ID] = 2;
         recMsg[WDBID.WDBFLD_IMFTMSG_FROM_ID] = m_mail.FromAddress.ToString();

         // The list view and the stream view are casts of the same COM wrapper as recMsg, so
         // releasing recMsg covers them.
         recList = (IWDBRecList)recMsg;
         foreach (EnvelopeRecipient er in m_mail.Recipients)
         {
            recList.AddNew(WDBID.WDBFLD_IMFTMSG_RCPT_ID, er.Address.ToString());
         }
         recList = null;

         strmRec = (IWDBRecStrm)recMsg;
         strmProps = AH.Rec2Stream(strmRec);
         // Once the stream exists, the record is no longer needed; the loop that follows calls
         // ReleaseComObject until the wrapper's count reaches zero, so the record is not held
         // until garbage collection.
         strmRec = null;

         while (Marshal.ReleaseComObject(recMsg) > 0) { };
         AH.m_log.LogMessage(LogType.DEBUG, "Ready IMFAddrMessage::GetMsgProps()");

         return strmProps;
      }

      #region IMFTCoreNet40.IWDIMFMsg Members

      /// <summary>
      /// Both get and set forward to the public indexer, so callers through IWDIMFMsg get the same
      /// logging and errors.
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
