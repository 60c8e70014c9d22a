using System;

namespace ZaldeRia.Controls
{
	// Flags specifying the behavior and GUI characteristics for click list items
	[Flags] public enum ClickListItemFlags
	{
		/// <summary>
		/// The values are single bits, so they can be combined; for example BoldText | CheckBox
		/// gives 0x5.
		/// </summary>
		None				= 0,
		BoldText			= 0x1,			// Bold the text controls
		Separator			= 0x2,			// Indicates that this is a separator bar
		CheckBox			= 0x4,			// Item is assocaited with a checkbox
		RadioType			= 0x8,			// Indicates that item is classified as a radio button
		ClickableImage		= 0x10,			// Indicates that the image is a button
		FullRowSelect		= 0x20,			// Indicates that the item can be selected on a row basis
		NoLinkClick			= 0x40			// Indicates that links cannot be clicked
	};
}
