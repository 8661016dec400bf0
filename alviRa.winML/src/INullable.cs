/*
 * Exposes a single flag telling whether an implementing value is null.
 */
namespace alviRa.winML
{
    public interface INullable
    {
        bool isNull { get; }
    }
}
