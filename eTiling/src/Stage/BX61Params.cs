/*
 * Declares the interop types for passing a stage start-up configuration to native code: an
 * ini-folder string, thirteen callback delegates and one shared argument pointer. Each delegate
 * uses cdecl and takes that pointer first, some also an int value, so native code can call back
 * into managed handlers. Both structs list the callbacks in the same field order.
 */
using System;
using System.Runtime.InteropServices;

namespace eTiling.Stage
{
    class BX61Params
    {
        /// <summary>
        /// Public run command codes; the values are only declared here, and their meaning rests
        /// with whatever code consumes them.
        /// </summary>
        public const int BX61_RUN_INIT            =   10026;
        public const int BX61_RUN_REMOTE_ON       =   10027;
        public const int BX61_RUN_REMOTE_OFF      =   10028;
        private const int DEVC_PROP_ID_USER        =   9999;
        /// <summary>
        /// Character length of IniFileDirectory; SizeConst reads this constant, so changing it
        /// changes the struct size that native code sees.
        /// </summary>
        private const int MAX_PATH                 =   260;

        /// <summary>
        /// Sequential layout fixes the field order in native memory. The Unicode charset makes the
        /// ByValTStr field an inline block of 260 two-byte characters rather than a pointer, and a
        /// longer string is truncated to fit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,CharSet=CharSet.Unicode)]
        public struct BX61ZStageInit
        {
            //欠かせないイニシャルファイルフォルダ名(MAX_PATH(260)文字数)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_PATH)]
            public string   IniFileDirectory;

            //Callback 関数アドレス
            public BXCallbackChangeLampType     ChangeLampType;
            /// <summary>
            /// Field order here decides the slot each function pointer occupies, not the order of
            /// the delegate declarations below; ResetLampVoltage sits before ChangeLampVoltage.
            /// </summary>
            public BXCallbackResetLampVoltage   ResetLampVoltage;
            public BXCallbackChangeShatterBright ChangeShatterBright;
            public BXCallbackChangeLampVoltage  ChangeLampVoltage;
            public BXCallbackMoveStage          MoveStage;
            public BXCallbackEscapeStage        EscapeStage;
            public BXCallbackChangeJogStepSize  ChangeJogStepSize;
            public BXCallbackRotateRevolver     RotateRevolver;
            public BXCallbackChangeShatterDark  ChangeShatterDark;
            public BXCallbackChangeTopLens      ChangeTopLens;
            public BXCallbackChangeAS           ChangeAS;
            public BXCallbackChangeCondenser    ChangeCondenser;
            public BXCallbackRotateMirrorUnit   RotateMirrorUnit ;
            //Callback 共通の配列の Input ポインター 
            public IntPtr pArgs;
        }

        /// <summary>
        /// Each delegate marshals to a cdecl function pointer. The managed instance stored in a
        /// struct must stay referenced for as long as native code may call it, because the pointer
        /// alone does not keep it from being collected.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeLampType(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeLampVoltage(IntPtr pArgs, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackResetLampVoltage(IntPtr pArgs);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeShatterBright(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackMoveStage(IntPtr pArgs, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackEscapeStage(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeJogStepSize(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackRotateRevolver(IntPtr pArgs, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeShatterDark(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeTopLens(IntPtr pArgs);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeAS(IntPtr pArgs, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackChangeCondenser(IntPtr pArgs, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BXCallbackRotateMirrorUnit(IntPtr pArgs, int value);

        /// <summary>
        /// Same callbacks and pArgs, in the same order, as BX61ZStageInit but without the directory
        /// string; with no StructLayout attribute it still gets sequential layout, the C# default
        /// for structs.
        /// </summary>
        public struct BXZStageCallbackFunction
        {
            //Callback 関数アドレス
            public BXCallbackChangeLampType     ChangeLampType;
            public BXCallbackResetLampVoltage   ResetLampVoltage;
            public BXCallbackChangeShatterBright ChangeShatterBright;
            public BXCallbackChangeLampVoltage  ChangeLampVoltage;
            public BXCallbackMoveStage          MoveStage;
            public BXCallbackEscapeStage        EscapeStage;
            public BXCallbackChangeJogStepSize  ChangeJogStepSize;
            public BXCallbackRotateRevolver     RotateRevolver;
            public BXCallbackChangeShatterDark  ChangeShatterDark;
            public BXCallbackChangeTopLens      ChangeTopLens;
            public BXCallbackChangeAS           ChangeAS;
            public BXCallbackChangeCondenser    ChangeCondenser;
            public BXCallbackRotateMirrorUnit   RotateMirrorUnit ;
            //Callback 共通の配列の Input ポインター 
            public IntPtr pArgs;
        }
    }
}
