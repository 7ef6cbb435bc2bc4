using System.Runtime.CompilerServices;

// The NUnit tests in tests/eTiling.Tests and tests/eTiling.GateTests reach the program's internal classes.
[assembly: InternalsVisibleTo("eTiling.Tests")]
[assembly: InternalsVisibleTo("eTiling.GateTests")]
