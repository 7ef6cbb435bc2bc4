/*
 * Keeps the list of stage positions (in stage pulses) that a tiled scan visits, and saves and
 * loads that list with the calibration that was active when it was made. Points that the user
 * registers can be expanded into a rectangular grid, an X-only line, a fitted circle or a grid
 * around one centre point. Each expansion orders the grid in a serpentine path. After the
 * calibration changes, RemakePositions can rebuild the grid into a separate list that then takes
 * priority over the others. Backup, RestoreBackup and PopBackup use matched stacks, so every
 * restore or pop needs an earlier Backup. Group placement copies the base positions to offset
 * groups.
 */
using eTiling.Calibration;
using eTiling.Resources;
using Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

namespace eTiling.Stage
{
    /// <summary>
    /// The class writes its own SOAP payload through ISerializable. Both constructors are private,
    /// so instances come only from Load or from the formatter. The calibManager field is never
    /// written to the file; Load attaches it after deserialization, and most members use it.
    /// </summary>
    [Serializable]
    class ScanningManager : ISerializable
    {
        /// <summary>
        /// This is the minimum overlap fraction (10%) that automatic pitch calculation must keep
        /// between adjacent images. ConvertToRangeByCount also uses it as the overlap when no fixed
        /// overlap is chosen.
        /// </summary>
        private const double adjustOverlap = 0.1;

        /// <summary>
        /// This is the source of the current and synthesized calibrations. Convert, Remake,
        /// IsInRange and CalibrationModified dereference it, so it must be set before any of them
        /// is called.
        /// </summary>
        private StageCalibrationManager calibManager;

        /// <summary>
        /// This list holds the grid generated by a Convert method. It is used when positionsMod is
        /// null and the list is not empty.
        /// </summary>
        private readonly List<StagePositionList> positions = new List<StagePositionList>();
        /// <summary>
        /// This list holds the points registered one by one through Add. The Convert methods read
        /// it as their input, and the EnabledConvert properties check how many points it holds.
        /// </summary>
        private readonly List<StagePositionList> positionsByUser = new List<StagePositionList>();

        /// <summary>
        /// These fields record the calibration in effect when the points were registered. The
        /// Convert methods use the synthesized one to size an image in pulses, so a grid keeps the
        /// image footprint of the registration time.
        /// </summary>
        private StageCalibration originalCoordinates = null;
        private StageCalibration originalSynthCoordinates = null;
        /// <summary>
        /// RemakePositions sets this field to the current synthesized calibration when it rebuilds
        /// positions for a changed calibration, and clears it when the calibration matches again.
        /// </summary>
        private StageCalibration overrideCoordinates = null;

        /// <summary>
        /// This list holds positions rebuilt for a changed calibration. When it is non-null it
        /// takes priority in Positions, and Remove, the Convert methods, RestoreBackup and group
        /// placement edit it instead of positions.
        /// </summary>
        private List<StagePositionList> positionsMod = null;

        /// <summary>
        /// This is the capture limit in stage pulses, used by IsInRange. Rectangle.Empty means
        /// there is no limit.
        /// </summary>
        private Rectangle range = Rectangle.Empty;

        /// <summary>
        /// These four stacks are pushed and popped together, one entry each per Backup. They are
        /// not written by GetObjectData, so a loaded manager starts with empty stacks.
        /// </summary>
        private readonly Stack<StagePositionList[]> backup = new Stack<StagePositionList[]>();
        private readonly Stack<StagePositionList[]> backupByUser = new Stack<StagePositionList[]>();
        private readonly Stack<Rectangle> backupRange = new Stack<Rectangle>();
        private readonly Stack<bool> backupIsGroupRegist = new Stack<bool>();
        /// <summary>
        /// This key was added later to the file format. The deserialization constructor tolerates
        /// its absence and keeps the default of false.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private bool isGroupRegist;
        /// <summary>
        /// The initializer also runs for the deserialization constructor, so this fresh instance
        /// stays in place when the file has no groupPlacement entry.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private readonly GroupPlacement groupPlacement = new GroupPlacement();

        /// <summary>
        /// This constructor makes an empty manager bound to the given calibration manager. Load
        /// uses it when no file exists and for the old XML format.
        /// </summary>
        private ScanningManager(StageCalibrationManager _calibManager)
        {
            this.calibManager = _calibManager;
        }

        /// <summary>
        /// This constructor rebuilds state from the keys written by GetObjectData. The
        /// SerializationInfo getters throw when a key is missing, so only the last two keys,
        /// wrapped in try blocks, are optional. calibManager stays null here until Load assigns it.
        /// </summary>
        private ScanningManager(SerializationInfo info, StreamingContext context)
        {
            info.GetInt32("version");

            // The lists are readonly and already created by their initializers, so the stored
            // arrays are appended to them rather than assigned.
            this.positions.AddRange((StagePositionList[])info.GetValue("positions", typeof(StagePositionList[])));
            this.positionsByUser.AddRange((StagePositionList[])info.GetValue("positionsByUser", typeof(StagePositionList[])));

            this.originalCoordinates = (StageCalibration)info.GetValue("originalCoordinates", typeof(StageCalibration));
            this.originalSynthCoordinates = (StageCalibration)info.GetValue("originalSynthCoordinates", typeof(StageCalibration));
            this.overrideCoordinates = (StageCalibration)info.GetValue("overrideCoordinates", typeof(StageCalibration));

            // This flag restores the difference between a null positionsMod (no rebuilt list) and
            // an empty one, which Positions and the editing methods treat differently.
            bool positionsModExists = info.GetBoolean("positionsModExists");
            if (positionsModExists)
            {
                this.positionsMod = new List<StagePositionList>();
                this.positionsMod.AddRange((StagePositionList[])info.GetValue("positionsMod", typeof(StagePositionList[])));
            }

            this.range = (Rectangle)info.GetValue("range", typeof(Rectangle));

            // Files without these keys raise an exception inside GetBoolean or GetValue. The empty
            // catch blocks keep the field defaults, so older files still load.
            try
            {
                this.isGroupRegist = info.GetBoolean("isGroupRegist");
            }
            catch
            {
            }

            try
            {
                this.groupPlacement = (GroupPlacement)info.GetValue("groupPlacement", typeof(GroupPlacement));
            }
            catch
            {
            }
        }

        /// <summary>
        /// The key names here must match those read by the deserialization constructor. Lists are
        /// written as arrays, and positionsMod is written only when it exists, guarded by the
        /// positionsModExists flag.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("version", 1);

            info.AddValue("positions", this.positions.ToArray());
            info.AddValue("positionsByUser", this.positionsByUser.ToArray());

            info.AddValue("originalCoordinates", this.originalCoordinates);
            info.AddValue("originalSynthCoordinates", this.originalSynthCoordinates);
            info.AddValue("overrideCoordinates", this.overrideCoordinates);

            info.AddValue("positionsModExists", this.positionsMod != null);
            if (this.positionsMod != null)
            {
                info.AddValue("positionsMod", this.positionsMod.ToArray());
            }

