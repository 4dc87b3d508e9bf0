using System.Drawing;
using Com.Vellebex.IcaoFace;
using Xunit;

// The stand-in keeps its handles in one table and GDI+ under mono is not safe to share: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Draws test photos: a 240x320 sheet with 7x7 spots for the eyes at (90, eyesY) and (150, eyesY)
/// and a 41x5 bar for the mouth centred on (120, 220); and checks the error code a call throws.
/// </summary>
static class Photo
{
    public static Bitmap Face(int eyesY = 130, int paper = 255, int ink = 0)
    {
        var image = new Bitmap(240, 320);
        using (var g = Graphics.FromImage(image))
        using (var brush = new SolidBrush(Color.FromArgb(ink, ink, ink)))
        {
            g.Clear(Color.FromArgb(paper, paper, paper));
            g.FillRectangle(brush, 87, eyesY - 3, 7, 7);
            g.FillRectangle(brush, 147, eyesY - 3, 7, 7);
            g.FillRectangle(brush, 100, 218, 41, 5);
        }
        return image;
    }

    public static void AssertError(int code, System.Action call)
    {
        Assert.Equal(code, Assert.Throws<VellebexIcaoFaceException>(call).getErrorCode());
    }
}
