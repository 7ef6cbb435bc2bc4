using System;
using MiraTo.Camera;
using MiraTo.Focus;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// キャリブレーション項目（コンボボックスに追加するキャリブレーションと
	/// カメラとキャリブレーション倍率）
	/// </summary>
	public class CalibrationItem
	{
		public string CalibrationName;
		public double CalibrationValueX;
		public double CalibrationValueY;
		public string CalibrationUnit;

		public CalibrationItem(string strCalibrationName, double calibrationValueX, double calibrationValueY, string strCalibrationUnit)
		{
			this.CalibrationName = strCalibrationName;
			this.CalibrationValueX = calibrationValueX;
			this.CalibrationValueY = calibrationValueY;
			this.CalibrationUnit = strCalibrationUnit;
		}

		/// <summary>
		/// Names and units must match exactly, and the X and Y values within 1e-7, so two items can
		/// be equal without identical doubles.
		/// </summary>
		public override bool Equals(object obj)
		{
			CalibrationItem anotherItem = obj as CalibrationItem;
			if (anotherItem == null){
				return false;
			}
			else{
				return
						(this.CalibrationName == anotherItem.CalibrationName) &&
						(Math.Abs(this.CalibrationValueX - anotherItem.CalibrationValueX ) < 0.0000001) &&
						(Math.Abs(this.CalibrationValueY - anotherItem.CalibrationValueY) < 0.0000001) &&
						(this.CalibrationUnit == anotherItem.CalibrationUnit) ;
			}
		}

		/// <summary>
		/// Uses only name and unit, since X and Y are compared with a tolerance.
		/// </summary>
		public override int GetHashCode()
		{
			return ((this.CalibrationName == null) ? 0 : this.CalibrationName.GetHashCode()) * 31 + ((this.CalibrationUnit == null) ? 0 : this.CalibrationUnit.GetHashCode());
		}

		/// <summary>
		/// Copies all four fields, so the copy compares Equal to the original.
		/// </summary>
		public CalibrationItem Clone()
		{
			return new CalibrationItem(this.CalibrationName, this.CalibrationValueX, this.CalibrationValueY, this.CalibrationUnit);
		}

	}
}
