/*
 * Converts a raw configuration string into a value of type T.
 */
namespace Ixvalin.ComponentModel.Configuration
{
    public interface IConfigurationConverter<T>
    {
        T Convert(string raw);
    }
}
