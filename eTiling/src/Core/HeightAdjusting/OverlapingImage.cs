/*
 * Splits images into groups connected by overlap: two images share a group when a chain of
 * overlapping images links them.
 */
using System;
using System.Collections.Generic;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting {

	/// <summary>
	/// 重なりを持っている画像のグループ
	/// </summary>
	class OverlapingImage {
		public static ThumbDibImage[][] DoGrouping(ThumbDibImage[] _images) {
			List<ThumbDibImage[]> result = new List<ThumbDibImage[]>();
			List<OverlapingImage> current = new List<OverlapingImage>(_images.Length);
			foreach (var image in _images) {
				current.Add(new OverlapingImage(image));
			}

			// Seeds each group with the first ungrouped image and grows it by scanning the rest.
			do {
				List<ThumbDibImage> group = new List<ThumbDibImage>();
				group.Add(current[0].image);
				current.RemoveAt(0);
				// The last ungrouped image forms a group of its own.
				if (current.Count <= 0) {
					result.Add(group.ToArray());
					break;
				}

				int i = 0;
				do {
					OverlapingImage target = current[i];
					bool isOverlap = false;
					foreach (var image in group) {
						// グループ内画像と一つでも重なりを持っているなら、グループに追加する。
						if (target.IsOverlap(image)) {
							isOverlap = true;
							break;
						}
					}
					if (isOverlap) {
						group.Add(target.image);
						current.RemoveAt(i);
						// Rescans from the start after each addition, since the new member may
						// overlap images skipped earlier.
						i = 0;
					} else {
						i++;
					}
				} while (i < current.Count);
				result.Add(group.ToArray());

			} while (current.Count > 0);
			return result.ToArray();
		}
		/// <summary>
		/// Caches overlap results per other image, so each pair is tested at most once from this
		/// side.
		/// </summary>
		private Dictionary<ThumbDibImage, bool> overlap = new Dictionary<ThumbDibImage, bool>();
		ThumbDibImage image;

		private OverlapingImage(ThumbDibImage _image) {
			this.image = _image;
		}

		private bool IsOverlap(ThumbDibImage _image) {
			if (this.overlap.ContainsKey(_image)) {
				return this.overlap[_image];
			}

			var o = HeightAdjustingUtil.IsOverlap(this.image, _image);
			this.overlap[_image] = o;
			return o;
		}
	}
}
