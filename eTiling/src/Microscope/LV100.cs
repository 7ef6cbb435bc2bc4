/*
 * Adapts the COM microscope object from the NLV library to the application's microscope
 * interfaces: connection, lamps, aperture stop, filter cassette, observation mode, shutter, ND
 * filter, Z drive and nosepiece. Connect creates the root object, connects its device, and reads
 * the controller type into deviceType. It then runs the Initialize steps in a fixed order.
 * Disconnect runs the matching Dispose steps and releases the root object. Unit state is read and
 * written through MIP parameter fields via RawValue, and each unit's enabled flag makes its
 * members return false, 0 or -1, or do nothing, while it is off. The On... handlers raise the
 * public events, and some also recompute dependent enabled flags.
 */
using System;
using System.Runtime.InteropServices;
using MIP = MIPPARAMLib;
using NLV = TorsaTro;

namespace eTiling.Microscope
{
    internal partial class LV100 : IMicroscope, IDisposable,
        INosepiece, IEpiLamp, IDiaLamp, IEpiApertureStop,
        IFilterBlockCassette, IObservationModeSet, IEpiShutter, INDFilter, IZDevice
    {
        #region IDisposable メンバ

        /// <summary>
        /// Disposing only disconnects, and Disconnect returns at once when no root object is held,
        /// so repeated calls do nothing more.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region IMicroscope メンバ

        /// <summary>
        /// Root COM object; null means not connected. Connect creates it only while it is null, and
        /// Disconnect releases and clears it.
        /// </summary>
        private NLV.NikonLv microscope;
        /// <summary>
        /// Controller type read during Connect; -1 means not yet read. ObservationMode uses it to
        /// choose between its two parameters, and UpdateEpiASEnabled uses it to decide whether mode
        /// 2 disables the aperture stop.
        /// </summary>
        private NLV.EnumController deviceType = (NLV.EnumController)(-1);
        public bool IsConnecting
        {
            // True only when the root object exists and its device reports connected and not in
            // simulation, so a simulated connection counts as not connected.
            get
            {
                if (microscope == null) return false;
                NLV.NikonLvDevice device = null;
                bool isConnecting = false;
                try
                {
                    device = microscope.Device;
                    if ((device.Connected != 0) && (device.IsSimulation == 0))
                    {
                        isConnecting = true;
                    }
                }
                finally
                {
                    // Releases the device reference taken above even when reading its flags
                    // throws.
                    if (device != null) Marshal.ReleaseComObject(device);
                }
                return isConnecting;
            }
        }

        public void Connect()
        {
            Logging.TraceLog.WriteLine("LV100 Connect");
            // A held root object or a live connection makes Connect a no-op, so a second call does
            // not create another COM object.
            if ((microscope != null) || (IsConnecting)) return;

            Logging.TraceLog.WriteLine("new NikonLvClass");
            // A failure to create the COM object is logged and rethrown as MicroscopeException,
            // and microscope stays null.
            try { microscope = new NLV.NikonLvClass(); }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                throw new MicroscopeException("");
            }

            Logging.TraceLog.WriteLine("check IsLocked");
            // When the object reports locked, it is released and cleared so a later Connect can
            // retry, then the locked message is thrown. Release errors are swallowed so that this
            // message is the one that surfaces.
            if (microscope.IsLocked != 0)
            {
                Logging.TraceLog.WriteLine("IsLocked");
                try
                {
                    Marshal.ReleaseComObject(microscope);
                    microscope = null;
                }
                catch { }
                throw new Exception(LV100MessageResource.NikonLvIsLocked);
            }

            NLV.NikonLvDevice device = null;
            try
            {
                Logging.TraceLog.WriteLine("get Device");
                device = microscope.Device;
                Logging.TraceLog.WriteLine("Connect");
                device.Connect();
                // Success is judged by re-reading IsConnecting, so a simulated connection also
                // fails here. The device and root object are released and the field cleared before
                // throwing, leaving the instance as if Connect had never run.
                if (!IsConnecting)
                {
                    if (device != null)
                    {
                        Logging.TraceLog.WriteLine("release device");
                        Marshal.ReleaseComObject(device);
                    }
                    Marshal.ReleaseComObject(microscope);
                    microscope = null;
                    throw new Exception(LV100MessageResource.CannotConnect);
                }

                MIP.IMipParameter param = null;
                try
                {
                    Logging.TraceLog.WriteLine("get LvDeviceType");
                    // The controller type comes from the device's LvDeviceType parameter, which is
                    // released even if reading RawValue throws.
                    param = (MIP.IMipParameter)(device.LvDeviceType);
                    Logging.TraceLog.WriteLine("get RawValue");
                    deviceType = (NLV.EnumController)param.RawValue;
                }
                finally
                {
                    if (param != null)
                    {
                        Logging.TraceLog.WriteLine("release param");
                        Marshal.ReleaseComObject(param);
                    }
                }

                // deviceType is already set at this point, because ObservationMode and
                // UpdateEpiASEnabled branch on it. If one initialisation throws, the rest are
                // skipped and the root object stays held.
                Logging.TraceLog.WriteLine("InitializeEpi");
                InitializeEpi();

                Logging.TraceLog.WriteLine("InitializeDia");
                InitializeDia();

                Logging.TraceLog.WriteLine("InitializeObservationModeSet");
                InitializeObservationModeSet();

                Logging.TraceLog.WriteLine("InitializeNosepiece");
                InitializeNosepiece();

                Logging.TraceLog.WriteLine("InitializeFBCassette");
                InitializeFBCassette();

                Logging.TraceLog.WriteLine("InitializeEpiAS");
                InitializeEpiAS();

                Logging.TraceLog.WriteLine("InitializeZDevice");
                InitializeZDevice();

                Logging.TraceLog.WriteLine("InitializedEpiShutter");
                InitializedEpiShutter();

                Logging.TraceLog.WriteLine("InitializeNDFilter");
                InitializeNDFilter();

                Logging.TraceLog.WriteLine("OK");
            }
            finally
            {
                // The device is released on both the success and the failure path; the root object
                // is kept for the unit members.
                if (device != null)
                {
                    Logging.TraceLog.WriteLine("release device");
                    Marshal.ReleaseComObject(device);
                }
            }
        }

