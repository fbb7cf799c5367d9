/*
 * An image drawing object that keeps file names plus the image bytes in a MemoryStream it owns.
 * Disposal releases the stream, and copying gives the copy a stream of its own instead of sharing
 * this one.
 */
using System.IO;
using WhiteBoard.Model.Service;

namespace WhiteBoard.Model.DrawingObject
{
	internal class ImageDrawingObject : DrawingObject, IImageDrawingObject
	{
		#region IImageDrawingObject 

		public string ImageFileName { get; set; }
		public string ImageCacheFileName { get; set; }
		public System.IO.MemoryStream ImageData { get; set; }

		#endregion

		#region 構築
		public ImageDrawingObject()
			: base(DrawingObjectType.Image)
		{
		}
		/// <param name="type">このオブジェクトの種類</param>
		public ImageDrawingObject(DrawingObjectType type)
			: base(type)
		{
		}
		protected override void OnDisposeManagedResource()
		{
			if (this.ImageData != null) {
				this.ImageData.Dispose();
				// Set to null after disposal, so a repeated dispose and any later copy skip the
				// stream.
				this.ImageData = null;
			}
			base.OnDisposeManagedResource();
		}
		protected override void OnCopyObject(DrawingObject content)
		{
			base.OnCopyObject(content);

			ImageDrawingObject _content = (ImageDrawingObject)content;
			_content.ImageFileName = this.ImageFileName;
			_content.ImageCacheFileName = this.ImageCacheFileName;
			_content.Bounds = this.Bounds;
			if (this.ImageData != null) {
				// The target gets a new stream filled by WriteTo, which writes the whole buffer
				// regardless of this stream's Position; the copy's Position is left at its end.
				_content.ImageData = new MemoryStream();
				_content.ImageData.SetLength(this.ImageData.Length);
				this.ImageData.WriteTo(_content.ImageData);
			}
		}
		#endregion
	}
}
