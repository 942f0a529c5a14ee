using System.Runtime.CompilerServices;

// The tests (tests/InstallerTests.cs) call the installer's internal methods (publicFun) directly.
[assembly: InternalsVisibleTo("tests")]
