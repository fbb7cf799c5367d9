/*
 * A resource dictionary of images, which keeps the images it loaded in Cache.
 */
namespace WpfApplicationFramework.Service.Application
{
    public interface IImageResourceDictionary : IResourceDictionary
    {
        IImageResourceCache Cache { get; }
    }
}
