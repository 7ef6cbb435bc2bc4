/*
 * Holds how groups are laid out: a mode, X and Y pitches, group counts per direction and a list of
 * relative positions. It serializes itself through ISerializable, writing a version number and
 * each field under a fixed key, and the private constructor reads the fields back by the same
 * keys, so both key sets must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace eTiling.Stage {
	[Serializable]
	class GroupPlacement : ISerializable {
		#region 定数

		public enum Modes { Pitch, RelativePosition }
		
		#endregion // 定数 endregion

		#region ISerializable メンバ

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("version", 1);
			info.AddValue("mode", this.Mode);
			info.AddValue("pitchX", this.PitchX);
			info.AddValue("pitchY", this.PitchY);
			info.AddValue("noXDirectionGroups", this.noXDirectionGroups);
			info.AddValue("noYDirectionGroups", noYDirectionGroups);
			// Relative positions are written as an array copied from the list.
			info.AddValue("relPositions", this.relPositions.ToArray());
		}

		#endregion

		public GroupPlacement() {
		}

		#region デシリアライザ
		private GroupPlacement(SerializationInfo info, StreamingContext context) {
			int version = info.GetInt32("version");

			this.Mode = (Modes)info.GetValue("mode", typeof(Modes));
			this.pitchX = (double)info.GetValue("pitchX", typeof(double));
			this.pitchY = (double)info.GetValue("pitchY", typeof(double));
			this.noXDirectionGroups = (int)info.GetValue("noXDirectionGroups", typeof(int));
			this.noYDirectionGroups = (int)info.GetValue("noYDirectionGroups", typeof(int));
			// relPositions is readonly and already created by its initializer, so the stored array
			// is appended to it rather than assigned.
			this.relPositions.AddRange((RelativePosition[])info.GetValue("relPositions", typeof(RelativePosition[])));
		}
		#endregion // デシリアライザ endregion

		#region メンバ変数

		private Modes groupPlacementMode = 0;
		private double pitchX, pitchY;
		/// <summary>
		/// Group counts start at 1 in each direction.
		/// </summary>
		private int noXDirectionGroups = 1;
		private int noYDirectionGroups = 1;
		private readonly List<RelativePosition> relPositions = new List<RelativePosition>();
		#endregion // メンバ変数 endregion

		#region プロパティ

		public Modes Mode {
			get { return groupPlacementMode; }
			set { groupPlacementMode = value; }
		}

		public double PitchX {
			get { return pitchX; }
			set { pitchX = value; }
		}

		public double PitchY {
			get { return pitchY; }
			set { pitchY = value; }
		}

		public int NoXDirectionGroups {
			get { return noXDirectionGroups; }
			set { noXDirectionGroups = value; }
		}

		public int NoYDirectionGroups {
			get { return noYDirectionGroups; }
			set { noYDirectionGroups = value; }
		}

		public List<RelativePosition> RelativePositions {
			get { 
				return this.relPositions;
			}
			// Copies the given items into the existing list instead of replacing it, so a list
			// obtained earlier from the getter stays current; null just empties it.
			set {
				relPositions.Clear();
				if(value != null){
					relPositions.AddRange(value);
				}
			}
		}
		#endregion // プロパティ endregion

	}
}
