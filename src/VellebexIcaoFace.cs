namespace Com.Vellebex.IcaoFace
{
    using System;

    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 31, 2011 2:59:37 PM </CreatedAt>
    [CLSCompliant(true)]
    public class VellebexIcaoFace
    {

        /// <summary>
        /// Sets the license folder.
        /// 
        /// @since 1.00.00
        /// 
        /// </summary>
        /// <param name="folder">
        ///  
        /// @throws VellebexIcaoFaceException
        ///          </param>
        public static unsafe void setLicenseFolder(string folder)
        {
            // Converts the managed string to a native buffer that must be freed with NativeMethods.free.
            sbyte* p = NativeMethods.StringToAnsi(folder);
            try
            {
                VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetLicenseFolder(p));
            }
            finally
            {
                // In a finally so the buffer is freed whether checkError throws or not, including
                // on ErrorCodeFailedToReadLicense.
                NativeMethods.free(p);
            }
        }
    }
}
