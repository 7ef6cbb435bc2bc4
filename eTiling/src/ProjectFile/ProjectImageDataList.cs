/*
 * Keeps an ordered list of ProjectImageData that is created only when needed. Before SetCapacity
 * or AddImageData is called, Count is 0 and the indexer returns null. AdjustBlank shrinks wide
 * horizontal gaps between neighbouring images in the same row by moving later images to the left.
 */
using System.Collections.Generic;
using System.Collections;

namespace eTiling.ProjectFile
{
  /// <summary>Projectファイルで取り扱われる画像関連の情報を格納するクラス</summary>
  class ProjectImageDataList
  {
    /// <summary>Projectファイルで取り扱われる画像関連の情報</summary>
    private List<ProjectImageData> images;

    /// <summary>新しいインスタンスを初期化します。</summary>
    public ProjectImageDataList()
    {
    }


    /// <summary>Projectファイルで取り扱われる画像関連の情報を、指定されているインデックスから取得します。</summary>
    /// <param name="index">データの 0 から始まる順序。</param>
    /// <returns>指定したインデックスにあるProjectファイルで取り扱われる画像</returns>
    public ProjectImageData this[int index]
    {
      get
      {
        // Returns null only while no list exists. Once the list exists, an index outside its range
        // throws.
        return this.images != null ? this.images[index] : null;
      }
    }

    /// <summary>Projectファイルで取り扱われる画像の数</summary>
    public int Count
    {
      get
      {
        return this.images != null ? this.images.Count : 0;
      }
    }


    /// <summary>Projectファイルで取り扱われる画像の容量を設定します。</summary>
    /// <param name="capacity">Projectファイルで取り扱われる画像ファイルの数</param>
    public void SetCapacity(int capacity)
    {
      // Replaces any existing list, so items added before are lost.
      this.images = new List<ProjectImageData>(capacity);
    }


    /// <summary>Projectファイルで取り扱われる画像、連番、座標情報を追加</summary>
    /// <param name="image">ProjectFile情報にセットするイメージ</param>
    public void AddImageData(ProjectImageData image)
    {
      if (this.images == null)
      {
        this.images = new List<ProjectImageData>();
      }
      this.images.Add(image);
    }


    /// <summary>Projectファイルで取り扱われる画像のイテレータ</summary>
    public IEnumerable<ProjectImageData> GetEnumerator()
    {
      // Returns the list itself, or null when nothing has been added and no capacity has been set.
      return images;
    }

    /// <summary>
    /// Walks the images in list order. An image is in the same row only when its OffsetY equals the
    /// previous image's OffsetY. A gap wider than blankAdjustmentSize is cut down to that size, and
    /// the amount cut is added to offsets, which moves every later image left, including images in
    /// later rows. Example: the previous image ends at 100 and the next starts at 150, with a size
    /// of 10. The next image moves to 110 and all later images move 40 left. The method throws when
    /// there are no images, because it reads images[0].
    /// </summary>
    public void AdjustBlank(int blankAdjustmentSize)
    {
      var firstImage = this.images[0];
      int rightEnd = firstImage.OffsetX + firstImage.Width;
      int y = firstImage.OffsetY;
      int offsets = 0;
      for (int i = 1; i < this.images.Count; i++)
      {
        var image = this.images[i];
        // Earlier shifts are applied before the gap is measured, so each gap is measured in the
        // already adjusted layout.
        image.OffsetX -= offsets;
        if (image.OffsetY == y)
        {
          int blank = image.OffsetX - rightEnd;
          if (blank > blankAdjustmentSize)
          {
            int targetBlank = rightEnd + blankAdjustmentSize;
            offsets += image.OffsetX - targetBlank;
            image.OffsetX = targetBlank;
          }
        }
        rightEnd = image.OffsetX + image.Width;
        y = image.OffsetY;
      }
    }
  }
}
