/*
 * Checks that the license call reports an existing folder without a valid license and a missing
 * folder with different error codes.
 */
using System.IO;
using Com.Vellebex.IcaoFace;
using Xunit;

public class LicenseTests
{
    [Fact]
    public void AFolderWithoutAValidLicenseIsRefused()
    {
        // A random name under the temp folder makes a folder that exists and is empty.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        try
        {
            var e = Assert.Throws<VellebexIcaoFaceException>(() => VellebexIcaoFace.setLicenseFolder(folder));
            Assert.Equal(VellebexIcaoFaceException.ErrorCodeNoValidLicense, e.getErrorCode());
        }
        finally
        {
            // The folder is removed even when the assertion fails.
            Directory.Delete(folder);
        }
    }

    [Fact]
    public void AMissingFolderCannotBeRead()
    {
        // The folder is never created, so the path does not exist.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var e = Assert.Throws<VellebexIcaoFaceException>(() => VellebexIcaoFace.setLicenseFolder(folder));
        Assert.Equal(VellebexIcaoFaceException.ErrorCodeFailedToReadLicense, e.getErrorCode());
    }
}
