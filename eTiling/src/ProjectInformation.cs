/*
 * Holds one tiling project's settings and state: modification flags, file name and path, image
 * count, XY-stage calibration ratios, an arrangement label, grid columns and rows, an index list,
 * and a project type. It is a plain holder with no logic. The constructor sets the defaults, and
 * every property reads or writes its field directly, with no validation and no links between
 * fields.
 */
using System.Collections;

namespace eTiling
{
    /// <summary>
    /// NonSpecified is the first member and has value 0. An unassigned ProjectTypes field therefore
    /// reads as NonSpecified.
    /// </summary>
    public enum ProjectTypes
    {
        NonSpecified,
        Free,
        Assigned
    };


    public class ProjectInformation
    {
        #region PUBLIC VARIABLES

        /// <summary>
        /// Nothing in this class sets the modification flags. Callers must set and clear them.
        /// </summary>
        private bool _bModifiedImage;
        private bool _bModifiedLocation;
        private string _strProjectName;//PJのファイル名
        private string _strProjectPath;//PJのパス
        /// <summary>
        /// Kept separately from IndexList. This class does not keep it equal to any list count.
        /// </summary>
        private int _imageNum;
        private double _calibrationX;//XYステージのx方向の校正比率
        private double _calibrationY;//XYステージのy方向の校正比率
        /// <summary>
        /// A free-form string, separate from ProjectTypes. Storing "Free" here does not change
        /// ProjectType.
        /// </summary>
        private string _strArrangementType;
        private int _col;
        private int _row;
        /// <summary>
        /// An untyped ArrayList. Element types are up to the callers.
        /// </summary>
        private ArrayList _indexList;
        /// <summary>
        /// Not assigned in the constructor, so it starts as NonSpecified.
        /// </summary>
        private ProjectTypes _projectTypes;
        #endregion


        #region CONSTRUCTORS
        public ProjectInformation()
        {
            //初期値を与える
            _bModifiedImage = false;
            _bModifiedLocation = false;
            _strProjectName = string.Empty;
            _strProjectPath = string.Empty;
            _imageNum = 0;
            // Both ratios start at 1.0, a neutral factor, until a calibration is stored.
            _calibrationX = 1.0;
            _calibrationY = 1.0;
            _strArrangementType = "Free";
            // Created here so that a fresh project never has a null list. The IndexList setter can
            // still replace it with null.
            _indexList = new ArrayList();
            _col = 0;
            _row = 0;
        }

        #endregion


        #region PUBLIC PROPERTIES

        public bool ModifiedImage
        {
            get
            {
                return _bModifiedImage;
            }
            set
            {
                _bModifiedImage = value;
            }
        }

        /******************************************
        *	名前		:ModifiedLocation
        *	機能概要	:位置の変更情報。
        *	注意		:*
        ******************************************/
        public bool ModifiedLocation
        {
            get
            {
                return _bModifiedLocation;
            }
            set
            {
                _bModifiedLocation = value;
            }
        }

        /******************************************
        *	名前		:ProjectName
        *	機能概要	:PJのファイル名
        *	注意		:*
        ******************************************/
        public string ProjectName
        {
            get
            {
                return _strProjectName;
            }
            set
            {
                _strProjectName = value;
            }
        }

        public string ProjectPath
        {
            get
            {
                return _strProjectPath;
            }
            set
            {
                _strProjectPath = value;
            }
        }
        public int ImageNum
        {
            get
            {
                return _imageNum;
            }
            set
            {
                _imageNum = value;
            }
        }

        public double CalibrationX
        {
            get
            {
                return _calibrationX;
            }
            set
            {
                _calibrationX = value;
            }
        }
        public double CalibrationY
        {
            get
            {
                return _calibrationY;
            }
            set
            {
                _calibrationY = value;
            }
        }
        public string ArrangementType
        {
            get
            {
                return _strArrangementType;
            }
            set
            {
                _strArrangementType = value;
            }
        }

        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }
        public int Col
        {
            get { return _col; }
            set { _col = value; }
        }

        /// <summary>
        /// The getter returns the live list, not a copy, so adding to or removing from it changes
        /// this project's list directly.
        /// </summary>
        public ArrayList IndexList
        {
            get { return _indexList; }
            set { _indexList = value; }
        }

        public ProjectTypes ProjectType
        {
            get { return _projectTypes; }
            set { _projectTypes = value; }
        }
        #endregion
    }
}
