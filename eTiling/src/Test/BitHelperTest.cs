/*
 * NUnit tests that fix the bit numbering BitHelper uses: index 0 is the least significant bit and
 * index 7 the most significant. TestGet reads all eight bits of four sample bytes, and TestSet
 * checks both setting a bit in zero and clearing a bit in 255.
 */
using eTiling.Imaging;
using NUnit.Framework;

namespace eTiling.Test
{
	[TestFixture]
	public class BitHelperTest
	{
		[Test]
		public void TestGet()
		{
			// The value 1 has only bit 0 set, so exactly one of the eight reads should be true.
			byte b = 1;
			Assert.AreEqual(true, BitHelper.GetBit(b, 0));
			Assert.AreEqual(false, BitHelper.GetBit(b, 1));
			Assert.AreEqual(false, BitHelper.GetBit(b, 2));
			Assert.AreEqual(false, BitHelper.GetBit(b, 3));
			Assert.AreEqual(false, BitHelper.GetBit(b, 4));
			Assert.AreEqual(false, BitHelper.GetBit(b, 5));
			Assert.AreEqual(false, BitHelper.GetBit(b, 6));
			Assert.AreEqual(false, BitHelper.GetBit(b, 7));
			b = 2;
			Assert.AreEqual(false, BitHelper.GetBit(b, 0));
			Assert.AreEqual(true, BitHelper.GetBit(b, 1));
			Assert.AreEqual(false, BitHelper.GetBit(b, 2));
			Assert.AreEqual(false, BitHelper.GetBit(b, 3));
			Assert.AreEqual(false, BitHelper.GetBit(b, 4));
			Assert.AreEqual(false, BitHelper.GetBit(b, 5));
			Assert.AreEqual(false, BitHelper.GetBit(b, 6));
			Assert.AreEqual(false, BitHelper.GetBit(b, 7));
			// 128 is 1 shifted left by 7, so only index 7 reads true; this confirms that indexes
			// count up from the low end.
			b = 128;
			Assert.AreEqual(false, BitHelper.GetBit(b, 0));
			Assert.AreEqual(false, BitHelper.GetBit(b, 1));
			Assert.AreEqual(false, BitHelper.GetBit(b, 2));
			Assert.AreEqual(false, BitHelper.GetBit(b, 3));
			Assert.AreEqual(false, BitHelper.GetBit(b, 4));
			Assert.AreEqual(false, BitHelper.GetBit(b, 5));
			Assert.AreEqual(false, BitHelper.GetBit(b, 6));
			Assert.AreEqual(true, BitHelper.GetBit(b, 7));
			b = 255;
			Assert.AreEqual(true, BitHelper.GetBit(b, 0));
			Assert.AreEqual(true, BitHelper.GetBit(b, 1));
			Assert.AreEqual(true, BitHelper.GetBit(b, 2));
			Assert.AreEqual(true, BitHelper.GetBit(b, 3));
			Assert.AreEqual(true, BitHelper.GetBit(b, 4));
			Assert.AreEqual(true, BitHelper.GetBit(b, 5));
			Assert.AreEqual(true, BitHelper.GetBit(b, 6));
			Assert.AreEqual(true, BitHelper.GetBit(b, 7));
		}

		[Test]
		public void TestSet()
		{
			// Setting a single bit in 0 must give 1 shifted left by the index; for example, index
			// 3 gives 8.
			Assert.AreEqual(1, BitHelper.SetBit(0, 0, true));
			Assert.AreEqual(2, BitHelper.SetBit(0, 1, true));
			Assert.AreEqual(4, BitHelper.SetBit(0, 2, true));
			Assert.AreEqual(8, BitHelper.SetBit(0, 3, true));
			Assert.AreEqual(16, BitHelper.SetBit(0, 4, true));
			Assert.AreEqual(32, BitHelper.SetBit(0, 5, true));
			Assert.AreEqual(64, BitHelper.SetBit(0, 6, true));
			Assert.AreEqual(128, BitHelper.SetBit(0, 7, true));

			// Clearing bit 0 of 255 gives 255 - 1 = 254, and clearing bit 7 gives 255 - 128 = 127,
			// which shows that the other bits are left unchanged.
			Assert.AreEqual(254, BitHelper.SetBit(255, 0, false));
			Assert.AreEqual(127, BitHelper.SetBit(255, 7, false));
		}
	}
}
