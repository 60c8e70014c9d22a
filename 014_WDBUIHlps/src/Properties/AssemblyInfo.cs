using System.Runtime.CompilerServices;

// The tests reach the toolbar's button bounds.
[assembly: InternalsVisibleTo("WDBUIHlps.Tests")]
