#define TEST
#if TEST

using System;
using MiraTo.Imaging;
using System.Drawing;
using System.IO;
using MiraTo.Profile;
using eTiling.Tiling.Assemblers;
using eTiling.BusinessEntity.Layout;
using NUnit.Framework;
using eTiling.Utility;

namespace eTiling.XD.Test
{
	[TestFixture]
	public class DetailMatchingtTest
	{
	    private CommonProperties commonProps;
	    private string dataFolder;

        public DetailMatchingtTest()
        {
            commonProps = new CommonProperties();
            commonProps.Load();
        }

	    [Test]
	    public void TestMatching()
	    {
            dataFolder = @"..\..\..\..\ドキュメント\0905_XDタイリング\テストデータ\再撮影版\090624";
	        MatchImages("00002.bmp", "00003.bmp", new Point(0, 0), new Point(0, -30), new Point(0, -33));
            MatchImages("00002.bmp", "00003.bmp", new Point(0, 0), new Point(0, 0), new Point(0, -32));
	    }

        [Test]
        public void TestMatching2()
        {
            dataFolder = @"..\..\..\..\ドキュメント\テストデータ\10Yen";
            MatchImages("10yen0000001.jpg", "10yen0000002.jpg", new Point(0, 0), new Point(850, -50), new Point(877, -18));
            MatchImages("10yen0000001.jpg", "10yen0000002.jpg", new Point(100, 50), new Point(850, -50), new Point(977, 32));
        }

        private void MatchImages(string _baseFile, string _liveFile, Point _base, Point _offset, Point _required)
        {
            MatchImagesImpl(
                Path.Combine(dataFolder, _baseFile),
                Path.Combine(dataFolder, _liveFile),
                _base,
                _offset,
                _required);
        }

	    private void MatchImagesImpl(string _baseFile, string _liveFile, Point _base, Point _offset, Point _required)
	    {
            try
            {
                if (!File.Exists(_liveFile) || !File.Exists(_baseFile))
                    Assert.Fail("File not found");

                IntPtr 
                    source = IS3.Source.IS3OpenFileSource(_baseFile),
                    baseDIB = IS3.Read.IS3ReadImageToDIB(source);
                IS3.Source.IS3CloseSource(source);
                IntPtr 
                    baseData = JaldanixCommon.JaldanixDibToImageData(baseDIB);

                source = IS3.Source.IS3OpenFileSource(_liveFile);
                IntPtr
                    liveDIB = IS3.Read.IS3ReadImageToDIB(source);
                IS3.Source.IS3CloseSource(source);
                IntPtr
                    liveData = JaldanixCommon.JaldanixDibToImageData(liveDIB);


                try
                {
                    int
                        livewidth = 0,
                        liveheight = 0,
                        liveBitCount = 0,
                        livePlane = 0;
                    JaldanixCommon.JaldanixGetDIBProperty(liveDIB, ref livewidth, ref liveheight, ref liveBitCount, ref livePlane);
                    int
                        basewidth = 0,
                        baseheight = 0,
                        baseBitCount = 0,
                        basePlane = 0;
                    JaldanixCommon.JaldanixGetDIBProperty(baseDIB, ref basewidth, ref baseheight, ref baseBitCount, ref basePlane);

                    Point result = eTiling.Tiling.Assemblers.DetailMatching.DoMatch(
                        baseData, new Rectangle(_base, new Size(basewidth, baseheight)),
                        liveData, new Rectangle(_base + (Size)_offset, new Size(livewidth, liveheight)),
                        commonProps.TilingProperty);
                    
                    Console.WriteLine("{0} - {1} : {2}", 
                        Path.GetFileName(_baseFile), Path.GetFileName(_liveFile), 
                        result);

                    Assert.AreEqual(_required, result);
                }
                finally
                {
                    JaldanixCommon.JaldanixFreeImageDataHeader(baseData);
                    JaldanixCommon.JaldanixFreeDIB(baseDIB);
                    JaldanixCommon.JaldanixFreeImageDataHeader(liveData);
                    JaldanixCommon.JaldanixFreeDIB(liveDIB);
                }
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
        }
    }
}

#endif
