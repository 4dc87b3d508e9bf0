/*
 * Internal subclass that makes both IcaoImage constructors callable within the library and returns
 * the inherited nativeIcaoImage value from getNativeHandle.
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
    internal class IcaoImageImpl : IcaoImage
    {
        public IcaoImageImpl(long handle, IcaoImage @base) : base(handle, @base)
        {
        }

        public IcaoImageImpl(long handle, long ptrProps) : base(handle, ptrProps)
        {
        }

        public long getNativeHandle()
        {
            return nativeIcaoImage;
        }
    }
}
