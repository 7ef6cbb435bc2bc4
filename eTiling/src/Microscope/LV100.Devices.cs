/*
 * Binds and releases the COM objects for each LV accessory taken from the NikonLv object. An
 * Initialize* method keeps the accessory object, reads its mounted status and only then binds the
 * parameters the class works with. The matching Dispose* method releases those parameters and the
 * accessory and clears the enabled flag and any lists it built. Release nulls each field after
 * releasing it, so a Dispose* works after a partial or skipped set-up and can run twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MIP = MIPPARAMLib;
using NLV = TorsaTro;

namespace eTiling.Microscope
{
    /// <summary>
    /// Set-up and release of the LV accessories: each Initialize* takes the accessory from the
    /// NikonLv object and binds its parameters when it is mounted; each Dispose* releases them.
    /// </summary>
    internal partial class LV100
    {
        /// <summary>
        /// A plain cast of a parameter property to the MIP parameter interface; the caller owns the
        /// returned reference and must release it.
        /// </summary>
        static MIP.IMipParameter Param(object parameter)
        {
            return (MIP.IMipParameter)parameter;
        }

        /// <summary>Reads an on/off parameter and releases it.</summary>
        static bool IsOn(object parameter)
        {
            MIP.IMipParameter param = Param(parameter);
            try
            {
                // Released in finally, so the COM reference is freed even when the cast or the
                // read throws.
                return (NLV.EnumStatus)param.RawValue == NLV.EnumStatus.enumStatusON;
            }
            finally
            {
                Marshal.ReleaseComObject(param);
            }
        }

        static void Release<T>(ref T comObject) where T : class
        {
            if (comObject != null)
            {
                Marshal.ReleaseComObject(comObject);
            }
            // Nulled even when already null, so later calls see the field as released and skip it.
            comObject = null;
        }

        private void InitializeEpi()
        {
            // Kept even when the lamp is not mounted, so DisposeEpi still releases it.
            epi = microscope.EpiLamp;
            epiEnabled = IsOn(epi.IsMounted);
            if (!epiEnabled)
            {
                return;
            }
            paramEpiValue = Param(epi.Value);
            paramEpiIsOn = Param(epi.IsOn);
            MIP.IMipParameter lampType = Param(epi.LampType);
            // Only the enum value is kept; its parameter is released straight away.
            epiLampType = (NLV.EnumLampType)lampType.RawValue;
            Marshal.ReleaseComObject(lampType);
        }

        private void DisposeEpi()
        {
            Release(ref paramEpiValue);
            Release(ref paramEpiIsOn);
            Release(ref epi);
            epiEnabled = false;
        }

        private void InitializeDia()
        {
            dia = microscope.DiaLamp;
            diaEnabled = IsOn(dia.IsMounted);
            if (!diaEnabled)
            {
                return;
            }
            paramDiaValue = Param(dia.Value);
            paramDiaIsOn = Param(dia.IsOn);
        }

        private void DisposeDia()
        {
            Release(ref paramDiaValue);
            Release(ref paramDiaIsOn);
            Release(ref dia);
            diaEnabled = false;
        }

        /// <summary>
        /// The observation modes of the controller (the AF6000 has its own parameter); the
        /// modes are those the LV names, from bright field on.
        /// </summary>
        private void InitializeObservationModeSet()
        {
            paramObservationMode = Param(microscope.ObservationMode);
            if (deviceType == NLV.EnumController.enumControllerAF6000)
            {
                // Bound only for the AF6000; otherwise the field stays null, which Release skips.
                paramAfObservationMode = Param(microscope.AfObservationMode);
            }
            // Built from the enum, not read from the device: every value above ObservationModeNone
            // becomes a mode named by its enum name, carrying its numeric value.
            observationModeList = Enum.GetValues(typeof(NLV.EnumObservationMode)).Cast<NLV.EnumObservationMode>()
                .Where(m => m > NLV.EnumObservationMode.ObservationModeNone)
                .Select(m => new ObservationMode(m.ToString(), (int)m)).ToArray();
        }

        private void DisposeObservationModeSet()
        {
            Release(ref paramObservationMode);
            Release(ref paramAfObservationMode);
            observationModeList = null;
        }

        /// <summary>The objectives, numbered from 1, with their description and magnification.</summary>
        private void InitializeNosepiece()
        {
            nocepiece = microscope.Nosepiece;
            nosepieceEnabled = IsOn(nocepiece.IsMounted);
            if (!nosepieceEnabled)
            {
                return;
            }
            paramNosepieceValue = Param(nocepiece.Position);
            var list = new List<Lens>();
            foreach (NLV.IObjective objective in nocepiece.Objectives)
            {
                NLV.ObjectiveData data = objective.get_ObjectiveData();
                // Numbered by the order the objectives are enumerated, so the first is lens 1;
                // each objective is released once its data has been copied.
                list.Add(new Lens(list.Count + 1, data.Description, data.Magnification));
                Marshal.ReleaseComObject(objective);
            }
            lenses = list.ToArray();
            // Set whenever a mounted nosepiece is found, and cleared again only in
            // DisposeNosepiece.
            dicEnabled = true;
        }

        private void DisposeNosepiece()
        {
            Release(ref paramNosepieceValue);
            Release(ref nocepiece);
            nosepieceEnabled = false;
            lenses = null;
            dicEnabled = false;
        }

        private void InitializeFBCassette()
        {
            fbCassette = microscope.FilterBlockCassette;
            fbCassetteEnabled = IsOn(fbCassette.IsMounted);
            if (!fbCassetteEnabled)
            {
                return;
            }
            paramFBCassetteValue = Param(fbCassette.Position);
            var blocks = new List<FilterBlock>();
            foreach (NLV.IFilterBlock block in fbCassette.FilterBlocks)
            {
                // Only the count of blocks is used: the third block becomes "Filter_3" with number
                // 3, and every block is marked true.
                blocks.Add(new FilterBlock(true, "Filter_" + (blocks.Count + 1), blocks.Count + 1));
                Marshal.ReleaseComObject(block);
            }
            filterBlocks = blocks.ToArray();
        }

        private void DisposeFBCassette()
        {
            Release(ref paramFBCassetteValue);
            Release(ref fbCassette);
            fbCassetteEnabled = false;
            filterBlocks = null;
        }

        /// <summary>Binds the aperture; whether it can be used follows the mode and the cassette.</summary>
        private void InitializeEpiAS()
        {
            epiAS = microscope.EpiApertureStop;
            paramEpiASValue = Param(epiAS.Value);
            // There is no mounted check here; the enabled flag comes from UpdateEpiASEnabled,
            // which is called once the parameter is bound.
            UpdateEpiASEnabled();
        }

        private void DisposeEpiAS()
        {
            Release(ref paramEpiASValue);
            Release(ref epiAS);
            epiASEnabled = false;
        }

        private void InitializedEpiShutter()
        {
            epiShutter = microscope.EpiShutter;
            epiShutterEnabled = IsOn(epiShutter.IsMounted);
            if (epiShutterEnabled)
            {
                // The open/closed parameter is bound only for a mounted shutter; otherwise it
                // stays null.
                paramEpiShutterIsOpened = Param(epiShutter.IsOpened);
            }
        }

        private void DisposeEpiShutter()
        {
            Release(ref paramEpiShutterIsOpened);
            Release(ref epiShutter);
            epiShutterEnabled = false;
        }

        /// <summary>The filter positions are the transmissions (%) the LV offers.</summary>
        private void InitializeNDFilter()
        {
            ndFilter = microscope.NDFilter;
            paramNDFilterPosition = Param(ndFilter.Position);
            // Built from the enum: each value from Transmission0 up becomes an entry labelled with
            // its number and "%", so a value n gives "n%" with number n.
            transmissivities = Enum.GetValues(typeof(NLV.EnumTransmission)).Cast<NLV.EnumTransmission>()
                .Where(t => t >= NLV.EnumTransmission.Transmission0)
                .Select(t => new Transmissivity((int)t + "%", (int)t)).ToArray();
            UpdateNDFilterEnabled();
        }

        private void DisposeNDFilter()
        {
            Release(ref paramNDFilterPosition);
            Release(ref ndFilter);
            ndFilterEnabled = false;
            transmissivities = null;
        }
    }
}
