/*
 * Runs the library end to end on one photo from the command line. Main reads the two required
 * arguments and any flag pairs, sets the license folder, checks the photo and makes the output
 * folder, then hands over to Run. It exits with 0 on success and with 1 on a usage error, a
 * missing photo or a library error. Run opens the photo as a face image and can override its eyes.
 * It derives a token image and a full-frontal image, writes four PNGs, then fills a CBEFF
 * container with both derived images, sets pose angles on the first entry and removes it again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Com.Vellebex.IcaoFace;

/// <summary>
/// IcaoFaceExample &lt;photo&gt; &lt;output folder&gt; [--eyes LX,LY,RX,RY] [--license &lt;folder&gt;]:
/// opens a face photo, makes its ICAO token and full-frontal images and keeps them in a CBEFF container.
/// </summary>
static class IcaoFaceExample
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: IcaoFaceExample <photo> <output folder> [--eyes LX,LY,RX,RY] [--license <folder>]");
            return 1;
        }
        string photo = args[0], output = args[1], eyes = null, license = null;
        // Options are read as name/value pairs from index 2. A trailing name with no value is
        // dropped because the loop needs i + 1 inside the array. An unknown name is skipped along
        // with the word after it, and a repeated option keeps its last value.
        for (int i = 2; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--eyes") eyes = args[i + 1];
            else if (args[i] == "--license") license = args[i + 1];
        }
        try
        {
            // The license folder is set inside the try, so a refused or unreadable license also
            // ends in the catch below with exit code 1.
            if (license != null)
            {
                VellebexIcaoFace.setLicenseFolder(license);
            }
            // The photo is checked before the output folder is made, so a missing photo leaves
            // nothing behind on disk.
            if (!File.Exists(photo))
            {
                Console.WriteLine("photo not found: " + photo);
                return 1;
            }
            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(output);
            Run(photo, output, eyes);
            return 0;
        }
        catch (VellebexIcaoFaceException e)
        {
            // Only the library's exception becomes exit code 1 here; any other exception leaves
            // Main.
            Console.WriteLine("error: the library returned error code " + e.getErrorCode());
            return 1;
        }
    }

    static void Run(string photo, string output, string eyes)
    {
        // The second argument true turns on mouth location: in the tests, Mouth throws on an image
        // opened with false.
        using (var face = new FaceImage(new Bitmap(photo), true))
        {
            if (eyes != null)
            {
                // --eyes takes four comma-separated integers in the order left x, left y, right x,
                // right y, for example "90,130,150,130". They are set before anything is derived
                // from face.
                int[] e = Array.ConvertAll(eyes.Split(','), int.Parse);
                face.LeftEye = new Point(e[0], e[1]);
                face.RightEye = new Point(e[2], e[3]);
            }
            // Each feature is passed as a lambda so that Feature reads it inside its own try; a
            // failed read prints "not located" and the other values still print.
            Console.WriteLine("face: size " + face.Size + ", left eye " + Feature(() => face.LeftEye) + ", right eye "
                + Feature(() => face.RightEye) + ", mouth " + Feature(() => face.Mouth) + ", detection probability " + face.DetectionProbability);

            // The three using blocks are disposed in reverse order: the container first, then the
            // full-frontal image, then the token, all before face. With the tests' photo, Mode_480
            // gives a 480x640 token.
            using (var token = face.GetTokenIcaoImage(IcaoImage.IcaoTokenMode.Mode_480))
            using (var frontal = face.GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode.FullFrontal))
            using (var cbeff = new Cbeff())
            {
                Print("token", token);
                Print("full frontal", frontal);
                // Each full-frontal measure is printed next to the flag that says whether its goal
                // was met.
                Console.WriteLine("full frontal geometry: eyes angle " + frontal.EyesAngle + " (goal " + frontal.EyesAngleGoalAchieved
                    + "), width/face " + frontal.WidthFaceRatio + " (goal " + frontal.WidthFaceRatioGoalAchieved
                    + "), height/eyes " + frontal.HeightEyesRatio + " (goal " + frontal.HeightEyesRatioGoalAchieved
                    + "), height/face " + frontal.HeightFaceRatio + " (goal " + frontal.HeightFaceRatioGoalAchieved
                    + "), aspect " + frontal.AspectRatio + " (goal " + frontal.AspectRatioGoalAchieved + ")");

                // ImageWithFeatures draws crosses on a copy of each image; on the ICAO images the
                // region of interest is marked too.
                face.ImageWithFeatures().Save(Path.Combine(output, "face.png"), ImageFormat.Png);
                token.ImageWithFeatures().Save(Path.Combine(output, "token.png"), ImageFormat.Png);
                frontal.ImageWithFeatures().Save(Path.Combine(output, "fullfrontal.png"), ImageFormat.Png);
                // SetBrightness leaves token unchanged and returns a new image, which is cast back
                // to IcaoImage. The tests show each byte scaled by the level, so 100 becomes 130
                // here. bright is disposed as soon as it is saved.
                using (var bright = (IcaoImage)token.SetBrightness(1.3))
                {
                    bright.Image.Save(Path.Combine(output, "token-bright.png"), ImageFormat.Png);
                }
                Console.WriteLine("wrote face.png, token.png, fullfrontal.png and token-bright.png to " + output);

                // Passing true stores only the token's region of interest; for a 240-wide token
                // that is 120x192. The last argument goes to the native call as its compression
                // value.
                CbeffImage first = cbeff.AddImage(token, true, 1);
                // false stores the full-frontal image whole, so it becomes entry 1 at its full
                // size.
                cbeff.AddImage(frontal, false, 1);
                // Degrees are stored as codes (angle + 180) / 2 + 1: yaw 10 gives 96, pitch -4
                // gives 89 and roll 0 gives 91.
                first.PoseAngleYaw = 10;
                first.PoseAnglePitch = -4;
                first.PoseAngleRoll = 0;
                for (int i = 0; i < 2; i++)
                {
                    // The indexer hands back the same CbeffImage objects that AddImage returned.
                    CbeffImage image = cbeff[i];
                    Console.WriteLine("cbeff image " + image.Index + ": size " + image.Size + ", left eye " + Feature(() => image.LeftEye)
                        + ", right eye " + Feature(() => image.RightEye) + ", mouth " + Feature(() => image.Mouth));
                }
                // Removing entry 0 moves the full-frontal entry down to index 0. The token's entry
                // in first gets index -1, and reading it afterwards fails.
                cbeff.RemoveImage(0);
                Console.WriteLine("removed cbeff image 0; the one left has index " + cbeff[0].Index);
            }
        }
    }

    static void Print(string name, IcaoImage image)
    {
        // The mouth is not printed here, only the size, fit, region of interest and both eyes.
        Console.WriteLine(name + ": size " + image.Size + ", fit " + image.FitType + ", region of interest " + image.RegionOfInterest
            + ", left eye " + Feature(() => image.LeftEye) + ", right eye " + Feature(() => image.RightEye));
    }

    static string Feature(Func<Point> feature)
    {
        // Only the library's exception is caught; it stands for a feature the image does not have,
        // not for a failed run.
        try
        {
            Point p = feature();
            return "(" + p.X + ", " + p.Y + ")";
        }
        catch (VellebexIcaoFaceException)
        {
            return "not located";
        }
    }
}
