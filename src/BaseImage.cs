using System;
using System.Drawing;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 23, 2011 11:51:40 AM </CreatedAt>
    [CLSCompliant(true)]
    public interface BaseImage
    {
        /// <summary>
        /// Get image width.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <returns> image width, 0 if the image is not available. </returns>
        int Width { get; }

        /// <summary>
        /// Get image height.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <returns> image height, 0 if the image is not available. </returns>
        int Height { get; }

        /// <summary>
        /// Get image size.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <returns> image height and width, empty if the image is not available. </returns>
        Size Size { get; }

        /// <summary>
        /// Set left eye coordinates and validation point.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        Point LeftEye { get; set; }

        /// <summary>
        /// Set right eye coordinates and validation point.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        Point RightEye { get; set; }

        /// <summary>
        /// Set mouth coordinates and validation point.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        Point Mouth { get; set; }

        /// <summary>
        /// Get detection probability.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        double DetectionProbability { get; }

        /// <summary>
        /// Get a Bitmap version of the image.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        Bitmap Image { get; }

        /// <summary>
        /// Get a bitmap version of the image with features markered. Eyes and mouth stay with validation points.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="width">
        /// @since 1.00.00
        ///  </param>
        /// <param name="color">
        ///  @since 1.00.00
        /// </param>
        /// <returns> image bitmap. </returns>
        Bitmap ImageWithFeatures(int width, Color color);

        /// <summary>
        /// Get a bitmap version of the image with features markered using red and 1px width. Eyes and mouth stay with validation points.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="width">
        /// @since 1.00.00
        ///  </param>
        /// <returns> image bitmap. </returns>
        Bitmap ImageWithFeatures(int width);

        /// <summary>
        /// Get a bitmap version of the image with features markered as 1px width red. Eyes and mouth stay with validation points.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <returns> image bitmap. </returns>
        Bitmap ImageWithFeatures();

        /// <summary>
        /// Get image buffer in raw BGR format.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        byte[] BufferRGB { get; }

        /// <summary>
        /// Set image brightness. Value between 0 and 2, 0 is complete black,
        /// 1 is unaffected and 2 is brighter.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="level"> value between 0 and 2 </param>
        /// <returns> BaseImage with brightness set. </returns>
        BaseImage SetBrightness(double level);

        /// <summary>
        /// Set image contrast. Value between 0 and 2, 0 is complete black,
        /// 1 is unaffected and 2 is brighter.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="level"> value between 0 and 2 </param>
        /// <returns> BaseImage with contrast set. </returns>
        BaseImage SetContrast(double level);

        /// <summary>
        /// Tries to auto enhance the image.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <returns> BaseImage auto enhanced. </returns>
        BaseImage AutoEnhance();
    }
}
