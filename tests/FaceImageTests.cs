/*
 * Tests face images opened from the drawn 240x320 photo. The located eyes and mouth should equal
 * the centres of the drawn spots, and hand-set features should read back unless the mouth option
 * re-detects. The tests also check that pixels come back as packed rows, and that brightness,
 * contrast and enhancement return new images while the original keeps its pixels. A disposed image
 * refuses use, and out-of-range values are refused without changing anything.
 */
using System.Drawing;
using System.Linq;
using Com.Vellebex.IcaoFace;
using Xunit;
using static Photo;

public class FaceImageTests
{
    [Fact]
    public void OpeningAPhotoLocatesItsEyesAndMouth()
    {
        using (var face = new FaceImage(Photo.Face(), true))
        {
            Assert.Equal(new Size(240, 320), face.Size);
            Assert.Equal(240, face.Width);
            Assert.Equal(320, face.Height);
            // The 7x7 spots span x 87 to 93 and 147 to 153 around y 130, so their centres are (90,
            // 130) and (150, 130). The mouth bar spans 100 to 140 and 218 to 222, so its centre is
            // (120, 220).
            Assert.Equal(new Point(90, 130), face.LeftEye);
            Assert.Equal(new Point(150, 130), face.RightEye);
            Assert.Equal(new Point(120, 220), face.Mouth);
            Assert.Equal(1.0, face.DetectionProbability);
        }
    }

    [Fact]
    public void FeaturesSetByHandAreReadBackAndTheMouthFollowsItsOption()
    {
        using (var face = new FaceImage(Photo.Face(), false))
        {
            // With the mouth option off, Mouth fails until a value is set by hand.
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => { var p = face.Mouth; });
            face.LeftEye = new Point(80, 120);
            face.RightEye = new Point(160, 125);
            face.Mouth = new Point(119, 230);
            Assert.Equal(new Point(80, 120), face.LeftEye);
            Assert.Equal(new Point(160, 125), face.RightEye);
            Assert.Equal(new Point(119, 230), face.Mouth);

            face.MouthDetectionEnabled = false;
            // Turning the option off discards the hand-set mouth. Turning it back on detects the
            // mouth again at the bar centre, not at (119, 230).
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => { var p = face.Mouth; });
            face.MouthDetectionEnabled = true;
            Assert.True(face.MouthDetectionEnabled);
            Assert.Equal(new Point(120, 220), face.Mouth);
        }
    }

    [Fact]
    public void ImageAndBufferHoldThePhotoAndCrossesMarkTheLocatedFeatures()
    {
        using (var face = new FaceImage(Photo.Face(), false))
        {
            byte[] buffer = face.BufferRGB;
            Assert.Equal(240 * 320 * 3, buffer.Length);
            // Pixel (93, 130) is the last ink column of the left spot and (94, 130) is paper. This
            // shows 3-byte pixels in packed 720-byte rows.
            Assert.Equal(new byte[] { 0, 0, 0, 255, 255, 255 }, buffer.Skip((130 * 240 + 93) * 3).Take(6));
            Bitmap image = face.Image;
            Assert.Equal(Color.Black.ToArgb(), image.GetPixel(90, 130).ToArgb());
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());

            // With thickness 2, crosses reach 6 pixels from the eyes. The mouth was not located
            // with the option off, so (116, 220) stays ink.
            Bitmap marked = face.ImageWithFeatures(2, Color.Red);
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(96, 130).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(150, 136).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), marked.GetPixel(116, 220).ToArgb());
        }
    }

    [Fact]
    public void AdjustingGivesANewImageWithThePixelsChanged()
    {
        using (var face = new FaceImage(Photo.Face(paper: 200, ink: 50), true))
        {
            var bright = (FaceImage)face.SetBrightness(0.5);
            var contrast = (FaceImage)face.SetContrast(0.5);
            var enhanced = (FaceImage)face.AutoEnhance();
            Assert.Equal(Color.FromArgb(100, 100, 100).ToArgb(), bright.Image.GetPixel(0, 0).ToArgb());
            // Paper 200 halves to 100 under brightness 0.5. Under contrast 0.5 it becomes 164,
            // which equals 128 + (200 - 128) * 0.5. Enhancement takes paper to white and ink to
            // black.
            Assert.Equal(Color.FromArgb(164, 164, 164).ToArgb(), contrast.Image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), enhanced.Image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), enhanced.Image.GetPixel(90, 130).ToArgb());
            // None of the three calls changed face, since each returned a new image.
            Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), face.Image.GetPixel(0, 0).ToArgb());
            // Adjusted images keep the source's features and mouth option.
            Assert.Equal(new Point(150, 130), bright.RightEye);
            Assert.True(contrast.MouthDetectionEnabled);
            Assert.Equal(new Point(120, 220), contrast.Mouth);
        }
    }

    [Fact]
    public void ADisposedFaceImageIsGone()
    {
        var face = new FaceImage(Photo.Face(), true);
        face.Dispose();
        face.Dispose();
        // Disposal is idempotent; any later use throws an invalid-value error.
        AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => { var p = face.LeftEye; });
    }

    [Fact]
    public void ValuesOutOfRangeAreRefused()
    {
        using (var face = new FaceImage(Photo.Face(), true))
        {
            // x 240 is one past the last column of a 240-wide image and y -1 lies above it.
            // Brightness 2.5, contrast -0.1 and undefined mode numbers are refused too.
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.LeftEye = new Point(240, 10));
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.Mouth = new Point(10, -1));
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.SetBrightness(2.5));
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.SetContrast(-0.1));
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.GetTokenIcaoImage((IcaoImage.IcaoTokenMode)100));
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => face.GetFullFrontalIcaoImage((IcaoImage.IcaoFullFrontalMode)3));
            // Refused calls leave the located left eye as it was.
            Assert.Equal(new Point(90, 130), face.LeftEye);
        }
    }
}
