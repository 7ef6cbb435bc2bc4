/*
 * Serializable record of a stage scan setup: column and row counts, total number, overlap, scan
 * mode and the StageCalibration used. The constructor only copies its arguments and does no
 * checks.
 */
using System;

namespace eTiling.Stage
{
    [Serializable]
    public class StageProject
    {
        public string StageProjectName;
        public int Col;
        public int Row;
        public int TotalNum;
        public int Overlap;
        public int ScanMode;
        public StageCalibration SC;

		public StageProject() 
        { }

        public StageProject(string projectName, int col, int row, int totalNum, int overlap, int scanMode, StageCalibration sc)
        {
            this.StageProjectName = projectName;
            this.Col = col;
            this.Row = row;
            this.TotalNum = totalNum;
            this.Overlap = overlap;
            this.ScanMode = scanMode;
            this.SC = sc;
        }
    }
}
