/*
 * Checks NameRepeatCanceller against a list of taken names that grows step by step. A name that is
 * not taken comes back unchanged. A taken name gets a "-N" suffix one higher than the highest
 * number already used for its base name. FindBaseName strips the suffix, and GetNumber reads it as
 * an integer.
 */
using System.Collections.Generic;

using NUnit.Framework;

namespace eTiling.Test
{
    [TestFixture]
    public class NameRepeatCancellerTest
    {
        [Test]
        public void Test()
        {
            List<string> names = new List<string>();
            names.Add("a");

            Assert.AreEqual(false, NameRepeatCanceller.IsRepeats("b", names.ToArray()));
            Assert.AreEqual("b", NameRepeatCanceller.CancelRepeat("b", names.ToArray()));

            Assert.AreEqual(true, NameRepeatCanceller.IsRepeats("a", names.ToArray()));
            Assert.AreEqual("a", NameRepeatCanceller.FindBaseName("a", names.ToArray()));

            Assert.AreEqual(true, NameRepeatCanceller.IsRepeats("a", names.ToArray()));
            Assert.AreEqual("a", NameRepeatCanceller.FindBaseName("a", names.ToArray()));
            // With only "a" taken, numbering starts at 2, not 1.
            Assert.AreEqual("a-2", NameRepeatCanceller.CancelRepeat("a", names.ToArray()));

            names.Add("a-2");
            Assert.AreEqual(true, NameRepeatCanceller.IsRepeats("a-2", names.ToArray()));
            Assert.AreEqual("a", NameRepeatCanceller.FindBaseName("a-2", names.ToArray()));
            Assert.AreEqual(2, NameRepeatCanceller.GetNumber("a-2"));
            Assert.AreEqual(3, NameRepeatCanceller.GetNextNumber("a-2", names.ToArray()));
            Assert.AreEqual("a-3", NameRepeatCanceller.CancelRepeat("a", names.ToArray()));
            // A suffixed input is first reduced to base "a", so it gives "a-3" rather than
            // "a-2-2".
            Assert.AreEqual("a-3", NameRepeatCanceller.CancelRepeat("a-2", names.ToArray()));

            names.Add("a-12");
            Assert.AreEqual(true, NameRepeatCanceller.IsRepeats("a-12", names.ToArray()));
            Assert.AreEqual("a", NameRepeatCanceller.FindBaseName("a-12", names.ToArray()));
            Assert.AreEqual(12, NameRepeatCanceller.GetNumber("a-12"));
            // The next number follows the highest, 12, so the unused 3 through 11 are skipped.
            Assert.AreEqual(13, NameRepeatCanceller.GetNextNumber("a-12", names.ToArray()));
            Assert.AreEqual("a-13", NameRepeatCanceller.CancelRepeat("a", names.ToArray()));
            Assert.AreEqual("a-13", NameRepeatCanceller.CancelRepeat("a-2", names.ToArray()));
            // The suffixes compare as numbers: as strings "a-2" sorts after "a-12", yet the result
            // still builds on 12.
            Assert.AreEqual("a-13", NameRepeatCanceller.CancelRepeat("a-12", names.ToArray()));
        }
    }
}
