using System.Runtime.CompilerServices;

// The tests and the example read the keyword storage through its internal queries
// (GetString/GetInt/GetFloat) and run the internal template checks.
[assembly: InternalsVisibleTo("Cyrarex.Tests")]
[assembly: InternalsVisibleTo("Cyrarex.Example")]
