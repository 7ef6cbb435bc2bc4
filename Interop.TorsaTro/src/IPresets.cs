/*
 * Declares the COM presets controller. It reads, sets, adjusts and initializes stored values per
 * accessory, observation mode and objective position, plus the interlock and lamp modes tied to
 * observation modes. Values come back either as a double return or through out parameters. Each Ex
 * variant carries an objective position that its plain counterpart lacks. Declaration order fixes
 * each call's early-bound slot, so members added later, like SetPresetModesEx and
 * ReadPresetModesEx, go at the end.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("e30e636b-da15-4cfa-8b91-61877484f743")]
   public interface IPresets : _IDeviceLink
   {
      #region Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Presets Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(30)]
      void ApplyPresets([In]EnumObservationMode ObservationMode);

      /// <summary>
      /// The stored value is returned as the COM retval. A failing HRESULT throws instead of
      /// returning, so there is no sentinel value to check.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(31)]
      double ReadMemorizedPresets([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      /// <summary>
      /// Adjust, Initialize and Set each have a memorized form (DispIds 32-34) and a user form
      /// (46-48). Their Ex forms (42-44 and 49-51) add observation mode and objective position
      /// arguments.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(32)]
      void AdjustMemorizedPresets([In]EnumAccessory Accessory);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(33)]
      void InitializeMemorizedPresets([In]EnumAccessory Accessory);

      /// <summary>
      /// dValue is a double, the same type the Read calls return, so a value that was read can be
      /// passed back unchanged.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(34)]
      void SetMemorizedPresets([In]EnumAccessory Accessory, [In]double dValue);

      /// <summary>
      /// Both results come back through out parameters filled by the COM side. SetPresetModes at
      /// DispId 36 takes the same three kinds of values as inputs.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(35)]
      void ReadPresetModes([In]EnumObservationMode ObservationMode, out EnumOptionalObservationMode pOptionalObservationMode, out EnumStatus pInterlock);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(36)]
      void SetPresetModes([In]EnumObservationMode ObservationMode, [In]EnumOptionalObservationMode OptionalObservationMode, [In]EnumStatus Interlock);

      /// <summary>
      /// ReadInterlockMode returns the mode as its retval, while SetInterlockMode takes it as
      /// lMode. Both key on the accessory alone, with no observation mode.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(37)]
      EnumInterlockMode ReadInterlockMode([In]EnumAccessory Accessory);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(38)]
      void SetInterlockMode([In]EnumAccessory Accessory, [In]EnumInterlockMode lMode);

      /// <summary>
      /// Lamp presets are keyed by observation mode only. They come back through an out parameter
      /// rather than a retval.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(39)]
      void ReadLampPresets([In]EnumObservationMode ObservationMode, out EnumLampPresets pLampPreset);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(40)]
      void SetLampPresets([In]EnumObservationMode ObservationMode, [In]EnumLampPresets LampPreset);

      /// <summary>
      /// Takes no observation mode, only the accessory and the objective position.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(41)]
      double ReadDefaultPresets([In]EnumAccessory Accessory, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(42)]
      void AdjustMemorizedPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(43)]
      void InitializeMemorizedPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(44)]
      void SetMemorizedPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition, [In]double dValue);

      /// <summary>
      /// Uses the same three keys as ReadMemorizedPresets, so the two reads can be compared for one
      /// accessory, mode and objective position.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(45)]
      double ReadUserPresets([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(46)]
      void AdjustUserPresets([In]EnumAccessory Accessory);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(47)]
      void InitializeUserPresets([In]EnumAccessory Accessory);

      [DispId(48)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SetUserPresets([In]EnumAccessory Accessory, [In]double dValue);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(49)]
      void AdjustUserPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(50)]
      void InitializeUserPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(51)]
      void SetUserPresetsEx([In]EnumAccessory Accessory, [In]EnumObservationMode ObservationMode, [In]int ObjectivePosition, [In]double dValue);

      /// <summary>
      /// Takes no arguments and returns nothing. A failure reaches the caller only as an exception
      /// from the HRESULT.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(52)]
      void UpdateObservationInfo();

      /// <summary>
      /// DispIds 208 and 209 sit apart from the 30-52 block. Late-bound callers bind by these
      /// numbers, so they must stay as they are.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(208)]
      void SetPresetModesEx([In]EnumObservationMode ObservationMode, [In]EnumOptionalObservationMode OptionalObservationMode, [In]EnumStatus Interlock, [In]int ObjectivePosition);
      
      /// <summary>
      /// All three values, including the objective position, come back through out parameters.
      /// Placing DispId before MethodImpl has no effect on behaviour.
      /// </summary>
      [DispId(209)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void ReadPresetModesEx([In]EnumObservationMode ObservationMode, out EnumOptionalObservationMode pOptionalObservationMode, out EnumStatus pInterlock, out int pObjectivePosition);

      #endregion
   }
}
