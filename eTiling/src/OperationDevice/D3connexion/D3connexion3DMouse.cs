/*
 * Wraps the native 3D mouse library through P/Invoke around a single driver handle. The
 * constructor gets the handle from D3xInit for a window and an application name, instance members
 * pass it to the driver, and Dispose closes it and sets it to zero. Button numbers are fetched
 * once per process and cached in a static field. Property getters and setters throw
 * InvalidOperationException when the driver reports failure, while GetEvent and
 * SetButtonAssignment return false once the handle is zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace eTiling.OperationDevice.D3connexion
{
	internal class D3connexion3DMouse : IDisposable
	{
		private static uint[] buttonNumbers;

		/// <summary>3Dマウスドライバのライブラリ名です。</summary>
		private const string D3xDllName = "D3connexion3DMouse.dll";

		/// <summary>
		/// The first read asks the driver for the count, fills an unmanaged buffer of 4 bytes per
		/// number (3 buttons need 12 bytes) and copies it out; later reads return the cached array,
		/// so the list does not change for the life of the process.
		/// </summary>
		public static uint[] ButtonNumbers
		{
			get
			{
				if (buttonNumbers == null)
				{
					int count = D3xGetButtonNumbersSize();
					IntPtr buffer = IntPtr.Zero;
					try
					{
						buffer = Marshal.AllocHGlobal(4 * count);
						D3xGetButtonNumbers(buffer);
						int[] numbers = new int[count];
						Marshal.Copy(buffer, numbers, 0, count);
						buttonNumbers = new uint[count];
						// The values arrive as 32-bit ints and are converted to uint one by one.
						for (int i = 0; i < count; i++) buttonNumbers[i] = (uint)numbers[i];
					}
					finally
					{
						if (buffer != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(buffer);
							buffer = IntPtr.Zero;
						}
					}
				}
				return buttonNumbers;
			}
		}

		[DllImport(D3xDllName, EntryPoint = "D3xInit")]
		private static extern IntPtr D3xInit(IntPtr hWnd, IntPtr appName);

		[DllImport(D3xDllName, EntryPoint = "D3xClose")]
		private static extern void D3xClose(IntPtr pD3xHandle);

		[DllImport(D3xDllName, EntryPoint = "D3xGetEvent")]
		private static extern bool D3xGetEvent(IntPtr pD3xHandle, int message, IntPtr wParam, IntPtr lParam, ref D3xMouseEvent mouseEvent);

		[DllImport(D3xDllName, EntryPoint = "D3xSetButtonAssignment")]
		private static extern bool D3xSetButtonAssignment(IntPtr pD3xHandle, uint buttonNumber, D3xMouseFunctions function);

		[DllImport(D3xDllName, EntryPoint = "D3xGetDeviceInformation")]
		private static extern bool D3xGetDeviceInformation(IntPtr pD3xHandle, ref D3xMouseDeviceInformation deviceInfo);

		[DllImport(D3xDllName, EntryPoint = "D3xGetButtonNumbersSize")]
		private static extern int D3xGetButtonNumbersSize();

		[DllImport(D3xDllName, EntryPoint = "D3xGetButtonNumbers")]
		private static extern void D3xGetButtonNumbers(IntPtr buttonNumbers);

		[DllImport(D3xDllName, EntryPoint = "D3xGetAxesState")]
		private static extern bool D3xGetAxesState(IntPtr pD3xHandle, ref D3xMouseAxesState axesState);

		[DllImport(D3xDllName, EntryPoint = "D3xSetAxesState")]
		private static extern bool D3xSetAxesState(IntPtr pD3xHandle, ref D3xMouseAxesState axesState);

		[DllImport(D3xDllName, EntryPoint = "D3xGetButtonAssignment")]
		private static extern bool D3xGetButtonAssignment(IntPtr pD3xHandle, uint buttonNumber, ref int function);

		// 3Dマウスハンドル
		private IntPtr pD3xHandle = IntPtr.Zero;


		/// <summary>ライブラリは "D3connexion3DMouse.dll" 、3Dマウスドライバ動作一覧の pD3xHandle はここで実体化している。</summary>
		public D3connexion3DMouse(IntPtr hWnd, string applicationName)
		{
			IntPtr pApplicationName = IntPtr.Zero;
			try
			{
				// The name is marshalled as ANSI into unmanaged memory, which the finally block
				// frees once D3xInit has returned or thrown.
				pApplicationName = Marshal.StringToHGlobalAnsi(applicationName);
				pD3xHandle = D3xInit(hWnd, pApplicationName);
			}
			catch
			{
				pD3xHandle = IntPtr.Zero;
				throw;
			}
			finally
			{
				if (pApplicationName != IntPtr.Zero) Marshal.FreeHGlobal(pApplicationName);
			}
			// A zero handle from the driver also fails construction, so every constructed instance
			// starts with a non-zero handle.
			if (pD3xHandle == IntPtr.Zero) throw new InvalidOperationException();
		}

		/// <summary>ライブラリは "D3connexion3DMouse.dll" 、3Dマウスドライバ動作一覧の pD3xHandle はここで、動作終了となる実体解放処理を行っている。</summary>
		public void Dispose()
		{
			// 3Dマウスドライバ（D3xファイル）の終了
			if (pD3xHandle != IntPtr.Zero)
			{
				// Setting the handle to zero makes a second Dispose skip D3xClose and makes
				// GetEvent and SetButtonAssignment return false.
				D3xClose(pD3xHandle);
				pD3xHandle = IntPtr.Zero;
			}
		}

	    /// <summary>3Dマウスデバイスの情報を取得します。</summary>
		public D3xMouseDeviceInformation DeviceInformation
		{
			get
			{
				D3xMouseDeviceInformation deviceInfo = new D3xMouseDeviceInformation();
				if (!D3xGetDeviceInformation(pD3xHandle, ref deviceInfo))
				{
					throw new InvalidOperationException();
				}
				return deviceInfo;
			}
		}

		/// <summary>3Dマウスデバイスの接続状態を取得します。</summary>
		public bool IsConnecting
		{
			get
			{
				try
				{
					// A failed device-information read and a device type of 0 are both reported as
					// not connected.
					return (DeviceInformation.DeviceType != 0);
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>3Dマウスデバイスのアクシス状態値を取得/設定します。</summary>
		public D3xMouseAxesState AxesState
		{
			get
			{
				D3xMouseAxesState value = new D3xMouseAxesState();
				// Both the getter and the setter throw when the driver returns false, unlike
				// GetEvent, which just returns false.
				if (!D3xGetAxesState(pD3xHandle, ref value))
				{
					throw new InvalidOperationException();
				}
				return value;
			}
			set
			{
				if (!D3xSetAxesState(pD3xHandle, ref value))
				{
					throw new InvalidOperationException();
				}
			}
		}

		/// <summary>3Dマウスデバイスからイベントを取得します。</summary>
		public bool GetEvent(int message, IntPtr wParam, IntPtr lParam, ref D3xMouseEvent mouseEvent)
		{
			if (pD3xHandle == IntPtr.Zero) return false;
			return D3xGetEvent(pD3xHandle, message, wParam, lParam, ref mouseEvent);
		}

		/// <summary>3Dマウスのボタンに機能を割り当てます。</summary>
		public bool SetButtonAssignment(uint buttonNumber, D3xMouseFunctions function)
		{
			if (pD3xHandle == IntPtr.Zero) return false;
			return D3xSetButtonAssignment(pD3xHandle, buttonNumber, function);
		}

		/// <summary>3Dマウスのボタンに割り当てられた機能を参照します。</summary>
		public bool GetButtonFunction(uint buttonNumber, ref D3xMouseFunctions function)
		{
			int value = -1;
			// value starts at -1, and function is left unchanged when the driver reports failure;
			// on success the raw int is cast to D3xMouseFunctions.
			bool result = D3xGetButtonAssignment(pD3xHandle, buttonNumber, ref value);
			if (result)
			{
				try
				{
					function = (D3xMouseFunctions)value;
				}
				catch
				{
					function = D3xMouseFunctions.Undefined;
				}
			}
			return result;
		}
	}
}
