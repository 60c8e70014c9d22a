/*
 * Keeps the rules wizard's shared state in one instance, made by a static field initializer and
 * reached through Get. It owns three header choice lists built from fixed arrays of header names,
 * and the catalogs of condition, exception and action items that PopulateRules rebuilds. It also
 * holds the rule record being edited, plus the action record and the condition and exception
 * collections that SetRecord takes from it. Condition items reach the header lists through Get, so
 * the catalogs can only be built once the instance exists.
 */
using System;
using System.Collections;
using wdbnet20;
using WDBConst=WDBNET20.WDBConst;
using ZaldeRia.Controls;

namespace ZaldeRia.RulesWizard
{
	public class Globals
	{
		/// <summary>
		/// Conditions and exceptions hold separate item objects built from the same catalog, and
		/// actions hold their own smaller catalog.
		/// </summary>
		private ArrayList	m_conditions=new ArrayList();
		private ArrayList	m_exceptions=new ArrayList();
		private ArrayList	m_actions=new ArrayList();

		// Selection/Manual entryies for headers
		private SelItems	m_standardhdrlist;
		/// <summary>
		/// The selection list omits Subject, while the manual and standard lists include it.
		/// </summary>
		private SelItems	m_selectionhdrlist;
		private SelItems	m_manualhdrlist;

		// Main record (the same one that is displayed in the List control)
		private IWDBRec		m_dbrec;

		// Helper records to filter out only the necessary stuff
		private IWDBRec		m_dbreca;
		/// <summary>
		/// DBConditions, DBExceptions and DBAction return null until SetRecord has run.
		/// </summary>
		private IWDBCollection	m_dbcond;
		private IWDBCollection	m_dbexce;

		// Flag to indicate new rule
		private bool		m_bnewrule;

		/// <summary>
		/// Private, so the static field s_global holds the only instance.
		/// </summary>
		private Globals()
		{
			// This list has no Subject entry, because Subject has its own word conditions.
			string[] standardlist=new string[]{"Action", "Arrival-Date", "Bcc", "CC", "Comments", "Content-Description", "Content-Disposition",
                "Content-ID", "Content-Location", "Content-Transfer-Encoding", "Content-Type", "Date", "Diagnostic-Code", "Disposition",
                "DSN-Gateway", "Encrypted", "Error", "Failure", "Final-Log-Id", "Final-Recipient", "From", "In-Reply-To", "Keywords", 
                "Last-Attempt-Date", "MDN-Gateway", "Message-ID", "MIME-Version", "Original-Envelope-Id", "Original-Message-id", 
                "Original-Recipient", "Received", "Received-From-MTA", "References", "Remote-MTA", "Reply-To", "Reporting-MTA", 
                "Reporting-UA", "Resent-bcc", "Resent-cc", "Resent-Date", "Resent-From", "Resent-Message-ID", "Resent-Reply-To",
                "Resent-Sender", "Resent-To", "Return-path", "Sender", "Status", "To", "Warning", "Will-Retry-Until"};

			// Same names as standardlist plus Subject.
			string[] standardlistex=new string[]{"Action", "Arrival-Date", "Bcc", "CC", "Comments", "Content-Description", "Content-Disposition",
                "Content-ID", "Content-Location", "Content-Transfer-Encoding", "Content-Type", "Date", "Diagnostic-Code", "Disposition",
                "DSN-Gateway", "Encrypted", "Error", "Failure", "Final-Log-Id", "Final-Recipient", "From", "In-Reply-To", "Keywords", 
                "Last-Attempt-Date", "MDN-Gateway", "Message-ID", "MIME-Version", "Original-Envelope-Id", "Original-Message-id", 
                "Original-Recipient", "Received", "Received-From-MTA", "References", "Remote-MTA", "Reply-To", "Reporting-MTA", 
                "Reporting-UA", "Resent-bcc", "Resent-cc", "Resent-Date", "Resent-From", "Resent-Message-ID", "Resent-Reply-To",
                "Resent-Sender", "Resent-To", "Return-path", "Sender", "Status", "Subject", "To", "Warning", "Will-Retry-Until"};
		
            // The selection list feeds the standard-header "contain words" items, so Subject
            // cannot be picked there.
            m_selectionhdrlist=new SelItems(standardlist, SelMode.SelectionList);
			// The manual list feeds both custom-header items.
			m_manualhdrlist=new SelItems(standardlistex, SelMode.ManualEntry);
            // The standard list feeds the "present and not empty" standard-header item.
            m_standardhdrlist = new SelItems(standardlistex, SelMode.SelectionList);

			// Set up conflict messages
			m_selectionhdrlist.ConflictErrorMessage=m_manualhdrlist.ConflictErrorMessage=m_standardhdrlist.ConflictErrorMessage=
				"The name entered is that of a Standard Header. Please use the equivalent list entry for Standard Headers.";
		}

