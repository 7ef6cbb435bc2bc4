/*
 * Turns motion and button events from a 3D mouse into jog commands for the stage through a
 * StageCommandInvoker. Mouse rotation Rz drives stage X, Rx drives stage Y and Ry drives stage Z.
 * Each of those mouse axes is enabled only if the matching stage axis is not disabled. Events
 * reach listener_MouseEvent only between Initialize and Uninitialize. Each motion event first
 * picks either an XY move or a Z move, ignores the first 100 ms after that choice changes, then
 * sends a MoveJogCommand or a StopJogCommand. Disabling the device or uninitializing it runs
 * TerminateJogMove, which blocks until a ResetMoveSpeedCommand leaves the Wait status.
 */
using System;

using eTiling.OperationDevice.D3connexion;
using eTiling.Stage.OperationDevice.StageCommand;

namespace eTiling.Stage.OperationDevice.D3connexion
{
    class StageOperationD3connexion3DMouse : IStageOperationDevice
    {
        /// <summary>
        /// Upper clamp for mouse deflection. A deflection at this magnitude is the only case that
        /// keeps full speed in CalculateSpeed.
        /// </summary>
        const int MaxMouseMovement = 2000;
        /// <summary>
        /// Deflections whose absolute value is below this are treated as zero, giving a small dead
        /// zone around rest.
        /// </summary>
        const int JogStartMinMouseMovement = 5;

        class MouseListener : ID3connexion3DMouseListener
        {
            public delegate bool MouseEventHandler(object sender, ref D3xMouseEvent e);
            public event MouseEventHandler MouseEvent;

            public bool Proc(ref D3xMouseEvent e)
            {
                // With no subscriber, the event is reported as not handled (false).
                return (MouseEvent == null) ? false : MouseEvent(this, ref e);
            }
        }

        StageOperationDeviceParameter parameter;

        D3connexion3DMouseWatcher mouse;
        MouseListener listener;

        StageCommandInvoker stage;

        enum D3Operations
        {
            Undefined,
            MoveXY,
            MoveZ,
        }
        D3Operations d3Operating;
        /// <summary>
        /// Tick count at which d3Operating last changed. MoveStage ignores events for 100 ms after
        /// this value.
        /// </summary>
        int firstOperationEvent = -1;

        bool enable;
        bool initialized;

        /// <summary>
        /// True once a jog command has been sent. Disabling the device checks it before resetting
        /// speeds.
        /// </summary>
        bool moved;

        public StageOperationD3connexion3DMouse(StageCommandInvoker stage)
        {
            listener = new MouseListener();
            mouse = new D3connexion3DMouseWatcher(listener);
            this.stage = stage;

            // A failure while setting up the mouse axes is swallowed, so the object is still built
            // and Begin still runs.
            try
            {
                var axes = new D3xMouseAxesState();
                axes.Tx.Active = false;
                axes.Ty.Active = false;
                axes.Tz.Active = false;
                axes.Rz.Active = !stage.StageStatus.XAxis.Disabled;
                axes.Rz.Scale = 1.0f;
                axes.Rx.Active = !stage.StageStatus.YAxis.Disabled;
                axes.Rx.Scale = 1.0f;
                axes.Ry.Active = !stage.StageStatus.ZAxis.Disabled;
                axes.Ry.Scale = 1.0f;
                mouse.InitializeAxisState(axes);
            }
            catch
            {
            }

            // Starts the command invoker here, so later commands can be queued even before
            // Initialize.
            this.stage.Begin();
        }

        public void Dispose()
        {
            if (mouse != null)
            {
                mouse.Dispose();
                mouse = null;
            }

            // Uninitialize runs before stage is cleared, because TerminateJogMove inside it still
            // invokes a command on stage.
            if (listener != null)
            {
                Uninitialize();
                listener = null;
            }

            stage = null;
        }