            info.AddValue("range", this.range);
            info.AddValue("isGroupRegist", this.isGroupRegist);
            info.AddValue("groupPlacement", this.groupPlacement);
        }

        /// <summary>
        /// The precedence is: the rebuilt list first, then the generated grid if it has any
        /// entries, and otherwise the user-registered points. Each call returns a new array, but
        /// the elements are the stored objects.
        /// </summary>
        public StagePositionList[] Positions
        {
            get
            {
                if (this.positionsMod != null)
                    return this.positionsMod.ToArray();

                if (this.positions.Count > 0)
                    return this.positions.ToArray();

                return this.positionsByUser.ToArray();
            }
        }

        /// <summary>
        /// This is true when whichever list Positions currently selects has at least one entry.
        /// </summary>
        public bool HasStagePositionList => this.Positions.Length != 0;

        /// <summary>
        /// Rectangle and line conversion need two or more registered points to span a bounding box
        /// or an X interval.
        /// </summary>
        public bool EnabledConvertRectangle => this.positionsByUser.Count >= 2;

        public bool EnabledConvertLine => this.positionsByUser.Count >= 2;

        /// <summary>
        /// Range conversion needs exactly one registered point, which becomes the grid centre in
        /// GetCenterPosWhenConvertToRange.
        /// </summary>
        public bool EnabledConvertRange => this.positionsByUser.Count == 1;

        /// <summary>
        /// Circle conversion needs at least three points, enough for the least-squares arc fit in
        /// ConvertToCircle.
        /// </summary>
        public bool EnabledConvertCircle => this.positionsByUser.Count >= 3;

        public Rectangle Range
        {
            get { return this.range; }
            set { this.range = value; }
        }

        public StageCalibration OriginalCoordinates => this.originalCoordinates;

        public StageCalibration OriginalSynthCoordinates => this.originalSynthCoordinates;

        public StageCalibration OverrideCoordinates => this.overrideCoordinates;

        /// <summary>
        /// This returns the override set by RemakePositions when there is one, and otherwise the
        /// synthesized calibration recorded at registration.
        /// </summary>
        public StageCalibration SynthesizedCoordinates => this.overrideCoordinates != null ? this.overrideCoordinates : this.originalSynthCoordinates;

        /// <summary>
        /// This is true when positions exist and the calibration manager's current synthesized
        /// calibration no longer equals the one recorded when they were made, which is the case
        /// RemakePositions rebuilds for.
        /// </summary>
        public bool CalibrationModified => this.Positions.Length != 0 && !this.calibManager.SynthesizedCoordinates.Equals(this.originalSynthCoordinates);

        /// <summary>
        /// This is null after Clear and for a manager made from a missing file, until Add or
        /// MemoryOriginalInfo records a calibration.
        /// </summary>
        public bool IsOriginalInfoEmpty => this.originalCoordinates == null;

        public bool IsGroupRegist
        {
            get { return this.isGroupRegist; }
            set { this.isGroupRegist = value; }
        }

        public GroupPlacement GroupPlacement => this.groupPlacement;

