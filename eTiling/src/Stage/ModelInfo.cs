/*
 * Immutable description of one stage model, built by ModelInfoTable. It holds a maker code, stage
 * name, default resolution and a direction-enable flag, all fixed in the constructor and read back
 * through getters.
 */
namespace eTiling.Stage
{
    public class ModelInfo
    {
        private readonly int makerType;
        private readonly string name;
        private readonly double defaultResolution;
        private readonly bool isStageDerectionEnable;

        /// <summary>
        /// For ModelOfStage.Dummy, the table passes maker -1 and a null name.
        /// </summary>
        public ModelInfo(int makerType, string name, double defaultResolution, bool isStageDerectionEnable)
        {
            this.makerType = makerType;
            this.name = name;
            this.defaultResolution = defaultResolution;
            this.isStageDerectionEnable =isStageDerectionEnable;
        }
        /// <summary>
        /// ステージの製造メーカ(CHUO,Prior,Suruga,Sigma,Hirox,COUNT,COMS,Olympus)のいずれか
        /// </summary>
        public int MakerType
        {
            get
            {
                return makerType;
            }
        }
        /// <summary>
        /// ステージの名前。例：QT2,FC-101G_1( STAGE_NAME_Stage(ステージ名)(数)を参照
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }
        /// <summary>
        /// ModelInfoTable supplies 1.0 unless the model has its own value, such as 0.1, 0.01 or
        /// 0.002.
        /// </summary>
        public double DefaultResolution
        {
            get
            {
                return defaultResolution;
            }
        }
        /// <summary>
        /// True unless the stage controller reports the property as zero. ModelInfoTable skips that
        /// query for BX61 and Dummy, which leaves the flag true.
        /// </summary>
        public bool IsStageDerectionEnable
        {
            get
            {
                return isStageDerectionEnable;
            }
        }

    }  
       
}
