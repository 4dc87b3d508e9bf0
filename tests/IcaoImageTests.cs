/*
 * Tests token and full-frontal images derived from the drawn photo. For each mode they check the
 * size, fit, region of interest, eye positions and the measures with their goal flags. They also
 * test a photo whose eyes sit too high for a full crop, the pictures and buffers of an image, and
 * adjustments that must keep the image's kind and geometry. Finally, a blank photo cannot give
 * ICAO images, features cannot be set on ICAO images, and disposal is checked.
 */
using System.Drawing;
using System.Linq;
using Com.Vellebex.IcaoFace;
using Xunit;
using static Photo;

public class IcaoImageTests
{
    /// <summary>
    /// Mode_Auto gives 240 for this 240-wide photo. The other modes fix the width.
    /// </summary>
    [Theory]
    [InlineData(IcaoImage.IcaoTokenMode.Mode_Auto, 240)]
    [InlineData(IcaoImage.IcaoTokenMode.Mode_720, 720)]
    [InlineData(IcaoImage.IcaoTokenMode.Mode_480, 480)]
    [InlineData(IcaoImage.IcaoTokenMode.Mode_240, 240)]
    public void TokenImagesPutTheEyesAtTheTokenPositions(IcaoImage.IcaoTokenMode mode, int w)
    {
        using (var face = new FaceImage(Photo.Face(), true))
        using (var token = face.GetTokenIcaoImage(mode))
        {
            // For w = 480 the expected size is 480x640, the region (120, 120, 240, 384), the eyes
            // (180, 288) and (300, 288) and the mouth (240, 468). For all three widths the integer
            // divisions come out exact.
            Assert.Equal(new Size(w, w * 4 / 3), token.Size);
            Assert.Equal(IcaoImage.IcaoFitType.Token, token.FitType);
            Assert.Equal(new Rectangle(w / 4, w / 4, w / 2, w * 4 / 5), token.RegionOfInterest);
            Assert.Equal(new Point(w * 3 / 8, w * 3 / 5), token.LeftEye);
            Assert.Equal(new Point(w * 5 / 8, w * 3 / 5), token.RightEye);
            Assert.Equal(new Point(w / 2, w * 39 / 40), token.Mouth);
            Assert.Equal(1.0, token.DetectionProbability);
        }
    }

    [Theory]
    [InlineData(IcaoImage.IcaoFullFrontalMode.AspectRatio, IcaoImage.IcaoFitType.Basic)]
    [InlineData(IcaoImage.IcaoFullFrontalMode.FullFrontal, IcaoImage.IcaoFitType.FullFrontal)]
    [InlineData(IcaoImage.IcaoFullFrontalMode.FilledFullFrontal, IcaoImage.IcaoFitType.FilledFullFrontal)]
    public void FullFrontalImagesMeasureTheFace(IcaoImage.IcaoFullFrontalMode mode, IcaoImage.IcaoFitType fit)
    {
        using (var face = new FaceImage(Photo.Face(), true))
        using (var frontal = face.GetFullFrontalIcaoImage(mode))
        {
            Assert.Equal(new Size(192, 256), frontal.Size);
            Assert.Equal(fit, frontal.FitType);
            // The photo's eyes are 60 pixels apart and stay 60 apart at (66, 116) and (126, 116).
            // The image is therefore a crop starting at photo point (24, 14), not a rescale.
            Assert.Equal(new Rectangle(36, 32, 120, 192), frontal.RegionOfInterest);
            Assert.Equal(new Point(66, 116), frontal.LeftEye);
            Assert.Equal(new Point(126, 116), frontal.RightEye);
            Assert.Equal(0.0, frontal.EyesAngle);
            // 1.6 is width over region width (192/120), and 140/256 is the eyes' distance from the
            // bottom (256 - 116) over the height. 256/192 is the height over the region height,
            // and 0.75 is 192/256.
            Assert.Equal(1.6, frontal.WidthFaceRatio, 6);
            Assert.Equal(140.0 / 256, frontal.HeightEyesRatio, 6);
            Assert.Equal(256.0 / 192, frontal.HeightFaceRatio, 6);
            Assert.Equal(0.75, frontal.AspectRatio, 6);
            Assert.True(frontal.EyesAngleGoalAchieved && frontal.WidthFaceRatioGoalAchieved && frontal.HeightEyesRatioGoalAchieved
                && frontal.HeightFaceRatioGoalAchieved && frontal.AspectRatioGoalAchieved);
        }
    }

