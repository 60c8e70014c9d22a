/*
 * Sorts list view items alphabetically by their text, ignoring case.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace TalriTia
{
	public class NonCaseSensitiveComparer : IComparer
	{
		#region IComparer Members

		public int Compare(object x, object y)
		{
			// Both arguments must be ListViewItem; any other object type throws
			// InvalidCastException.
			return (String.Compare(((ListViewItem)x).Text, ((ListViewItem)y).Text, true));
		}

		#endregion
	}
}
