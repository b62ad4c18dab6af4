/*
 * Declares a file-backed key-value configuration store whose Get takes a fallback object along
 * with the key.
 */
namespace Torrino.Shared.Configuration
{
    public interface IConfiguration
    {
        void Read(string file);
        void Write(string file);
        object Get(string key, object backup);
        void Set(string key, string item);
        void Add(string key, string value);
        string ToString();
    }
}