        /// <summary>
        /// Disconnects the device only when it is live. The finally block then disposes each unit
        /// and releases the root object even if device.Disconnect throws, so the instance can
        /// Connect again afterwards.
        /// </summary>
        public void Disconnect()
        {
            if (microscope == null) return;
            try
            {
                if (IsConnecting)
                {
                    NLV.NikonLvDevice device = null;
                    try
                    {
                        device = microscope.Device;
                        device.Disconnect();
                    }
                    finally
                    {
                        if (device != null) Marshal.ReleaseComObject(device);
                    }
                }
            }
            finally
            {
                // Units are disposed before the root object they were obtained from is released
                // and cleared.
                DisposeEpi();
                DisposeDia();
                DisposeEpiAS();
                DisposeFBCassette();
                DisposeNosepiece();
                DisposeObservationModeSet();
                DisposeZDevice();
                DisposeEpiShutter();
                DisposeNDFilter();
                Marshal.ReleaseComObject(microscope);
                microscope = null;
            }
        }

        #endregion

        #region IDiaLamp メンバ

        /// <summary>
        /// Dia lamp unit object and its voltage and on-state parameters. diaEnabled guards the
        /// members that use them, except the DiaVoltage setter.
        /// </summary>
        private NLV.IDiaLamp dia = null;
        private MIP.IMipParameter paramDiaValue = null;
        private MIP.IMipParameter paramDiaIsOn = null;
        public event EventHandler DiaVoltageChanged;
        public event EventHandler DiaLampStateChanged;
        private bool diaEnabled = false;
        public bool DiaEnabled { get { return diaEnabled; } }
        public bool IsDiaLampOn
        {
            get
            {
                if (!DiaEnabled) return false;
                // The on state is read live from the parameter on each call rather than cached.
                return (NLV.EnumStatus)(paramDiaIsOn.RawValue) == NLV.EnumStatus.enumStatusON;
            }
        }
        public int DiaVoltage
        {
            get { return DiaEnabled ? (int)paramDiaValue.RawValue : 0; }
            // There is no enabled guard here, so paramDiaValue must already be set before the
            // setter is used.
            set { paramDiaValue.RawValue = value; }
        }
        public decimal DiaVoltageReal
        {
            // The real value is the raw value divided by DiaValuePerUnit. The setter multiplies
            // and truncates toward zero: with a factor of 10, raw 123 reads as 12.3, and setting
            // 12.37 writes 123.
            get { return (decimal)DiaVoltage / DiaValuePerUnit; }
            set { DiaVoltage = (int)(value * DiaValuePerUnit); }
        }
        /// <summary>
        /// The default range is 0 to 1000 in raw units, converted by the Real properties through
        /// DiaValuePerUnit.
        /// </summary>
        private int diaVoltageLower = 0;
        public int DiaVoltageLower { get { return diaVoltageLower; } }
        public decimal DiaVoltageLowerReal { get { return (decimal)DiaVoltageLower / DiaValuePerUnit; } }
        private int diaDiaVoltageUpper = 1000;
        public int DiaVoltageUpper { get { return diaDiaVoltageUpper; } }
        public decimal DiaVoltageUpperReal { get { return (decimal)DiaVoltageUpper / DiaValuePerUnit; } }
        private string diaDiaVoltageUnit = "V";
        public string DiaVoltageUnit { get { return diaDiaVoltageUnit; } }
        public int DiaVoltageDecimalPlaces { get { return 1; } }
        /// <summary>
        /// One slider tick equals one real unit expressed in raw steps.
        /// </summary>
        public int DiaVoltageSliderTickFrequency { get { return DiaValuePerUnit; } }
        private int diaDiaValuePerUnit = 1;
        public int DiaValuePerUnit { get { return diaDiaValuePerUnit; } }
        public void TurnOnDiaLamp()
        {
            // Lamp commands are ignored while the dia unit is disabled.
            if (!DiaEnabled) return;
            dia.On();
        }
        public void TurnOffDiaLamp()
        {
            if (!DiaEnabled) return;
            dia.Off();
        }
        public void PresetDiaVoltage()
        {
            if (!DiaEnabled) return;
            dia.SetVoltageForCamera();
        }
        public void IncreaseDiaVoltage()
        {
            if (!DiaEnabled) return;
            dia.Increase();
        }
        public void DecreaseDiaVoltage()
        {
            if (!DiaEnabled) return;
            dia.Decrease();
        }
        /// <summary>
        /// Voltage notification handler; it re-raises as DiaVoltageChanged with this adapter as the
        /// sender.
        /// </summary>
        private void DiaLamp_OnVoltageChanged()
        {
            if (DiaVoltageChanged != null)
                DiaVoltageChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Re-raises the lamp's on/off notification as DiaLampStateChanged.
        /// </summary>
        private void DiaLamp_OnLampStateChanged()
        {
            if (DiaLampStateChanged != null)
                DiaLampStateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region IEpiApertureStop メンバ

        public event EventHandler EpiASChanged;
        public event EventHandler EpiASEnableChanged;
        private NLV.IEpiApertureStop epiAS = null;
        private MIP.IMipParameter paramEpiASValue = null;
        private bool epiASEnabled = false;
        public bool EpiASEnabled { get { return epiASEnabled; } }
        /// <summary>
        /// Presets are offered only when both the aperture stop and the nosepiece are enabled.
        /// </summary>
        public bool EpiASPresetEnabled { get { return EpiASEnabled ? NosepieceEnabled : false; } }
        public int EpiAS
        {
            get { return EpiASEnabled ? (int)paramEpiASValue.RawValue : 0; }
            // Unguarded setter; paramEpiASValue must be set before it is used.
            set { paramEpiASValue.RawValue = value; }
        }
        public decimal EpiASReal
        {
            // Uses the same divide-and-truncate conversion as the lamp voltages, with
            // EpiASValuePerUnit as the factor.
            get { return (decimal)EpiAS / EpiASValuePerUnit; }
            set { EpiAS = (int)(value * EpiASValuePerUnit); }
        }
        private int epiASLower = 0;
        public int EpiASLower { get { return epiASLower; } }
        public decimal EpiASLowerReal { get { return (decimal)EpiASLower / EpiASValuePerUnit; } }
        private int epiASUpper = 100;
        public int EpiASUpper { get { return epiASUpper; } }
        public decimal EpiASUpperReal { get { return (decimal)EpiASUpper / EpiASValuePerUnit; } }
        private string epiASUnit = "mm";
        public string EpiASUnit { get { return epiASUnit; } }
        public int EpiASDecimalPlaces { get { return 1; } }
        /// <summary>
        /// Ticks every 10 raw steps, independent of EpiASValuePerUnit.
        /// </summary>
        public int EpiASSliderTickFrequency { get { return 10; } }
        private int epiASValuePerUnit = 1;
        public int EpiASValuePerUnit { get { return epiASValuePerUnit; } }
        public void PresetEpiAS()
        {
            if (!EpiASEnabled) return;
            epiAS.SetApertureDefaults();
        }
        public void IncreaseEpiAS()
        {
            if (!EpiASEnabled) return;
            epiAS.Increase();
        }
        public void DecreaseEpiAS()
        {
            if (!EpiASEnabled) return;
            epiAS.Decrease();
        }

        /// <summary>
        /// Recomputes epiASEnabled from scratch. The aperture stop is enabled only when all of
        /// these hold: the unit is held, IsMounted is not OFF, the observation mode is not 2 (a
        /// check made only on controllers other than AF6000), and the cassette is not at position
        /// 2.
        /// </summary>
        private void UpdateEpiASEnabled()
        {
            bool oldEnabled = epiASEnabled;
            try
            {
                // Starting from false means every early return below leaves the aperture stop
                // disabled.
                epiASEnabled = false;
                if (epiAS == null) return;

                MIP.IMipParameter param = null;
                try
                {
                    // The mounted parameter is released in the finally block even when the early
                    // return is taken.
                    param = (MIP.IMipParameter)(epiAS.IsMounted);
                    if ((NLV.EnumStatus)param.RawValue == NLV.EnumStatus.enumStatusOFF) return;
                }
                finally
                {
                    if (param != null) Marshal.ReleaseComObject(param);
                }

                // On AF6000 controllers, observation mode 2 does not disable the aperture stop.
                if (deviceType != NLV.EnumController.enumControllerAF6000)
                {
                    if (ObservationMode == 2) return;
                }

                // FBCassettePosition returns -1 when the cassette is disabled, so a disabled
                // cassette never matches position 2.
                if (FBCassetteEnabled && (FBCassettePosition == 2))
                {
                    return;
                }

                epiASEnabled = true;
            }
            finally
            {
                // EpiASEnableChanged is raised only when the final flag differs from its value on
                // entry, including after an early return.
                if ((epiASEnabled != oldEnabled) && (EpiASEnableChanged != null))
                    EpiASEnableChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-raises the aperture change notification as EpiASChanged.
        /// </summary>
        private void EpiApeatureStop_OnApertureChanged()
        {
            if (EpiASChanged != null)
                EpiASChanged(this, EventArgs.Empty);
        }

        #endregion

        #region IEpiLamp メンバ

        public event EventHandler EpiVoltageChanged;
        public event EventHandler EpiLampStateChanged;
        private NLV.IEpiLamp epi = null;
        private MIP.IMipParameter paramEpiValue = null;
        /// <summary>
        /// Epi lamp unit object and its voltage and on-state parameters; epiEnabled guards the
        /// members that use them.
        /// </summary>
        private MIP.IMipParameter paramEpiIsOn = null;
        private bool epiEnabled = false;
        public bool EpiEnabled { get { return epiEnabled; } }
        public bool IsEpiLampOn
        {
            get
            {
                if (!EpiEnabled) return false;
                return (NLV.EnumStatus)(paramEpiIsOn.RawValue) == NLV.EnumStatus.enumStatusON;
            }
        }
        public int EpiVoltage
        {
            get { return EpiEnabled ? (int)paramEpiValue.RawValue : 0; }
            // Writes through the lamp object's Value, while the getter reads paramEpiValue. There
            // is no enabled guard, so epi must be set.
            set { epi.Value = value; }
        }
        public decimal EpiVoltageReal
        {
            get { return (decimal)EpiVoltage / EpiValuePerUnit; }
            set { EpiVoltage = (int)(value * EpiValuePerUnit); }
        }
        private int epiVoltageLower = 0;
        public int EpiVoltageLower { get { return epiVoltageLower; } }
        public decimal EpiVoltageLowerReal { get { return (decimal)EpiVoltageLower / EpiValuePerUnit; } }
        private int epiVoltageUpper = 1000;
        public int EpiVoltageUpper { get { return epiVoltageUpper; } }
        /// <summary>
        /// For pre-center lamps, the upper limit is returned in raw units, which matches the zero
        /// decimal places and tick of 10 below. Other lamp types divide by the factor: 1000 with a
        /// factor of 10 gives 100.0.
        /// </summary>
        public decimal EpiVoltageUpperReal
        {
            get
            {
                int value = EpiVoltageUpper;
                if (LampType == NLV.EnumLampType.enumLampTypePreCenter)
                    return value;
                else
                    return (decimal)value / EpiValuePerUnit;
            }
        }
        private string epiVoltageUnit = "V";
        public string EpiVoltageUnit { get { return epiVoltageUnit; } }
        public int EpiVoltageDecimalPlaces
        {
            get
            {
                if (LampType == NLV.EnumLampType.enumLampTypePreCenter)
                    return 0;
                else
                    return 1;
            }
        }
        public int EpiVoltageSliderTickFrequency
        {
            get
            {
                if (LampType == NLV.EnumLampType.enumLampTypePreCenter)
                    return 10;
                else
                    return EpiValuePerUnit;
            }
        }
        private int epiValuePerUnit = 1;
        public int EpiValuePerUnit { get { return epiValuePerUnit; } }
        private NLV.EnumLampType epiLampType = NLV.EnumLampType.enumLampTypeNone;
        /// <summary>
        /// The lamp type reports None while the lamp is disabled, so the pre-center branches above
        /// apply only to an enabled lamp.
        /// </summary>
        private NLV.EnumLampType LampType
        {
            get { return EpiEnabled ? epiLampType : NLV.EnumLampType.enumLampTypeNone; }
        }
        /// <summary>
        /// Lamp commands are ignored while the epi unit is disabled.
        /// </summary>
        public void TurnOnEpiLamp()
        {
            if (!EpiEnabled) return;
            epi.On();
        }
        public void TurnOffEpiLamp()
        {
            if (!EpiEnabled) return;
            epi.Off();
        }
        public void PresetEpiVoltage()
        {
            if (!EpiEnabled) return;
            epi.SetVoltageForCamera();
        }
        public void IncreaseEpiVoltage()
        {
            if (!EpiEnabled) return;
            epi.Increase();
        }
        public void DecreaseEpiVoltage()
        {
            if (!EpiEnabled) return;
            epi.Decrease();
        }
        /// <summary>
        /// Re-raises the epi voltage notification as EpiVoltageChanged.
        /// </summary>
        private void EpiLamp_OnVoltageChanged()
        {
            if (EpiVoltageChanged != null)
                EpiVoltageChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Re-raises the epi on/off notification as EpiLampStateChanged.
        /// </summary>
        private void EpiLamp_OnLampStateChanged()
        {
            if (EpiLampStateChanged != null)
                EpiLampStateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region IFilterBlockCassette メンバ

        public event EventHandler FBCassettePositionChanged;
        private NLV.IFilterBlockCassette fbCassette = null;
        private MIP.IMipParameter paramFBCassetteValue = null;
        private bool fbCassetteEnabled = false;
        public bool FBCassetteEnabled { get { return fbCassetteEnabled; } }
        /// <summary>
        /// Filter block table. While it is null, FBCassettePosition reports -1 even when the
        /// cassette is enabled.
        /// </summary>
        private FilterBlock[] filterBlocks = null;
        public int FBCassettePosition
        {
            // Returns -1 when the cassette is disabled or has no table; otherwise returns the raw
            // position from the parameter.
            get { return FBCassetteEnabled ? filterBlocks == null ? -1 : (int)paramFBCassetteValue.RawValue : -1; }
            set
            {
                if (!FBCassetteEnabled) return;
                // The interlock is enabled before each move. Afterwards, the observation-mode
                // handler runs: it raises ObservationModeChanged and recomputes epiASEnabled,
                // because the cassette position affects it.
                fbCassette.EnableInterlock();
                paramFBCassetteValue.RawValue = value;
                ObservationMode_OnValueChanged();
            }
        }
        /// <summary>
        /// Returns a new shallow-copied array on each call, so callers cannot replace entries in
        /// the stored table.
        /// </summary>
        public FilterBlock[] FilterBlocks
        {
            get
            {
                if (filterBlocks == null) return null;
                FilterBlock[] blocks = new FilterBlock[filterBlocks.Length];
                Array.Copy(filterBlocks, blocks, blocks.Length);
                return blocks;
            }
        }
        /// <summary>
        /// Forward and Reverse follow the same steps as the setter: guard, interlock, move, then
        /// the observation-mode handler.
        /// </summary>
        public void ForwardFBCassette()
        {
            if (!FBCassetteEnabled) return;
            fbCassette.EnableInterlock();
            fbCassette.Forward();
            ObservationMode_OnValueChanged();
        }
        public void ReverseFBCassette()
        {
            if (!FBCassetteEnabled) return;
            fbCassette.EnableInterlock();
            fbCassette.Reverse();
            ObservationMode_OnValueChanged();
        }
        /// <summary>
        /// Raises the position event and then recomputes epiASEnabled, since cassette position 2
        /// disables the aperture stop.
        /// </summary>
        private void FilterBlockCassette_OnValueChanged()
        {
            if (FBCassettePositionChanged != null)
                FBCassettePositionChanged(this, EventArgs.Empty);

            UpdateEpiASEnabled();
        }

        #endregion

        #region IObservationModeSet メンバ

        /// <summary>
        /// Two mode parameters exist: AF6000 controllers use paramAfObservationMode and the other
        /// controllers use paramObservationMode.
        /// </summary>
        private MIP.IMipParameter paramObservationMode = null;
        private MIP.IMipParameter paramAfObservationMode = null;
        private ObservationMode[] observationModeList = null;
        public event EventHandler ObservationModeChanged;
        /// <summary>
        /// Returns a new shallow-copied array, or null when no list is held.
        /// </summary>
        public ObservationMode[] ObservationModeList
        {
            get
            {
                if (observationModeList == null) return null;
                ObservationMode[] modes = new ObservationMode[observationModeList.Length];
                Array.Copy(observationModeList, modes, modes.Length);
                return modes;
            }
        }
        public int ObservationMode
        {
            get
            {
                // setter と状態を合わせる
                if (deviceType == NLV.EnumController.enumControllerAF6000)
                    return (int)paramAfObservationMode.RawValue;
                return (int)paramObservationMode.RawValue;
            }
            set
            {
                // AF6000 では動的モードにはならないため除外
                if (deviceType != NLV.EnumController.enumControllerAF6000)
                {
                    // Values of 7 and above are preset modes. The presets object reports which
                    // optional mode the value maps to, and a DIC or DIC2P mapping is refused
                    // unless the current objective supports DIC. Value 3 gets the same check
                    // directly.
                    if (value >= 7)
                    {
                        NLV.Presets presets = null;
                        try
                        {
                            presets = microscope.Presets;

                            NLV.EnumOptionalObservationMode mode;
                            NLV.EnumStatus impossible;
                            int id;
                            presets.ReadPresetModesEx((NLV.EnumObservationMode)value, out mode, out impossible, out id);
                            if ((mode == NLV.EnumOptionalObservationMode.enumOptionalObsModeDIC2P) ||
                                (mode == NLV.EnumOptionalObservationMode.enumOptionalObsModeDIC))
                                if (!IsNosepieceDic)
                                    throw new Exception(LV100MessageResource.CannotChangeIntoDIC);
                        }
                        finally
                        {
                            // The presets object is released even when the DIC check throws.
                            if (presets != null)
                                Marshal.ReleaseComObject(presets);
                        }
                    }
                    else if (value == 3 /* DIC */)
                        if (!IsNosepieceDic)
                            throw new Exception(LV100MessageResource.CannotChangeIntoDIC);
                }
                else
                {
                    // AF6000 writes go straight to the AF parameter, without any DIC check.
                    paramAfObservationMode.RawValue = value;
                    return;
                }

                // Reached only after the checks pass, so a refused DIC change leaves the mode
                // unchanged.
                paramObservationMode.RawValue = value;
            }
        }
        /// <summary>
        /// Raises ObservationModeChanged and then recomputes epiASEnabled, since mode 2 can disable
        /// the aperture stop.
        /// </summary>
        private void ObservationMode_OnValueChanged()
        {
            if (ObservationModeChanged != null)
                ObservationModeChanged(this, EventArgs.Empty);

            UpdateEpiASEnabled();
        }

        #endregion

        #region IEpiShutter メンバ

        public event EventHandler EpiShutterStateChanged;
        private NLV.IEpiShutter epiShutter = null;
        private MIP.IMipParameter paramEpiShutterIsOpened = null;
        private bool epiShutterEnabled = false;
        public bool EpiShutterEnabled { get { return epiShutterEnabled; } }
        /// <summary>
        /// Reads the open state live. A disabled shutter reports closed.
        /// </summary>
        public bool IsEpiShutterOpend
        {
            get
            {
                if (!EpiShutterEnabled) return false;
                return (NLV.EnumStatus)(paramEpiShutterIsOpened.RawValue) == NLV.EnumStatus.enumStatusON;
            }
        }
        /// <summary>
        /// Shutter commands are ignored while the shutter is disabled.
        /// </summary>
        public void OpenEpiShutter()
        {
            if (!EpiShutterEnabled) return;
            epiShutter.Open();
        }
        public void CloseEpiShutter()
        {
            if (!EpiShutterEnabled) return;
            epiShutter.Close();
        }
        /// <summary>
        /// Raises EpiShutterStateChanged and then recomputes the ND filter's enabled flag, which
        /// depends on the shutter state.
        /// </summary>
        private void EpiShutterIsOpened_OnValueChanged()
        {
            if (EpiShutterStateChanged != null)
                EpiShutterStateChanged(this, EventArgs.Empty);
            UpdateNDFilterEnabled();
        }

        #endregion

        #region INDFilter メンバ

        public event EventHandler NDFilterTransmissivityChanged;
        public event EventHandler NDFilterEnableChanged;
        private NLV.INDFilter ndFilter = null;
        private MIP.IMipParameter paramNDFilterPosition = null;
        private bool ndFilterEnabled = false;
        public bool NDFilterEnabled { get { return ndFilterEnabled; } }
        private Transmissivity[] transmissivities = null;
        /// <summary>
        /// Returns a new shallow-copied array, or null when no table is held.
        /// </summary>
        public Transmissivity[] Transmissivities
        {
            get
            {
                if (transmissivities == null) return null;
                Transmissivity[] values = new Transmissivity[transmissivities.Length];
                Array.Copy(transmissivities, values, values.Length);
                return values;
            }
        }
        public int Transmissivity
        {
            // Returns -1 when disabled; otherwise returns the raw position index from the
            // parameter.
            get { return NDFilterEnabled ? (int)paramNDFilterPosition.RawValue : -1; }
            set
            {
                if (!NDFilterEnabled) return;
                paramNDFilterPosition.RawValue = value;
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateEpiASEnabled. The flag restarts at false, an unheld or
        /// unmounted filter returns early, and NDFilterEnableChanged fires only when the final flag
        /// differs from its value on entry.
        /// </summary>
        private void UpdateNDFilterEnabled()
        {
            bool oldEnabled = ndFilterEnabled;
            try
            {
                ndFilterEnabled = false;
                if (ndFilter == null) return;

                MIP.IMipParameter param = null;
                try
                {
                    param = (MIP.IMipParameter)(ndFilter.IsMounted);
                    // The mounted parameter is released even when this early return is taken.
                    if ((NLV.EnumStatus)param.RawValue == NLV.EnumStatus.enumStatusOFF) return;
                }
                finally
                {
                    if (param != null) Marshal.ReleaseComObject(param);
                }

                // 落射照明シャッターが開の場合のみ有効
                ndFilterEnabled = IsEpiShutterOpend;
            }
            finally
            {
                if ((ndFilterEnabled != oldEnabled) && (NDFilterEnableChanged != null))
                    NDFilterEnableChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Re-raises the ND filter position notification as NDFilterTransmissivityChanged.
        /// </summary>
        private void NDFilterPosition_OnValueChanged()
        {
            if (NDFilterTransmissivityChanged != null)
                NDFilterTransmissivityChanged(this, EventArgs.Empty);
        }
        #endregion

        #region IZDevice メンバ
        private NLV.IZDrive zDevice = null;
        private MIP.IMipParameter paramZDeviceEscape = null;
        private bool zDeviceEnabled = false;
        public bool ZDeviceEnabled { get { return zDeviceEnabled; } }
        public bool IsZDeviceEscape
        {
            get
            {
                // The escape parameter is held only for a mounted drive, so an unmounted or
                // missing drive reports not escaping.
                if (paramZDeviceEscape == null) return false;
                return (NLV.EnumStatus)(paramZDeviceEscape.RawValue) == NLV.EnumStatus.enumStatusON;
            }
        }

        /// <summary>
        /// Releases any drive already held before fetching ZDrive again, so a repeated call
        /// replaces the old references rather than stacking them.
        /// </summary>
        private void InitializeZDevice()
        {
            if (zDevice != null)
                DisposeZDevice();

            // zDevice is kept even when the drive is unmounted, so DisposeZDevice still releases
            // it.
            zDevice = microscope.ZDrive;
            MIP.IMipParameter param = null;
            try
            {
                param = (MIP.IMipParameter)(zDevice.IsMounted);
                NLV.EnumStatus state = (NLV.EnumStatus)(param.RawValue);
                zDeviceEnabled = state == NLV.EnumStatus.enumStatusON;
            }
            finally
            {
                if (param != null) Marshal.ReleaseComObject(param);
            }
            // An unmounted drive leaves paramZDeviceEscape null, which makes IsZDeviceEscape
            // false.
            if (!zDeviceEnabled) return;

            paramZDeviceEscape = (MIP.IMipParameter)(zDevice.IsZEscape);
        }

        private void DisposeZDevice()
        {
            // With no drive held, this returns without touching the escape parameter or the flag.
            // Otherwise it releases the parameter, then the drive, and clears zDeviceEnabled.
            if (zDevice == null) return;

            if (paramZDeviceEscape != null)
            {
                Marshal.ReleaseComObject(paramZDeviceEscape);
                paramZDeviceEscape = null;
            }

            Marshal.ReleaseComObject(zDevice);
            zDevice = null;
            zDeviceEnabled = false;
        }
        #endregion

        #region INosepiece メンバ

        public event EventHandler NosepiecePositionChanged;
        private NLV.INosepiece nocepiece = null;
        private MIP.IMipParameter paramNosepieceValue = null;
        private bool nosepieceEnabled = false;
        public bool NosepieceEnabled { get { return nosepieceEnabled; } }
        public bool NosepieceControllable { get { return true; } }
        public int NosepiecePosition
        {
            // Returns -1 when the nosepiece is disabled; otherwise returns the raw position, where
            // 1 is the first slot, as Lens assumes.
            get { return NosepieceEnabled ? (int)paramNosepieceValue.RawValue : -1; }
            set
            {
                // The move is refused with an exception while the Z drive is escaped. The
                // interlock is enabled before writing, and any failure goes through
                // ConvertNosepieceOperationError.
                if (!NosepieceEnabled) return;

                CheckNosepieceOperatable();

                try
                {
                    nocepiece.EnableInterlock();
                    paramNosepieceValue.RawValue = value;
                }
                catch (Exception ex)
                {
                    throw ConvertNosepieceOperationError(ex);
                }
            }
        }
        /// <summary>
        /// Lens table indexed from 0, while nosepiece positions start at 1.
        /// </summary>
        private Lens[] lenses = null;
        public Lens Lens
        {
            get
            {
                if (!NosepieceEnabled) return null;
                if (lenses == null) return null;
                int position = NosepiecePosition;
                // Positions outside 1 to Length give null. For example, with 6 lenses, position 3
                // returns lenses[2] and position 7 returns null.
                if ((position < 1) || (position > lenses.Length)) return null;
                return lenses[position - 1];
            }
        }

        public Lens[] Lenses
        {
            get
            {
                if (!NosepieceEnabled) return null;
                // Returns the stored array itself rather than a copy.
                return lenses;
            }
        }

        /// <summary>
        /// Must be true for IsNosepieceDic to report DIC at all.
        /// </summary>
        private bool dicEnabled = false;
        private bool IsNosepieceDic
        {
            get
            {
                // True only when the nosepiece and DIC are enabled and the objective at the
                // current position has a positive Code and DICPrismPosition. The Objectives lookup
                // uses the position number unchanged, while Lens subtracts 1.
                if (!NosepieceEnabled) return false;
                if (!dicEnabled) return false;
                int position = NosepiecePosition;
                NLV.IObjective objective = null;
                try
                {
                    objective = nocepiece.Objectives[position];
                    if (objective.Code <= 0) return false;
                    return objective.DICPrismPosition > 0;
                }
                finally
                {
                    // The objective is released whichever return is taken.
                    if (objective != null) Marshal.ReleaseComObject(objective);
                }
            }
        }
        /// <summary>
        /// Runs the same guard, escape check, interlock and error conversion as the position
        /// setter.
        /// </summary>
        public void ForwardNosepiece()
        {
            if (!NosepieceEnabled) return;

            CheckNosepieceOperatable();

            try
            {
                nocepiece.EnableInterlock();
                nocepiece.Forward();
            }
            catch (Exception ex)
            {
                throw ConvertNosepieceOperationError(ex);
            }
        }
        public void ReverseNosepiece()
        {
            if (!NosepieceEnabled) return;

            CheckNosepieceOperatable();

            try
            {
                nocepiece.EnableInterlock();
                nocepiece.Reverse();
            }
            catch (Exception ex)
            {
                throw ConvertNosepieceOperationError(ex);
            }
        }
        /// <summary>
        /// Runs before every nosepiece move; an escaped Z drive blocks the move with its own
        /// message.
        /// </summary>
        private void CheckNosepieceOperatable()
        {
            if (IsZDeviceEscape)
                throw new Exception(LV100MessageResource.NosepieceMoveError_ZDeviceEscaping);
        }
        /// <summary>
        /// With no control error flagged, the original exception is returned for the caller to
        /// rethrow. Otherwise the safety-lock exception is thrown here, replacing the original.
        /// </summary>
        private Exception ConvertNosepieceOperationError(Exception ex)
        {
            if (nocepiece.IsNosepieceControlError == 0)
                return ex;

            throw new Exception(LV100MessageResource.NosepieceMoveError_SafetyLock);
        }
        /// <summary>
        /// Re-raises the nosepiece position notification as NosepiecePositionChanged.
        /// </summary>
        private void Nosepiece_OnValueChanged()
        {
            if (NosepiecePositionChanged != null)
                NosepiecePositionChanged(this, EventArgs.Empty);
        }

        #endregion
    }
}
