/*
 * Internal subclass that makes both FullFrontalIcaoImage constructors callable inside the library
 * and exposes the inherited nativeIcaoImage value through getNativeHandle.
 */
using System;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 23, 2011 3:04:41 PM </CreatedAt>
    [CLSCompliant(true)]
    internal class FullFrontalIcaoImageImpl : FullFrontalIcaoImage
    {
        /// <summary>
        /// The new object takes the given handle but copies its measurements from the existing
        /// image.
        /// </summary>
        public FullFrontalIcaoImageImpl(long handle, FullFrontalIcaoImage @base) : base(handle, @base)
        {
        }

        public FullFrontalIcaoImageImpl(long handle, long ptrProps, long ptrFrontal) : base(handle, ptrProps, ptrFrontal)
        {
        }

        public long getNativeHandle()
        {
            return nativeIcaoImage;
        }
    }
}
