namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 24, 2011 3:51:53 PM </CreatedAt>
    internal class CbeffImageImpl : CbeffImage
    {
        public CbeffImageImpl(long cbeffHandle, Cbeff cbeff, int imageIndex) : base(cbeffHandle, cbeff, imageIndex)
        {
        }

        /// <summary>
        /// Changes which image in the container later native calls address, without checking the
        /// index.
        /// </summary>
        public void setImageIndex(int imageIndex)
        {
            this.imageIndex = imageIndex;
        }

        /// <summary>
        /// Replaces the container and its native handle, which later native calls use.
        /// </summary>
        public void setCbeff(long cbeffHandle, Cbeff cbeff)
        {
            this.cbeffHandle = cbeffHandle;
            this.cbeff = cbeff;
        }
    }
}
