/// <summary>
/// 構造体のユニットテスト
/// </summary>
namespace eTiling.Test {
	using NUnit.Framework;

	using Stage = eTiling.Stage.StagePositionList;

	[TestFixture]
	public class StagePositionListTest {
		/// <summary>
		/// 整列チェック
		/// </summary>
		[Test]
		public void TestInline() {
			// stp1 keeps Y at 10, stp2 keeps X at 10, stp3 keeps both fixed and stp4 changes both;
			// Z differs in every case.
			var stp1 = new Stage[]{
				new Stage(10,10,0),//x,y,z
				new Stage(12,10,2),
				new Stage(20,10,3)
			};
			var stp2 = new Stage[]{
				new Stage(10,10,0),
				new Stage(10,12,2),
				new Stage(10,20,3)
			};
			var stp3 = new Stage[]{
				new Stage(10,12,1),
				new Stage(10,12,2),
				new Stage(10,12,3)
			};
			var stp4 = new Stage[]{
				new Stage(10,10,0),
				new Stage(10,12,2),
				new Stage(20,12,3)
			};
			var stp5 = new Stage[]{};

			Assert.AreEqual(Stage.Inline.Horizontal, Stage.IsInline(stp1), "水平");
			Assert.AreEqual(Stage.Inline.Vertical, Stage.IsInline(stp2), "垂直");
			// Identical X and Y must yield both flags OR-ed together, so Inline is used as a
			// bit-flag value.
			Assert.AreEqual(Stage.Inline.Horizontal | Stage.Inline.Vertical, Stage.IsInline(stp3), "同一");
			Assert.AreEqual(Stage.Inline.None, Stage.IsInline(stp4), "バラバラ");
			// An empty array must give None, not both flags.
			Assert.AreEqual(Stage.Inline.None, Stage.IsInline(stp5), "空");
		}
	}
}
