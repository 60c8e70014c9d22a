/*
 * Wraps one received SMTP message, its session and its event source so the filtering core can read
 * message data through IWDIMFMsg and act on the message by writing properties. Reads return the
 * API version, a message-properties record, an environment-properties record or the MIME content
 * as a COM stream; records are built fresh per read, passed to AH.Rec2Stream and released at once.
 * Writes add a BCC recipient, drop or reject the message, redirect it to a single recipient, or
 * replace its MIME content, and the three filtering actions set a flag the caller reads through
 * Filtered. Indexer and explicit interface calls log entry and exit and rethrow any exception
 * after logging it.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Exchange.Data.Transport;
using Microsoft.Exchange.Data.Transport.Smtp;
using wdb64net20;
using IMFTCoreNet20;
using System.Net.Sockets;

namespace ZaldeRia.IMFTune.Agents
{
    internal class IMFScanMessage : IWDIMFMsg
    {
        private ReceiveMessageEventSource m_source;
        private SmtpSession m_session;
        private MailItem m_mail;

        /// <summary>
        /// Starts false and becomes true only in the setter for drop, reject and reject-recipient;
        /// nothing resets it.
        /// </summary>
        private bool m_bFiltered;

        public IMFScanMessage(ReceiveMessageEventSource rr, SmtpSession ss, MailItem mm)
        {
            m_source = rr;
            m_session = ss;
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
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFScanMessage::get(" + PropID.ToString() + ")");

                    switch (PropID)
                    {
                        case WDIMFPROP.IMF_PROP_MSGPROPS:
                            v = GetMsgProps();
                            break;
                        case WDIMFPROP.IMF_PROP_ENVPROPS:
                            v = GetEnvProps();
                            break;
                        // Each read of this property wraps a new MIME read stream, so the consumer
                        // gets the mail item's content as it is at that moment.
                        case WDIMFPROP.IMF_PROP_MSGSTRM:
                            v = GetEmailStrm();
                            break;
                        case WDIMFPROP.IMF_PROP_AGENTAPIVER:
                            v = (int)1;
                            break;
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
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFScanMessage::get()");
                }

                return v;
            }
            // Set
            set
            {
                try
                {
                    // The value's runtime type is logged, then each property checks it by exact
                    // type comparison, so only a string (a BSTR on the COM side) is accepted where
                    // one is expected.
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFScanMessage::set(" + PropID.ToString() + ", Value Type: " + value.GetType().ToString() + ")");

                    switch (PropID)
                    {
                        case WDIMFPROP.IMF_PROP_ADDBCC:
                            // Adds the address as an extra envelope recipient and leaves the
                            // existing ones in place; only the envelope list changes, the MIME
                            // headers are not edited here.
                            if (value.GetType() == typeof(string)) m_mail.Recipients.Add(new RoutingAddress((string)value));
                            else throw (new ArgumentException("Invalid Value String (BSTR) Expected."));
                            break;
                        case WDIMFPROP.IMF_PROP_DROP:
                            // The message is refused with the queued-for-delivery response built
                            // from its message ID rather than a 550 error, and the written value
                            // is ignored.
                            m_bFiltered = true;
                            m_source.RejectMessage(SmtpResponse.QueuedMailForDelivery(m_mail.Message.MessageId));
                            break;
                        case WDIMFPROP.IMF_PROP_REJECT:
                            // The flag is set before the value type is checked, so it stays true
                            // even if this call then throws.
                            m_bFiltered = true;
                            // A DBNull value, which is how a COM null variant arrives, gets the
                            // default 550 5.7.1 text; a string becomes the response text with the
                            // same codes.
                            if (value.GetType() == typeof(System.DBNull)) m_source.RejectMessage(new SmtpResponse("550", "5.7.1", "Requested action not taken: message refused"));
                            else if (value.GetType() == typeof(string)) m_source.RejectMessage(new SmtpResponse("550", "5.7.1", (string)value));
                            else throw (new ArgumentException("Invalid Value String (BSTR) Expected."));
                            break;
                        case WDIMFPROP.IMF_PROP_REJECTRCPT:
                            m_bFiltered = true;
                            if (value.GetType() == typeof(string))
                            {
                                // All current recipients are replaced by the single given address,
                                // so for example three recipients become one.
                                m_mail.Recipients.Clear();
                                m_mail.Recipients.Add(new RoutingAddress((string)value));
                            }
                            else throw (new ArgumentException("Invalid Value String (BSTR) Expected."));
                            break;
                        // Passing agent data is refused with NotImplementedException, which is
                        // logged and rethrown like the other errors.
                        case WDIMFPROP.IMF_PROP_PASSAGENTDATA:
                            throw (new NotImplementedException("Property Not supported"));
                        case WDIMFPROP.IMF_PROP_MSGSTRM:
                            // Any COM object passes this check and is then cast to IStream, so a
                            // COM object lacking that interface fails at the cast.
                            if (Marshal.IsComObject(value)) SetEmailStrm((IStream)value);
                            else throw (new ArgumentException("Invalid Value COM Object (IStream) expected."));
                            break;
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
                    AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFScanMessage::set()");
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

        // Internal Functions

        public bool Filtered()
        {
            // Lets the caller check, after the core has run, whether this message was dropped,
            // rejected or redirected.
            return m_bFiltered;
        }

        /// <summary>
        /// Parses the MIME headers and returns true only when an SCL header is present and its
        /// value lies in -1..9, giving the value, its position from the parser and any report
        /// header text. For example "7" yields 7 and true; "12" logs a warning, resets to 0 and
        /// returns false; a non-numeric value throws in int.Parse, is logged and returns false. In
        /// the out-of-range and unparsable cases iSCLPos stays -1 and sReport stays empty.
        /// </summary>
        private bool GetSCL(Stream Mime, out int iSCL, out int iSCLPos, out string sReport)
        {
            bool rb = false;

            // Out values are set first because a C# out parameter must be assigned on every path,
            // including the exception path.
            iSCL = 0;
            iSCLPos = -1;
            sReport = "";

            try
            {
                AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin GetSCL()");

                ParsingData hp = new ParsingData();

                HdrParse.ProcessHeaders(Mime, hp.HEADERS, new HdrParse.FoundHeader(hp.HeaderProcess), null);

                if (hp.m_Scl != null)
                {
                    // NumberStyles.Integer allows surrounding whitespace and a leading sign, so a
                    // header value such as " -1" parses to -1.
                    iSCL = int.Parse(hp.m_Scl.Value, System.Globalization.NumberStyles.Integer);

                    if (iSCL < -1 || iSCL > 9)
                    {
                        AH.m_log.LogMessage(Diagnostics.LogType.Warning, "Invalid SCL Value (ignoring):  " + iSCL.ToString());
                        iSCL = 0;
                    }
                    else
                    {
                        rb = true;
                        iSCLPos = hp.m_Scl.Pos;
                        // get report if any
                        if (hp.m_Report != null)
                        {
                            sReport = hp.m_Report.Value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                rb = false;
                AH.m_log.LogMessage(Diagnostics.LogType.Error, "EXCEPTION!!");
                AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Message:  " + e.Message);
                AH.m_log.LogMessage(Diagnostics.LogType.Error, "  Source:   " + e.Source);
            }
            finally
            {
                AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready GetSCL(" + iSCL.ToString() + ") = " + rb.ToString());
            }

            return rb;
        }

        // Managed Helpers

        private IStream GetMsgProps()
        {
            IStream mpsm = null;
            IWDBRec rxx;
            IWDBRecList rxl;

            System.Net.IPAddress iiip;
            int iSCL, iSCLPos;
            string sReport;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFScanMessage::GetMsgProps()");

            rxx = AH.NewWDBRec();
            rxx.SetType(WDBID.MAIL_TPMSGV1);
            rxx.set_PropDat(WDBID.MAIL_PROPSVER, 2);
            // A session without a hello domain sends an empty string instead of null.
            rxx.set_PropDat(WDBID.MAIL_PROPSTR_SMTPDOMAIN, m_session.HelloDomain == null ? "" : m_session.HelloDomain);
            rxx.set_PropDat(WDBID.MAIL_PROPSTR_SMTPFROM, m_mail.FromAddress.ToString());

            // recipients

            rxl = (IWDBRecList)rxx;

            // Same per-recipient entry as the address wrapper, one per envelope recipient in
            // collection order.
            foreach (EnvelopeRecipient ee in m_mail.Recipients)
            {
                rxl.AddNew((WDBID)0x01030391, ee.Address.ToString());
            }

            rxl = null;

            // client IP address, preferring the last external one

            if (m_session.LastExternalIPAddress != null)
                iiip = m_session.LastExternalIPAddress;
            else if (m_session.RemoteEndPoint != null)
                iiip = m_session.RemoteEndPoint.Address;
            else
                iiip = null;

            // first the original address

            if (iiip != null)
            {
                // The chosen address is stored as text, or as an empty string when neither the
                // last external address nor the remote endpoint is available.
                rxx.set_PropDat(WDBID.MAIL_PROPSTR_SMTPIPADDR, iiip.ToString());
            }
            else
            {
                rxx.set_PropDat(WDBID.MAIL_PROPSTR_SMTPIPADDR, "");
            }

            // then the IPv4/IPv6/etc

            if (iiip == null)
            {
                // The IP type follows the address family: IPv4 and IPv6 map to their own types,
                // while a missing address or any other family is reported as unknown.
                rxx.set_PropDat(WDBID.MAIL_PROPBYT_IPTYPE, WDBIPType.WDBIPType_Unknown);
            }
            else if (iiip.AddressFamily == AddressFamily.InterNetwork)
            {
                rxx.set_PropDat(WDBID.MAIL_PROPBYT_IPTYPE, WDBIPType.WDBIPType_IP4);
            }
            else if (iiip.AddressFamily == AddressFamily.InterNetworkV6)
            {
                rxx.set_PropDat(WDBID.MAIL_PROPBYT_IPTYPE, WDBIPType.WDBIPType_IP6);
            }
            else
            {
                rxx.set_PropDat(WDBID.MAIL_PROPBYT_IPTYPE, WDBIPType.WDBIPType_Unknown);
            }


            // SCL
            if (m_session.AntispamBypass == false &&
                GetSCL(m_mail.GetMimeReadStream(), out iSCL, out iSCLPos, out sReport))
            {
                // Reached only when the session does not bypass antispam and GetSCL succeeded;
                // because && short-circuits, a bypassing session never has its MIME stream parsed.
                rxx.set_PropDat(WDBID.MAIL_PROPB_SCLFOUND, true);
                rxx.set_PropDat(WDBID.MAIL_PROPBYT_SCL, iSCL);
                rxx.set_PropDat(WDBID.MAIL_PROPDWRD_OFFSET, iSCLPos);
                rxx.set_PropDat(WDBID.MAIL_PROPSTR_HDRPATCH, sReport);
            }
            else
            {
                rxx.set_PropDat(WDBID.MAIL_PROPB_SCLFOUND, false);
                // leave values as set in rec constructor
            }

            // bPastLimit
            if (AH.m_bAddr)
            {
                // When AH.m_bAddr is set the limit is always reported as not reached and the
                // counter is not read.
                rxx.set_PropDat(WDBID.MAIL_PROPB_PASTLIMIT, false);
            }
            else
            {
                // The comparison is made under AH.m_LockCnt, as in GetEnvProps; the limit counts
                // as reached once m_iScanCnt is equal to or above SCANLIMIT, for example a count
                // of 100 against a limit of 100 reports true.
                lock (AH.m_LockCnt)
                {
                    rxx.set_PropDat(WDBID.MAIL_PROPB_PASTLIMIT, (AH.m_iScanCnt >= AH.SCANLIMIT));
                }
            }

            // bAuthenticated
            rxx.set_PropDat(WDBID.MAIL_PROPB_AUTHENTICATED, m_session.AuthenticationSource != AuthenticationSource.Anonymous);

            // bSkipIMF
            rxx.set_PropDat(WDBID.MAIL_PROPB_SKIPIMF, false);

            // Convert WDB to Stream

            mpsm = AH.Rec2Stream((IWDBRecStrm)rxx);

            // Releases the record's wrapper down to zero references so it is freed now; rxx is
            // unusable afterwards.
            while (Marshal.ReleaseComObject(rxx) > 0)
                ;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFScanMessage::GetMsgProps()");

            return mpsm;
        }

        private IStream GetEnvProps()
        {
            IStream epsm = null;
            IWDBRec rxx;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFScanMessage::GetEnvProps()");

            rxx = AH.NewWDBRec();
            // The environment record has its own type and carries only the version, the past-limit
            // flag and an API-use flag that is always false.
            rxx.SetType(WDBID.MAIL_TPENVV1);
            rxx.set_PropDat(WDBID.MAIL_PROPSVER, 2);

            // bPastLimit
            if (AH.m_bAddr)
            {
                rxx.set_PropDat(WDBID.MAIL_PROPB_PASTLIMIT, false);
            }
            else
            {
                lock (AH.m_LockCnt)
                {
                    rxx.set_PropDat(WDBID.MAIL_PROPB_PASTLIMIT, (AH.m_iScanCnt >= AH.SCANLIMIT));
                }
            }

            // bApiDirectUse
            rxx.set_PropDat(WDBID.MAIL_PROPB_ASAPI, false);

            // Convert WDB to Stream

            epsm = AH.Rec2Stream((IWDBRecStrm)rxx);

            while (Marshal.ReleaseComObject(rxx) > 0)
                ;

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFScanMessage::GetEnvProps()");

            return epsm;
        }

        private IStream GetEmailStrm()
        {
            // No reference to the wrapper or the MIME stream is kept here; each call creates a new
            // pair.
            return (IStream) new ComStream(m_mail.GetMimeReadStream());
        }

        unsafe private void SetEmailStrm(IStream strmIn)
        {
            int rr = 0;
            // A 102400-byte buffer bounds each read, so larger messages are copied in several
            // passes.
            byte[] bb = new byte[102400];

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Begin IMFScanMessage::SetEmailStrm()");

            using (Stream mmm = m_mail.GetMimeWriteStream())
            {
                // rr starts at 1 only so the loop body runs at least once.
                rr = 1;

                // Seek origin 0 is the start of the stream, so the whole source is copied even if
                // it was read before.
                strmIn.Seek(0, 0, new IntPtr(0));

                while (rr > 0)
                {
                    rr = 0;
                    // Read writes the number of bytes it got into rr through the pointer; since rr
                    // was zeroed just before, a read that reports nothing ends the loop.
                    strmIn.Read(bb, 102400, new IntPtr(&rr));

                    if (rr > 0)
                    {
                        mmm.Write(bb, 0, rr);
                    }
                }

                // The write stream is disposed at the end of the using block even if Read or Write
                // throws.
                mmm.Flush();
            }

            AH.m_log.LogMessage(Diagnostics.LogType.Debug, "Ready IMFScanMessage::SetEmailStrm()");
        }
    }
}
