/*
 * Holds three stage speed presets, each a Low, High and Accel integer, plus which preset is
 * selected, starting at Middle. The named properties read and write single table entries and
 * reject zero or negative values with an exception before anything is stored. SelectedSpeed
 * returns the entry chosen by SpeedType, and Copy, the copy constructor and Clone duplicate both
 * the selection and the table.
 */
using System;
using eTiling.Resources;

namespace eTiling.Stage
{
    public class StageSpeed : ICloneable
    { 
        /// <summary>
        /// Count is not a speed; it sizes speedTable to three entries, so it must stay last.
        /// </summary>
        public enum Speeds
        {
            Low,
            Middle,
            High,
            Count
        }
        /// <summary>
        /// A value type, so SelectedSpeed and Copy hand out independent copies rather than
        /// references into the table.
        /// </summary>
        public struct Speed
        {
            public int Low;
            public int High;
            public int Accel;
        }

        //private internal start
        private Speeds selectedSpeed = Speeds.Middle;
        /// <summary>
        /// Indexed by casting a Speeds value to int: Low 0, Middle 1, High 2.
        /// </summary>
        private Speed[] speedTable = new Speed[(int)Speeds.Count];
        //private internal end
        //public method start
        public StageSpeed()
        {
            // Every preset starts at Low 1000 and Accel 100 and differs only in High: 3000, 5000
            // and 8000.
            speedTable[(int)Speeds.Low].Low = 1000;// default init value
            speedTable[(int)Speeds.Low].High = 3000;
            speedTable[(int)Speeds.Low].Accel = 100;
            speedTable[(int)Speeds.Middle].Low = 1000;
            speedTable[(int)Speeds.Middle].High = 5000;
            speedTable[(int)Speeds.Middle].Accel = 100;
            speedTable[(int)Speeds.High].Low = 1000;
            speedTable[(int)Speeds.High].High = 8000;
            speedTable[(int)Speeds.High].Accel = 100;
        }
        /// <summary>
        /// The field initializer has already allocated a zeroed table, which Copy then overwrites
        /// entry by entry; a null argument throws NullReferenceException inside Copy.
        /// </summary>
        public StageSpeed(StageSpeed s)
        {
            Copy(s);
        }
        public object Clone()
        {
            return new StageSpeed(this);
        }
        //public method end
        //public propty start
        public Speeds SpeedType
        {
            get
            {
                return selectedSpeed;
            }
            // Not validated; SelectedSpeed indexes the table with this value, so only Low, Middle
            // and High yield an entry.
            set
            {
                selectedSpeed = value;
            }
        }
        public Speed SelectedSpeed
        {
            // Changing a field of the returned struct leaves the table as it was; the named
            // properties are the way to change a preset.
            get
            {
                return speedTable[(int)selectedSpeed];
            }
        }
        public int HighSpeedLo
        {
            get
            {
                return speedTable[(int)Speeds.High].Low;
            }
            set
            {
                // Verification runs before the assignment, so a rejected value leaves the preset
                // unchanged.
                VerifyLow(value);
                speedTable[(int)Speeds.High].Low = value;
            }
        }
        public int HighSpeedHi
        {
            get
            {
                return speedTable[(int)Speeds.High].High;
            }
            set
            {
                VerifyHigh(value);
                speedTable[(int)Speeds.High].High = value;
            }
        }
        public int HighSpeedAccel
        {
            get
            {
                return speedTable[(int)Speeds.High].Accel;
            }
            set
            {
                VerifyAccel(value);
                speedTable[(int)Speeds.High].Accel = value;
            }
        }
        public int MiddleSpeedLo
        {
            get
            {
                return speedTable[(int)Speeds.Middle].Low;
            }
            set
            {
                VerifyLow(value);
                speedTable[(int)Speeds.Middle].Low = value;
            }
        }
        public int MiddleSpeedHi
        {
            get
            {
                return speedTable[(int)Speeds.Middle].High;
            }
            set
            {
                VerifyHigh(value);
                speedTable[(int)Speeds.Middle].High = value;
            }
        }
        public int MiddleSpeedAccel
        {
            get
            {
                return speedTable[(int)Speeds.Middle].Accel;
            }
            set
            {
                VerifyAccel(value);
                speedTable[(int)Speeds.Middle].Accel = value;
            }
        }
        public int LowSpeedLo
        {
            get
            {
                return speedTable[(int)Speeds.Low].Low;
            }
            set
            {
                VerifyLow(value);
                speedTable[(int)Speeds.Low].Low = value;
            }
        }
        public int LowSpeedHi
        {
            get
            {
                return speedTable[(int)Speeds.Low].High;
            }
            set
            {
                VerifyHigh(value);
                speedTable[(int)Speeds.Low].High = value;
            }
        }
        public int LowSpeedAccel
        {
            get
            {
                return speedTable[(int)Speeds.Low].Accel;
            }
            set
            {
                VerifyAccel(value);
                speedTable[(int)Speeds.Low].Accel = value;
            }
        }
        //public propty end

        //public method start
        public void Copy(StageSpeed src)
        {
            // Assigning each struct element copies its three ints, so later edits to either object
            // do not affect the other.
            selectedSpeed = src.selectedSpeed;
            for (int i = 0; i < speedTable.Length; ++i)
            {
                speedTable[i] = src.speedTable[i];
            }
        }
        //public method end
        //private method start
        private void VerifyLow(int value)
        {
            // Zero is rejected as well as negatives: 0 throws and 1 passes. No check compares a
            // preset's Low against its High.
            if (value <= 0)
            {
                throw new Exception(MessageResource.InvalidStageSpeed);
            }
        }
        /// <summary>
        /// Same positive-only rule as VerifyLow, applied to High values.
        /// </summary>
        private void VerifyHigh(int value)
        {
            if (value <= 0)
            {
                throw new Exception(MessageResource.InvalidStageSpeed);
            }
        }
        /// <summary>
        /// Same positive-only rule, applied to Accel values.
        /// </summary>
        private void VerifyAccel(int value)
        {
            if (value <= 0)
            {
                throw new Exception(MessageResource.InvalidStageSpeed);
            }
        }
        //private method end
    }
}
