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
        /// <param name="cbeffHandle"> </param>
        /// <param name="cbeff"> </param>
        /// <param name="imageIndex">
        /// @since 1.00.00
        ///  </param>
        protected CbeffImage(long cbeffHandle, Cbeff cbeff, int imageIndex)
        {
            this.cbeff = cbeff;
            this.cbeffHandle = cbeffHandle;
            this.imageIndex = imageIndex;
        }

        public int Index
        {
            get
            {
                return imageIndex;
            }
        }


        public virtual unsafe Size Size
        {
            get
            {
                int width, height;
                VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetCbeffImageSize((int)cbeffHandle, imageIndex, &width, &height));
                return new Size(width, height);
            }
        }

        public virtual unsafe byte[] BufferRGB
        {
            get
            {
                Size size = Size;
                byte[] buffer = new byte[size.Width * size.Height * 3];
                fixed (byte* p = buffer)
                {
                    VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetCbeffImageBuffer((int)cbeffHandle, imageIndex, p));
                }
                return buffer;
            }
        }

        public virtual Bitmap Image
        {
            get
            {
                Size size = Size;
                return NativeMethods.ToBitmap(BufferRGB, size.Width, size.Height);
            }
        }

        /// <summary>
        /// The feature point of the given code, such as CodeLeftEye; ErrorCodeFail when the image
        /// has none.
        /// </summary>
        public unsafe Point this[int code]
        {
            get
            {
                int x, y;
                VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceFeaturePointCbeff((int)cbeffHandle, imageIndex, code, &x, &y));
                return new Point(x, y);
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
        /// Crosses with arms of width*4 pixels on the bitmap from Image; a feature that throws
        /// VellebexIcaoFaceException is skipped.
        /// </summary>
        public virtual Bitmap ImageWithFeatures(int width, Color color)
        {
            Bitmap im = Image;
            Graphics gim = Graphics.FromImage(im);
            Pen pen = new Pen(color, width);
            int size = width * 4;

            try
            {
                gim.DrawLine(pen, LeftEye.X - size, LeftEye.Y, LeftEye.X + size, LeftEye.Y);
                gim.DrawLine(pen, LeftEye.X, LeftEye.Y - size, LeftEye.X, LeftEye.Y + size);
            }
            catch (VellebexIcaoFaceException) { }

            try
            {
                gim.DrawLine(pen, RightEye.X - size, RightEye.Y, RightEye.X + size, RightEye.Y);
                gim.DrawLine(pen, RightEye.X, RightEye.Y - size, RightEye.X, RightEye.Y + size);
            }
            catch (VellebexIcaoFaceException) { }

            try
            {
                gim.DrawLine(pen, Mouth.X - size, Mouth.Y, Mouth.X + size, Mouth.Y);
                gim.DrawLine(pen, Mouth.X, Mouth.Y - size, Mouth.X, Mouth.Y + size);
            }
            catch (VellebexIcaoFaceException) { }

            gim.Dispose();
            pen.Dispose();
            return im;
        }

        /// <summary>
        /// Uses red when the caller gives only a line width.
        /// </summary>
        public virtual Bitmap ImageWithFeatures(int width)
        {
            return ImageWithFeatures(width, Color.Red);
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
                // Raw pose angles are stored in an encoded form produced by
                // NativeMethods.PoseAngleCode, so the signed angle is not written directly.
                PoseAngleYawRaw = NativeMethods.PoseAngleCode(value);
            }
        }

        public int PoseAnglePitch
        {
            set
            {
                PoseAnglePitchRaw = NativeMethods.PoseAngleCode(value);
            }
        }
        
        public int PoseAngleRoll
        {
            set
            {
                PoseAngleRollRaw = NativeMethods.PoseAngleCode(value);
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
        /// The pose fields as stored, in ISO/IEC 19794-5 codes: yaw, pitch and roll are fields 0
        /// to 2, their uncertainties 3 to 5.
        /// </summary>
        public int PoseAngleYawRaw
        {
            get { return GetPoseAngle(0); }
            set { SetPoseAngle(0, value); }
        }

        public int PoseAnglePitchRaw
        {
            get { return GetPoseAngle(1); }
            set { SetPoseAngle(1, value); }
        }

        public int PoseAngleRollRaw
        {
            get { return GetPoseAngle(2); }
            set { SetPoseAngle(2, value); }
        }

        public int PoseAngleYawUncertaintyRaw
        {
            get { return GetPoseAngle(3); }
            set { SetPoseAngle(3, value); }
        }

        public int PoseAnglePitchUncertaintyRaw
        {
            get { return GetPoseAngle(4); }
            set { SetPoseAngle(4, value); }
        }

        public int PoseAngleRollUncertaintyRaw
        {
            get { return GetPoseAngle(5); }
            set { SetPoseAngle(5, value); }
        }

        private unsafe int GetPoseAngle(int field)
        {
            int value;
            VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetPoseAngleCbeff((int)cbeffHandle, imageIndex, field, &value));
            return value;
        }

        private void SetPoseAngle(int field, int value)
        {
            VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetPoseAngleCbeff((int)cbeffHandle, imageIndex, field, value));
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
            VellebexIcaoFaceException.checkError(NativeMethods.GrIFRemoveFaceFeaturePointCbeff((int)cbeffHandle, imageIndex, (uint)index));
        }

        public virtual Point LeftEye
        {
            get
            {
                return this[CodeLeftEye];
            }
            set
            {
                throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
            }
        }

        public virtual Point RightEye
        {
            get
            {
                return this[CodeRightEye];
            }
            set
            {
                throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
            }
        }

        public virtual Point Mouth
        {
            get
            {
                return this[CodeMouth];
            }
            set
            {
                throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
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
