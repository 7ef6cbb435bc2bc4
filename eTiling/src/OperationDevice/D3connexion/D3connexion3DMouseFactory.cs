/*
 * Creates the 3D mouse for a window, using the product name as the application name, then resets
 * the button functions unless every button is already None.
 */
using System;

namespace eTiling.OperationDevice.D3connexion
{
	internal static class D3connexion3DMouseFactory
	{
		public static D3connexion3DMouse Create(IntPtr hWnd)
		{
			D3connexion3DMouse mouse = new D3connexion3DMouse(hWnd, System.Windows.Forms.Application.ProductName);
			Initailize(mouse);
			return mouse;
		}

		// ドライバ情報の初期化
		private static void Initailize(D3connexion3DMouse mouse)
		{
			// ボタンの機能初期値設定
			uint[] buttons = D3connexion3DMouse.ButtonNumbers;
			int countNone = 0;
			foreach (uint button in buttons)
			{
				D3xMouseFunctions func = D3xMouseFunctions.Undefined;
				// Counts the buttons whose current function is None; a button whose lookup fails
				// is not counted.
				if (mouse.GetButtonFunction(button, ref func) && func == D3xMouseFunctions.None)
				{
					countNone++;
				}
			}
			// Unless the None count equals the device's button count, every button is set to
			// Application: with 4 buttons and 3 at None, all 4 are reassigned.
			if (countNone != mouse.DeviceInformation.NumberOfButtons)
			{
				// None 値がボタン全ての機能値を占めていない時は、Applicationに設定する。
				foreach (uint button in buttons)
				{
					mouse.SetButtonAssignment(button, D3xMouseFunctions.Application);
				}
			}

		}
	}
}
