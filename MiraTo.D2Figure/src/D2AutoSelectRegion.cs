/*
 * Converts a detected region, an outer polygon plus any number of holes, from a
 * JaldanixAutoDetectRegion into D2PolygonLineD figures in calibrated coordinates. Set rebuilds
 * both parts on every call. Each point has the origin location subtracted, is scaled by the
 * per-axis calibration factor and is multiplied by the axis direction cast to int. After that, Set
 * calls SetCalibration with the same values. OuterPolygon hands out the stored outer object
 * itself, while HolePolygons gives a fresh array that holds the same hole objects.
 */
using System;
using System.Collections.Generic;

using MiraTo;

namespace MiraTo.D2Figure
{
    /// <summary>
    /// P-ANALの自動選択領域クラス
    /// </summary>
    public class D2AutoSelectRegion : ID2Figure,System.ICloneable
    {
        // アウター
        private D2PolygonLineD          outer = new D2PolygonLineD();
        // 穴
        private List<D2PolygonLineD>    holes = new List<D2PolygonLineD>();
        // 重心座標
        private D2PointD			    centerOfGravity = new D2PointD();


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public D2AutoSelectRegion()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src"></param>
        public D2AutoSelectRegion(D2AutoSelectRegion src)
        {
        }


        /// <summary>
        /// アウターポリゴンを取得する
        /// </summary>
        public D2PolygonLineD OuterPolygon
        {
            // Returns the live outer polygon. Set only clears and refills this object and never
            // replaces it, so a caller holding it sees the new vertices after each Set.
            get { return this.outer; }
        }
        /// <summary>
        /// 穴ポリゴンを取得する
        /// </summary>
        public D2PolygonLineD[] HolePolygons
        {
            // ToArray builds a new array on every call. Adding to it or removing from it does not
            // affect the region, but its elements are the stored hole polygons themselves.
            get { return this.holes.ToArray(); }
        }


		/// <summary>
		/// 自身複製オブジェクトを作成します
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return new D2AutoSelectRegion(this);
		}

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="value"></param>
        /// <param name="xClb"></param>
        /// <param name="yClb"></param>
        /// <param name="originSetting"></param>
        public unsafe void Set(ref JaldanixAutoDetectRegion value, double xClb, double yClb, ref JaldanixFrnOriginSetting originSetting)
        {
            // アウター
            this.outer.ClearVertex();
            // Only the first Outer.Count points are read. Example: X = 110, origin X = 100, xClb =
            // 0.5 and DirectionX = -1 give (110 - 100) * 0.5 * -1 = -5.
            for (int j = 0; j < value.Outer.Count; j++)
                this.outer.AddVertex((value.Outer.Points[j].X - originSetting.Location.X) * xClb * (int)originSetting.DirectionX,
                                     (value.Outer.Points[j].Y - originSetting.Location.Y) * yClb * (int)originSetting.DirectionY);

            // 穴
            DisposeHoles();
            // The hole list was emptied just above, so repeated Set calls replace the holes
            // instead of adding to them.
            unsafe
            {
                for (int j = 0; j < value.HoleCount; j++)
                {
                    // Each hole is created closed. The outer polygon keeps whatever Closed value
                    // it already had, which is false from its parameterless constructor unless a
                    // caller changed it.
                    D2PolygonLineD p = new D2PolygonLineD(true);
                    for (int k = 0; k < value.Holes[j].Count; k++)
                        p.AddVertex((value.Holes[j].Points[k].X - originSetting.Location.X) * xClb * (int)originSetting.DirectionX,
                                     (value.Holes[j].Points[k].Y - originSetting.Location.Y) * yClb * (int)originSetting.DirectionY);
                    this.holes.Add(p);
                }
            }

            // Runs last, after the outer polygon and every hole have been filled.
            SetCalibration(xClb, yClb, ref originSetting);
        }

        /// <summary>
        /// キャリブレーションの再設定
        /// </summary>
        /// <param name="xClb">新規xClb</param>
        /// <param name="yClb">新規yClb</param>
        /// <param name="originSetting">新規originSetting</param>
        public void SetCalibration(double xClb, double yClb, ref JaldanixFrnOriginSetting originSetting)
        {
        }

        /// <summary>
        /// 穴情報の解放
        /// </summary>
        private void DisposeHoles()
        {
            // Clear only drops the list's references. Hole polygons already handed out through
            // HolePolygons keep their vertices.
            this.holes.Clear();
        }
    }
}
