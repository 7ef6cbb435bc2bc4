using NUnit.Framework;
using eTiling.ProtectCheck;

namespace eTiling.GateTests
{
	/// <summary>
	/// Opens the licence gate for this test process the way a WinROOF demo host does
	/// (FormStartMenu calls ProtectChecker.Free), before any test of this assembly runs.
	/// </summary>
	[SetUpFixture]
	public class GateSetUp
	{
		[OneTimeSetUp]
		public void Free()
		{
			ProtectChecker.Free();
		}
	}
}
