/*
 * Presents an optional XY controller and a Z controller as one IStageController. Each three-axis
 * call is split: xy gets X and Y with its Z argument set to 0, and z gets the Z value. Both then
 * chooses which result to return. Setup and port calls return success without touching either
 * controller. Running states are ORed together, and property and raw-data calls go to xy, or to z
 * when xy is null.
 */
namespace eTiling.Stage
{
    /// <summary>
    /// One X, Y, Z stage made of an XY controller (may be null) and a separate Z controller. A Z
    /// controller carries its height in the first (X) coordinate and axis 0, as BX61Stage does.
    /// Results are those of the XY controller unless the Z controller fails (result &lt;= 0).
    /// </summary>
    internal class ComplexedStageController : IStageController
    {
        readonly IStageController xy;
        readonly IStageController z;

        public ComplexedStageController(IStageController xy, IStageController z)
        {
            this.xy = xy;
            this.z = z;
        }

        /// <summary>
        /// With xy 1 and z 0 the result is 0; with xy 0 and z 1 it is 0; with xy 1 and z 1 it is 1.
        /// When xy is null, z's result is returned, so a Z failure always shows.
        /// </summary>
        int Both(int xyResult, int zResult)
        {
            return this.xy == null || zResult <= 0 ? zResult : xyResult;
        }

        // The controllers are set up and released by their owner; these calls are not repeated.
        public void Dispose() { }
        public void SendStageCtrl() { }
        public void SendSetUseStageName(string strStageName) { }
        public void SendSetUseMakerType(short sMaker) { }

        /// <summary>
        /// Returns success without forwarding, so both controllers keep the communication settings
        /// their owner gave them.
        /// </summary>
        public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim)
        {
            return (int)StageCtrl.Error.SUCCESS;
        }

        public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim,
            int nTimeout)
        {
            return (int)StageCtrl.Error.SUCCESS;
        }

        public int SendOpenComPort()
        {
            return (int)StageCtrl.Error.SUCCESS;
        }

        public int SendCloseComPort()
        {
            return (int)StageCtrl.Error.SUCCESS;
        }

        public int SendGetStagePosition(ref int iXpos, ref int iYpos, ref int iZpos)
        {
            // unused absorbs the XY controller's Z and the Z controller's second and third
            // coordinates, so they never reach the caller. iZpos comes only from zPos, which
            // starts at 0.
            int zPos = 0, unused = 0;
            int ret = this.xy == null ? 0 : this.xy.SendGetStagePosition(ref iXpos, ref iYpos, ref unused);
            ret = this.Both(ret, this.z.SendGetStagePosition(ref zPos, ref unused, ref unused));
            iZpos = zPos;
            return ret;
        }

        public int SendMoveABS(int lXpos, int lYpos, int lZpos)
        {
            // xy is called first, and z is called whatever xy returned.
            int ret = this.xy == null ? 0 : this.xy.SendMoveABS(lXpos, lYpos, 0);
            return this.Both(ret, this.z.SendMoveABS(lZpos, 0, 0));
        }

        public int SendMoveREL(int lXpos, int lYpos, int lZpos)
        {
            int ret = this.xy == null ? 0 : this.xy.SendMoveREL(lXpos, lYpos, 0);
            return this.Both(ret, this.z.SendMoveREL(lZpos, 0, 0));
        }

        public int SendMoveJOG(short iDirectionX, short iDirectionY, short iDirectionZ)
        {
            int ret = this.xy == null ? 0 : this.xy.SendMoveJOG(iDirectionX, iDirectionY, 0);
            return this.Both(ret, this.z.SendMoveJOG(iDirectionZ, 0, 0));
        }

        public int SendMoveOriginPosition()
        {
            int ret = this.xy == null ? 0 : this.xy.SendMoveOriginPosition();
            return this.Both(ret, this.z.SendMoveOriginPosition());
        }

        public int SendIsStageRunning()
        {
            // Nonzero if either controller reports nonzero; with no xy, only z counts.
            return (this.xy == null ? 0 : this.xy.SendIsStageRunning()) | this.z.SendIsStageRunning();
        }

        public int SendIsStageRunningEx()
        {
            return (this.xy == null ? 0 : this.xy.SendIsStageRunningEx()) | this.z.SendIsStageRunningEx();
        }

        public int SetStageDirection(int iAxis, int iDirection)
        {
            // Axis 2 is Z and goes to z as axis 0; any other axis goes to xy, so these two calls
            // need an XY controller.
            return iAxis == 2 ? this.z.SetStageDirection(0, iDirection) : this.xy.SetStageDirection(iAxis, iDirection);
        }

        public int SendSetMoveSpeeds(short sAxis, int lFirstSpeed, int lSpeed, int lUpDown)
        {
            return sAxis == 2 ? this.z.SendSetMoveSpeeds(0, lFirstSpeed, lSpeed, lUpDown)
                : this.xy.SendSetMoveSpeeds(sAxis, lFirstSpeed, lSpeed, lUpDown);
        }

        public int SendRemoteStage(int bRemote)
        {
            int ret = this.xy == null ? 0 : this.xy.SendRemoteStage(bRemote);
            return this.Both(ret, this.z.SendRemoteStage(bRemote));
        }

        public int SendInitialize()
        {
            int ret = this.xy == null ? 0 : this.xy.SendInitialize();
            return this.Both(ret, this.z.SendInitialize());
        }

        public int SendGetStageFunctionProperty(StageFunctionPropertyId iId, ref int iValue)
        {
            // Not merged: answered by xy alone, or by z when there is no xy.
            return (this.xy ?? this.z).SendGetStageFunctionProperty(iId, ref iValue);
        }

        public int SendData(string strData)
        {
            return (this.xy ?? this.z).SendData(strData);
        }

        public int ReceiveData(ref string strData, ref int iStatus)
        {
            return (this.xy ?? this.z).ReceiveData(ref strData, ref iStatus);
        }

        public int SetStagePosition(int lXpos, int lYpos, int lZpos)
        {
            // Split like the moves: xy gets X and Y with Z set to 0, and z gets the Z value as its
            // first coordinate.
            int ret = this.xy == null ? 0 : this.xy.SetStagePosition(lXpos, lYpos, 0);
            return this.Both(ret, this.z.SetStagePosition(lZpos, 0, 0));
        }
    }
}
