/*
 * Measures shape features of a single particle through a handle from VSImaging.dll. The handle is
 * obtained lazily by InitMeasure before each measurement and is then reused until Dispose releases
 * it. Every measurement follows one pattern. It calls InitMeasure, creates a result wrapper, and
 * passes the particle and parameter structs by ref to a native function that fills the wrapper's
 * value field. A false return becomes a JaldanixException with OperationFailer. The properties
 * call the matching Get method with parallel processing turned on, while the Get methods let the
 * caller choose. MaxHeight also needs the 3D parameters to be assigned first.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;

namespace MiraTo.Imaging.Particle
{
    /// <summary>
    /// Idisposable対応済
    /// </summary>
    public class ParticleFeatures : IDisposable
    {

        #region DLL関数定義

        #region Constructor & Diestructor
        /// <summary>
        /// Returns the handle that every measurement function below takes as its first argument.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static  extern IntPtr JaldanixGetParticleFeaturesHandle();

        /// <summary>
        /// Counterpart of JaldanixGetParticleFeaturesHandle. Dispose passes it whatever handle is
        /// currently stored.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern void JaldanixReleaseParticleFeaturesHandle(IntPtr handle);
        #endregion

        #region Property
        /// <summary>
        /// The start point, outer rectangle, outer rectangle centre and Feret measurements take no
        /// parallelProc flag. The remaining measurements do.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static  extern bool JaldanixMeasureStartPointOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureOuterRectangleOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesOuterRectangle.JaldanixParticleFeaturesOuterRectangle pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureOuterRectangleCenterOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureFeretOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesFeret.JaldanixParticleFeaturesFeret pResult);
        /// <summary>
        /// The parallelProc argument is passed straight through from the Get methods. The
        /// properties always pass true.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureAreaOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureArea1OfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureArea2OfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureDiameterOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesGravityValue.JaldanixParticleFeaturesGravityValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureVolumeOfGlobeOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureCenterOfGravityOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasurePerimeterOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasurePerimeter2OfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        /// <summary>
        /// Scalar features such as this one return a plain double through out rather than a result
        /// struct.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureCirculFactorOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureCirculFactorOfParticleFeatures2(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureSizeOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureFluidDiameterOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureBumpyFactorOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureMaxLengthOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesMaxLength.JaldanixParticleFeaturesMaxLength pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureBreadthOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesBreadth.JaldanixParticleFeaturesBreadth pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureMaxLengthPerBreadthOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesMaxLengthPerBreadth.JaldanixParticleFeaturesMaxLengthPerBreadth pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureDirectionOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesDirection.JaldanixParticleFeaturesDirection pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureNumOfHolesOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureHolesAreaOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureHolesAreaRatioOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureTotalAreaOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureTotalPerimeterOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out ParticleFeaturesValue.JaldanixParticleFeaturesValue pResult, bool parallelProc);
        /// <summary>
        /// The volume and surface-area functions take the 3D parameter struct by value. The
        /// max-height function takes it by ref.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureVolumeOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out double pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureSurfaceAreaOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out double pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureSurfaceArea2OfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out double pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureSurfaceAreaOutOfSideOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out double pResult);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureSurfaceArea2OutOfSideOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out double pResult);
        /// <summary>
        /// This is the only measurement declared here whose 3D parameters are passed by ref.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureMaxHeightOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, ref D3ParticleFeaturesParameters.Jaldanix3DParticleFeaturesParameters p3DParameter, out ParticleFeaturesHeight.JaldanixParticleFeaturesHeight pResult, bool parallelProc);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureCirculalityOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, out double pResult, bool parallelProc);
        /// <summary>
        /// The area ratio takes a rectangle by ref in addition to the particle and parameters.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixMeasureAreaRatioOfParticleFeatures(IntPtr handle, ref Particle.JaldanixParticle pParticle, ref ParticleFeaturesParameters.JaldanixParticleFeaturesParameters pParameter, ref VsRect pRect, out double pResult);
        #endregion

        #endregion

        #region フィールド・プロパティ・イベント


        /// <summary>
        /// particle and parameters are passed by ref into every native call as particle.particle
        /// and parameters.parameter. The native side therefore works on the structs held in these
        /// objects rather than on copies.
        /// </summary>
        private Particle particle;
        private ParticleFeaturesParameters parameters;
        /// <summary>
        /// The constructor does not set this field. Only the D3ParticleFeaturesParameters setter
        /// does. GetMaxHeight reads d3Parameters.parameter, so the 3D parameters have to be
        /// assigned before MaxHeight or GetMaxHeight is used.
        /// </summary>
        private D3ParticleFeaturesParameters d3Parameters;
        
        /// <summary>
        /// Stored and returned by CenterOfGravitySize. No measurement call in this class passes it
        /// to the native side.
        /// </summary>
        private JaldanixCenterOfGravitySizes size;
        /// <summary>
        /// IntPtr.Zero means no handle is held. InitMeasure checks for exactly this value before
        /// getting a new one.
        /// </summary>
        IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// Kept only for the Roi property. None of the measurements here pass it on.
        /// </summary>
        private D2Rectangle roi;

        #endregion

        #region メソッド

        #region Constructor & Diestructor
        /// <summary>
        /// Only keeps the two references. No native handle is obtained until the first measurement.
        /// </summary>
        public ParticleFeatures(Particle particle, ParticleFeaturesParameters parameters)
        {
            this.particle = particle;
            this.parameters = parameters;
        }
        #endregion

        #region Destructor
        /// <summary>
        /// This releases the handle that InitMeasure obtained and resets the field, so a later
        /// measurement obtains a new handle.
        /// </summary>
        public void Dispose()
        {
            // This is called with the stored handle even when it is still IntPtr.Zero, for example
            // when no measurement ran or Dispose is called a second time.
            JaldanixReleaseParticleFeaturesHandle(handle);
            handle = IntPtr.Zero;
        }
        #endregion

        #region Property

        /// <summary>
        /// Plain get/set of the stored value, with no native call.
        /// </summary>
        public JaldanixCenterOfGravitySizes CenterOfGravitySize
        {
            get { return size; }
            set { size = value; }
        }

        public D3ParticleFeaturesParameters D3ParticleFeaturesParameters
        {
            get { return d3Parameters; }
            set { d3Parameters = value; }
        }

        public D2Rectangle Roi
        {
            get { return roi; }
            set { roi = value; }
        }



        /// <summary>
        /// Unlike the features further down, StartPoint calls the native function directly because
        /// there is no parallel flag to choose.
        /// </summary>
        public ParticleFeaturesValue2 StartPoint
        {
            get
            {
                InitMeasure();

                ParticleFeaturesValue2 v = new ParticleFeaturesValue2();
                // The native call writes into v.value, a field of the wrapper created just before,
                // so the wrapper returned is the one that was filled.
                bool ret = JaldanixMeasureStartPointOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value);
                if (ret == false)
                {
                    // Any false return from the native side is turned into a JaldanixException with
                    // OperationFailer; no partial result is returned.
                    throw new JaldanixException(JaldanixException.Errors.OperationFailer);
                }
                // Reached only when the native call returned true.
                return v;
            }
        }

        public ParticleFeaturesOuterRectangle OuterRectangle
        {
            get
            {
                // Each property read repeats the native measurement. Results are not cached
                // between reads.
                InitMeasure();

                ParticleFeaturesOuterRectangle v = new ParticleFeaturesOuterRectangle();
                // Same pattern as StartPoint, but the native side fills the outer-rectangle
                // struct.
                bool ret = JaldanixMeasureOuterRectangleOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value);
                if (ret == false)
                {
                    throw new JaldanixException(JaldanixException.Errors.OperationFailer);
                }
                return v;
            }
        }

        public ParticleFeaturesFeret Feret
        {
            get
            {
                InitMeasure();

                ParticleFeaturesFeret v = new ParticleFeaturesFeret();
                // Same pattern, filling the Feret struct. A false return throws the same
                // exception.
                bool ret = JaldanixMeasureFeretOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value);
                if (ret == false)
                {
                    throw new JaldanixException(JaldanixException.Errors.OperationFailer);
                }
                return v;
            }
        }

       

        /// <summary>
        /// 面積を取得する。
        /// </summary>
        public ParticleFeaturesValue Area
        {
            get
            {
               // Uses parallel processing. Call GetArea(false) to measure the area without it.
               return GetArea(true);
            }
        }

        /// <summary>
        /// 面積1を取得する。
        /// </summary>
        public ParticleFeaturesValue Area1
        {
            get
            {
                // Uses parallel processing. Call GetArea1(false) to measure without it.
                return GetArea1(true);
            }
        }

        /// <summary>
        /// 面積2を取得する。
        /// </summary>
        public ParticleFeaturesValue Area2
        {
            get
            {
                // Uses parallel processing. Call GetArea2(false) to measure without it.
                return GetArea2(true);
            }
        }

        /// <summary>
        /// 直径を取得する。
        /// </summary>
        public ParticleFeaturesGravityValue Diameter
        {
            get
            {
                // Reads the diameter with parallel processing through GetDiameter(true).
                return GetDiameter(true);
            }
        }

        /// <summary>
        /// 重心を取得する。
        /// </summary>
        public ParticleFeaturesValue2 CenterOfGravity
        {
            get
            {
                // Reads the centre of gravity with parallel processing through
                // GetCenterOfGravity(true).
                return GetCenterOfGravity(true);
            }
        }

        /// <summary>
        /// 外周率を取得する。
        /// </summary>
        public double CirculFactor
        {
            get
            {
                // Returns the raw double from GetCirculFactor(true), with no wrapper object.
                return GetCirculFactor(true);
            }
        }

        /// <summary>
        /// 最大弧長を取得する。
        /// </summary>
        public ParticleFeaturesMaxLength MaxLength
        {
            get
            {
                // Reads the maximum length with parallel processing through GetMaxLength(true).
                return GetMaxLength(true);
            }
        }

        /// <summary>
        ///粒子幅を取得する。
        /// </summary>
        public ParticleFeaturesBreadth Breadth
        {
            get
            {
                // Reads the breadth with parallel processing through GetBreadth(true).
                return GetBreadth(true);
            }
        }

        /// <summary>
        /// 最大弧長厚さ比を取得する。
        /// </summary>
        public ParticleFeaturesMaxLengthPerBreadth MaxLengthPerBreadth
        {
            get
            {
                // Reads the length-to-breadth result with parallel processing through
                // GetMaxLengthPerBreadth(true).
                return GetMaxLengthPerBreadth(true);
            }
        }

        /// <summary>
        /// 進行方向角を取得する。
        /// </summary>
        public ParticleFeaturesDirection Direction
        {
            get
            {
                // Reads the direction with parallel processing through GetDirection(true).
                return GetDirection(true);
            }
        }

        /// <summary>
        /// 同径率を取得する。
        /// </summary>
        public double Circulality
        {
            get
            {
                // Returns the raw double from GetCirculality(true).
                return GetCirculality(true);
            }
        }

        /// <summary>
        /// 最大高さを取得する。
        /// </summary>
        public ParticleFeaturesHeight MaxHeight
        {
            get
            {
                // Depends on d3Parameters being assigned, because GetMaxHeight passes its inner
                // struct by ref.
                return GetMaxHeight(true);
            }
        }

        #endregion

        #region Measure

        /// <summary>
        /// Makes sure a handle exists, has the native side fill v.value, and throws on a false
        /// return. The other Get methods below follow the same steps with their own native function
        /// and result type.
        /// </summary>
        public ParticleFeaturesValue GetArea(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesValue v = new ParticleFeaturesValue();
            // parallelProc is forwarded unchanged. Its effect is decided on the native side.
            bool ret = JaldanixMeasureAreaOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesValue GetArea1(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesValue v = new ParticleFeaturesValue();
            // Same as GetArea, but it calls the Area1 native function.
            bool ret = JaldanixMeasureArea1OfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesValue GetArea2(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesValue v = new ParticleFeaturesValue();
            // Same as GetArea, but it calls the Area2 native function.
            bool ret = JaldanixMeasureArea2OfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesGravityValue GetDiameter(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesGravityValue v = new ParticleFeaturesGravityValue();
            // The result wrapper here is ParticleFeaturesGravityValue, unlike the
            // ParticleFeaturesValue used by the area methods.
            bool ret = JaldanixMeasureDiameterOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesValue2 GetCenterOfGravity(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesValue2 v = new ParticleFeaturesValue2();
            // The centre of gravity is returned in the same two-value wrapper type used by
            // StartPoint.
            bool ret = JaldanixMeasureCenterOfGravityOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public double GetCirculFactor(bool parallelProc)
        {
            InitMeasure();

            double v = 0;
            // The native side writes the result directly into the local double, which is returned
            // as is on success.
            bool ret = JaldanixMeasureCirculFactorOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesMaxLength GetMaxLength(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesMaxLength v = new ParticleFeaturesMaxLength();
            // Fills the max-length struct. A false return throws rather than returning a partial
            // value.
            bool ret = JaldanixMeasureMaxLengthOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesBreadth GetBreadth(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesBreadth v = new ParticleFeaturesBreadth();
            // Fills the breadth struct through the handle held by this instance.
            bool ret = JaldanixMeasureBreadthOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesMaxLengthPerBreadth GetMaxLengthPerBreadth(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesMaxLengthPerBreadth v = new ParticleFeaturesMaxLengthPerBreadth();
            // The length-to-breadth result has its own wrapper type and native function.
            bool ret = JaldanixMeasureMaxLengthPerBreadthOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesDirection GetDirection(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesDirection v = new ParticleFeaturesDirection();
            // Fills the direction struct. The caller chooses whether parallelProc is used.
            bool ret = JaldanixMeasureDirectionOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public double GetCirculality(bool parallelProc)
        {
            InitMeasure();

            double v = 0;
            // Like GetCirculFactor, this returns a plain double written by the native side.
            bool ret = JaldanixMeasureCirculalityOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, out v, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }

        public ParticleFeaturesHeight GetMaxHeight(bool parallelProc)
        {
            InitMeasure();

            ParticleFeaturesHeight v = new ParticleFeaturesHeight();
            // This is the only call that also passes the 3D parameter struct, by ref through
            // d3Parameters.
            bool ret = JaldanixMeasureMaxHeightOfParticleFeatures(handle, ref particle.particle, ref parameters.parameter, ref d3Parameters.parameter, out v.value, parallelProc);
            if (ret == false)
            {
                throw new JaldanixException(JaldanixException.Errors.OperationFailer);
            }
            return v;
        }
        #endregion

        /// <summary>
        /// Gets a handle only when none is held, so repeated measurements share one handle. After
        /// Dispose resets the field to zero, the next measurement obtains a fresh handle.
        /// </summary>
        private void InitMeasure()
        {
            if (handle == IntPtr.Zero)
            {
                handle = JaldanixGetParticleFeaturesHandle();
            }
        }
        #endregion
    }
}