        /// <summary>
        /// The trace lines record the three calibrations before writing, so a saved file can be
        /// matched with the calibration state in the log.
        /// </summary>
        public void Save(string _fileName)
        {
            TraceLog.WriteLine("ScanningManager.Save( {0} )", _fileName);
            TraceLog.WriteLine("\t originalCoordinates : {0}", this.originalCoordinates);
            TraceLog.WriteLine("\t originalSynthCoordinates : {0}", this.originalSynthCoordinates);
            TraceLog.WriteLine("\t overrideCoordinates : {0}", this.overrideCoordinates);
            SoapFormatter formatter = new SoapFormatter();
            // FileMode.Create truncates an existing file. The finally block closes the stream even
            // if serialization throws, but a partly written file may remain.
            FileStream stream = new FileStream(_fileName, FileMode.Create, FileAccess.Write);
            try
            {
                formatter.Serialize(stream, this);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// This is the only public way to obtain a manager. A missing file gives an empty manager.
        /// A SOAP file is restored, and its calibration names are reconciled with the registered
        /// ones. Any failure in the try block falls back to the old XML list format.
        /// </summary>
        public static ScanningManager Load(string _fileName, StageCalibrationManager _calibManager)
        {
            // The file is opened only when it exists, so a missing file never reaches either
            // format reader.
            if (File.Exists(_fileName))
            {
                try
                {
                    SoapFormatter formatter = new SoapFormatter();
                    // The Low filter level and ScanFileBinder together limit which types the SOAP
                    // stream may instantiate; the binder rejects any type outside its allow-list.
                    formatter.FilterLevel = TypeFilterLevel.Low;
                    formatter.Binder = new ScanFileBinder();
                    FileStream stream = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
                    try
                    {
                        ScanningManager manager = (ScanningManager)formatter.Deserialize(stream);
                        // The formatter cannot supply the calibration manager, so it is attached
                        // here before the name checks below call it.
                        manager.calibManager = _calibManager;

                        // When a file holds no originalCoordinates, the synthesized calibration
                        // stands in as the original, so the name matching below has an object to
                        // work on.
                        if (manager.originalCoordinates == null)
                        {
                            manager.originalCoordinates = manager.originalSynthCoordinates;
                        }

                        // 元の座標が登録済みと一致する場合は登録ファイル名を使用する
                        StageCalibration cur = manager.calibManager.SearchCoordinates(manager.originalCoordinates);
                        // When an equal calibration is registered under another name, the loaded
                        // object takes that registered name. When none is equal but the name is
                        // already taken, the loaded one is renamed to avoid the clash.
                        if (cur != null)
                        {
                            if (cur.CalibrationName != manager.originalCoordinates.CalibrationName)
                            {
                                manager.originalCoordinates.CalibrationName = cur.CalibrationName;
                            }
                        }
                        else if (manager.calibManager.ContainsCoordinates(manager.originalCoordinates.CalibrationName))
                        {
                            // For example, a name "CalA" loaded from "scan1.xml" becomes
                            // "CalA-LoadFile(scan1)". CancelRepeat is then given the registered
                            // coordinate names so the result can differ from them.
                            string name = string.Format("{0}-LoadFile({1})", manager.originalCoordinates.CalibrationName, Path.GetFileNameWithoutExtension(_fileName));
                            name = NameRepeatCanceller.CancelRepeat(name, manager.calibManager.CoordinatesNames);
                            manager.originalCoordinates.CalibrationName = name;
                        }

                        //元の合成座標が登録済みと一致する場合は登録ファイル名を使用する
                        CalibrationItem ci = manager.calibManager.SearchSynthCoordinates(manager.originalSynthCoordinates);
                        // This is the same reconciliation as above, but for the synthesized
                        // calibration, compared against the registered calibration items instead
                        // of the coordinates.
                        if (ci != null)
                        {
                            if (ci.CalibrationName != manager.originalSynthCoordinates.CalibrationName)
                            {
                                manager.originalSynthCoordinates.CalibrationName = ci.CalibrationName;
                            }
                        }
                        else if (manager.calibManager.ContainsCalibration(manager.originalSynthCoordinates.CalibrationName))
                        {
                            // The clash check here is against calibration items, so their names
                            // are gathered into a string array for CancelRepeat instead of using
                            // CoordinatesNames.
                            CalibrationItem[] synths = manager.calibManager.Calibrations;
                            string[] names = new string[synths.Length];
                            for (int i = 0; i < names.Length; ++i)
                                names[i] = synths[i].CalibrationName;

                            string name = string.Format("{0}-LoadFile({1})", manager.originalSynthCoordinates.CalibrationName, Path.GetFileNameWithoutExtension(_fileName));
                            name = NameRepeatCanceller.CancelRepeat(name, names);
                            manager.originalSynthCoordinates.CalibrationName = name;
                        }
                        return manager;
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
                catch
                {
                    // The fallback treats the file as the old format. The current calibrations are
                    // recorded as the originals, and the read positions go into the generated
                    // list, not the user list, so the Convert methods see no user points.
                    ScanningManager scanningManager = new ScanningManager(_calibManager);
                    scanningManager.originalCoordinates = _calibManager.CurrentCoordinates;
                    scanningManager.originalSynthCoordinates = _calibManager.SynthesizedCoordinates;
                    StagePositionList[] positions = LoapOldPositionList(_fileName);
                    scanningManager.positions.AddRange(positions);
                    return scanningManager;
                }
            }
            else
                return new ScanningManager(_calibManager);
        }

        /// <summary>
        /// This reads the old format, an XML-serialized ArrayList of StagePositionList items. A
        /// deserialization error gives an empty array instead of an exception.
        /// </summary>
        private static StagePositionList[] LoapOldPositionList(string _fileName)
        {
            FileStream fs = new FileStream(_fileName, FileMode.Open);
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(StagePositionList) });
                // ArrayList.ToArray(Type) builds a typed array, so the cast to StagePositionList[]
                // succeeds only when every element is a StagePositionList.
                return (StagePositionList[])((ArrayList)ser.Deserialize(fs)).ToArray(typeof(StagePositionList));
            }
            catch
            {
                return new StagePositionList[0];
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// This captures the current and synthesized calibrations as the originals, which later
        /// decide the image size in pulses and whether RemakePositions has to rebuild.
        /// </summary>
        public void MemoryOriginalInfo()
        {
            this.originalCoordinates = calibManager.CurrentCoordinates;
            this.originalSynthCoordinates = calibManager.SynthesizedCoordinates;
        }

        /// <summary>
        /// While no rebuilt list exists, each Add also re-records the calibrations, so the
        /// originals reflect the calibration at the latest Add. Once positionsMod exists, the
        /// originals stay as they were.
        /// </summary>
        public void Add(StagePositionList _spl)
        {
            this.positionsByUser.Add(_spl);
            if (this.positionsMod == null)
            {
                this.originalCoordinates = calibManager.CurrentCoordinates;
                this.originalSynthCoordinates = calibManager.SynthesizedCoordinates;
            }
        }

        /// <summary>
        /// A null argument is ignored. Without a rebuilt list, the point is removed from both the
        /// user and generated lists. With one, only the rebuilt list is edited, and the other lists
        /// keep the point.
        /// </summary>
        public void Remove(StagePositionList _spl)
        {
            if (_spl != null)
            {
                if (this.positionsMod == null)
                {
                    if (this.positionsByUser.Contains(_spl))
                        this.positionsByUser.Remove(_spl);

                    if (this.positions.Contains(_spl))
                        this.positions.Remove(_spl);
                }
                else
                {
                    if (this.positionsMod.Contains(_spl))
                        this.positionsMod.Remove(_spl);
                }
            }
        }

        /// <summary>
        /// This resets positions, calibrations and range. The backup stacks, isGroupRegist and
        /// groupPlacement keep their values.
        /// </summary>
        public void Clear()
        {
            this.originalCoordinates = null;
            this.originalSynthCoordinates = null;

            this.positions.Clear();
            this.positionsByUser.Clear();

            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod = null;
            }

            overrideCoordinates = null;

            this.range = Rectangle.Empty;
        }

        /// <summary>
        /// This builds a grid covering the bounding box of the user points, widened by half an
        /// image on each side, and returns the grid size in columns and rows. It needs at least two
        /// user points, as EnabledConvertRectangle checks.
        /// </summary>
        public Size ConvertToRectangle(bool _overlapFixed, int _overlapPercent, Size _imageSize)
        {
            // The min and max values start at the opposite extremes, so the first point sets both.
            // With no points they stay inverted.
            int maxX = int.MinValue;
            int maxY = int.MinValue;
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            for (int i = 0; i < this.positionsByUser.Count; i++)
            {
                StagePositionList spl = this.positionsByUser[i];
                minX = Math.Min(minX, spl.X);
                maxX = Math.Max(maxX, spl.X);
                minY = Math.Min(minY, spl.Y);
                maxY = Math.Max(maxY, spl.Y);
            }

            // The image size in pulses comes from the calibration recorded at registration,
            // falling back to the current one. For example, a width of 640 px at 0.5 px per pulse
            // gives w = 1280 pulses.
            double w;
            double h;
            if (this.originalSynthCoordinates == null)
            {
                w = Math.Abs((double)_imageSize.Width / this.calibManager.SynthesizedCoordinates.PixelXPerPulseX);
                h = Math.Abs((double)_imageSize.Height / this.calibManager.SynthesizedCoordinates.PixelYPerPulseY);
            }
            else
            {
                w = Math.Abs((double)_imageSize.Width / this.originalSynthCoordinates.PixelXPerPulseX);
                h = Math.Abs((double)_imageSize.Height / this.originalSynthCoordinates.PixelYPerPulseY);
            }

            Size gridCount;
            // For example, with X values 1000 and 3000 and w = 1280, the region runs from 360 with
            // a width of 3280, so the outer images are centred on the outer user points. The grid
            // itself is laid out with the current calibration.
            StagePositionList[] positions = MakePositionList(new MyRegion(new RectangleF((float)(minX - w / 2d), (float)(minY - h / 2d), (float)(maxX - minX + w), (float)(maxY - minY + h))), _overlapFixed, _overlapPercent, _imageSize, this.calibManager.SynthesizedCoordinates, out gridCount);
            // The result goes into whichever list Positions currently prefers, either the rebuilt
            // list or the generated list.
            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(positions);
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(positions);
            }

            return gridCount;
        }

        /// <summary>
        /// This is the one-axis version of ConvertToRectangle. It spans the X extent of the user
        /// points, widened by half an image width on each side, and returns the number of positions
        /// generated. Every position gets Y = 0.
        /// </summary>
        public int ConvertToXLine(bool _overlapFixed, int _overlapPercent, Size _imageSize)
        {
            int max = int.MinValue;
            int min = int.MaxValue;
            for (int i = 0; i < this.positionsByUser.Count; i++)
            {
                StagePositionList spl = this.positionsByUser[i];
                min = Math.Min(min, spl.X);
                max = Math.Max(max, spl.X);
            }

            double w;
            if (this.originalSynthCoordinates == null)
            {
                w = Math.Abs((double)_imageSize.Width / this.calibManager.SynthesizedCoordinates.PixelXPerPulseX);
            }
            else
            {
                w = Math.Abs((double)_imageSize.Width / this.originalSynthCoordinates.PixelXPerPulseX);
            }

            // The widened bounds are truncated to int here, which can shift the ends by up to one
            // pulse.
            StagePositionList[] positions = MakeLinearXPositionList((int)(min - w / 2d), (int)(max + w / 2d), _overlapFixed, _overlapPercent, _imageSize, this.calibManager.SynthesizedCoordinates);
            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(positions);
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(positions);
            }

            return positions.Length;
        }

