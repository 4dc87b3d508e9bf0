/*
 * Turns native status codes into exceptions. checkError is applied to each native return value: it
 * returns when the value equals ErrorCodeOK, and otherwise throws with the code kept for
 * getErrorCode and shown in the message.
 */
using System;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 20, 2011 4:34:29 PM </CreatedAt>
    [CLSCompliant(true)]
    public partial class VellebexIcaoFaceException : ApplicationException
    {
        private int errCode;
        public static int ErrorCodeOK = 0;
        public static int ErrorCodeUndefined = -1;
        public static int ErrorCodeInvalidValue = -2;
        public static int ErrorCodeFail = -3;
        public static int ErrorCodeNullArgument = -4;
        public static int ErrorCodeUnsupported = -5;
        public static int ErrorCodeNoValidLicense = - 100;
        public static int ErrorCodeFailedToReadLicense = -101;

        // Not const or literal to avoid inlining on .NET

        public VellebexIcaoFaceException(int errCode) : base("Vellebex IcaoFace error code " + errCode)
        {
            this.errCode = errCode;
        }

        public int getErrorCode()
        {
            return errCode;
        }

        public static void checkError(int errCode)
        {
            // Example: checkError(-5) throws with message "Vellebex IcaoFace error code -5" and
            // getErrorCode() returning -5, while checkError(0) returns. Codes not listed above,
            // such as -7, are thrown unchanged.
            if (errCode != VellebexIcaoFaceException.ErrorCodeOK)
            {
                throw new VellebexIcaoFaceException(errCode);
            }
        }
    }
}
