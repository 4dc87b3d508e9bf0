/*
 * Tests the CBEFF container built from the drawn photo. WithImages makes a fresh 240-wide token, a
 * full-frontal image and an empty container for each test, and disposes them afterwards. The tests
 * cover indexing and the shift of indexes after a removal, and how storing only the region of
 * interest moves pixels and feature points. They also check how pose angles turn into codes, that
 * entries cannot be adjusted or have features set, and that a disposed container refuses use.
 */
using System.Drawing;
using System.Linq;
using Com.Vellebex.IcaoFace;
using Xunit;
using static Photo;

public class CbeffTests
{
    static void WithImages(System.Action<IcaoImage, FullFrontalIcaoImage, Cbeff> test)
    {
        using (var face = new FaceImage(Photo.Face(), true))
        using (var token = face.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_240))
        using (var frontal = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal))
        using (var cbeff = new Cbeff())
        {
            // All four objects live only for the call, so no entry from one test is seen by
            // another.
            test(token, frontal, cbeff);
        }
    }

    [Fact]
    public void AContainerKeepsAddsAndRemovesImages()
    {
        WithImages((token, frontal, cbeff) =>
        {
            // The same full-frontal image may be added twice. AddImage with no flags stores only
            // the region of interest, as the size check on second shows.
            CbeffImage first = cbeff.AddImage(token, true, 1);
            CbeffImage second = cbeff.AddImage(frontal);
            CbeffImage third = cbeff.AddImage(frontal, false, 0);
            // get_Item is the indexer's accessor called by name; both forms return the object
            // AddImage gave.
            Assert.Same(second, cbeff[1]);
            Assert.Same(third, cbeff.get_Item(2));
            // A 240-wide token's region of interest is (240/4, 240/4, 240/2, 240*4/5), which is
            // (60, 60, 120, 192).
            Assert.Equal(new Size(120, 192), first.Size);
            Assert.Equal(frontal.RegionOfInterest.Size, second.Size);
            Assert.Equal(frontal.Size, third.Size);

            cbeff.RemoveImage(0);
            // The removed entry's index becomes -1, and reading it then throws. Later entries move
            // down by one and keep their identity, so third now sits at index 1.
            Assert.Equal(-1, first.Index);
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => { var s = first.Size; });
            Assert.Same(third, cbeff[1]);
            Assert.Equal(1, third.Index);
            Assert.Equal(frontal.Size, third.Size);

            // Only two entries remain, so index 2 is refused and the container is left as it was.
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => cbeff.RemoveImage(2));
            Assert.Same(third, cbeff[1]);
        });
    }

    [Fact]
    public void ADisposedContainerIsGone()
    {
        WithImages((token, frontal, cbeff) =>
        {
            var other = new Cbeff();
            other.Dispose();
            // A second Dispose is allowed; use after disposal throws an invalid-value error, not
            // ObjectDisposedException.
            other.Dispose();
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => other.AddImage(token));
        });
    }

    [Fact]
    public void AnImageCutToItsRegionOfInterestHoldsThosePixels()
    {
        WithImages((token, frontal, cbeff) =>
        {
            CbeffImage image = cbeff.AddImage(token);
            Assert.Equal(120, image.Width);
            Assert.Equal(192, image.Height);
            byte[] whole = token.BufferRGB;
            // Takes rows 60 to 251 and columns 60 to 179 of the 240-wide token, at 3 bytes a
            // pixel. The first row starts at byte (60*240+60)*3 = 43380.
            byte[] expected = Enumerable.Range(60, 192).SelectMany(y => whole.Skip((y * 240 + 60) * 3).Take(120 * 3)).ToArray();
            Assert.Equal(expected, image.BufferRGB);
            Bitmap picture = image.Image;
            Assert.Equal(new Size(120, 192), picture.Size);
            // (30, 84) is the token's left eye (90, 144) moved by the region's corner (60, 60),
            // which lands on ink.
            Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(30, 84).ToArgb());

            // With thickness 1, each cross reaches 3 pixels from its feature: right of the left
            // eye, below the right eye and left of the mouth.
            Bitmap marked = image.ImageWithFeatures(1, Color.Red);
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(33, 84).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(90, 87).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), marked.GetPixel(57, 174).ToArgb());
        });
    }

    [Fact]
    public void FeaturePointsAreTheIcaoImagesShiftedByTheRegionOfInterest()
    {
        WithImages((token, frontal, cbeff) =>
        {
            CbeffImage cut = cbeff.AddImage(token);
            CbeffImage whole = cbeff.AddImage(frontal, false, 1);
            Assert.Equal(new Point(30, 84), cut.LeftEye);
            Assert.Equal(new Point(90, 84), cut.RightEye);
            // The token's mouth (120, 240*39/40 = 234), less (60, 60), gives (60, 174).
            Assert.Equal(new Point(60, 174), cut.Mouth);
            Assert.Equal(cut.LeftEye, cut[CbeffImage.CodeLeftEye]);
            // An entry stored whole keeps the ICAO image's coordinates unchanged.
            Assert.Equal(frontal.LeftEye, whole.LeftEye);
            Assert.Equal(frontal.RightEye, whole.RightEye);

            // Removing point 0 makes LeftEye fail while RightEye still reads. A bad point number
            // is an invalid value, but an unknown feature code in the indexer is a failure.
            cut.removeFeaturePoint(0);
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => { var p = cut.LeftEye; });
            Assert.Equal(new Point(90, 84), cut.RightEye);
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => cut.removeFeaturePoint(2));
            AssertError(VellebexIcaoFaceException.ErrorCodeFail, () => { var p = whole[99]; });
        });
    }

    [Fact]
    public void PoseAnglesAreStoredInTheirCodes()
    {
        WithImages((token, frontal, cbeff) =>
        {
            CbeffImage image = cbeff.AddImage(token);
            // A new entry's raw yaw is 0, below the lowest angle code 1, so no angle is stored
            // yet.
            Assert.Equal(0, image.PoseAngleYawRaw);
            image.PoseAngleYaw = -180;
            image.PoseAnglePitch = 0;
            image.PoseAngleRoll = 180;
            // Uncertainties are coded as degrees plus one: 5 gives 6, 0 gives 1 and 180 gives 181.
            // Angles use (angle + 180) / 2 + 1.
            image.PoseAngleYawUncertainty = 5;
            image.PoseAnglePitchUncertainty = 0;
            image.PoseAngleRollUncertainty = 180;
            Assert.Equal(new[] { 1, 91, 181, 6, 1, 181 }, new[] { image.PoseAngleYawRaw, image.PoseAnglePitchRaw, image.PoseAngleRollRaw,
                image.PoseAngleYawUncertaintyRaw, image.PoseAnglePitchUncertaintyRaw, image.PoseAngleRollUncertaintyRaw });

            // 190 degrees and the raw code -1 are both refused, and the pitch stored before the
            // refused set stays at 91.
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => image.PoseAnglePitch = 190);
            AssertError(VellebexIcaoFaceException.ErrorCodeInvalidValue, () => image.PoseAngleRollUncertaintyRaw = -1);
            Assert.Equal(91, image.PoseAnglePitchRaw);
        });
    }

    [Fact]
    public void ACbeffImageIsNotAdjustedNorItsFeaturesSet()
    {
        WithImages((token, frontal, cbeff) =>
        {
            CbeffImage image = cbeff.AddImage(token);
            // Entries are read-only: probability, adjustments and setting features all give the
            // unsupported error.
            int unsupported = VellebexIcaoFaceException.ErrorCodeUnsupported;
            AssertError(unsupported, () => { var p = image.DetectionProbability; });
            AssertError(unsupported, () => image.SetBrightness(1));
            AssertError(unsupported, () => image.SetContrast(1));
            AssertError(unsupported, () => image.AutoEnhance());
            AssertError(unsupported, () => image.LeftEye = new Point(1, 1));
            AssertError(unsupported, () => image.RightEye = new Point(1, 1));
            AssertError(unsupported, () => image.Mouth = new Point(1, 1));
        });
    }
}