        /// <summary>
        /// This fits a circle through the user points and widens it so that each image crossing the
        /// circle lies fully inside, then shrinks the radius by the given offset and fills the
        /// circle with a grid. The fitted centre becomes the region centre.
        /// </summary>
        public void ConvertToCircle(int _offset, bool _overlapFixed, int _overlapPercent, Size _imageSize)
        {
            List<double> xlist = new List<double>();
            List<double> ylist = new List<double>();

            for (int i = 0; i < this.positionsByUser.Count; i++)
            {
                StagePositionList spl = this.positionsByUser[i];
                xlist.Add(spl.X);
                ylist.Add(spl.Y);
            }

            double cx;
            double cy;
            double r;
            // LeastSQMforArc returns the centre (cx, cy) and radius r of the circle that best fits
            // the user points.
            LeastSquareArc lsqArc = new LeastSquareArc();
            lsqArc.LeastSQMforArc(xlist.ToArray(), ylist.ToArray(), out cx, out cy, out r);

            // The image size in pulses is rounded up here, unlike the other Convert methods, so
            // the rectangles tested below are never smaller than an image.
            int w;
            int h;
            if (this.originalSynthCoordinates == null)
            {
                w = (int)Math.Ceiling(Math.Abs((double)_imageSize.Width / this.calibManager.SynthesizedCoordinates.PixelXPerPulseX));
                h = (int)Math.Ceiling(Math.Abs((double)_imageSize.Height / this.calibManager.SynthesizedCoordinates.PixelYPerPulseY));
            }
            else
            {
                w = (int)Math.Ceiling(Math.Abs((double)_imageSize.Width / this.originalSynthCoordinates.PixelXPerPulseX));
                h = (int)Math.Ceiling(Math.Abs((double)_imageSize.Height / this.originalSynthCoordinates.PixelYPerPulseY));
            }
            // These are the half sizes, rounded up. For example, w = 1280 gives w_h = 640.
            int w_h = (int)Math.Ceiling((double)w / 2);
            int h_h = (int)Math.Ceiling((double)h / 2);

            // Each user point's image rectangle is tested at its four corners. If the circle
            // passes between the nearest and farthest corner, the radius is raised to the farthest
            // corner, so the whole image lies inside the circle.
            double max = r;
            for (int i = 0; i < this.positionsByUser.Count; i++)
            {
                StagePositionList spl = this.positionsByUser[i];
                int x = spl.X;
                int y = spl.Y;
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x - w_h, y - h_h, w, h);
                double maxDist = double.MinValue;
                double minDist = double.MaxValue;

                double dist = Math.Sqrt(Math.Pow(rect.Left - cx, 2) + Math.Pow(rect.Top - cy, 2));
                maxDist = Math.Max(dist, maxDist);
                minDist = Math.Min(dist, minDist);

                dist = Math.Sqrt(Math.Pow(rect.Right - cx, 2) + Math.Pow(rect.Top - cy, 2));
                maxDist = Math.Max(dist, maxDist);
                minDist = Math.Min(dist, minDist);

                dist = Math.Sqrt(Math.Pow(rect.Left - cx, 2) + Math.Pow(rect.Bottom - cy, 2));
                maxDist = Math.Max(dist, maxDist);
                minDist = Math.Min(dist, minDist);

                dist = Math.Sqrt(Math.Pow(rect.Right - cx, 2) + Math.Pow(rect.Bottom - cy, 2));
                maxDist = Math.Max(dist, maxDist);
                minDist = Math.Min(dist, minDist);

                // For example, with centre (0,0), r = 5000, point (5000,0) and w_h = h_h = 640,
                // the corner distances range from about 4406.7 to 5676.2. The circle crosses the
                // image, so max becomes about 5676.2.
                if (minDist <= r && r < maxDist)
                    max = Math.Max(max, maxDist);
            }
            r = max;

            // The offset may equal the radius, giving a radius of 0. Any larger offset throws with
            // the resource message and leaves the lists unchanged.
            if (_offset > r)
                throw new Exception(MessageResource.CircleOffsetTooLarge);
            r -= _offset;

