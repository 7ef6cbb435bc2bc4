/*
 * Keeps two lists: stage coordinate models (StageCalibration values that relate stage pulses to
 * image pixels), stored as an XML ArrayList, and named calibration items (a scale value and a
 * unit), stored through CalibrationListPersister. One entry of each list is current. The
 * pixel-per-pulse properties scale the current coordinate model by the base calibration over the
 * current calibration value, and SynthesizedCoordinates packages those values for stage-to-image
 * point conversion. The constructor fills only the calibration list; Load fills the coordinate
 * list, and members that read currentCoordinates need a coordinate selected first. Calibration
 * changes are written to the calibration file and announced through CalibrationChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;


using eTiling.Microscope;
using eTiling.Calibration;
using eTiling;
using eTiling.Resources;


namespace eTiling.Stage
{
	/// <summary>
	/// 	キャリブーレーション管理クラス
	/// </summary>
	class StageCalibrationManager : Microscope.IMicroscopeCalibrationManager
	{
		/// <summary>座標変換モデルを保存するファイル名</summary>
		public const string CoordinatesFileName = "StageCalibrationLists.xml";
		/// <summary>キャリブレーションを保存するファイル名</summary>
		public const string CalibrationFileName = "CalibrationLists.xml";

		/// <summary>
		/// Used to rename a clashing entry by appending the project name, e.g. name "C1" and
		/// project "P" give "C1-Proj(P)".
		/// </summary>
		private const string AddFormat = "{0}-Proj({1})";

		private readonly List<StageCalibration> coordinatesList = new List<StageCalibration>();
		private readonly List<CalibrationItem> calibrations = new List<CalibrationItem>();
		/// <summary>
		/// Passed to every stage/image conversion on SynthesizedCoordinates; starts at 1.
		/// </summary>
		private int yDirection = 1;
		/// <summary>
		/// Passed to StageCalibration.GetCalibration to derive a calibration value from a
		/// coordinate model, so changing it changes BaseCalibration and the synthesized-coordinate
		/// searches.
		/// </summary>
		private double xyMoveMentPerPulse = 1.0;
		private double zMovementPerPulse = 1.0;
		/// <summary>
		/// Null until Load finds entries or a Select call sets it.
		/// </summary>
		private StageCalibration currentCoordinates;
		/// <summary>
		/// The constructor always sets this, and no member sets it back to null.
		/// </summary>
		private CalibrationItem currentCalibration;
		
		/// <summary>
		/// Raised by AddCalibration, SelectCalibration(string) when the selection changes,
		/// SelectCalibrationByCoordinates and both Run methods; the public Select path does not
		/// raise it.
		/// </summary>
		public event EventHandler CalibrationChanged;
		
		/// <summary>
		/// 	デフォルトファイルで初期化
		/// </summary>
		public StageCalibrationManager() : this( ApplicationSetting.CombineAppDataFolder( CalibrationFileName ) )
		{
		}
		
		/// <summary>
		/// 	キャリブレーションファイルで初期化
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public StageCalibrationManager( string fileName )
		{
			// The calibration list is loaded here, but the coordinate list stays empty until Load
			// is called.
			Logging.TraceLog.WriteLine( "StageCalibrationManager.ctor( string )" );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// A missing file or a failed persister load leaves the list empty, which the step
			// below handles.
			if ( File.Exists( fileName ) )
			{
				CalibrationItem selected;
				CalibrationItem[] items;
				if ( CalibrationListPersister.Load( fileName, out items, out selected ) )
				{
					this.calibrations.AddRange( items );
				}
			}
			
			// Ensures at least one calibration exists, so currentCalibration is non-null and
			// SaveCalbration's fallback to the first item has an item; the default is also written
			// back to the same file.
			if ( this.calibrations.Count == 0 )
			{
				var defaultItem = new CalibrationItem( "default", 1.0, 1.0, "pixel" );
				this.calibrations.Add( defaultItem );
				this.SaveCalbration( fileName );
				this.currentCalibration = defaultItem;
			}
			else
			{
				// The first loaded item becomes current; the persister's selected item is not used
				// here.
				this.currentCalibration = calibrations[ 0 ];
			}
		}
		
		/// <summary>座標系ファイルのデフォルトパスで読込む。</summary>
		public void Load()
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.Load()" );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			Load( ApplicationSetting.CombineAppDataFolder( CoordinatesFileName ) );
		}
		
		/// <summary>座標系ファイルから読込み</summary>
		/// <param name="_fileName">ファイル名</param>
		public void Load( string _fileName )
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.Load( {0} )", _fileName );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// A missing file leaves both the coordinate list and the current selection unchanged.
			if ( File.Exists( _fileName ) )
			{
				var stream = new FileStream( _fileName, FileMode.Open );
				try
				{
					// The ArrayList root with StageCalibration as an extra type matches the format
					// Save writes.
					var serializer = new XmlSerializer( typeof( ArrayList ), new Type[ ] { typeof( StageCalibration ) } );
					var objects = ( ArrayList )serializer.Deserialize( stream );
					// The list is cleared only after deserialization succeeds, so a parse error is
					// logged and the previous entries remain.
					this.coordinatesList.Clear();
					this.coordinatesList.AddRange( ( StageCalibration[] )objects.ToArray( typeof( StageCalibration ) ) );
				}
				catch ( Exception ex )
				{
					Logging.TraceLog.WriteExceptionInfo( ex );
				}
				finally
				{
					stream.Close();
				}
				
				// After a load that yields no entries, currentCoordinates keeps its earlier value.
				if ( this.coordinatesList.Count > 0 )
				{
					this.currentCoordinates = this.coordinatesList[ 0 ];
				}
				Logging.TraceLog.WriteLine( "\t{0} coordinates", this.coordinatesList.Count );
			}
		}
		
		/// <summary>座標系ファイルのデフォルトパスで保存する。</summary>
		public void Save()
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.Save()" );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			Save( ApplicationSetting.CombineAppDataFolder( CoordinatesFileName ) );
		}
		
		/// <summary>座標系ファイルに保存</summary>
		/// <param name="_fileName">ファイル名</param>
		public void Save( string _fileName )
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.Save( {0} ) {1} coordinates", _fileName, this.coordinatesList.Count );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// FileMode.Create truncates an existing file; an error opening it is not caught here
			// and reaches the caller, while serialization errors are only logged.
			var stream = new FileStream( _fileName, FileMode.Create );
			try
			{
				var objects = new ArrayList();
				objects.AddRange( this.coordinatesList );
				var serializer = new XmlSerializer( typeof( ArrayList ), new Type[ ] { typeof( StageCalibration ) } );
				serializer.Serialize( stream, objects );
			}
			catch ( Exception ex )
			{
				Logging.TraceLog.WriteExceptionInfo( ex );
			}
			finally
			{
				stream.Close();
			}
		}
		
		/// <summary>すべてのキャリブレーションを指定されたファイルに保存する。</summary>
		/// <param name="file"></param>
		public void SaveCalbration( string file )
		{
			// Works on a copy of the list taken through the Calibrations property.
			var calibrations = this.Calibrations;
			// The selection written back is the one the file already records, falling back to the
			// first item; this needs at least one calibration, which the constructor guarantees.
			var selected = CalibrationListPersister.LoadSelectedItem( file );
			if ( selected == null )
			{
				selected = calibrations[ 0 ];
			}
			try
			{
				CalibrationListPersister.Save( file, calibrations, selected );
			}
			catch ( DiskFreeSpaceException ex )
			{
				ETMessageBox.Show( ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}

		/// <summary>キャリブレーションリストに指定のキャリブレーション設定が存在するかどうか</summary>
		/// <param name="_name">キャリブレーション設定名</param>
		/// <returns>存在すればtrue</returns>
		public bool ContainsCalibration( string _name )
		{
			// String == is an ordinal, case-sensitive comparison.
			foreach ( var calibration in this.calibrations )
			{
				if ( _name == calibration.CalibrationName )
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>座標系に指定のリストが存在するかどうか</summary>
		/// <param name="_name">リスト名</param>
		/// <returns>存在すればtrue</returns>
		public bool ContainsCoordinates( string _name )
		{
			foreach ( var coordinates in this.coordinatesList )
			{
				if ( _name == coordinates.CalibrationName )
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>座標系に指定の座標と一致する座標が存在するかどうか</summary>
		/// <param name="_coordinates">座標</param>
		/// <returns>存在すればtrue</returns>
		public bool ContainsCoordinates( StageCalibration _coordinates )
		{
			// An entry counts only when both the name and StageCalibration.Equals match.
			foreach ( var coordinates in this.coordinatesList )
			{
				if ( coordinates.CalibrationName == _coordinates.CalibrationName
				     && coordinates.Equals( _coordinates ) )
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>座標系に指定の座標と一致する座標が存在するなら返す</summary>
		/// <param name="_coordinates">座標</param>
		/// <returns>指定の座標と一致する座標</returns>
		public StageCalibration SearchCoordinates( StageCalibration _coordinates )
		{
			// Prefers an entry that matches both values and name; otherwise it returns the first
			// value-only match, or null when no values match.
			StageCalibration ret = null;
			foreach ( var coordinates in this.coordinatesList )
			{
				if ( coordinates.Equals( _coordinates ) )
				{
					if ( coordinates.CalibrationName == _coordinates.CalibrationName )
					{
						return coordinates;
					}
					else if ( ret == null )
					{
						ret = coordinates;
					}
				}
			}
			return ret;
		}
		
		/// <summary>合成座標リストに指定の座標と一致する座標が存在するなら返す</summary>
		/// <param name="_coordinates">座標</param>
		/// <returns>指定の座標と一致する座標</returns>
		public string ContainsSynthCoordinates( StageCalibration _coordinates )
		{
			// Gives the matching calibration's name, or null when none matches.
			var result = this.SearchSynthCoordinates( _coordinates );
			if ( result == null )
				return null;
			
			return result.CalibrationName;
		}
		
		/// <summary>合成座標リストに指定の座標と一致する座標が存在するなら返す</summary>
		/// <param name="_coordinates">座標</param>
		/// <returns>指定の座標と一致する座標</returns>
		public CalibrationItem SearchSynthCoordinates( StageCalibration _coordinates )
		{
			CalibrationItem ret = null;
			
			// The coordinate model is reduced to one calibration value and compared with each
			// item's X value through TilingUtility.Equals. An item with the same name wins;
			// otherwise the first value match is returned.
			var calibration = _coordinates.GetCalibration( this.xyMoveMentPerPulse );
			foreach ( var item in this.calibrations )
			{
				if ( TilingUtility.Equals( item.CalibrationValueX, calibration ) )
				{
					if ( item.CalibrationName == _coordinates.CalibrationName )
						return item;
					
					if ( ret == null )
						ret = item;
				}
			}
			return ret;
		}
		
		//各座標の追加と削除
		
		/// <summary>座標系リストに座標を追加</summary>
		/// <param name="_coordinates">座標系名</param>
		public void AddCoordinates( StageCalibration _coordinates )
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.AddCoordinates( {0} )", _coordinates.CalibrationName );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// There is no duplicate check, and nothing is written until Save is called.
			this.coordinatesList.Add( _coordinates );
		}
		
		/// <summary>座標系を座標系リストに追加</summary>
		/// <param name="name">座標系名</param>
		/// <param name="pixelXPerPulseX">X方向１パルス移動あたりのピクセルX</param>
		/// <param name="pixelYPerPulseX">X方向１パルス移動あたりのピクセルY</param>
		/// <param name="pixelXPerPulseY">Y方向１パルス移動あたりのピクセルX</param>
		/// <param name="pixelYPerPulseY">Y方向１パルス移動あたりのピクセルY</param>
		public StageCalibration AddCoordinates( string name, double pixelXPerPulseX, double pixelYPerPulseX, double pixelXPerPulseY, double pixelYPerPulseY )
		{
			// Added without a name or duplicate check; the new object is returned so the caller
			// can select it.
			var coordinates = new StageCalibration( name, pixelXPerPulseX, pixelYPerPulseX, pixelXPerPulseY, pixelYPerPulseY );
			this.coordinatesList.Add( coordinates );
			return coordinates;
		}
		
		/// <summary>キャリブレーションリストに合成座標の倍率設定を追加</summary>
		/// <param name="_coordinates">座標</param>
		/// <param name="_select">この座標を選択</param>
		public void AddCalibration( StageCalibration _coordinates, bool _select )
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.AddCalibration( {0} )", _coordinates.CalibrationName );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// The derived value is used for both the X and Y calibration, with unit "um".
			var calibration1 = _coordinates.GetCalibration( this.xyMoveMentPerPulse );
			var calibration = new CalibrationItem( _coordinates.CalibrationName, calibration1, calibration1, "um" );
			var list = new List<string>();
			foreach ( var item in this.calibrations )
			{
				list.Add( item.CalibrationName );
			}
			// NameRepeatCanceller makes the name unique among the existing calibration names
			// before the item is added.
			calibration.CalibrationName = NameRepeatCanceller.CancelRepeat( calibration.CalibrationName, list.ToArray() );
			this.calibrations.Add( calibration );
			if ( _select )
			{
				this.currentCalibration = calibration;
			}
			// Save failures are logged, and the event is raised whether or not saving succeeded.
			try
			{
				var @file = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
				this.SaveCalbration( @file );
			}
			catch (Exception e)
			{
				Logging.TraceLog.WriteExceptionInfo( e );
			}
			
			if ( this.CalibrationChanged != null )
			{
				this.CalibrationChanged( this, EventArgs.Empty );
			}
		}
		
		/// <summary>指定座標系情報を返す</summary>
		/// <param name="_index">リスト内での座標系情報のインデックス</param>
		/// <returns>座標系情報</returns>
		public StageCalibration GetCoordinates( int _index )
		{
			// The List indexer throws ArgumentOutOfRangeException for an index outside the list.
			return this.coordinatesList[ _index ];
		}
		
		/// <summary>指定の座標系の座標系を削除</summary>
		/// <param name="_index">リスト内での座標系情報のインデックス</param>
		public void RemoveAt( int _index )
		{
			Logging.TraceLog.WriteLine( "StageCalibrationManager.RemoveAt( {0} )", _index );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			// The current selection is left unchanged, even when it is the entry being removed.
			this.coordinatesList.RemoveAt( _index );
		}
		
		//座標の選択
		
		/// <summary>指定インデックス番目の座標系情報を座標変換に利用する座標系設定に</summary>
		/// <param name="_index">リスト内での座標系情報のインデックス</param>
		public void SelectCoordinates( int _index )
		{
			// Any index outside the list, including -1, clears the selection to null, after which
			// the pixel-per-pulse properties cannot be read.
			if ( _index >= 0 && _index < this.coordinatesList.Count )
			{
				this.currentCoordinates = this.coordinatesList[ _index ];
			}
			else
			{
				this.currentCoordinates = null;
			}
		}
		
		/// <summary>指定名の座標系情報を座標変換に利用する座標系に</summary>
		/// <param name="_name">座標系名</param>
		public void SelectCoordinates( string _name )
		{
			// Selects the first entry with that name; when none matches, the current selection is
			// kept.
			foreach ( var coordinates in this.coordinatesList )
			{
				if ( _name == coordinates.CalibrationName )
				{
					this.currentCoordinates = coordinates;
					return;
				}
			}
		}
		
		public void SelectCoordinates( StageCalibration _coordinate )
		{
			// List.IndexOf compares with the element's Equals. When the argument is found, the
			// argument itself, not the list entry, becomes current.
			if ( this.coordinatesList.IndexOf( _coordinate ) < 0 )
			{
				throw new ArgumentException();
			}
			this.currentCoordinates = _coordinate;
		}
		
		/// <summary>設定名を生成</summary>
		/// <returns>設定名</returns>
		public string GetDefaultCoordinateName()
		{
			// Returns the first "CoordinateN", counting from 1, that no coordinate or calibration
			// uses; e.g. when Coordinate1 and Coordinate2 exist, it returns "Coordinate3".
			var count = 1;
			var str = "Coordinate";
			var name = str + count.ToString();
			
			while ( ContainsCoordinates( name ) || ContainsCalibration( name ) )
			{
				count ++;
				name = str + count.ToString();
			}
			return name;
		}
		
		/// <summary>キャリブレーション設定簡単入力</summary>
		/// <param name="owner">親ウィンドウ</param>
		public void RunCalibrationSetting( Form owner )
		{
			// The dialog edits the calibration file directly, so the in-memory list is reloaded
			// from that file afterwards.
			using ( var cals = new FormCalibrationManager() )
			{
				cals.QuickStartAddNew( owner );
			}
			var @file = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
			if ( File.Exists( @file ) )
			{
				// The list is cleared before loading; if the persister fails, it stays empty.
				// currentCalibration is not reassigned, so CurrentCalibrationIndex may then be -1.
				this.calibrations.Clear();
				CalibrationItem _;
				CalibrationItem[] items;
				if ( CalibrationListPersister.Load( @file, out items, out _ ) )
				{
					this.calibrations.AddRange( items );
				}
			}
			
			if ( this.CalibrationChanged != null )
			{
				this.CalibrationChanged( this, EventArgs.Empty );
			}
		}
		
		/// <summary>キャリブレーション設定管理起動</summary>
		/// <param name="owner">親ウィンドウ</param>
		public void RunCalibrationManager( Form owner )
		{
			// Same reload sequence as RunCalibrationSetting, after the full management dialog.
			using ( var cals = new FormCalibrationManager() )
			{
				cals.ShowDialog( owner );
			}
			var @file = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
			if ( File.Exists( @file ) )
			{
				this.calibrations.Clear();
				CalibrationItem _;
				CalibrationItem[] items;
				if ( CalibrationListPersister.Load( @file, out items, out _ ) )
				{
					this.calibrations.AddRange( items );
				}
			}
			
			if ( this.CalibrationChanged != null )
			{
				this.CalibrationChanged( this, EventArgs.Empty );
			}
		}

		/// <summary>キャリブレーション設定変更</summary>
		/// <param name="_name">キャリブレーション設定名</param>
		public void SelectCalibration( string _name )
		{
			// Acts on the first item with the name; an unknown name does nothing.
			foreach ( var calibration in this.calibrations )
			{
				if ( _name == calibration.CalibrationName )
				{
					// Reselecting the current item neither saves nor raises the event.
					if ( this.currentCalibration == calibration )
						break; // same calibration - do nothing
					
					this.currentCalibration = calibration;
					try
					{
						var @file = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
						this.SaveCalbration( @file );
					}
					catch (Exception e)
					{ Logging.TraceLog.WriteExceptionInfo( e ); }
					
					if ( this.CalibrationChanged != null )
					{
						this.CalibrationChanged( this, EventArgs.Empty );
					}
					return;
				}
			}
		}
		
		/// <summary>現在の座標系から変換できるキャリブレーションに変更</summary>
		public void SelectCalibrationByCoordinates()
		{
			// Needs a current coordinate model; its derived calibration value is looked up among
			// the items, preferring an item with the same name, as in SearchSynthCoordinates.
			CalibrationItem sameAsCoordinate = null;
			var calibration = this.currentCoordinates.GetCalibration( this.xyMoveMentPerPulse );
			foreach ( var item in this.calibrations )
			{
				if ( TilingUtility.Equals( item.CalibrationValueX, calibration ) )
				{
					if ( item.CalibrationName == this.currentCoordinates.CalibrationName )
					{
						sameAsCoordinate = item;
						break;
					}
					else if ( sameAsCoordinate == null )
					{
						sameAsCoordinate = item;
					}
				}
			}
			
			if ( sameAsCoordinate != null )
			{
				this.currentCalibration = sameAsCoordinate;
				if ( this.CalibrationChanged != null )
				{
					this.CalibrationChanged( this, EventArgs.Empty );
				}
			}
			else
			{
				// When no value matches, a new calibration is created from the coordinates and
				// selected; AddCalibration raises the event.
				this.AddCalibration( currentCoordinates, true );
			}
		}
		
		/// <summary>指定の合成座標とキャリブレーション設定の組を設定(既存のものはあれば追加)</summary>
		/// <param name="coordinates">座標</param>
		/// <param name="calibration">キャリブレーション設定</param>
		/// <param name="projectName">プロジェクト名</param>
		public void Select( StageCalibration coordinates, CalibrationItem calibration, string projectName )
		{
			// Coordinates are handled before the calibration; both helpers may rename the objects
			// passed in, and neither raises CalibrationChanged.
			this.SelectCoordinates( coordinates, projectName );
			this.SelectCalibration( calibration, projectName );
		}
		
		private void SelectCoordinates( StageCalibration coordinates, string projectName )
		{
			// Only the first entry with the same name is considered. Equal values reuse that list
			// entry without saving; different values rename the argument with AddFormat before it
			// is added.
			foreach ( var coord in this.coordinatesList )
			{
				if ( coord.CalibrationName == coordinates.CalibrationName )
				{
					if ( !coord.Equals( coordinates ) )
					{
						var name = string.Format( AddFormat, coordinates.CalibrationName, projectName );
						coordinates.CalibrationName = name;
					}
					else
					{
						this.currentCoordinates = coord;
						return;
					}
					break;
				}
			}

			// The helper may leave the argument out of the list when an equal entry already has
			// the final name; the argument is still made current and the coordinate file is saved.
			this.AddCoordinates( coordinates, projectName ); // 元が残っているので追加しなおし
			this.currentCoordinates = coordinates;
			this.Save();
		}
		
		/// <summary>
		/// Recurses until the name is free or belongs to an equal entry, adding the suffix again
		/// each time, e.g. "C1" then "C1-Proj(P)" then "C1-Proj(P)-Proj(P)".
		/// </summary>
		private void AddCoordinates( StageCalibration coordinates, string projectName )
		{
			foreach ( var coord in this.coordinatesList )
			{
				if ( coord.CalibrationName == coordinates.CalibrationName )
				{
					if ( !coord.Equals( coordinates ) )
					{
						var name = string.Format( AddFormat, coordinates.CalibrationName, projectName );
						coordinates.CalibrationName = name;
						this.AddCoordinates( coordinates, projectName );
					}
					return;
				}
			}
			this.coordinatesList.Add( coordinates );
		}

		/// <summary>
		/// Works like the coordinate version: the first same-name item decides between reusing it
		/// and renaming the argument.
		/// </summary>
		private void SelectCalibration( CalibrationItem calibration, string projectName )
		{
			foreach ( var item in this.calibrations )
			{
				if ( item.CalibrationName == calibration.CalibrationName )
				{
					if ( !item.Equals( calibration ) )
					{
						var name = string.Format( AddFormat, calibration.CalibrationName, projectName );
						calibration.CalibrationName = name;
					}
					else
					{
						this.currentCalibration = item;
						return;
					}
					break;
				}
			}
			
			// The argument becomes current even when the helper finds an equal item already
			// holding the renamed name.
			this.AddCalibration( calibration, projectName ); // 元が残っているので追加しなおし
			this.currentCalibration = calibration;
			
			var @file = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
			// Called without a try block, so an exception other than DiskFreeSpaceException
			// reaches Select's caller.
			this.SaveCalbration( @file );
		}
		
		/// <summary>
		/// Renames recursively, as the coordinate helper does; comparison uses
		/// CalibrationItem.Equals.
		/// </summary>
		private void AddCalibration( CalibrationItem calibration, string projectName )
		{
			foreach ( var item in this.calibrations )
			{
				if ( item.CalibrationName == calibration.CalibrationName )
				{
					if ( !item.Equals( calibration ) )
					{
						var name = string.Format( AddFormat, calibration.CalibrationName, projectName );
						calibration.CalibrationName = name;
						this.AddCalibration( calibration, projectName );
					}
					return;
				}
			}
			this.calibrations.Add( calibration );
		}
		
		/// <summary>キャリブレーション設定ファイルを削除する</summary>
		public static void DeleteCalibration()
		{
			// Static; it only deletes the default calibration file, and the in-memory list of any
			// instance is unchanged.
			Logging.TraceLog.WriteLine( "StageCalibrationManager.DeleteCalibration()" );
			Logging.TraceLog.WriteStackTrace( 3 );
			
			var filepath = ApplicationSetting.CombineAppDataFolder( CalibrationFileName );
			if ( File.Exists( filepath ) )
			{
				try
				{
					File.Delete( filepath );
				}
				catch ( Exception e )
				{
					Logging.TraceLog.WriteExceptionInfo( e );
				}
			}
		}
		
		// プロパティ
		
		/// <summary>
		/// 	現在の座標
		/// </summary>
		public StageCalibration CurrentCoordinates
		{
			// Null until a coordinate model is loaded or selected.
			get { return this.currentCoordinates; }
		}

		/// <summary>
		/// 	現在の座標の名前
		/// </summary>
		public string CurrentCoordinatesName
		{
			// Throws NullReferenceException when no coordinates are selected.
			get { return this.currentCoordinates.CalibrationName; }
		}
		
		/// <summary>現在のキャリブレーションで変換できる座標</summary>
		public StageCalibration SynthesizedCoordinates
		{
			get
			{
				// A new object is built on each call, named after the current calibration and
				// holding the adjusted pixel-per-pulse values.
				if ( this.currentCoordinates != null )
				{
					return new StageCalibration(
						this.currentCalibration.CalibrationName,
						this.PixelXPerPulseX,
						this.PixelYPerPulseX,
						this.PixelXPerPulseY,
						this.PixelYPerPulseY
					);
				}
				return null;
			}
		}
		
		/// <summary>指定の座標が現在の合成座標と一致するかどうか</summary>
		/// <param name="_coordinates">座標</param>
		/// <returns>一致すればtrue</returns>
		public bool EqualsCoordinates( StageCalibration _coordinates )
		{
			// Compares with a freshly built object, or with null when no coordinates are selected;
			// the result depends on StageCalibration.Equals.
			return _coordinates.Equals( this.SynthesizedCoordinates );
		}
		
		/// <summary>座標系の現在位置のindexを返す</summary>
		/// <returns>index</returns>
		public int CurrentCoordinatesIndex
		{
			get
			{
				// Matches by name and Equals rather than by reference, so it returns the first
				// equal entry even when the current object is not that list instance; -1 when
				// nothing matches or nothing is selected.
				if ( this.currentCoordinates != null )
				{
					for ( var i = 0; i < this.coordinatesList.Count; i ++ )
					{
						var coordinates = this.coordinatesList[ i ];
						if ( coordinates.CalibrationName == this.currentCoordinates.CalibrationName
						     && coordinates.Equals( this.currentCoordinates ) )
						{
							return i;
						}
					}
				}
				return -1;
			}
		}
		
		/// <summary>全座標系名を返す</summary>
		public string[] CoordinatesNames
		{
			// Names are returned in list order, and duplicates are kept.
			get {
				var list = new List<String>();
				foreach ( var coordinates in this.coordinatesList )
				{
					list.Add( coordinates.CalibrationName );
				}
				return list.ToArray();
			}
		}
		
		/// <summary>Y座標のステージ移動指示方向</summary>
		public int YDirection
		{
			// Forwarded to both point-conversion methods.
			get { return this.yDirection; }
			set { this.yDirection = value; }
		}
		
		public double XYMovementPerPulse
		{
			get { return this.xyMoveMentPerPulse; }
			set { this.xyMoveMentPerPulse = value; }
		}
		
		/// <summary>
		/// Only stored here; no calculation in this class reads it.
		/// </summary>
		public double ZMovementPerPulse
		{
			get { return this.zMovementPerPulse; }
			set { this.zMovementPerPulse = value; }
		}
		
		/// <summary>
		/// Each factor is the current coordinate term times CalibrationAdjustment, e.g. 2.0 px per
		/// pulse with an adjustment of 0.5 gives 1.0; all four need currentCoordinates.
		/// </summary>
		public double PixelXPerPulseX { get { return this.currentCoordinates.PixelXPerPulseX * this.CalibrationAdjustment; } }
		public double PixelYPerPulseX { get { return this.currentCoordinates.PixelYPerPulseX * this.CalibrationAdjustment; } }
		public double PixelXPerPulseY { get { return this.currentCoordinates.PixelXPerPulseY * this.CalibrationAdjustment; } }
		public double PixelYPerPulseY { get { return this.currentCoordinates.PixelYPerPulseY * this.CalibrationAdjustment; } }
		
		/// <summary>現在の合成したキャリブレーションの値</summary>
		public double CurrentCalibration
		{
			get {
				if ( this.currentCalibration != null )
				{
					// Returns the X value only; the Y value is never read here.
					return this.currentCalibration.CalibrationValueX;
				}
				return 1.0;
			}
		}
		/// <summary>現在の合成したキャリブレーションの単位</summary>
		public string CurrentCalibrationUnit
		{
			get {
				if ( this.currentCalibration != null )
				{
					return this.currentCalibration.CalibrationUnit;
				}
				return "um";
			}
		}
		
		public CalibrationItem CurrentCalibrationItem
		{
			get { return this.currentCalibration; }
		}
		
		/// <summary>現在の合成したキャリブレーションの名前</summary>
		public string CurrentCalibrationName
		{
			get {
				if ( this.currentCalibration != null )
				{
					return this.currentCalibration.CalibrationName;
				}
				return "";
			}
		}

		/// <summary>
		/// 	現在のキャリブレーションのインデックス
		/// </summary>
		public int CurrentCalibrationIndex
		{
			// -1 when the current item is no longer in the list, e.g. after a Run method reloads
			// it.
			get { return calibrations.IndexOf( this.currentCalibration ); }
		}
		
		/// <summary>キャリブレーションのConllection</summary>
		public CalibrationItem[] Calibrations
		{
			// The array is a copy, but the items in it are the same objects as in the list.
			get { return this.calibrations.ToArray(); }
		}

		/// <summary>倍率調整値。基準キャリブレーション値 / 現在のキャリブレーション値</summary>
		private double CalibrationAdjustment
		{
			get {
				if ( this.currentCalibration != null )
				{
					// Example: a base calibration of 0.5 and a current value of 1.0 give 0.5, so
					// every pixel-per-pulse term is halved.
					return this.BaseCalibration / this.currentCalibration.CalibrationValueX;
				}
				return 1.0;
			}
		}
		
		/// <summary>基準キャリブレーション値</summary>
		private double BaseCalibration
		{
			// Needs a current coordinate model; otherwise reading it throws
			// NullReferenceException.
			get { return this.currentCoordinates.GetCalibration( this.xyMoveMentPerPulse ); }
		}
		
		// プライベートメソッド
		private CalibrationItem GetCalibration( string _name )
		{
			// Returns the first item with the name, or null.
			foreach ( var calibration in this.calibrations )
			{
				if ( calibration.CalibrationName == _name )
				{
					return calibration;
				}
			}
			return null;
		}
		
		public System.Drawing.Point StagePosToImagePos( System.Drawing.Point _stagePos )
		{
			// With no coordinates selected, the result is Point.Empty, i.e. (0,0).
			if ( SynthesizedCoordinates != null )
				return SynthesizedCoordinates.StagePosToImagePos( _stagePos, yDirection );
			
			return System.Drawing.Point.Empty;
		}
		public System.Drawing.Point ImagePosToStagePos( System.Drawing.Point _imagePos )
		{
			// Same fallback to (0,0) as StagePositionList.StagePosToImagePos when no coordinates
			// are selected.
			if ( SynthesizedCoordinates != null )
				return SynthesizedCoordinates.ImagePosToStagePos( _imagePos, yDirection );
			
			return System.Drawing.Point.Empty;
		}
	}
}
