using System.Runtime.CompilerServices;

// The NUnit tests in tests/eTiling.Tests reach the program's internal classes.
[assembly: InternalsVisibleTo("eTiling.Tests")]
