/*
 * Declares a readable and writable qualified-name string for implementing types.
 */
namespace alviRa.winML
{
    public interface IQualifiedName
    {
        string qualifiedName { get; set; }
    }
}