        public bool IsConnecting
        {
            get { return (mouse != null) ? mouse.IsConnecting : false; }
        }
        public bool Enable
        {
            get { return enable; }
            set
            {
                if (enable != value)
                {
                    enable = value;
                    // Turning the device off after a jog was sent resets the move speed and waits
                    // for that reset to finish on the caller's thread.
                    if (!enable && moved) TerminateJogMove();
                }
            }
        }
        public StageOperationDeviceParameter Parameter
        {
            get { return parameter; }
        }

        public void Initialize(StageOperationDeviceParameter param)
        {
            // A repeated call does nothing, so the handler is never subscribed twice.
            if (initialized) return;

            listener.MouseEvent += new MouseListener.MouseEventHandler(listener_MouseEvent);
            // Sets the field directly, bypassing the Enable setter and its reset logic.
            enable = true;

            initialized = true;
            parameter = param;
        }

        public void Uninitialize()
        {
            if (!initialized) return;

            // Removes the handler by building an equal delegate for the same instance and method.
            listener.MouseEvent -= new MouseListener.MouseEventHandler(listener_MouseEvent);

            initialized = false;

            TerminateJogMove();
        }

        bool listener_MouseEvent(object sender, ref D3xMouseEvent e)
        {
            // Motion, Zero and button-press events return true even when the device is disabled.
            // Any other event type returns false.
            switch (e.EventType)
            {
                case D3xMouseEventTypes.Motion:
                    if (Enable) MoveStage(e);
                    return true;

                case D3xMouseEventTypes.Zero:
                    if (Enable) stage.Invoke(new StopJogCommand());
                    return true;

                case D3xMouseEventTypes.ButtonPresse:
                    if (!Enable) return true;
                    try
                    {
                        // Devices with two or fewer buttons map buttons 1 and 2 to the speed
                        // toggles. Other devices use buttons 13 and 14 instead.
                        if (mouse.DeviceInformation.NumberOfButtons <= 2)
                        {
                            switch (e.ButtonData.Number)
                            {
                                case 1:
                                    parameter.ChangeXYSpeed();
                                    break;
                                case 2:
                                    parameter.ChangeZSpeed();
                                    break;
                            }
                        }
                        else
                        {
                            switch (e.ButtonData.Number)
                            {
                                case 13:
                                    parameter.ChangeXYSpeed();
                                    break;
                                case 14:
                                    parameter.ChangeZSpeed();
                                    break;
                            }
                        }  
                    }
                    catch
                    {
                    }
                    return true;
            }

            return false;
        }