            Size gridCount;
            // The circular region lets MakePositionList drop grid cells whose image does not touch
            // the circle, so corner cells of the bounding grid are omitted.
            StagePositionList[] positions = MakePositionList(new MyRegion(new Circle((float)cx, (float)cy, (float)r)), _overlapFixed, _overlapPercent, _imageSize, calibManager.SynthesizedCoordinates, out gridCount);
            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(positions);
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(positions);
            }
        }

        /// <summary>
        /// This is the first user point. It throws when no point is registered, so callers rely on
        /// EnabledConvertRange.
        /// </summary>
        public Point GetCenterPosWhenConvertToRange() => this.positionsByUser[0].XYPosition;

        /// <summary>
        /// This derives per-axis image counts from a target capture size in pixels, builds the grid
        /// around the single user point, and returns the counts. With _useY false, the grid is one
        /// row.
        /// </summary>
        public Size ConvertToRangeBySize(int _capturePixelX, int _capturePixelY, bool _overlapFixed, int _overlapPercent, Size _imageSize, bool _useY)
        {
            StageCalibration coordinates = this.calibManager.SynthesizedCoordinates;
            // For each axis this converts the image size and the target size to pulses. One image
            // is used when the target fits; otherwise CalculateCaptureCount supplies the count and
            // the pitch.
            Func<int, int, double, Tuple<int, double>> calc = (capturePixel, imageSize, pixelPerPulse) =>
            {
                int pixel = (int)Math.Abs((double)imageSize / pixelPerPulse);
                int regionSize = (int)Math.Ceiling(Math.Abs(capturePixel / pixelPerPulse));
                int count = 1;
                double pitch = 0.0;
                // For example, a 640 px image at 0.5 px per pulse covers 1280 pulses. A 3200 px
                // target gives a regionSize of 6400 pulses, more than one image, so the count is
                // calculated.
                if (regionSize > pixel)
                {
                    CalculateCaptureCount(_overlapFixed, _overlapPercent, imageSize, pixelPerPulse, regionSize, out count, out pitch);
                }
                return new Tuple<int, double>(count, pitch);
            };

            int countX = 1;
            int countY = 1;
            double pitchX = 0;
            double pitchY = 0;
            // A zero scale on an axis leaves that axis at one image with pitch 0, so
            // ConvertToRange keeps every point at the centre coordinate.
            if (coordinates.PixelXPerPulseX != 0)
            {
                var xResult = calc(_capturePixelX, _imageSize.Width, coordinates.PixelXPerPulseX);
                countX = xResult.Item1;
                pitchX = xResult.Item2;
            }

            if (_useY && coordinates.PixelYPerPulseY != 0)
            {
                var yResult = calc(_capturePixelY, _imageSize.Height, coordinates.PixelYPerPulseY);
                countY = yResult.Item1;
                pitchY = yResult.Item2;
            }

            this.ConvertToRange(countX, countY, pitchX, pitchY, coordinates);
            return new Size(countX, countY);
        }

        /// <summary>
        /// This builds a grid of a requested size around the single user point, using a pitch of
        /// one image minus the overlap. It returns the requested counts, even where an axis was
        /// reduced to one image.
        /// </summary>
        public Size ConvertToRangeByCount(int _countX, int _countY, bool _overlapFixed, int _overlapPercent, Size _imageSize)
        {
            var center = this.GetCenterPosWhenConvertToRange();
            // A fixed overlap of 20 gives 0.2. Otherwise the 0.1 minimum is used. For example,
            // 1280 pulses × (1 − 0.2) = 1024 pulses pitch.
            double overlap = _overlapFixed ? ((double)_overlapPercent / 100) : adjustOverlap;
            StageCalibration coordinates = this.calibManager.SynthesizedCoordinates;
            int countX = 1;
            int countY = 1;
            double pitchX = 0;
            double pitchY = 0;
            if (_countX > 1 && coordinates.PixelXPerPulseX != 0)
            {
                // Width / PixelXPerPulseX is an int divided by a double, so no integer truncation
                // happens before the overlap factor is applied.
                pitchX = Math.Abs(_imageSize.Width / coordinates.PixelXPerPulseX) * (1 - overlap);
                countX = _countX;
            }
            if (_countY > 1 && coordinates.PixelYPerPulseY != 0)
            {
                pitchY = Math.Abs(_imageSize.Height / coordinates.PixelYPerPulseY) * (1 - overlap);
                countY = _countY;
            }

            this.ConvertToRange(countX, countY, pitchX, pitchY, coordinates);
            return new Size(_countX, _countY);
        }

        /// <summary>
        /// This places countX × countY positions centred on the first user point, with the given
        /// pitches, in a serpentine order. It replaces the list that Positions currently prefers.
        /// </summary>
        private void ConvertToRange(int countX, int countY, double pitchX, double pitchY, StageCalibration coordinates)
        {
            var center = this.GetCenterPosWhenConvertToRange();

            // The pitch is truncated to whole pulses before multiplying, so the grid span is built
            // from integer steps. For example, pitch 1000.7 with 3 columns gives 2000.
            int fullWidth = (int)pitchX * (countX - 1);
            int fullHeight = (int)pitchY * (countY - 1);
            // The start is half the span away from the centre, toward the positive-scale side.
            // Each later column then steps back by the pitch. With pitch 1000, 3 columns and a
            // positive sign, x = c+1000, c, c−1000.
            int xStart = center.X;
            if (countX > 1)
            {
                xStart += (fullWidth / 2) * Math.Sign(coordinates.PixelXPerPulseX);
            }
            int yStart = center.Y;
            if (countY > 1)
            {
                yStart += (fullHeight / 2) * Math.Sign(coordinates.PixelYPerPulseY);
            }

            var positions = new List<StagePositionList>();
            for (int yCount = 0; yCount < countY; ++yCount)
            {
                // Rows advance in the direction opposite to the Y scale sign, matching the X
                // stepping, so the first row sits at the start edge.
                int y = yStart - (int)pitchY * yCount * Math.Sign(coordinates.PixelYPerPulseY);
                //open, row odd count need to change the direction X axis
                if (yCount % 2 == 0)
                {
                    for (int xCount = 0; xCount < countX; ++xCount)
                    {
                        int x = xStart - (int)pitchX * xCount * Math.Sign(coordinates.PixelXPerPulseX);
                        positions.Add(new StagePositionList(x, y, 0));
                    }
                }
                else
                {
                    for (int xCount = 0; xCount < countX; ++xCount)
                    {
                        // Odd rows list the same X values in reverse, so the stage moves back
                        // along the row instead of returning to its start.
                        int x = xStart - (int)pitchX * (countX - xCount - 1) * Math.Sign(coordinates.PixelXPerPulseX);
                        positions.Add(new StagePositionList(x, y, 0));
                    }
                }
            }

            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(positions.ToArray());
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(positions.ToArray());
            }
        }

        /// <summary>
        /// When the current synthesized calibration differs from the one recorded at registration,
        /// this rebuilds the positions into positionsMod at the current scale and sets the
        /// override. Otherwise it drops any rebuilt list and the override. It does nothing when
        /// there are no positions at all.
        /// </summary>
        public void RemakePositions(bool _overlapFixed, int _overlapPercent, Size _imageSize)
        {
            TraceLog.WriteLine("RemakePositions");
            List<StagePositionList> posList;
            // The source is the generated grid if there is one, or else the user points. Earlier
            // rebuilt positions are never the source, because the rebuild starts from the
            // registration-time lists.
            if (this.positions.Count > 0)
                posList = this.positions;
            else
                posList = this.positionsByUser;

            if (posList.Count == 0)
                return;

            // The comparison is made against the calibration manager's current state. A null
            // original, as after Clear, is treated like a match and reverts.
            if (this.originalSynthCoordinates != null && !this.calibManager.EqualsCoordinates(this.originalSynthCoordinates))
            {
                TraceLog.WriteLine("\t変換 org = {0} : current = {1}", this.originalSynthCoordinates.CalibrationName, this.calibManager.SynthesizedCoordinates.CalibrationName);
                TraceLog.WriteLine("\tPixelXPerPulseX org {0} : cur {1}", this.originalSynthCoordinates.PixelXPerPulseX, this.calibManager.SynthesizedCoordinates.PixelXPerPulseX);
                TraceLog.WriteLine("\tPixelYPerPulseX org {0} : cur {1}", this.originalSynthCoordinates.PixelYPerPulseX, this.calibManager.SynthesizedCoordinates.PixelYPerPulseX);
                TraceLog.WriteLine("\tPixelXPerPulseY org {0} : cur {1}", this.originalSynthCoordinates.PixelXPerPulseY, this.calibManager.SynthesizedCoordinates.PixelXPerPulseY);
                TraceLog.WriteLine("\tPixelYPerPulseY org {0} : cur {1}", this.originalSynthCoordinates.PixelYPerPulseY, this.calibManager.SynthesizedCoordinates.PixelYPerPulseY);

                // The old rebuilt list is dropped before the new one is built from the original
                // positions.
                if (this.positionsMod != null)
                {
                    this.positionsMod.Clear();
                    this.positionsMod = null;
                }

                this.overrideCoordinates = this.calibManager.SynthesizedCoordinates;

                // A zero Y scale marks a calibration without a Y axis. Then a one-axis X line is
                // built, as in ConvertToXLine; otherwise a full two-dimensional grid is built.
                if (this.originalSynthCoordinates.PixelYPerPulseY != 0)
                {
                    MyRegion remakeRegion = new MyRegion(Rectangle.Empty);
                    double imageWidthPulse = Math.Abs((double)_imageSize.Width / this.originalSynthCoordinates.PixelXPerPulseX);
                    double imageHeightPulse = Math.Abs((double)_imageSize.Height / this.originalSynthCoordinates.PixelYPerPulseY);
                    foreach (StagePositionList position in posList)
                    {
                        // Each source position is turned into its image footprint at the original
                        // scale. The union of the footprints is the area that the new grid at the
                        // current scale must cover.
                        Rectangle rect = new Rectangle((int)(position.X - imageWidthPulse / 2d), (int)(position.Y - imageHeightPulse / 2d), (int)imageWidthPulse, (int)imageHeightPulse);
                        remakeRegion.Union(rect);
                    }
                    this.positionsMod = new List<StagePositionList>();
                    this.positionsMod.AddRange(MakePositionList(remakeRegion, _overlapFixed, _overlapPercent, _imageSize, this.calibManager.SynthesizedCoordinates, out var gridCount));
                }
                else
                {
                    MyRegion remakeRegion = new MyRegion(Rectangle.Empty);
                    double imageWidthPulse = Math.Abs((double)_imageSize.Width / this.originalSynthCoordinates.PixelXPerPulseX);
                    foreach (StagePositionList position in posList)
                    {
                        // The Y extent is a fixed band from 0 to the image height in pixels. Only
                        // the X bounds of the union are used below.
                        Rectangle rect = new Rectangle((int)(position.X - imageWidthPulse / 2d), 0, (int)imageWidthPulse, _imageSize.Height);
                        remakeRegion.Union(rect);
                    }
                    RectangleF bounds = remakeRegion.GetBounds();
                    this.positionsMod = new List<StagePositionList>();
                    this.positionsMod.AddRange(MakeLinearXPositionList((int)bounds.Left, (int)bounds.Right, _overlapFixed, _overlapPercent, _imageSize, this.calibManager.SynthesizedCoordinates));
                }

                // Each new position copies Up, Low and Pitch from the nearest source position, so
                // values set per position carry over to the rebuilt grid. posList is not empty
                // here, so a nearest position always exists.
                foreach (StagePositionList spl in this.positionsMod)
                {
                    StagePositionList nearest = GetNearestPosition(spl.XYPosition, posList.ToArray());
                    spl.Up = nearest.Up;
                    spl.Low = nearest.Low;
                    spl.Pitch = nearest.Pitch;
                }
            }
            else
            {
                TraceLog.WriteLine("\t元に戻す");

                if (this.positionsMod != null)
                {
                    this.positionsMod.Clear();
                    this.positionsMod = null;
                }

                this.overrideCoordinates = null;
            }
        }

        /// <summary>
        /// This pushes one entry onto each of the four stacks, saving the active position list, the
        /// user points, the range and the group flag. The arrays are new, but their elements are
        /// the same objects as in the lists.
        /// </summary>
        public void Backup()
        {
            if (this.positionsMod != null)
                this.backup.Push(this.positionsMod.ToArray());
            else
                this.backup.Push(this.positions.ToArray());
            this.backupByUser.Push(this.positionsByUser.ToArray());
            this.backupRange.Push(this.range);
            this.backupIsGroupRegist.Push(this.isGroupRegist);
        }

        /// <summary>
        /// This pops one entry from each stack and restores it. The saved positions go into the
        /// list active now, which is the rebuilt list if one exists. Popping an empty
        /// Stack&lt;T&gt; throws InvalidOperationException.
        /// </summary>
        public void RestoreBackup()
        {
            var posList = this.backup.Pop();
            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(posList);
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(posList);
            }

            this.positionsByUser.Clear();
            this.positionsByUser.AddRange(this.backupByUser.Pop());

            this.range = this.backupRange.Pop();
            this.isGroupRegist = this.backupIsGroupRegist.Pop();
        }

        /// <summary>
        /// This discards the latest backup without restoring it, keeping the four stacks aligned
        /// after a Backup whose change is kept.
        /// </summary>
        public void PopBackup()
        {
            this.backup.Pop();
            this.backupByUser.Pop();
            this.backupRange.Pop();
            this.backupIsGroupRegist.Pop();
        }

        /// <summary>
        /// This returns the entries of Positions whose image footprint intersects the range,
        /// keeping their order. With an empty range it returns all of them.
        /// </summary>
        public StagePositionList[] GetPositionsToScan(Size _imageSize)
        {
            List<StagePositionList> posList = new List<StagePositionList>();
            foreach (StagePositionList pos in this.Positions)
            {
                if (this.IsInRange(pos, _imageSize))
                {
                    posList.Add(pos);
                }
            }
            return posList.ToArray();
        }

        /// <summary>
        /// The footprint is sized with the calibration manager's own scale factors, not the
        /// synthesized calibration, and is centred on the position.
        /// </summary>
        public bool IsInRange(StagePositionList _spl, Size _imageSize)
        {
            // 素材存在範囲が空 = 全面取得
            if (!this.range.IsEmpty)
            {
                int w = (int)Math.Abs((double)_imageSize.Width / this.calibManager.PixelXPerPulseX);
                int h = (int)Math.Abs((double)_imageSize.Height / this.calibManager.PixelYPerPulseY);
                int left = _spl.X - w / 2;
                int top = _spl.Y - h / 2;
                int right = _spl.X + w / 2;
                int bottom = _spl.Y + h / 2;
                // The width and height are absolute values, so the Min calls only normalize the
                // corner. A footprint that does not overlap the range gives an empty intersection
                // and returns false.
                Rectangle clipRect = Rectangle.Intersect(new Rectangle(Math.Min(left, right), Math.Min(top, bottom), w, h), this.range);
                return !clipRect.IsEmpty;
            }
            return true;
        }

        /// <summary>
        /// This rebuilds the group copies. Group 0 positions are the base; every other group is
        /// regenerated by offsetting the base, and any earlier non-zero groups are discarded.
        /// xyMovementPerPulse converts the placement offsets into pulses.
        /// </summary>
        public void UpdateStagePositionBasedOnGroupPlacement(double xyMovementPerPulse)
        {
            StagePositionList[] positions = this.Positions;
            List<StagePositionList> basePositions = new List<StagePositionList>();
            for (int i = 0; i < positions.Length; i++)
            {
                // The base positions are cloned, so the offsets applied later do not move the
                // stored objects. The clones are cloned again for both the base copy and each
                // group.
                if (positions[i].GroupNo == 0)
                {
                    basePositions.Add((StagePositionList)positions[i].Clone());
                }
            }

            List<StagePositionList> newPositions = new List<StagePositionList>();

            // Grouping 以外のリスト（ベース）をまずコピーする
            for (int i = 0; i < basePositions.Count; i++)
            {
                StagePositionList newPosition = (StagePositionList)basePositions[i].Clone();
                newPositions.Add(newPosition);
            }

            // Group numbers start at 1 and increase by one for each generated group.
            int groupNo = 1;

            switch (this.groupPlacement.Mode)
            {
                case GroupPlacement.Modes.Pitch:
                    // This walks the group grid row by row, skipping cell (0,0), which the base
                    // already fills. For example, a 2 × 2 placement gives group 1 at (1,0), group
                    // 2 at (0,1) and group 3 at (1,1).
                    for (int yIndex = 0; yIndex < this.groupPlacement.NoYDirectionGroups; yIndex++)
                    {
                        double yOffset = yIndex * this.groupPlacement.PitchY;

                        for (int xIndex = 0; xIndex < this.groupPlacement.NoXDirectionGroups; xIndex++)
                        {
                            if (xIndex == 0 && yIndex == 0)
                                continue;   // ベース位置は前にコピーしている

                            double xOffset = xIndex * this.groupPlacement.PitchX;
                            this.AddOffsetPositions(newPositions, basePositions, xOffset, yOffset, xyMovementPerPulse, groupNo++);
                        }
                    }
                    break;

                case GroupPlacement.Modes.RelativePosition:
                    // There is one group per relative position, numbered in list order, each
                    // offset from the base by that position's X and Y.
                    for (int i = 0; i < this.groupPlacement.RelativePositions.Count; i++)
                    {
                        double xOffset = this.groupPlacement.RelativePositions[i].X;
                        double yOffset = this.groupPlacement.RelativePositions[i].Y;
                        this.AddOffsetPositions(newPositions, basePositions, xOffset, yOffset, xyMovementPerPulse, groupNo++);
                    }
                    break;

                // Any other mode leaves only the base group.
                default:
                    break;
            }

            if (this.positionsMod != null)
            {
                this.positionsMod.Clear();
                this.positionsMod.AddRange(newPositions);
            }
            else
            {
                this.positions.Clear();
                this.positions.AddRange(newPositions);
            }
        }

        /// <summary>
        /// This gives the image count and pitch in pulses for one axis covering regionSize pulses.
        /// A zero scale gives one image with pitch 0. Fixed mode uses the given overlap; otherwise
        /// the count grows until the overlap is at least adjustOverlap.
        /// </summary>
        private static void CalculateCaptureCount(bool overlapFixed, int overlapPercent, int imageSize, double pixelPerPulse, int regionSize, out int count, out double pitch)
        {
            if (pixelPerPulse == 0)
            {
                count = 1;
                pitch = 0;
                return;
            }
            // The image size in pulses is truncated to an int here. For example, 640 px at 0.5 px
            // per pulse gives 1280.
            int pixel = (int)Math.Abs((double)imageSize / pixelPerPulse);
            double first;
            if (overlapFixed)
            {
                double overlap = (double)overlapPercent / 100;
                first = Math.Abs(imageSize / pixelPerPulse * (1 - overlap));
                double full = regionSize - pixel;

                // For example, region 3280, image 1280 and 20% overlap: pitch = 1024, the span
                // beyond the first image is 2000, and the count is ceil(2000/1024)+1 = 3.
                count = (int)Math.Ceiling(Math.Abs(full / first)) + 1;
            }
            else
            {
                // For example, region 3280 and image 1280 give a count of 3 and a pitch of 2000/2
                // = 1000, which is an overlap of about 0.22, so the loop does not run.
                count = (int)Math.Ceiling(Math.Abs((double)regionSize / (double)pixel));
                if (count >= 2)
                {
                    first = (double)(regionSize - pixel) / (count - 1);
                    double overlap = (double)(pixel - first) / pixel;
                    // For example, region 2500 and image 1280 start at a count of 2 with pitch
                    // 1220, an overlap of about 0.05. Raising the count to 3 gives pitch 610, so
                    // the loop ends.
                    while (overlap < adjustOverlap)
                    {
                        ++count;
                        first = (double)(regionSize - pixel) / (count - 1);
                        overlap = (double)(pixel - first) / pixel;
                    }
                }
                else
                    first = 0;
            }

            pitch = first;
        }

        /// <summary>
        /// This applies the one-axis calculation to X with the X scale and to Y with the Y scale.
        /// </summary>
        private static void CalculateCaptureCount(bool overlapFixed, int overlapPercent, Size imageSize, StageCalibration coordinates, Size regionSize, out int countX, out int countY, out double pitchX, out double pitchY)
        {
            CalculateCaptureCount(overlapFixed, overlapPercent, imageSize.Width, coordinates.PixelXPerPulseX, regionSize.Width, out countX, out pitchX);
            CalculateCaptureCount(overlapFixed, overlapPercent, imageSize.Height, coordinates.PixelYPerPulseY, regionSize.Height, out countY, out pitchY);
        }

        /// <summary>
        /// This lays a grid over the region's bounding box, reorders it into a serpentine path, and
        /// keeps only the cells whose image footprint intersects the region itself. _gridCount
        /// reports the full grid size before that filtering.
        /// </summary>
        internal static StagePositionList[] MakePositionList(MyRegion _region, bool _overlapFixed, int _overlapPercent, Size _imageSize, StageCalibration _coordinates, out Size _gridCount)
        {
            TraceLog.WriteLine("MakePositionList");
            RectangleF bounds = _region.GetBounds();
            TraceLog.WriteLine("bounds {0}", bounds);
            int imageWidthPulse;
            int imageHeightPulse;
            int left;
            int right;
            int top;
            int bottom;

            double xPitch;
            double yPitch;
            // The bounds are converted to whole pulses for the count calculation.
            CalculateCaptureCount(_overlapFixed, _overlapPercent, _imageSize, _coordinates, bounds.Size.ToSize(), out var countX, out var countY, out xPitch, out yPitch);
            _gridCount = new Size(countX, countY);

            imageWidthPulse = (int)Math.Abs((double)_imageSize.Width / _coordinates.PixelXPerPulseX);
            imageHeightPulse = (int)Math.Abs((double)_imageSize.Height / _coordinates.PixelYPerPulseY);
            left = (int)bounds.Left;
            right = (int)bounds.Right;
            top = (int)bounds.Top;
            bottom = (int)bounds.Bottom;

            List<StagePositionList> posList = new List<StagePositionList>();
            // With a positive scale, columns start with the image's right edge on the right bound
            // and step left by the pitch; with any other scale they start from the left. Rows
            // follow the same rule with bottom and top.
            for (int yc = 0; yc < _gridCount.Height; ++yc)
            {
                for (int xc = 0; xc < _gridCount.Width; ++xc)
                {
                    int x;
                    if (0 < _coordinates.PixelXPerPulseX)
                        x = right - imageWidthPulse - (int)xPitch * xc;
                    else
                        x = left + (int)(xPitch * xc);

                    int y;
                    if (0 < _coordinates.PixelYPerPulseY)
                        y = bottom - imageHeightPulse - (int)yPitch * yc;
                    else
                        y = top + (int)yPitch * yc;

                    // The grid values are the images' top-left corners, and each stored position
                    // is the image centre. Integer halving can shift it by half a pulse.
                    StagePositionList spl = new StagePositionList(x + imageWidthPulse / 2, y + imageHeightPulse / 2, 0);
                    posList.Add(spl);
                }
            }

            // 蛇行を行う
            List<StagePositionList> posList2 = new List<StagePositionList>();
            // posList is in row-major order. Odd rows are read backwards, so for 3 columns the
            // order becomes 0, 1, 2, 5, 4, 3.
            for (int yc = 0; yc < _gridCount.Height; ++yc)
            {
                for (int xc = 0; xc < _gridCount.Width; ++xc)
                {
                    int x = xc;
                    //open, row odd count need to change the direction X axis
                    if (yc % 2 == 1)
                        x = _gridCount.Width - 1 - xc;

                    posList2.Add(posList[x + yc * _gridCount.Width]);
                }
            }

            // 中心位置配置タイプなので、範囲内の座標だけを抽出する
            List<StagePositionList> posList3 = new List<StagePositionList>();
            foreach (StagePositionList pos in posList2)
            {
                RectangleF imageCaptureRegion = new RectangleF(pos.X - imageWidthPulse / 2, pos.Y - imageHeightPulse / 2, imageWidthPulse, imageHeightPulse);
                // For a rectangular region every cell usually passes. For a circle, cells whose
                // footprint lies outside the circle are dropped, which is why the returned count
                // can be smaller than the grid size.
                if (_region.IntersectsWith(imageCaptureRegion))
                {
                    posList3.Add(pos);
                }
            }

            return posList3.ToArray();
        }

        /// <summary>
        /// This is the one-axis form of MakePositionList for the span from _left to _right in
        /// pulses. It uses the same count and pitch rules as CalculateCaptureCount and returns the
        /// image centres with Y = 0, without any serpentine reordering.
        /// </summary>
        private static StagePositionList[] MakeLinearXPositionList(int _left, int _right, bool _overlapFixed, int _overlapPercent, Size _imageSize, StageCalibration _coordinates)
        {
            TraceLog.WriteLine("MakePositionList");
            int imageWidthPulse = (int)Math.Abs((double)_imageSize.Width / _coordinates.PixelXPerPulseX);
            int left = _left;
            int right = _right;

            // rest is the span left after the first image, which the remaining images share. It is
            // negative when the span is narrower than one image.
            int fullWidthPulse = _right - _left;
            int rest = fullWidthPulse - imageWidthPulse;

            double xPitch;
            int countX;
            if (_overlapFixed)
            {
                double overlap = (double)_overlapPercent / 100;
                xPitch = Math.Abs(_imageSize.Width / _coordinates.PixelXPerPulseX * (1 - overlap));

                countX = (int)Math.Ceiling(Math.Abs(rest / xPitch)) + 1;
            }
            else
            {
                countX = (int)Math.Ceiling(Math.Abs((double)fullWidthPulse / (double)imageWidthPulse));
                if (countX >= 2)
                {
                    xPitch = (double)rest / (countX - 1);
                    double overlap = (double)(imageWidthPulse - xPitch) / imageWidthPulse;
                    while (overlap < adjustOverlap)
                    {
                        ++countX;
                        xPitch = (double)rest / (countX - 1);
                        overlap = (double)(imageWidthPulse - xPitch) / imageWidthPulse;
                    }
                }
                else
                    xPitch = 0;
            }

            List<StagePositionList> posList = new List<StagePositionList>();
            for (int xc = 0; xc < countX; ++xc)
            {
                int x;
                if (0 < _coordinates.PixelXPerPulseX)
                    x = right - imageWidthPulse - (int)xPitch * xc;
                else
                    x = left + (int)(xPitch * xc);

                // Only the X centre is set; the line has no Y information.
                StagePositionList spl = new StagePositionList(x + imageWidthPulse / 2, 0, 0);
                posList.Add(spl);
            }
            return posList.ToArray();
        }

        /// <summary>
        /// This returns the position closest to _location by straight-line distance, or null for an
        /// empty array. On equal distances, the earlier position wins because the comparison is
        /// strict.
        /// </summary>
        private static StagePositionList GetNearestPosition(Point _location, StagePositionList[] _positions)
        {
            StagePositionList nearest = null;
            double minDist = double.MaxValue;
            foreach (StagePositionList pos in _positions)
            {
                double dist = Math.Sqrt(Math.Pow(pos.X - _location.X, 2) + Math.Pow(pos.Y - _location.Y, 2));
                if (dist < minDist)
                {
                    minDist = dist;
                    nearest = pos;
                }
            }
            return nearest;
        }

        /// <summary>
        /// 基準位置から xOffset, yOffset を加えた位置を計算し　newPositions に加える
        /// </summary>
        /// <param name="newPositions">返却して使用するスキャニングリスト</param>
        /// <param name="basePositions">スキャニングリストの１つのグループ</param>
        /// <param name="xOffset">オフセットのX方向(基準位置に加える差分)</param>
        /// <param name="yOffset">オフセットのY方向(基準位置に加える差分)</param>
        private void AddOffsetPositions(List<StagePositionList> newPositions, List<StagePositionList> basePositions, double xOffset, double yOffset, double xyMovementPerPulse, int groupNo)
        {
            // Math.Round rounds a midpoint to the even neighbour. For example, an offset of 5.0
            // with 0.01 per pulse gives 500 pulses, and a result of 2.5 pulses gives 2.
            int xPulseOffset = (int)Math.Round(xOffset / xyMovementPerPulse);
            int yPulseOffset = (int)Math.Round(yOffset / xyMovementPerPulse);

            for (int i = 0; i < basePositions.Count; i++)
            {
                StagePositionList newPosition = (StagePositionList)basePositions[i].Clone();
                newPosition.X += xPulseOffset;
                newPosition.Y += yPulseOffset;
                newPosition.GroupNo = groupNo;
                newPositions.Add(newPosition);
            }
        }

        /// <summary>
        /// スキャンファイル読込時に許可された型のみを解決する
        /// </summary>
        private sealed class ScanFileBinder : SerializationBinder
        {
            /// <summary>
            /// The formatter calls this for every type named in the stream. A type that cannot be
            /// resolved, or that IsAllowed rejects, throws SerializationException, which stops
            /// deserialization and makes Load fall back to the old format.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // GetType with false returns null instead of throwing when the assembly-qualified
                // name cannot be resolved.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException(typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // An array is accepted when its element type is accepted, checked recursively, so
                // nested arrays are handled too.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                // The only generic type accepted is List<T>, and only when every type argument is
                // accepted as well.
                if (type.IsGenericType)
                    return type.GetGenericTypeDefinition() == typeof(List<>) && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
                // Primitive types, enums, strings and a few common value types are always
                // accepted, along with ArrayList.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(ArrayList))
                    return true;
                string ns = type.Namespace ?? string.Empty;
                // Only value types such as Rectangle and Point are accepted from System.Drawing;
                // reference types from that namespace are rejected.
                if (ns == "System.Drawing")
                    return type.IsValueType;
                // Any other type must come from the eTiling namespace or a namespace below it. The
                // ordinal prefix check needs the dot, so a namespace named eTilingX does not
                // match.
                return ns == "eTiling" || ns.StartsWith("eTiling.", StringComparison.Ordinal);
            }
        }
    }
}
