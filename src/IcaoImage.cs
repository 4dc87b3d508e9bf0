namespace Com.Vellebex.IcaoFace {
[System.CLSCompliant(true)]
public partial class IcaoImage : BaseImage, System.IDisposable {
	#region Public Atributes
		/// <summary>
		/// Type of Icao Fit
		/// </summary>	
		public enum IcaoFitType {
			/// <summary>
			///Basic
			/// </summary>	
			Basic = 0,

			/// <summary>
			///Full Frontal
			/// </summary>	
			FullFrontal = 1,

			/// <summary>
			///Filled Full Frontal
			/// </summary>	
			FilledFullFrontal = 2,

			/// <summary>
			///Token
			/// </summary>	
			Token = 3
		}
		/// <summary>
		/// Size of the Token
		/// </summary>	
		public enum IcaoTokenMode {
			/// <summary>
			///Auto
			/// </summary>	
			Mode_Auto = -1,

			/// <summary>
			///720 pixels
			/// </summary>	
			Mode_720 = 720,

			/// <summary>
			///480 pixels
			/// </summary>	
			Mode_480 = 480,

			/// <summary>
			///240 pixels
			/// </summary>	
			Mode_240 = 240
		}
		/// <summary>
		/// Specify how the image should be processed to get a full frontal image.
		/// </summary>	
		public enum IcaoFullFrontalMode	{
			/// <summary>
			/// Maintains the proportionality between image height and width.
			/// </summary>
			AspectRatio = 0,
			/// <summary>
			/// Fills the Full Frontal image boundaries.
			/// </summary>
			FilledFullFrontal = 2,
			/// <summary>
			/// It is what we call here as standard Full Frontal.
			/// </summary>
			FullFrontal = 1
		}
	#endregion Public Atributes

	#region PROTECTED ATTRIBUTES
		protected long nativeIcaoImage;

		protected int width;

		protected int height;

		protected System.Drawing.Rectangle ROI;

		protected IcaoFitType fittype;
	#endregion PROTECTED ATTRIBUTES

	#region push
		/// <summary>
		/// ptrProps is the address of a GrFaceImageProperties. Its size, bounds and fit are copied
		/// into fields here, so the getters below never call native code.
		/// </summary>
		protected unsafe IcaoImage(long handle, long ptrProps) {
			GrFaceImageProperties * p = (GrFaceImageProperties *)ptrProps;

			this.nativeIcaoImage = handle;
			this.width = p->width;
			this.height = p->height;
			// The native edges become origin and size; left 10, top 20, right 110, bottom 170
			// gives a 100x150 rectangle at (10,20).
			this.ROI = new System.Drawing.Rectangle(p->left, p->top, p->right - p->left, p->bottom - p->top);
			// A fit value outside 0 to 3 leaves fittype at its default, Basic.
			switch (p->imageFit) {
				case 0: this.fittype = IcaoFitType.Basic; break;
				case 1: this.fittype = IcaoFitType.FullFrontal; break;
				case 2: this.fittype = IcaoFitType.FilledFullFrontal; break;
				case 3: this.fittype = IcaoFitType.Token; break;
			}
		}

		/// <summary>
		/// Reuses the cached size, region and fit of refIcao for the new handle instead of reading
		/// them again.
		/// </summary>
		protected IcaoImage(long handle, IcaoImage refIcao) {
			this.nativeIcaoImage = handle;
			this.width = refIcao.width;
			this.height = refIcao.height;
			this.ROI = refIcao.ROI;
			this.fittype = refIcao.fittype;
		}
	#endregion

	#region get, dispose
		public virtual int Width {
			get {
				return this.width;
			}
		}

		public virtual int Height {
			get {
				return this.height;
			}
		}

		public virtual System.Drawing.Size Size {
			get {
				return new System.Drawing.Size(Width, Height);
			}
		}

		/// <summary>
		/// Feature positions cannot be set on this type; each of these setters always throws
		/// ErrorCodeUnsupported.
		/// </summary>
		public virtual unsafe System.Drawing.Point LeftEye {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetIcaoLeftEye (
					(int)this.nativeIcaoImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
			}
		}

		public virtual unsafe System.Drawing.Point RightEye {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetIcaoRightEye (
					(int)this.nativeIcaoImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
			}
		}

		public virtual unsafe System.Drawing.Point Mouth {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetIcaoMouth (
					(int)this.nativeIcaoImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				throw new VellebexIcaoFaceException(VellebexIcaoFaceException.ErrorCodeUnsupported);
			}
		}


		public virtual unsafe double DetectionProbability {
			get {
				double p;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetIcaoProbability (
					(int)this.nativeIcaoImage, &p
				));
				return p;
			}
		}

		public virtual unsafe byte[] BufferRGB {
			get {
				byte[] buffer = new byte[Width * Height * 3];
				fixed (byte* p = buffer) {
					VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetIcaoBuffer (
						(int)this.nativeIcaoImage, p
					));
				}
				return buffer;
			}
		}

		public virtual System.Drawing.Bitmap Image {
			get {
				return NativeMethods.ToBitmap(this.BufferRGB, Width, Height);
			}
		}

		public System.Drawing.Rectangle RegionOfInterest {
			get {
				return this.ROI;
			}
		}

		public IcaoFitType FitType {
			get {
				return this.fittype;
			}
		}

		/// <summary>
		/// Same crosses as on a face image, with arms of width*4 pixels, plus an outline of the
		/// cached region of interest. Each feature that throws VellebexIcaoFaceException is
		/// skipped, and the bitmap from Image is drawn on and returned.
		/// </summary>
		public virtual System.Drawing.Bitmap ImageWithFeatures(int width, System.Drawing.Color color) {
			System.Drawing.Bitmap im = this.Image;
			System.Drawing.Graphics gim = System.Drawing.Graphics.FromImage(im);
			System.Drawing.Pen pen = new System.Drawing.Pen(color, width);
			int size = width * 4;		

			try {
				gim.DrawLine(pen, this.LeftEye.X - size, this.LeftEye.Y, this.LeftEye.X + size, this.LeftEye.Y);
				gim.DrawLine(pen, this.LeftEye.X, this.LeftEye.Y - size, this.LeftEye.X, this.LeftEye.Y + size);
			} catch (VellebexIcaoFaceException) {}
	    
			try {
				gim.DrawLine(pen, this.RightEye.X - size, this.RightEye.Y, this.RightEye.X + size, this.RightEye.Y);
				gim.DrawLine(pen, this.RightEye.X, this.RightEye.Y - size, this.RightEye.X, this.RightEye.Y + size);
			} catch(VellebexIcaoFaceException) {}
	    
			try {
				gim.DrawLine(pen, this.Mouth.X - size, this.Mouth.Y, this.Mouth.X + size, this.Mouth.Y);
				gim.DrawLine(pen, this.Mouth.X, this.Mouth.Y - size, this.Mouth.X, this.Mouth.Y + size);
			} catch(VellebexIcaoFaceException) {}

			try {
				gim.DrawRectangle(pen, this.RegionOfInterest);
			} catch (VellebexIcaoFaceException) {}

			gim.Dispose();
			pen.Dispose();
			return im;
		}

		public virtual System.Drawing.Bitmap ImageWithFeatures(int width) {
			return this.ImageWithFeatures(width, System.Drawing.Color.Red);
		}

		public virtual System.Drawing.Bitmap ImageWithFeatures() {
			return this.ImageWithFeatures(1);
		}

		public virtual BaseImage SetBrightness(double level) {
			return SetBrightIcaoImage(level);
		}

		public virtual BaseImage SetContrast(double level) {
			return SetContrastIcaoImage(level);
		}

		public virtual BaseImage AutoEnhance() {
			return AutoEnhanceIcaoImage();
		}

		/// <summary>
		/// Each adjustment returns a new image on the native result; a full-frontal image gives a
		/// full-frontal copy with its geometry.
		/// </summary>
		public unsafe IcaoImage SetBrightIcaoImage(double level) {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetIcaoBrightness (
				(int)this.nativeIcaoImage, level, &result
			));
			return this is FullFrontalIcaoImage ? new FullFrontalIcaoImageImpl(result, (FullFrontalIcaoImage)this) : (IcaoImage)new IcaoImageImpl(result, this);
		}

		public unsafe IcaoImage SetContrastIcaoImage(double level) {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetIcaoContrast (
				(int)this.nativeIcaoImage, level, &result
			));
			return this is FullFrontalIcaoImage ? new FullFrontalIcaoImageImpl(result, (FullFrontalIcaoImage)this) : (IcaoImage)new IcaoImageImpl(result, this);
		}

		public unsafe IcaoImage AutoEnhanceIcaoImage() {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFAutoEnhanceIcao (
				(int)this.nativeIcaoImage, &result
			));
			return this is FullFrontalIcaoImage ? new FullFrontalIcaoImageImpl(result, (FullFrontalIcaoImage)this) : (IcaoImage)new IcaoImageImpl(result, this);
		}

		/// <summary>
		/// Only the disposing path frees the native image; a false argument does nothing.
		/// </summary>
		protected virtual void Dispose (bool disposing) {
			if  (disposing && this.nativeIcaoImage != 0) {
				this.DeleteNativeIcao();
				this.nativeIcaoImage = 0;
			}
		}
	
			private unsafe void DeleteNativeIcao() {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFDeleteIcao (
					(int)this.nativeIcaoImage
				));
			}

		public void Dispose () {
				this.Dispose(true);
				System.GC.SuppressFinalize(this);
			}

	#endregion get, dispose
}
}
