/*
 * Wraps a native face image handle. The public constructor turns a bitmap into a byte buffer, and
 * the native call then creates the face image and finds its features. Feature points, probability,
 * size and pixels are read or written through that handle on each access, and every native status
 * goes through checkError. Brightness, contrast, enhancement and the ICAO conversions each return
 * a new wrapper on a new native handle. Dispose(true) deletes the native image and zeroes the
 * handle.
 */
namespace Com.Vellebex.IcaoFace {
[System.CLSCompliant(true)]
public partial class FaceImage : BaseImage, System.IDisposable {
	#region Public Atributes	
	#endregion Public Atributes

	#region PROTECTED ATTRIBUTES
		/// <summary>
		/// Handle from native code, stored as a long but cast to int on every native call; it is
		/// zero after Dispose(true).
		/// </summary>
		protected long nativeFaceImage;

		/// <summary>
		/// Mirrors the native mouth option and is passed on to every image that an adjustment
		/// produces.
		/// </summary>
		protected bool _mouthDetectionEnabled;
	#endregion PROTECTED ATTRIBUTES

	#region push
		/// <summary>
		/// Wraps an existing handle without any native call. The adjustments use it for their
		/// result handles, and the public constructor passes 0 here and replaces it once creation
		/// succeeds.
		/// </summary>
		protected FaceImage(long handle, bool mouthDetection) {
			this.nativeFaceImage = handle;
			this._mouthDetectionEnabled = mouthDetection;
		}

		/// <summary>
		/// Opens the bitmap as a native face image, which locates its eyes and, with
		/// mouthDetection, its mouth.
		/// </summary>
		public unsafe FaceImage(System.Drawing.Bitmap image, bool mouthDetection) : this(0, mouthDetection) {
			// The fixed block below pins this array, so its address stays valid while native code
			// reads it.
			byte[] buffer = NativeMethods.ToBuffer(image);
			int face;
			fixed (byte* p = buffer) {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFCreateFaceImage (
					p, image.Width, image.Height, mouthDetection ? 1 : 0, &face
				));
			}
			// The handle is stored only after checkError passes; if creation fails, the
			// constructor throws and no handle is kept.
			this.nativeFaceImage = face;
		}
	#endregion

