/*
 * Defines 64-bit flag values for three separate masks, the accessory, data and metadata masks; the
 * first two classes hold one nosepiece bit each and the metadata class holds two.
 */
namespace eTiling.Microscope {
  internal static class MicAccesoryMask {
    public const ulong MIC_ACCESSORY_MASK_NOSEPIECE = 0x00000000_00000010;
  }


  internal static class MicDataMask {
    public const ulong MIC_DATA_MASK_NOSEPIECE = 0x00000000_00000020;
  }


  internal static class MicMetaDataMask {
    public const ulong MIC_METADATA_MASK_NosepieceObjective = 0x00000000_00000001;
    public const ulong MIC_METADATA_MASK_Nosepiece_RangePhys = 0x00000000_00002000;
  }
}
