/*
 * Exposes a transport mail item to the filtering core through the IWDIMFMsg property interface,
 * answering two property reads and refusing every write. Reads and writes arrive either through
 * the indexer or through the explicit get_PropDat/set_PropDat methods, which forward to it, so
 * both paths share the same logging and error handling. The message-properties read builds a fresh
 * record holding the sender and every envelope recipient, passes it to AH.Rec2Stream and releases
 * the record before returning that result.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Microsoft.Exchange.Data.Transport;
using wdb64net20;
using IMFTCoreNet20;

namespace ZaldeRia.IMFTune.Agents
{
    class IMFAddrMessage : IWDIMFMsg
    {
        /// <summary>
        /// Kept for the object's lifetime and read again on each message-properties request, so the
        /// recipient list reflects the item at the time of the read, not of construction.
        /// </summary>
        private MailItem m_mail;

        public IMFAddrMessage(MailItem mm)
        {
            m_mail = mm;
        }

        // IWDIMFMsg Implementation

        public object this[WDIMFPROP PropID]
        {
            // Get
            get
            {
                object v = null;

                try
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFAddrMessage::get(" + PropID.ToString() + ")");

                    switch (PropID)
                    {
                        // This class reports API version 2, whereas the scan wrapper reports 1.
                        case WDIMFPROP.IMF_PROP_AGENTAPIVER:
                            v = (int) 2;
                            break;
                        case WDIMFPROP.IMF_PROP_MSGPROPS:
                            v = GetMsgProps();
                            break;
                        // Any other property ID, including ones the scan wrapper supports, ends
                        // here with an ArgumentException.
                        default:
                            throw (new ArgumentException("Invalid Parameter Property ID"));
                    }
                }
                catch (Exception e)
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "EXCEPTION!!");
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Message:  " + e.Message);
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Source:   " + e.Source);

                    // The bare rethrow keeps the original exception and its stack trace after
                    // logging, so callers still see the failure.
                    throw;
                }
                finally
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFAddrMessage::get()");
                }

                return v;
            }
            // Set
            set
            {
                try
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFAddrMessage::set(" + PropID.ToString() + ", Value Type: " + value.GetType().ToString() + ")");

                    switch (PropID)
                    {
                        // No property is writable here; every set is logged, then refused with an
                        // ArgumentException.
                        default:
                            throw (new ArgumentException("Invalid Parameter Property ID"));
                    }
                }
                catch (Exception e)
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "EXCEPTION!!");
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Message:  " + e.Message);
                    AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Source:   " + e.Source);

                    throw;
                }
                finally
                {
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFAddrMessage::set()");
                }
            }
        }

        object IWDIMFMsg.get_PropDat(WDIMFPROP PropID)
        {
            return this[PropID];
        }

        void IWDIMFMsg.set_PropDat(WDIMFPROP PropID, object pVal)
        {
            this[PropID] = pVal;
        }

        // Managed Helpers

        private IStream GetMsgProps()
        {
            IStream mpsm = null;
            IWDBRec rxx;
            IWDBRecList rxl;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFAddrMessage::GetMsgProps()");

            rxx = AH.NewWDBRec();
            rxx.SetType(WDBID.MAIL_TPMSGV1);
            rxx.set_PropDat(WDBID.MAIL_PROPSVER, 2);
            rxx.set_PropDat(WDBID.MAIL_PROPSTR_SMTPFROM, m_mail.FromAddress.ToString());

            // recipients

            rxl = (IWDBRecList) rxx;

            // One list entry is added per envelope recipient, in collection order; with no
            // recipients the record carries only the version and the sender.
            foreach (EnvelopeRecipient ee in m_mail.Recipients)
            {
                rxl.AddNew((WDBID) 0x01030391,ee.Address.ToString());
            }

            rxl = null;

            // Convert WDB to Stream

            mpsm = AH.Rec2Stream((IWDBRecStrm) rxx);

            // ReleaseComObject returns the wrapper's remaining reference count, so looping until
            // zero frees the record now instead of at garbage collection; rxx must not be used
            // afterwards.
            while (Marshal.ReleaseComObject(rxx) > 0)
                ;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFAddrMessage::GetMsgProps()");

            return mpsm;
        }
    }
}
