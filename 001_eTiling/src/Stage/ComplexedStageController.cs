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

        int Both(int xyResult, int zResult)
        {
            return xy == null || zResult <= 0 ? zResult : xyResult;
        }

        // The controllers are set up and released by their owner; these calls are not repeated.
        public void Dispose() { }
        public void SendStageCtrl() { }
        public void SendSetUseStageName(string strStageName) { }
        public void SendSetUseMakerType(short sMaker) { }
        public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim) { return (int)StageCtrl.Error.SUCCESS; }
        public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim, int nTimeout) { return (int)StageCtrl.Error.SUCCESS; }
        public int SendOpenComPort() { return (int)StageCtrl.Error.SUCCESS; }
        public int SendCloseComPort() { return (int)StageCtrl.Error.SUCCESS; }

        public int SendGetStagePosition(ref int iXpos, ref int iYpos, ref int iZpos)
        {
            int zPos = 0, unused = 0;
            int ret = xy == null ? 0 : xy.SendGetStagePosition(ref iXpos, ref iYpos, ref unused);
            ret = Both(ret, z.SendGetStagePosition(ref zPos, ref unused, ref unused));
            iZpos = zPos;
            return ret;
        }

        public int SendMoveABS(int lXpos, int lYpos, int lZpos)
        {
            int ret = xy == null ? 0 : xy.SendMoveABS(lXpos, lYpos, 0);
            return Both(ret, z.SendMoveABS(lZpos, 0, 0));
        }

        public int SendMoveREL(int lXpos, int lYpos, int lZpos)
        {
            int ret = xy == null ? 0 : xy.SendMoveREL(lXpos, lYpos, 0);
            return Both(ret, z.SendMoveREL(lZpos, 0, 0));
        }

        public int SendMoveJOG(short iDirectionX, short iDirectionY, short iDirectionZ)
        {
            int ret = xy == null ? 0 : xy.SendMoveJOG(iDirectionX, iDirectionY, 0);
            return Both(ret, z.SendMoveJOG(iDirectionZ, 0, 0));
        }

        public int SendMoveOriginPosition()
        {
            int ret = xy == null ? 0 : xy.SendMoveOriginPosition();
            return Both(ret, z.SendMoveOriginPosition());
        }

        public int SendIsStageRunning()
        {
            return (xy == null ? 0 : xy.SendIsStageRunning()) | z.SendIsStageRunning();
        }

        public int SendIsStageRunningEx()
        {
            return (xy == null ? 0 : xy.SendIsStageRunningEx()) | z.SendIsStageRunningEx();
        }

        public int SetStageDirection(int iAxis, int iDirection)
        {
            return iAxis == 2 ? z.SetStageDirection(0, iDirection) : xy.SetStageDirection(iAxis, iDirection);
        }

        public int SendSetMoveSpeeds(short sAxis, int lFirstSpeed, int lSpeed, int lUpDown)
        {
            return sAxis == 2 ? z.SendSetMoveSpeeds(0, lFirstSpeed, lSpeed, lUpDown) : xy.SendSetMoveSpeeds(sAxis, lFirstSpeed, lSpeed, lUpDown);
        }

        public int SendRemoteStage(int bRemote)
        {
            int ret = xy == null ? 0 : xy.SendRemoteStage(bRemote);
            return Both(ret, z.SendRemoteStage(bRemote));
        }

        public int SendInitialize()
        {
            int ret = xy == null ? 0 : xy.SendInitialize();
            return Both(ret, z.SendInitialize());
        }

        public int SendGetStageFunctionProperty(StageFunctionPropertyId iId, ref int iValue)
        {
            return (xy ?? z).SendGetStageFunctionProperty(iId, ref iValue);
        }

        public int SendData(string strData)
        {
            return (xy ?? z).SendData(strData);
        }

        public int ReceiveData(ref string strData, ref int iStatus)
        {
            return (xy ?? z).ReceiveData(ref strData, ref iStatus);
        }

        public int SetStagePosition(int lXpos, int lYpos, int lZpos)
        {
            int ret = xy == null ? 0 : xy.SetStagePosition(lXpos, lYpos, 0);
            return Both(ret, z.SetStagePosition(lZpos, 0, 0));
        }
    }
}
