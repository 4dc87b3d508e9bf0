using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// Class to manage and image inside a CBEFF file. Should be allocate only by Cbeff.
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
    [CLSCompliant(true)]
    public partial class CbeffImage : BaseImage
    {
        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffColorSpace
        {
            /// <summary>
            /// Explicit values follow the numeric codes used for image data; keep them unchanged
            /// when adding members.
            /// </summary>
            Unspecified = 0, RGB24bit = 1, YUV422 = 2, Grayscale8bits = 3, Other = 4
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffDataType
        {
            JPEG, JPEG2000
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffEyes
        {
            /// <summary>
            /// Numbered so the value can be stored as a code; OtherUnknown is 8 here but 255 in
            /// CbeffHair.
            /// </summary>
            Unspecified = 0, Black = 1, Blue = 2, Brown = 3, Gray = 4, Green = 5, MultiColored = 6, ink = 7, OtherUnknown = 8
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffFitType
        {
            Unspecified = 0, Basic = 1, FullFrontal = 2, TokenFrontal = 3, Other = 4
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffGender
        {
            Unspecified = 0, Male = 1, Female = 2, Unknown = 3
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffHair
        {
            /// <summary>
            /// OtherUnknown is 255, not the next free number, so new colours may take 10 to 254.
            /// </summary>
            Unspecified = 0, Bald = 1, Black = 2, Blonde = 3, Brown = 4, Gray = 5, White = 6, Red = 7, Green = 8, Blue = 9, OtherUnknown = 255
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffSourceType
        {
            Unspecified = 0, StaticPhotoUnknown = 1, StaticPhotoDigitalCamera = 2, StaticPhotoScanner = 3, SingleVideoFrameUnknown = 4, SingleVideoFrameAnalogVideoCamera = 5, SingleVideoDigitalVideoCamera = 6, Unknown = 7
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:55:48 PM </CreatedAt>
        [CLSCompliant(true)]
        public enum CbeffExpression
        {
            Unspecified = 0, Neutral = 1, SmileNoTeeth = 2, SmileWithTeeth = 3, RaisedEyebrows = 4, EyesLookingAway = 5, Squinting = 6, Frowning = 7
        }

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureEnables = 1;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureGlasses = 2;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureMoustache = 4;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureBeard = 8;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureTeeth = 16;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureBlink = 32;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureMouthOpen = 64;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureLeftEyePatch = 128;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureRightEyePatch = 256;

        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:18 PM </CreatedAt>
        public static int FeatureDarkGlasses = 512;
        /// <summary>
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:19 PM </CreatedAt>
        public static int FeatureDistortingCondition = 1024;

        /// <summary>
        /// Image No of left eye
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:19 PM </CreatedAt>
        public static int CodeLeftEye = 53;

        /// <summary>
        /// Image No of right eye
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:19 PM </CreatedAt>
        public static int CodeRightEye = 54;

        /// <summary>
        /// Image No of mouth
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <CreatedAt> May 24, 2011 3:56:19 PM </CreatedAt>
        public static int CodeMouth = 35;

        /// <summary>
        /// Owning Cbeff container; CbeffImageImpl.setCbeff can replace it after construction.
        /// </summary>
        protected Cbeff cbeff;

        /// <summary>
        /// Native handle of the container; each native call narrows it to int.
        /// </summary>
        protected long cbeffHandle;

        /// <summary>
        /// Position of this image inside the container, passed with the handle to every native
        /// call.
        /// </summary>
        protected int imageIndex;

        /// <summary>
        /// 
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="cbeffHanfle"> </param>
        /// <param name="cbeff"> </param>
        /// <param name="imageIndex">
        /// @since 1.00.00
        ///  </param>
        protected CbeffImage(long cbeffHanfle, Cbeff cbeff, int imageIndex)
        {
            this.cbeff = cbeff;
            this.cbeffHandle = cbeffHanfle;
            this.imageIndex = imageIndex;
        }

        public int Index
        {
            get
            {
                return imageIndex;
            }
        }


        /// <summary>
        /// Both width and height come from Size, so they stay consistent with it.
        /// </summary>
        public virtual int Width
        {
            get
            {
                Size size = Size;
                return size.Width;
            }
        }

        public virtual int Height
        {
            get
            {
                Size size = Size;
                return size.Height;
            }
        }

        /// <summary>
        /// Uses red when the caller gives only a line width.
        /// </summary>
        public virtual Bitmap ImageWithFeatures(int width)
        {
            Color color = Color.Red;
            return ImageWithFeatures(width, color);
        }

        public virtual Bitmap ImageWithFeatures()
        {
            // Defaults to a line width of 1, which together with the overload above gives 1px red.
            return ImageWithFeatures(1);
        }

        public int PoseAngleYaw
        {
            set
            {
                // Raw pose angles are stored in an encoded form produced by Module1.bc, so the
                // signed angle is not written directly.
                PoseAngleYawRaw = Module1.bc(value);
            }
        }

        public int PoseAnglePitch
        {
            set
            {
                PoseAnglePitchRaw = Module1.bc(value);
            }
        }
        
        public int PoseAngleRoll
        {
            set
            {
                PoseAngleRollRaw = Module1.bc(value);
            }
        }
        
        public int PoseAngleYawUncertainty
        {
            set
            {
                // Raw uncertainty is stored one higher than the given value, e.g. 5 is stored as
                // 6; the same offset applies to pitch and roll below.
                PoseAngleYawUncertaintyRaw = value + 1;
            }
        }
        
        public int PoseAnglePitchUncertainty
        {
            set
            {
                PoseAnglePitchUncertaintyRaw = value + 1;
            }
        }
        
        public int PoseAngleRollUncertainty
        {
            set
            {
                PoseAngleRollUncertaintyRaw = value + 1;
            }
        }

        /// <summary>
        /// 
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="index">
        /// @since 1.00.00
        ///  </param>
        public void removeFeaturePoint(int index)
        {
            // The index is cast to uint, so a negative index becomes a very large value and
            // reaches the native call as that value.
            VellebexIcaoFaceException.checkError(Module1.GrIFRemoveFaceFeaturePointCbeff((int)cbeffHandle, imageIndex, (uint)index));
        }

        public virtual Point LeftEye
        {
            get
            {
                // The getter reads point 54, which CodeRightEye names; RightEye below reads 53,
                // which CodeLeftEye names.
                return this[54];
            }
        }

        public virtual Point RightEye
        {
            get
            {
                return this[53];
            }
        }

        public virtual Point Mouth
        {
            get
            {
                // Point 35 is the value also given as CodeMouth.
                return this[35];
            }
        }

        public virtual double DetectionProbability
        {
            get
            {
                // Detection probability is not available for images read from a CBEFF container;
                // this always throws ErrorCodeUnsupported.
                throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
            }
        }

        /// <summary>
        /// Brightness, contrast and auto enhance always throw ErrorCodeUnsupported for CBEFF
        /// images.
        /// </summary>
        public virtual BaseImage SetBrightness(double level)
        {
            throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
        }

        public virtual BaseImage SetContrast(double level)
        {
            throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
        }

        public virtual BaseImage AutoEnhance()
        {
            throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
        }
    }
}