		/// <summary>
		/// Returns the instance made when the type is first initialized.
		/// </summary>
		public static Globals Get
		{
			get { return s_global; }
		}

		public SelItems StandardHeaderList
		{
			get { return m_standardhdrlist; }
		}

		public SelItems SelectionHeaderList
		{
			get	{ return m_selectionhdrlist; }
		}

		public SelItems ManualHeaderList
		{
			get	{ return m_manualhdrlist; }
		}

		/// <summary>
		/// Stores the rule record and the new-rule flag, then caches three parts of that record so
		/// later code can use DBAction, DBConditions and DBExceptions directly.
		/// </summary>
		public void SetRecord(IWDBRec dbrec, bool bnewrule)
		{
			m_dbrec=dbrec;
			m_bnewrule=bnewrule;

			// The cached parts are read through DBMain, so the record must be stored first.
			m_dbreca=(IWDBRec)DBMain[WDBConst.WDB_ID_ACTION];
			m_dbcond=(IWDBCollection)DBMain[WDBConst.WDB_ID_COLL_RULECOND];
			m_dbexce=(IWDBCollection)DBMain[WDBConst.WDB_ID_COLL_RULEEXCR];

			// Default new rule
			if(dbrec==null)
				DBAction[WDBConst.WDB_ID_AC_DELETE]=true;
		}

		public ArrayList Conditions
		{
			get { return m_conditions;	}
		}

		public ArrayList Exceptions
		{
			get { return m_exceptions; }
		}

		public ArrayList Actions
		{
			get { return m_actions; }
		}

		public bool IsNewRule
		{
			get { return m_bnewrule; }
		}

		public IWDBRec	DBMain
		{
			get	{ return m_dbrec; }
		}

		public IWDBRec DBAction
		{
			get	{ return m_dbreca; }
		}

		public IWDBCollection DBConditions
		{
			get	{ return m_dbcond; }
		}

		public IWDBCollection DBExceptions
		{
			get	{ return m_dbexce; }
		}