	#region get, dispose
		private unsafe void DeleteNativeFaceImage() {
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFDeleteFaceImage (
				(int)this.nativeFaceImage
			));
		}

		public virtual int Width {
			get {
				// Width and Height are not cached; each read calls native code, so Size makes two
				// calls.
				return NativeMethods.GrIFGetFaceImageWidth((int)this.nativeFaceImage);
			}
		}

		public virtual int Height {
			get {
				return NativeMethods.GrIFGetFaceImageHeight((int)this.nativeFaceImage);
			}
		}

		public virtual System.Drawing.Size Size {
			get {
				return new System.Drawing.Size(Width, Height);
			}
		}

		public virtual unsafe System.Drawing.Point LeftEye {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceImageLeftEye (
					(int)this.nativeFaceImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				// The point is written into the native image, and later reads of LeftEye come back
				// from native code.
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageLeftEye (
					(int)this.nativeFaceImage, value.X, value.Y
				));
			}
		}

		public virtual unsafe System.Drawing.Point RightEye {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceImageRightEye (
					(int)this.nativeFaceImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageRightEye (
					(int)this.nativeFaceImage, value.X, value.Y
				));
			}
		}

		public virtual unsafe System.Drawing.Point Mouth {
			get {
				int x, y;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceImageMouth (
					(int)this.nativeFaceImage, &x, &y
				));
				return new System.Drawing.Point(x, y);
			}
			set {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageMouth(
					(int)this.nativeFaceImage, value.X, value.Y
				));
			}
		}

		public virtual unsafe double DetectionProbability {
			get {
				double p;
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceImageProbability (
					(int)this.nativeFaceImage, &p
				));
				return p;
			}
		}

		/// <summary>
		/// Packed BGR rows, Width*Height*3 bytes.
		/// </summary>
		public virtual unsafe byte[] BufferRGB {
			get {
				// The buffer size comes from the current native size: a 640 by 480 image gives
				// 921600 bytes, which the native call fills while the array is pinned.
				byte[] buffer = new byte[Width * Height * 3];
				fixed (byte* p = buffer) {
					VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFaceImageBuffer (
						(int)this.nativeFaceImage, p
					));
				}
				return buffer;
			}
		}

		public virtual System.Drawing.Bitmap Image {
			get {
				// Each read builds a new bitmap from a fresh buffer, so every caller gets its own
				// copy.
				return NativeMethods.ToBitmap(this.BufferRGB, Width, Height);
			}
		}

		/// <summary>
		/// Each adjustment returns a new face image on the native result, with this one's mouth
		/// option; this image is left as it is.
		/// </summary>
		public virtual unsafe BaseImage SetBrightness(double level) {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageBrightness (
				(int)this.nativeFaceImage, level, &result
			));
			// The result is a separate native image wrapped in its own FaceImage, which the caller
			// disposes apart from this one.
			return new FaceImage(result, this._mouthDetectionEnabled);
		}

		public virtual unsafe BaseImage SetContrast(double level) {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageContrast (
				(int)this.nativeFaceImage, level, &result
			));
			return new FaceImage(result, this._mouthDetectionEnabled);
		}

		public virtual unsafe BaseImage AutoEnhance() {
			int result;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFAutoEnhanceFaceImage (
				(int)this.nativeFaceImage, &result
			));
			return new FaceImage(result, this._mouthDetectionEnabled);
		}

		/// <summary>
		/// The properties are read by the new image's constructor while they are still on the stack.
		/// </summary>
		public unsafe IcaoImage GetTokenIcaoImage(IcaoImage.IcaoTokenMode mode) {
			int handle;
			GrFaceImageProperties props;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetTokenIcao (
				(int)this.nativeFaceImage, (int)mode, &handle, &props
			));
			return new IcaoImageImpl(handle, (long)&props);
		}

		public unsafe FullFrontalIcaoImage GetFullFrontalIcaoImage(IcaoImage.IcaoFullFrontalMode mode) {
			int handle;
			GrFaceImageProperties props;
			GrFullFrontalProperties frontal;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFGetFullFrontalIcao (
				(int)this.nativeFaceImage, (int)mode, &handle, &props, &frontal
			));
			// Both property structs live on this stack frame; their addresses are passed as longs
			// and are read only during this constructor call.
			return new FullFrontalIcaoImageImpl(handle, (long)&props, (long)&frontal);
		}

		public  bool MouthDetectionEnabled {
			get {
				return this._mouthDetectionEnabled;
			}
			set {
				if (value) {
					// The native option is set before the field, so a failed call throws and
					// leaves MouthDetectionEnabled unchanged.
					VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageMouthOption(
						(int)this.nativeFaceImage,
						1
					));
				} else {
					VellebexIcaoFaceException.checkError(NativeMethods.GrIFSetFaceImageMouthOption(
						(int)this.nativeFaceImage,
						0
					));
				}
			this._mouthDetectionEnabled = value;
			}
		}

		/// <summary>
		/// Draws on the bitmap returned by Image and returns that same bitmap. Each feature is a
		/// cross whose arms reach width*4 pixels from the point; width 2 gives 8-pixel arms, 16
		/// across. Each feature has its own try, so one that throws VellebexIcaoFaceException is
		/// skipped and the rest are still drawn.
		/// </summary>
		public virtual System.Drawing.Bitmap ImageWithFeatures(int width, System.Drawing.Color color) {
			// Each LeftEye, RightEye or Mouth access below is a separate native call, made several
			// times for each cross.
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

			// Only the graphics and pen are disposed here; the bitmap is returned to the caller,
			// who owns it.
			gim.Dispose();
			pen.Dispose();
			return im;
		}

		public virtual System.Drawing.Bitmap ImageWithFeatures(int width) {
			// With no colour given, red is used.
			return this.ImageWithFeatures(width, System.Drawing.Color.Red);
		}

		public virtual System.Drawing.Bitmap ImageWithFeatures() {
			// The defaults give a 1-pixel red pen with arms 4 pixels long.
			return this.ImageWithFeatures(1);
		}

		/// <summary>
		/// Only the disposing path deletes the native face image, once: the handle is then zero.
		/// </summary>
		protected virtual void Dispose (bool disposing) {
			if  (disposing && this.nativeFaceImage != 0) {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFDeleteFaceImage (
					(int)this.nativeFaceImage
				));
				this.nativeFaceImage = 0;
			}
		}

		
			public void Dispose () {
				this.Dispose(true);
				System.GC.SuppressFinalize(this);
			}
	#endregion get, dispose
}
}
