/*
 * Contract that asynchronously returns a photo as a stream, given a path string.
 */
using System.IO;
using System.Threading.Tasks;

namespace ralvoria.Model
{
    public interface IPhoto
    {
        Task<Stream> GetPhoto(string path);
    }
}