		/// <summary>
		/// Appends one fresh item of each condition kind to arrlist in a fixed order. The same
		/// order is used for conditions and exceptions. Items that share a HeaderID, such as the
		/// two "::HDRLIST::" header items, are told apart by UIID.
		/// </summary>
		private void PopulateRuleItems(ArrayList arrlist)
		{
			NumericRangeCLID	numeric;
			DateTimeRangeCLID	datetime;
			WordsCLID			words;
			FilenamesCLID		filenames;
			IPSubnetCLID		ipsubnet;
			HeaderListWordsCLID	headerlistwords;
			HeaderListCLID		headerlist;
			NoPropCLID			noprop;

			// Both address items use the RCPSND condition type and differ only by their header ID,
			// MAIL FROM or RCPT TO.
			EmailDomainsCLID	emaildomain=new EmailDomainsCLID("Received from %%addresses or domains%%");

			emaildomain.CondType=WDBCondType.WDBX_COND_RCPSND;
			emaildomain.HeaderID="::MAIL FROM::";
			arrlist.Add(emaildomain);

			emaildomain=new EmailDomainsCLID("Sent to recipient %%addresses or domains%%");

			emaildomain.CondType=WDBCondType.WDBX_COND_RCPSND;
			emaildomain.HeaderID="::RCPT TO::";
			arrlist.Add(emaildomain);

			// The range is open-ended, from zero up to int.MaxValue.
			numeric=new NumericRangeCLID("Total number of recipients is %%within range%%");
			numeric.HeaderID="::TOTRCPT::";
			numeric.RangeData.Minimum=0;
			numeric.RangeData.Maximum=int.MaxValue;
			numeric.SetLabelText("Specify the number of recipients:");
			arrlist.Add(numeric);

			noprop=new NoPropCLID("Recipient email alias is in subject");
			noprop.HeaderID="::RCPALIASSBJ::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			noprop=new NoPropCLID("Recipient email alias is in body");
			noprop.HeaderID="::RCPALIASBDY::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			numeric=new NumericRangeCLID("Total digits in Sender address is %%within range%%");
			numeric.HeaderID="::FROMDIGITS::";
			numeric.RangeData.Minimum=0;
			numeric.RangeData.Maximum=int.MaxValue;
			numeric.SetLabelText("Specify number of digit characters:");
			arrlist.Add(numeric);

			noprop=new NoPropCLID("Is NULL Sender");
			noprop.HeaderID="::NULLFROM::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			words=new WordsCLID("Subject contains %%words%%");
			words.HeaderID="Subject";
			arrlist.Add(words);

			words=new WordsCLID("Body contains %%words%%");
			words.HeaderID="::BDY::";
			arrlist.Add(words);

			words=new WordsCLID("Body or Subject contains %%words%%");
			words.HeaderID="::BDYSBJ::";
			arrlist.Add(words);

			// The standard and custom "present" items share the same header ID. The standard one
			// offers a fixed choice of names, and the custom one offers manual entry limited to
			// 256 characters.
			headerlist=new HeaderListCLID("%%Standard header(s)%% are present and not empty");
			headerlist.CondType=WDBCondType.WDBX_COND_HEADER;
			headerlist.HeaderID="::HDRLIST::";
			headerlist.UIID=RecordUIType.StandardHeader;
			headerlist.SelectionItems=Globals.Get.StandardHeaderList;
			headerlist.SetLabelText("Select standard header from list below:");
			arrlist.Add(headerlist);

			// The words item checks the header choice against "::HDRLIST::". FormFormat puts the
			// chosen header in front of the words phrase, so picking From would give "From
			// contains %%words%%".
			headerlistwords=new HeaderListWordsCLID("%%Standard header(s)%% contain words");
			headerlistwords.ValidationHeaderID="::HDRLIST::";
			headerlistwords.UIID=RecordUIType.StandardHeaderList;
			headerlistwords.FormFormat="{0} contains %%words%%";
			headerlistwords.SelectionItems=Globals.Get.SelectionHeaderList;
			headerlistwords.SetLabelText("Select standard header from list below:");
			arrlist.Add(headerlistwords);
			
			headerlist=new HeaderListCLID("%%Custom header(s)%% are present and not empty");
			headerlist.CondType=WDBCondType.WDBX_COND_HEADER;
			headerlist.HeaderID="::HDRLIST::";
			headerlist.UIID=RecordUIType.CustomHeader;
			headerlist.SelectionItems=Globals.Get.ManualHeaderList;
			headerlist.SetLabelText("Enter custom header in the field below:");
			// Custom header names typed by the user are capped at 256 characters.
			headerlist.TextMaxLen=256;
			arrlist.Add(headerlist);

			headerlistwords=new HeaderListWordsCLID("%%Custom header(s)%% contain words");
			headerlistwords.ValidationHeaderID="::HDRLIST::";
			headerlistwords.UIID=RecordUIType.CustomHeaderList;
			headerlistwords.FormFormat="{0} contains %%words%%";
			headerlistwords.SelectionItems=Globals.Get.ManualHeaderList;
			headerlistwords.SetLabelText("Enter custom header in the field below:");
			headerlistwords.TextMaxLen=256;
			arrlist.Add(headerlistwords);

			noprop=new NoPropCLID("Email has NO body text");
			noprop.HeaderID="::NOBDYTXT::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			noprop=new NoPropCLID("Email contains HTML body");
			noprop.HeaderID="::HASHTML::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			noprop=new NoPropCLID("Email contains attachments");
			noprop.HeaderID="::HASATT::";
			noprop.StringValue="true";
			arrlist.Add(noprop);

			words=new WordsCLID("Attachment name contains %%words%%");
			words.HeaderID="::ATTNAME::";
			arrlist.Add(words);

			filenames=new FilenamesCLID("Attachment name is exactly/matches %%filename%%");
			filenames.HeaderID="::FILENAME::";
			arrlist.Add(filenames);

			words=new WordsCLID("Email character set matches %%words%%");
			words.HeaderID="::CHARSET::";
			arrlist.Add(words);

			words=new WordsCLID("Content media type matches %%words%%");
			words.HeaderID="::MEDIA::";
			arrlist.Add(words);

			// Belongs to the IP address category instead of the default category.
			ipsubnet=new IPSubnetCLID("Sending host matches %%IPs%%");
			ipsubnet.HeaderID="::IP::";
			ipsubnet.CategoryType=WDBCategoryType.WDBX_CAT_IPADDRESS;
			arrlist.Add(ipsubnet);

			numeric=new NumericRangeCLID("Email size is %%within range%%");
			numeric.HeaderID="::EMLSIZE::";
			numeric.RangeData.Minimum=0;
			numeric.RangeData.Maximum=int.MaxValue;
			numeric.SetLabelText("Specify the Email size in KB:");
			// Different units - KB
			numeric.RangeData.SizeEntityLabel="KB";
			// The range is shown in KB, and 1024 is set as its multiplier.
			numeric.RangeData.Multiplier=1024;
			arrlist.Add(numeric);

			datetime=new DateTimeRangeCLID("Received time is %%within range%%");
			datetime.HeaderID="::RCVTIME::";
			datetime.SetLabelText("Specify the condition for the received time:");
			arrlist.Add(datetime);

			// The SCL range is capped at WDBVAL_TRUESCL_MAX and placed in the SCL category.
			numeric=new NumericRangeCLID("Spam Confidence Level (SCL) is %%within range%%");
			numeric.HeaderID="::SCL::";
			numeric.CategoryType=WDBCategoryType.WDBX_CAT_SCL;
			numeric.RangeData.Minimum=0;
			numeric.RangeData.Maximum=(int)WDBSCL.WDBVAL_TRUESCL_MAX;
			numeric.SetLabelText("Specify the Spam Confidence Level (SCL) range:");
			arrlist.Add(numeric);

			// The three SMTP items belong to the SMTP category and differ only by header ID.
			words=new WordsCLID("SMTP protocol HELO/EHLO command contains %%words%%");
			words.HeaderID="::HELO::";
			words.CategoryType=WDBCategoryType.WDBX_CAT_SMTP;
			arrlist.Add(words);

			words=new WordsCLID("SMTP protocol MAIL FROM command contains %%words%%");
			words.HeaderID="::SMTPFROM::";
			words.CategoryType=WDBCategoryType.WDBX_CAT_SMTP;
			arrlist.Add(words);

			words=new WordsCLID("SMTP protocol RCPT TO command contains %%words%%");
			words.HeaderID="::SMTPRCPT::";
			words.CategoryType=WDBCategoryType.WDBX_CAT_SMTP;
			arrlist.Add(words);
		}

