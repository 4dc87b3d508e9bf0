/*
 * Holds the full-frontal geometry results for an ICAO image: five measured values (eyes angle,
 * width-face, height-eyes and height-face ratios, aspect ratio), each paired with a flag telling
 * whether its goal was met. One constructor reads them from a native GrFullFrontalProperties
 * struct after the base class is built from the handle and common properties. The other copies
 * them from an existing instance under a new handle. The getters only return the stored fields and
 * never call native code again, so the values are fixed once the object is constructed.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.Vellebex.IcaoFace
{
    /// <summary>
    /// 
    /// @since 1.00.00
    /// 
    /// </summary>
    /// <CreatedAt> May 23, 2011 1:29:09 PM </CreatedAt>
    [CLSCompliant(true)]
    public class FullFrontalIcaoImage : IcaoImage
    {
        private double eyesAngle;

        /// <summary>
        /// Each goal flag is true only when the native goal field was exactly 1, so a native 0 or 2
        /// both give false.
        /// </summary>
        private bool eyesAngleGoal;

        private double widthFaceRatio;

        private bool widthFaceRatioGoal;

        private double heightEyesRatio;

        private bool heightEyesRatioGoal;

        private double heightFaceRatio;

        private bool heightFaceRatioGoal;

        private double aspectRatio;

        private bool aspectRatioGoal;

        /// <summary>
        /// ptrFullfrontalProps is an address passed as a long and cast to GrFullFrontalProperties*.
        /// The caller must keep that struct valid until the constructor returns; all ten fields are
        /// copied out here and the pointer is not kept.
        /// </summary>
        protected unsafe FullFrontalIcaoImage(long handle, long ptrProps, long ptrFullfrontalProps) : base(handle, ptrProps)
        {
            bool ok = false;
            // ok becomes true only after the last field is read. Any throw in between leaves it
            // false, so the finally disposes the half-built object before the exception leaves the
            // constructor.
            try
            {
                GrFullFrontalProperties *p = (GrFullFrontalProperties *)ptrFullfrontalProps;
                eyesAngle = p->eyesAngle;
                eyesAngleGoal = p->eyesAngleGoal == 1;
                widthFaceRatio = p->widthFaceRatio;
                widthFaceRatioGoal = p->widthFaceRatioGoal == 1;
                heightEyesRatio = p->heightEyesRatio;
                heightEyesRatioGoal = p->heightEyesRatioGoal == 1;
                heightFaceRatio = p->heightFaceRatio;
                heightFaceRatioGoal = p->heightFaceRatioGoal == 1;
                aspectRatio = p->aspectRatio;
                aspectRatioGoal = p->aspectRatioGoal == 1;
                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Copies the ten stored values from refIcao rather than re-reading native data, so the new
        /// image reports the same measurements and goal flags under a different handle. A throw
        /// during the copy takes the same Dispose(true) path as the other constructor.
        /// </summary>
        protected FullFrontalIcaoImage(long handle, FullFrontalIcaoImage refIcao) : base(handle, refIcao)
        {
            bool ok = false;
            try
            {
                this.eyesAngle = refIcao.eyesAngle;
                this.eyesAngleGoal = refIcao.eyesAngleGoal;
                this.widthFaceRatio = refIcao.widthFaceRatio;
                this.widthFaceRatioGoal = refIcao.widthFaceRatioGoal;
                this.heightEyesRatio = refIcao.heightEyesRatio;
                this.heightEyesRatioGoal = refIcao.heightEyesRatioGoal;
                this.heightFaceRatio = refIcao.heightFaceRatio;
                this.heightFaceRatioGoal = refIcao.heightFaceRatioGoal;
                this.aspectRatio = refIcao.aspectRatio;
                this.aspectRatioGoal = refIcao.aspectRatioGoal;
                ok = true;
            }
            finally
            {
                if (!ok)
                {
                    Dispose(true);
                }
            }
        }

        public double EyesAngle
        {
            get
            {
                return eyesAngle;
            }
        }

        public bool EyesAngleGoalAchieved
        {
            // U1 marks the bool as one byte when this getter is marshaled to native or COM
            // callers; managed callers see a plain bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return eyesAngleGoal;
            }
        }

        public double WidthFaceRatio
        {
            get
            {
                return widthFaceRatio;
            }
        }

        public bool WidthFaceRatioGoalAchieved
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return widthFaceRatioGoal;
            }
        }

        public double HeightEyesRatio
        {
            get
            {
                return heightEyesRatio;
            }
        }

        public bool HeightEyesRatioGoalAchieved
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return heightEyesRatioGoal;
            }
        }

        public double HeightFaceRatio
        {
            get
            {
                return heightFaceRatio;
            }
        }

        public bool HeightFaceRatioGoalAchieved
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return heightFaceRatioGoal;
            }
        }

        public double AspectRatio
        {
            get
            {
                return aspectRatio;
            }
        }

        public bool AspectRatioGoalAchieved
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return aspectRatioGoal;
            }
        }
    }
}