    [Fact]
    public void ACropClippedAtThePhotosEdgeMissesItsGoalsUnlessFilled()
    {
        // With the eyes at y 40 there is too little photo above them. The clipped crop is only 202
        // tall and misses its aspect and eye-height goals. The filled crop keeps 192x256 with the
        // eyes at y 94 and a white top row.
        using (var face = new FaceImage(Photo.Face(eyesY: 40), true))
        using (var clipped = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal))
        using (var filled = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FilledFullFrontal))
        {
            Assert.Equal(new Size(192, 202), clipped.Size);
            Assert.False(clipped.AspectRatioGoalAchieved);
            Assert.False(clipped.HeightEyesRatioGoalAchieved);
            Assert.Equal(new Size(192, 256), filled.Size);
            Assert.True(filled.AspectRatioGoalAchieved);
            Assert.Equal(new Point(66, 94), filled.LeftEye);
            Assert.Equal(Color.White.ToArgb(), filled.Image.GetPixel(66, 0).ToArgb());
        }
    }

    [Fact]
    public void PicturesOfAnIcaoImageShowItsFeaturesAndRegionOfInterest()
    {
        using (var face = new FaceImage(Photo.Face(), false))
        using (var frontal = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal))
        {
            Assert.Equal(192 * 256 * 3, frontal.BufferRGB.Length);
            Bitmap image = frontal.Image;
            Assert.Equal(frontal.Size, image.Size);
            Assert.Equal(Color.Black.ToArgb(), image.GetPixel(66, 116).ToArgb());

            // With thickness 1, (70, 116) is 4 right of the left eye, and (36, 150) lies on the
            // region's left edge. The mouth was not located, so (94, 206) near it stays ink.
            Bitmap marked = frontal.ImageWithFeatures(1, Color.Blue);
            Assert.Equal(Color.Blue.ToArgb(), marked.GetPixel(70, 116).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), marked.GetPixel(36, 150).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), marked.GetPixel(94, 206).ToArgb());
        }
    }

    [Fact]
    public void AdjustingAnIcaoImageKeepsItsKindAndGeometry()
    {
        using (var face = new FaceImage(Photo.Face(paper: 200, ink: 50), true))
        using (var token = face.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_240))
        using (var frontal = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal))
        {
            var bright = (IcaoImage)token.SetBrightness(0.5);
            Assert.IsNotType<FullFrontalIcaoImage>(bright);
            // Each byte becomes v * 0.5 rounded away from zero, so 200 gives 100 and 45 gives 23.
            Assert.Equal(token.BufferRGB.Select(v => (byte)System.Math.Round(v * 0.5, System.MidpointRounding.AwayFromZero)), bright.BufferRGB);
            Assert.Equal(token.RegionOfInterest, bright.RegionOfInterest);

            // Adjusting a full-frontal image returns a full-frontal image; contrast maps paper 200
            // to 164, as it does for face images.
            var contrast = Assert.IsAssignableFrom<FullFrontalIcaoImage>(frontal.SetContrast(0.5));
            Assert.Equal(Color.FromArgb(164, 164, 164).ToArgb(), contrast.Image.GetPixel(0, 0).ToArgb());
            var enhanced = Assert.IsAssignableFrom<FullFrontalIcaoImage>(frontal.AutoEnhance());
            Assert.Equal(Color.White.ToArgb(), enhanced.Image.GetPixel(0, 0).ToArgb());
            Assert.Equal(frontal.Size, enhanced.Size);
            Assert.Equal(frontal.RegionOfInterest, enhanced.RegionOfInterest);
            Assert.Equal(frontal.FitType, enhanced.FitType);
            Assert.Equal(frontal.WidthFaceRatio, enhanced.WidthFaceRatio);
            Assert.Equal(frontal.LeftEye, enhanced.LeftEye);
            // A refused level throws, and frontal stays usable.
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => frontal.SetBrightness(2.1));
        }
    }

    [Fact]
    public void AnIcaoImageNeedsLocatedEyesAndTakesNoFeatures()
    {
        // Ink 255 draws on white paper, so nothing shows. The probability is 0, and both
        // derivations fail because no eyes were located.
        using (var blank = new FaceImage(Photo.Face(ink: 255), true))
        {
            Assert.Equal(0.0, blank.DetectionProbability);
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => blank.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_Auto));
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => blank.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal));
        }
        using (var face = new FaceImage(Photo.Face(), true))
        using (var token = face.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_Auto))
        {
            // ICAO images are read-only: setting any feature gives the unsupported error.
            AssertError(VellebexIcaoFaceException.ErrorCodeUnsupported, () => token.LeftEye = new Point(1, 1));
            AssertError(VellebexIcaoFaceException.ErrorCodeUnsupported, () => token.RightEye = new Point(1, 1));
            AssertError(VellebexIcaoFaceException.ErrorCodeUnsupported, () => token.Mouth = new Point(1, 1));
        }
    }

    [Fact]
    public void ADisposedIcaoImageIsGone()
    {
        using (var face = new FaceImage(Photo.Face(), true))
        {
            var token = face.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_Auto);
            token.Dispose();
            token.Dispose();
            // A second Dispose is allowed; afterwards the buffer read fails. face, which made the
            // token, stays open.
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => { var b = token.BufferRGB; });
        }
    }
}