		/// <summary>
		/// Rebuilds every catalog from scratch. Calling it again replaces the items instead of
		/// adding duplicates.
		/// </summary>
		public void PopulateRules()
		{
			// Clear up everything first
			Conditions.Clear();
			Exceptions.Clear();
			Actions.Clear();

			// Each call builds new item objects, so editing a condition never changes the matching
			// exception. The header lists are still shared.
			PopulateRuleItems(Conditions);
			PopulateRuleItems(Exceptions);

			NumericValueCLID		numericv;
			NoPropCLID				noprop;

			// Whitelist and Blacklist have no properties. Each sets the SCL directly to a fixed
			// constant.
			noprop=new NoPropCLID("Whitelist");
			noprop.CustomObj=new ActionData(WDBOperationType.WDB_OP_DIRECT, (int)WDBSCL.WDBVAL_SCL_WHITE);
			Actions.Add(noprop);

			noprop=new NoPropCLID("Blacklist");
			noprop.CustomObj=new ActionData(WDBOperationType.WDB_OP_DIRECT, (int)WDBSCL.WDBVAL_SCL_BLACK);
			Actions.Add(noprop);

			// A direct set with a value range of 0 to WDBVAL_TRUESCL_MAX. Its ActionData starts at
			// 0.
			numericv=new NumericValueCLID("Set Spam Confidence Level (SCL) to %%value%%");
			numericv.ValueData.Minimum=0;
			numericv.ValueData.Maximum=(int)WDBSCL.WDBVAL_TRUESCL_MAX;
			numericv.CustomObj=new ActionData(WDBOperationType.WDB_OP_DIRECT, 0);
			Actions.Add(numericv);

			// Increment and decrement accept only 1 to 9 and differ only in the ADD or SUBTRACT
			// operation.
			numericv=new NumericValueCLID("Increment Spam Confidence Level (SCL) by %%value%%");
			numericv.ValueData.Minimum=1;
			numericv.ValueData.Maximum=9;
			numericv.CustomObj=new ActionData(WDBOperationType.WDB_OP_ADD, 0);
			Actions.Add(numericv);

			numericv=new NumericValueCLID("Decrement Spam Confidence Level (SCL) by %%value%%");
			numericv.ValueData.Minimum=1;
			numericv.ValueData.Maximum=9;
			numericv.CustomObj=new ActionData(WDBOperationType.WDB_OP_SUBTRACT, 0);
			Actions.Add(numericv);
		}

		/// <summary>
		/// Set up when the type is initialized, before Get can return it.
		/// </summary>
		private static Globals s_global=new Globals();
	}
}
