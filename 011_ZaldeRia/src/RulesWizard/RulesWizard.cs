using System;
using System.Threading;
using System.Windows.Forms;

using ZaldeRia.Controls;

using wdbnet20;

using Microsoft.Win32;

namespace ZaldeRia.RulesWizard
{
	#region Custom Exception Handling
	
	internal class CustomExceptionHandler
	{
		public void OnThreadException(object sender, ThreadExceptionEventArgs t)
		{
			// Shows only the exception message, with no stack trace, then ends the whole
			// application instead of resuming.
			string errorMsg = "An error occurred please contact the software vendor with the following information:\n\n";
			errorMsg = errorMsg + t.Exception.Message;
			MessageBox.Show (errorMsg, "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			Application.Exit ();
		}
	};

	#endregion

	#region StringValue Custom Class and Support

	// This custom class is used to add a StringValue to the application
	internal class StringValueCLID : ClickListItemData
	{
		// Private Members
		private string m_labeltext = String.Empty;
		private string m_strvalue = String.Empty;
		/// <summary>
		/// Starts as manual entry with no item list, so a dialog can open even if SelectionItems is
		/// never set.
		/// </summary>
		private SelItems m_sel = new SelItems (null, SelMode.ManualEntry);	// required

		// Constructor
		public StringValueCLID (string sform) : base (sform) {}

		// Public Functions
		public void SetLabelText (string slabel) { m_labeltext = slabel; }

		// PopulateFromRecord functions are called internally by the framework if you have overriden them
		// to populate the properties of the object from the database when the list is built

		public override bool PopulateFromRecord(IWDBRec wdbrec)
		{
			if (!base.PopulateFromRecord(wdbrec))
				return false;

			// Grab the stringvalue property and assign it
			IWDBCollection pdef = (IWDBCollection) wdbrec.get_PropDat (WDBID.pidStringValue);

			// An empty collection leaves StringValue and LinkText unchanged, and the load still
			// counts as a success.
			if (pdef.Count >= 1)				// We can just grab the first one in the def
			{
				StringValue = (string) pdef[0];		// Need to use an explicit cast
				LinkText = StringValue;				// For display
			}

			return true;
		}

		// To Record methods are called internally by the framework if you have overriden them
		// to record the properties of the object onto the database when the list is saved

		public override bool ToRecord (WDBRecClass wdbrec)
		{
			// The base record is written first, and a false result stops the string value from
			// being added.
			if (!base.ToRecord (wdbrec))
				return false;

			// Get the stringvalue
			IWDBCollection pdef = (IWDBCollection) wdbrec.get_PropDat (WDBID.pidStringValue);
			
			// Add the stringvalue
			pdef.Add (StringValue);

			return true;
		}

		// Called when the click item is double clicked or when it is focused and enter is pressed

		public override void ShowProperties (bool bcontext)
		{
			using (StringValueForm dlg = new StringValueForm (this, m_labeltext, m_sel))
			{
				dlg.StringValue = StringValue;

				// Cancelling the dialog keeps the old value and skips marking the item
				// initialized.
				if (dlg.ShowDialog () != DialogResult.OK)
					return;

				StringValue = dlg.StringValue;
			}

			// Both the link text and the initialized flag are updated only after an OK result.
			LinkText = StringValue;		// For display
			Initialized = true;

			base.ShowProperties (bcontext);
		}

		// Public Properties
		public string StringValue
		{
			get {return m_strvalue;}
			set {m_strvalue = value;}
		}

		public SelItems SelectionItems
		{
			set 
			{ 
				// A null value is rejected, so m_sel is never null once it has been set.
				if (value == null)
					throw new ArgumentNullException ();

				m_sel = value;
			}
		}
	};
	
	// Allowable modes for selection
	public enum SelMode
	{
		SelectionList	= 0,
		ManualEntry		= 1
	};

	// SelItems Class
	public class SelItems
	{
		// Constructors
		public SelItems (string[] asitems, SelMode smmode)
		{
			// Only a selection list needs items; manual entry accepts a null array.
			if (smmode == SelMode.SelectionList && asitems == null)
				throw new ArgumentNullException ();

			m_items = asitems;

			m_smmode = smmode;
		}

		// Public Functions
		public bool Exists (string scheckitem)
		{
			// With no items nothing can conflict, so manual entry without a list never finds a
			// duplicate.
			if (this.Items == null)
				return false;

			foreach (string s in this.Items)
			{
				// The match ignores case, so "Rule" counts as a duplicate of "rule".
				if (s.ToLower () == scheckitem.ToLower ())
					return true;
			}

			return false;
		}

		// Public Properties
		public string ConflictErrorMessage
		{
			set {m_conflicterrormessage = value;}
			get {return m_conflicterrormessage;}
		}

		public SelMode	Mode {get {return m_smmode;}}
		public string[] Items {get {return m_items;}}

		// Private Members
		private string[]	m_items;
		private SelMode		m_smmode = SelMode.ManualEntry;
		private string		m_conflicterrormessage = "Entry with same name exists.";
	};

	#endregion
}
