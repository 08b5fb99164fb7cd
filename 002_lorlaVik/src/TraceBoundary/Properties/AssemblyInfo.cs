using System.Runtime.CompilerServices;

// The test assembly reaches the internal licence session flag (Lics.StoreSessionOk).
[assembly: InternalsVisibleTo("Program.Tests")]
