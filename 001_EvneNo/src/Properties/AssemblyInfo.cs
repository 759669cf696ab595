using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("EvneNo.Tests")]
