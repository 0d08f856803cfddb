using System.Runtime.CompilerServices;

// The tests and the example command call the text import parsing (TextImportWizard.TextTransform),
// which the wizard keeps internal.
[assembly: InternalsVisibleTo("Cyrarex.Tests")]
[assembly: InternalsVisibleTo("Cyrarex.Example")]
