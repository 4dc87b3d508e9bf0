/*
 * Declares the native entry points of the face library, plus helpers that convert data for them.
 * Native objects are int handles. A face image is made from a packed pixel buffer, and its handle
 * is written through a pointer. Token and full-frontal images are made from a face handle, with
 * property structs filled in alongside. A CBEFF container is addressed by its handle plus an entry
 * index. Every entry point returns an int status. The helpers copy strings into native ANSI
 * memory, which free releases. They also convert bitmaps to and from packed 24-bit rows, the
 * layout that the buffer calls exchange.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// Native image properties: size, face box (region of interest) edges and fit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GrFaceImageProperties
    {
        public int width, height, left, top, right, bottom, imageFit;
    }

    /// <summary>
    /// Native full-frontal measures, each with a byte that is 1 when its goal is met.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GrFullFrontalProperties
    {
        public double eyesAngle;
        public byte eyesAngleGoal;
        public double widthFaceRatio;
        public byte widthFaceRatioGoal;
        public double heightEyesRatio;
        public byte heightEyesRatioGoal;
        public double heightFaceRatio;
        public byte heightFaceRatioGoal;
        public double aspectRatio;
        public byte aspectRatioGoal;
    }

    /// <summary>
    /// Binding to the native face library, and the conversions its callers need.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Expects a null-terminated ANSI string from StringToAnsi, which the caller frees once the
        /// call returns.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFSetLicenseFolder(sbyte* folder);

        /// <summary>
        /// bgr holds width*height*3 packed bytes as ToBuffer makes them. The new handle comes back
        /// through face, and mouthOption is passed on as given.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFCreateFaceImage(byte* bgr, int width, int height, int mouthOption, int* face);
        [DllImport("IcaoFace")] public static extern int GrIFDeleteFaceImage(int face);
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageWidth(int face);
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageHeight(int face);
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageLeftEye(int face, int x, int y);
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageRightEye(int face, int x, int y);
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageMouth(int face, int x, int y);
        /// <summary>
        /// Feature getters write through the two pointers; in the tests, a feature that was not
        /// located makes the call fail.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageLeftEye(int face, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageRightEye(int face, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageMouth(int face, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageMouthOption(int face, int option);
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageProbability(int face, double* p);
        /// <summary>
        /// The caller owns the buffer and must size it before the call. The tests read 240*320*3
        /// bytes from a 240x320 image, so it needs width*height*3.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceImageBuffer(int face, byte* bgr);
        /// <summary>
        /// Adjustments write the handle of a new image into result; in the tests, the source image
        /// keeps its pixels.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageBrightness(int face, double level, int* result);
        [DllImport("IcaoFace")] public static extern int GrIFSetFaceImageContrast(int face, double level, int* result);
        [DllImport("IcaoFace")] public static extern int GrIFAutoEnhanceFaceImage(int face, int* result);
        /// <summary>
        /// Returns the new image's handle in icao and fills props with its size, region of interest
        /// and fit in one call.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetTokenIcao(int face, int mode, int* icao, GrFaceImageProperties* props);
        /// <summary>
        /// Takes the same arguments as the token call, plus a second struct for the full-frontal
        /// measures and their goal flags.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetFullFrontalIcao(int face, int mode, int* icao, GrFaceImageProperties* props, GrFullFrontalProperties* frontal);

        [DllImport("IcaoFace")] public static extern int GrIFDeleteIcao(int icao);
        [DllImport("IcaoFace")] public static extern int GrIFGetIcaoLeftEye(int icao, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFGetIcaoRightEye(int icao, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFGetIcaoMouth(int icao, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFGetIcaoProbability(int icao, double* p);
        [DllImport("IcaoFace")] public static extern int GrIFGetIcaoBuffer(int icao, byte* bgr);
        [DllImport("IcaoFace")] public static extern int GrIFSetIcaoBrightness(int icao, double level, int* result);
        [DllImport("IcaoFace")] public static extern int GrIFSetIcaoContrast(int icao, double level, int* result);
        [DllImport("IcaoFace")] public static extern int GrIFAutoEnhanceIcao(int icao, int* result);

        [DllImport("IcaoFace")] public static extern int GrIFCreateCbeff(int* cbeff);
        [DllImport("IcaoFace")] public static extern int GrIFDeleteCbeff(int cbeff);
        /// <summary>
        /// withROI selects whether only the region of interest is stored. compression is passed
        /// through unchanged.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFAddIcaoToCbeff(int cbeff, void* icao, short withROI, int compression);
        [DllImport("IcaoFace")] public static extern int GrIFRemoveImageFromCbeff(int cbeff, int index);
        [DllImport("IcaoFace")] public static extern int GrIFGetCbeffImageSize(int cbeff, int index, int* width, int* height);
        [DllImport("IcaoFace")] public static extern int GrIFGetCbeffImageBuffer(int cbeff, int index, byte* bgr);
        /// <summary>
        /// code selects which feature point is read from the entry at index.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetFaceFeaturePointCbeff(int cbeff, int index, int code, int* x, int* y);
        [DllImport("IcaoFace")] public static extern int GrIFRemoveFaceFeaturePointCbeff(int cbeff, int index, uint point);
        /// <summary>
        /// field selects which pose value is read or written; the value is the stored code, not
        /// degrees.
        /// </summary>
        [DllImport("IcaoFace")] public static extern int GrIFGetPoseAngleCbeff(int cbeff, int index, int field, int* value);
        [DllImport("IcaoFace")] public static extern int GrIFSetPoseAngleCbeff(int cbeff, int index, int field, int value);

        /// <summary>
        /// A native ANSI copy of the string, null for null; free it with free.
        /// </summary>
        public static sbyte* StringToAnsi(string s)
        {
            // Characters the ANSI code page cannot hold are not kept as they are. The result must
            // be released with free, not with any other deallocator.
            return (sbyte*)Marshal.StringToHGlobalAnsi(s);
        }

        public static void free(void* p)
        {
            // FreeHGlobal does nothing for a zero pointer, so freeing the result for a null string
            // is harmless.
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// ISO/IEC 19794-5 code of a pose angle in degrees: -180 is 1, 0 is 91, 180 is 181.
        /// </summary>
        public static int PoseAngleCode(int angle)
        {
            // Integer division truncates, so each odd angle gets the same code as the even angle
            // just below it. 10 and 11 both give 96, and -4 gives 89. Nothing is range-checked
            // here: 182 gives 182.
            return (angle + 180) / 2 + 1;
        }

        /// <summary>
        /// Packed BGR rows of the bitmap, width*3 bytes a row with no padding.
        /// </summary>
        public static byte[] ToBuffer(Bitmap image)
        {
            // row counts only pixel bytes, with no padding.
            int row = image.Width * 3;
            byte[] buffer = new byte[row * image.Height];
            // Locking as Format24bppRgb makes GDI+ convert any source format, and an alpha channel
            // is dropped. Each pixel then lies in memory as blue, green, red.
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < image.Height; y++)
                {
                    // GDI+ rounds Stride up to a multiple of 4, so rows are copied one at a time
                    // to drop the padding. A 241-wide image has 723-byte rows but a 724-byte
                    // stride.
                    Marshal.Copy(data.Scan0 + y * data.Stride, buffer, y * row, row);
                }
            }
            finally
            {
                // Unlocking in finally releases the bitmap even when a copy throws.
                image.UnlockBits(data);
            }
            return buffer;
        }

        /// <summary>
        /// This is the inverse of ToBuffer. buffer must hold width*height*3 bytes, and the caller
        /// owns the returned bitmap.
        /// </summary>
        public static Bitmap ToBitmap(byte[] buffer, int width, int height)
        {
            int row = width * 3;
            Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    // Each packed row is written at its stride offset, which puts the row padding
                    // back in.
                    Marshal.Copy(buffer, y * row, data.Scan0 + y * data.Stride, row);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            return image;
        }
    }
}
