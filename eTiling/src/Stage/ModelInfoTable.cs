/*
 * Builds and caches a ModelInfo for each stage model on first request. GetInfo maps the model to a
 * stage name and maker code and picks a default resolution. For models other than BX61 and Dummy,
 * it also asks StageController whether direction setting is enabled. The result is stored in a
 * static dictionary and returned on every later call for that model. Models the first switch does
 * not list are cached as null, so callers must handle a null result.
 */
using System.Collections.Generic;

namespace eTiling.Stage
{
    //ステージのキャリブレーションとは関係ない値を保持するクラス
    public static class ModelInfoTable
    {
        //ステージの製造メーカ
        private enum StageMakerType
        {
            /// <summary>
            /// These numbers are what ModelInfo.MakerType carries after the int cast. They follow
            /// the same order as the maker list in its summary.
            /// </summary>
            CHUO = 0,
            PRIOR = 1,
            SURUGA = 2,
            SIGMA = 3,
            HIROX = 4,
            COUNT = 5,
            COMS = 6,
            OLYMPUS = 7
        }

        private const string STAGE_NAME_CP310 = "CP-310";
        private const string STAGE_NAME_CP500 = "CP-500";
        private const string STAGE_NAME_QT_XYZ = "QT3";
        private const string STAGE_NAME_QT_XY = "QT2";
        private const string STAGE_NAME_QT_XY_1 = "QT2_1";
        private const string STAGE_NAME_QT_X = "QT1";
        private const string STAGE_NAME_PRIOR = "Prior";
        private const string STAGE_NAME_SIGMA_FC101G_2 = "FC-101G_2";
        private const string STAGE_NAME_SIGMA_FC101G_1 = "FC-101G_1";
        private const string STAGE_NAME_HIROX_CT_7_1 = "CT-7_1";
        private const string STAGE_NAME_HIROX_CT_7_2 = "CT-7_2";
        private const string STAGE_NAME_HIROX_TH3 = "TH3";
        private const string STAGE_NAME_BX61 = "BX61";

        /// <summary>
        /// Shared by all callers and never cleared, so a model's info, including the device query
        /// result, is fixed after its first lookup.
        /// </summary>
        private static readonly Dictionary<ModelOfStage, ModelInfo> datas = new Dictionary<ModelOfStage, ModelInfo>();

        public static ModelInfo GetInfo(ModelOfStage model)
        {
            if (!datas.ContainsKey(model))
            {
                // These starting values remain for ModelOfStage.Dummy, which sets nothing, so its
                // info has maker -1 and a null name.
                int makerType = -1;
                string stagename = null;

                switch (model)
                {
                    case ModelOfStage.COMS_XYZ:
                        stagename = STAGE_NAME_CP310;
                        makerType = (int)StageMakerType.COMS;
                        break;

                    case ModelOfStage.COMS_CP500:
                        stagename = STAGE_NAME_CP500;
                        makerType = (int)StageMakerType.COMS;
                        break;

                    case ModelOfStage.COMS_CP700:
                        stagename =  STAGE_NAME_CP310;
                        makerType = (int)StageMakerType.COMS;
                        break;

                    case ModelOfStage.CHUO_QT_CM2:
                        stagename =  STAGE_NAME_QT_XY;
                        makerType = (int)StageMakerType.CHUO;
                        break;

                    case ModelOfStage.CHUO_MSS_FC:
                        stagename = STAGE_NAME_QT_X;
                        makerType = (int)StageMakerType.CHUO;
                        break;

                    case ModelOfStage.CHUO_QT_ADM3:
                        stagename =  STAGE_NAME_QT_XYZ;
                        makerType = (int)StageMakerType.CHUO;
                        break;

                    case ModelOfStage.Prior_PROSCAN:
                        stagename = STAGE_NAME_PRIOR;
                        makerType = (int)StageMakerType.PRIOR;
                        break;

                    case ModelOfStage.SIGMA_FC101G_2:
                        stagename =  STAGE_NAME_SIGMA_FC101G_2;
                        makerType = (int)StageMakerType.SIGMA;
                        break;

                    case ModelOfStage.SIGMA_FC501A_1:
                        stagename =  STAGE_NAME_SIGMA_FC101G_1;
                        makerType = (int)StageMakerType.SIGMA;
                        break;

                    case ModelOfStage.HIROX_CT7_1:
                        stagename = STAGE_NAME_HIROX_CT_7_1;
                        makerType = (int)StageMakerType.HIROX;
                        break;

                    case ModelOfStage.HIROX_CT7_2:
                        stagename =  STAGE_NAME_HIROX_CT_7_2;
                        makerType = (int)StageMakerType.HIROX;
                        break;

                    case ModelOfStage.HIROX_TH3:
                        stagename =  STAGE_NAME_HIROX_TH3;
                        makerType = (int)StageMakerType.HIROX;
                        break;

                    case ModelOfStage.BX61:
                        stagename = STAGE_NAME_BX61;
                        makerType = (int)StageMakerType.OLYMPUS;
                        break;

                    case ModelOfStage.Dummy:
                        break;

                    default:
                        // Caching the null means an unlisted model goes through the switch once,
                        // and later calls return null straight from the dictionary.
                        datas.Add(model, null);
                        return null;
                }

                // Models not listed below keep 1.0. For example, SIGMA_FC501A_1 gets 0.01 while
                // CHUO_QT_CM2 stays at 1.0.
                double defaultResolution = 1.0;
                switch (model)
                {
                    case ModelOfStage.COMS_CP500:
                    case ModelOfStage.SIGMA_FC101G_2:
                        defaultResolution = 0.1;
                        break;

                    case ModelOfStage.SIGMA_FC501A_1:
                        defaultResolution = 0.01;
                        break;

                    case ModelOfStage.COMS_XYZ:
                    case ModelOfStage.COMS_XY:
                    case ModelOfStage.COMS_CP700:
                        defaultResolution = 0.002;
                        break;
                }

                bool isStageDerectionEnable = true;
                // BX61 and Dummy are never queried, so they always report direction as enabled.
                if (model != ModelOfStage.BX61 && model != ModelOfStage.Dummy)
                {
                    int enable = 1;
                    // The reported value is used only when the call returns nonzero; on a zero
                    // return the flag keeps its default of true. Any nonzero enable value counts
                    // as enabled.
                    if (StageController.SendGetDeviceFunctionProperty((short)makerType, stagename, StageFunctionPropertyId.IsDirectionEnable, ref enable) != 0)
                    {
                        isStageDerectionEnable = (enable != 0);
                    }
                }

                ModelInfo info = new ModelInfo(makerType, stagename, defaultResolution, isStageDerectionEnable);
                datas.Add(model, info);
            }

            // Returns the cached entry, which is null for models that reached the default case.
            return datas[model];
        }
    }
}
