using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cyrarex.Tests")]
[assembly: InternalsVisibleTo("Cyrarex.Example")]