        void MoveStage(D3xMouseEvent e)
        {
            var time = Environment.TickCount;

            short arg_x = (short)e.MotionData.Rx;
            short arg_y = (short)e.MotionData.Ry;
            short arg_z = (short)e.MotionData.Rz;

            D3Operations undo = D3Operations.Undefined;
            // These names do not match the stage axes: move_z comes from Rz and drives X, move_x
            // comes from Rx and drives Y, and move_y comes from Ry and drives Z.
            int move_z = (Math.Abs(arg_z) < JogStartMinMouseMovement) ? 0 : arg_z;
            int move_x = (Math.Abs(arg_x) < JogStartMinMouseMovement) ? 0 : arg_x;
            // The Z input is negated here, before the parameter's direction setting is applied.
            int move_y = (Math.Abs(arg_y) < JogStartMinMouseMovement) ? 0 : -1 * arg_y;
            int move_xy = Math.Max(Math.Abs(move_z), Math.Abs(move_x));
            // A tie goes to the Z branch, so equal XY and Z deflection is treated as a Z move.
            if(move_xy > Math.Abs(move_y))
            {
                if (move_xy != 0)
                {
                    undo = D3Operations.MoveXY;
                    // Drops the weaker XY component when it is under half of the other. For
                    // example, move_z 300 and move_x 100 gives 100 < 150, so only X moves.
                    if (Math.Abs(move_z) < Math.Abs(move_x) / 2) move_z = 0;
                    else if(Math.Abs(move_x) < Math.Abs(move_z) / 2) move_x = 0;
                }
            }
            else
            {
                if (move_y != 0) undo = D3Operations.MoveZ;
            }
            // Any change of operation, including to Undefined when all input is inside the dead
            // zone, restarts the 100 ms hold-off.
            if(d3Operating != undo)
            {
                d3Operating = undo;
                firstOperationEvent = time;
            }

            // Ignores events for 100 ms after a change. A stop for Undefined is therefore sent
            // only once the hold-off has passed.
            if(time - firstOperationEvent < 100) return;

            short x = 0;
            short y = 0;
            short z = 0;
            StageOperationDeviceParameter.Speed speed_x = null;
            StageOperationDeviceParameter.Speed speed_y = null;
            StageOperationDeviceParameter.Speed speed_z = null;
            if (parameter.XMoveDirection == StageOperationDeviceParameter.StageMoveDirection.Minus)
                move_z *= -1;
            if (parameter.YMoveDirection == StageOperationDeviceParameter.StageMoveDirection.Minus)
                move_x *= -1;
            if (parameter.ZMoveDirection == StageOperationDeviceParameter.StageMoveDirection.Minus)
                move_y *= -1;
            // Clamps after the direction flips, so a deflection of 2500 becomes 2000 and keeps
            // full speed.
            move_z = Math.Max(Math.Min(move_z, MaxMouseMovement), -1 * MaxMouseMovement);
            move_x = Math.Max(Math.Min(move_x, MaxMouseMovement), -1 * MaxMouseMovement);
            move_y = Math.Max(Math.Min(move_y, MaxMouseMovement), -1 * MaxMouseMovement);
            switch (d3Operating)
            {
                case D3Operations.MoveXY:
                    if (move_z != 0)
                    {
                        x = (short)Math.Sign(move_z);
                        speed_x = CalculateSpeed(move_z, parameter.XYMoveSpeed);
                    }
                    if (move_x != 0)
                    {
                        y = (short)Math.Sign(move_x);
                        speed_y = CalculateSpeed(move_x, parameter.XYMoveSpeed);
                    }
                    break;
                case D3Operations.MoveZ:
                    z = (short)Math.Sign(move_y);
                    speed_z = CalculateSpeed(move_y, parameter.ZMoveSpeed);
                    break;
            }
            if (x == 0 && y == 0 && z == 0)
            {
                stage.Invoke(new StopJogCommand());
            }
            else
            {
                // The base speeds come from the parameters. An axis that moves then gets its own
                // speed, computed from its deflection.
                var move = new MoveJogCommand(parameter.XYMoveSpeed, parameter.XYMoveSpeed, parameter.ZMoveSpeed);
                if (x != 0) move.MoveX(x, speed_x); else move.StopX();
                if (y != 0) move.MoveY(y, speed_y); else move.StopY();
                if (z != 0) move.MoveZ(z, speed_z); else move.StopZ();
                stage.Invoke(move);
                moved = true;
            }
        }
        
        void TerminateJogMove()
        {
            var cmd = new ResetMoveSpeedCommand();
            stage.Invoke(cmd);
            // Busy-waits in 50 ms steps until the reset command leaves Wait. There is no timeout,
            // so the caller blocks until then.
            while (cmd.Status == StageCommandStatus.Wait)
            {
                System.Threading.Thread.Sleep(50);
            }
            moved = false;
        }

        static StageOperationDeviceParameter.Speed CalculateSpeed(int mouseMovement, StageOperationDeviceParameter.Speed srcSpeed)
        {
            if (mouseMovement == 0) return null;
            // Below the clamp limit the speed is cloned with Low divided by 4. For example, 1500
            // gets a quarter of Low, while 2000 keeps the source speed unchanged.
            if (Math.Abs(mouseMovement) < MaxMouseMovement)
            {
                var speed = (StageOperationDeviceParameter.Speed)srcSpeed.Clone();
                speed.Low /= 4;
                return speed;
            }
            return (StageOperationDeviceParameter.Speed)srcSpeed.Clone();
            
        }
    }
}
