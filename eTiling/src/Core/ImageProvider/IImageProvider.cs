namespace eTiling.Core.ImageProvider
{
	/// <summary>
	/// Base of the image provider interfaces: something that supplies the images of one loaded
	/// file besides its texture. What it can supply is told by the sub-interfaces it implements.
	/// </summary>
	internal interface IImageProvider
	{
	}
}
