/*
 * Holds a panel's tiles and reports each tile taken out through ItemRemoved. The event is raised
 * after the removal, so handlers already see the collection without that tile.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MiraTo.Imaging
{
	/// <summary>
	/// The tiles shown by a MultiImagePanel, in drawing order. ItemRemoved is raised for every tile
	/// taken out, also by Clear.
	/// </summary>
	public class ImageCollection : Collection<ThumbDibImage>
	{
		public event EventHandler<ImageCollectionChangedEventArgs> ItemRemoved;

		public void AddRange(ThumbDibImage[] images)
		{
			foreach (ThumbDibImage image in images)
			{
				Add(image);
			}
		}

		public ThumbDibImage[] ToArray()
		{
			return this.Items.ToArray();
		}

		protected override void RemoveItem(int index)
		{
			// The tile is read first because, once it is removed, the index no longer points to
			// it.
			ThumbDibImage image = this[index];
			base.RemoveItem(index);
			OnItemRemoved(image);
		}

		protected override void ClearItems()
		{
			// A snapshot is taken before clearing, so each cleared tile still gets its own
			// ItemRemoved, in collection order, once the list is empty.
			ThumbDibImage[] images = ToArray();
			base.ClearItems();
			foreach (ThumbDibImage image in images)
			{
				OnItemRemoved(image);
			}
		}

		private void OnItemRemoved(ThumbDibImage image)
		{
			if (ItemRemoved != null)
			{
				ItemRemoved(this, new ImageCollectionChangedEventArgs(image));
			}
		}
	}

	public class ImageCollectionChangedEventArgs : EventArgs
	{
		public ImageCollectionChangedEventArgs(ThumbDibImage image)
		{
			Image = image;
		}

		public ThumbDibImage Image { get; private set; }
	}
}
