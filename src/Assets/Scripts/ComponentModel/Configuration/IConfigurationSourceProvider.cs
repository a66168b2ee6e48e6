/*
 * Supplies the configuration source as a string through one property.
 */
namespace Ixvalin.ComponentModel.Configuration
{
    public interface IConfigurationSourceProvider
    {
        string ConfigSource { get; }
    }
}
