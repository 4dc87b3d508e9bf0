/*
 * Wraps a native CBEFF container, created in the constructor, and keeps a managed list with one
 * CbeffImage wrapper for each image added, in native index order. AddImage passes the native
 * handle of the given ICAO image into the container, then appends a wrapper that holds the
 * container handle, this object and the new position. RemoveImage removes the image natively
 * first, detaches the removed wrapper and renumbers the rest so that each wrapper's stored index
 * matches its list position. Dispose(true) deletes the native container once.
 */
using System.Collections.Generic;

namespace Com.Vellebex.IcaoFace {
[System.CLSCompliant(true)]
public class Cbeff : System.IDisposable {
	#region Public Atributes	
	#endregion Public Atributes

	#region PROTECTED ATTRIBUTES
		protected long cbeffHandle;

		/// <summary>
		/// Position i holds the wrapper whose stored index is i; AddImage and RemoveImage keep this
		/// in step with the native image order.
		/// </summary>
		protected List<CbeffImage> images;
	#endregion PROTECTED ATTRIBUTES

	#region push
		public unsafe Cbeff() {
			int handle;
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFCreateCbeff(&handle));
			this.cbeffHandle = handle;
			this.images = new List<CbeffImage>();
		}
	#endregion

	#region get, dispose
		private unsafe void DeleteNativeCbeff() {
			VellebexIcaoFaceException.checkError(NativeMethods.GrIFDeleteCbeff(
				(int)this.cbeffHandle
			));
		}

		[System.Runtime.CompilerServices.IndexerName("Image")]
		public CbeffImage this[int index] {
			get {
				return this.images[index];
			}
		}

		public CbeffImage get_Item(int index) {
			return this.images[index];
		}

	public void RemoveImage(int index) {
		// Removal runs natively first, so if checkError throws, the managed list and the stored
		// indexes stay unchanged.
		VellebexIcaoFaceException.checkError(NativeMethods.GrIFRemoveImageFromCbeff (
			(int)this.cbeffHandle,
		 	index
		));

		CbeffImageImpl impl = (CbeffImageImpl) this.images[index];
		impl.setImageIndex(-1);
		impl.setCbeff(0L, null);
		this.images.RemoveAt(index);

		// Removing index 1 of three images moves the former index 2 to position 1, and this loop
		// sets its stored index to 1.
		for (int i = 0; i < images.Count; ++i) {
			((CbeffImageImpl) this.images[i]).setImageIndex(i);
		}
	}

	public unsafe CbeffImage AddImage(IcaoImage image, bool withROI, int compression) {

		void* imageHandle = null;
		if (image is IcaoImageImpl) {
			imageHandle = (void*) ((IcaoImageImpl)image).getNativeHandle();
		} else if (image is FullFrontalIcaoImageImpl) {
			imageHandle = (void*) ((FullFrontalIcaoImageImpl)image).getNativeHandle();
		}
		
		VellebexIcaoFaceException.checkError(NativeMethods.GrIFAddIcaoToCbeff (
			(int)this.cbeffHandle, 
		    imageHandle,
		    withROI ? (short)1 : (short)0,
		    compression
		));
		
		// The new index is the count before Add: with two images already present, the new wrapper
		// gets index 2.
		CbeffImage cbeffImage = new CbeffImageImpl(this.cbeffHandle, this, this.images.Count);
		this.images.Add(cbeffImage);
		
		return cbeffImage;
	}

	public CbeffImage AddImage(IcaoImage image) {
		// Defaults to including the region of interest and compression 1.
		return this.AddImage(image, true, 1);
	}



		protected virtual void Dispose (bool disposing) {
			if  (disposing && this.cbeffHandle != 0) {
				VellebexIcaoFaceException.checkError(NativeMethods.GrIFDeleteCbeff(
					(int)this.cbeffHandle
				));
				// Zeroing the handle turns a second Dispose into a no-op.
				this.cbeffHandle = 0;
			}
		}

		
			public void Dispose () {
				this.Dispose(true);
				System.GC.SuppressFinalize(this);
			}
	#endregion get, dispose
}
}
