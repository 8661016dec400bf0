/*
 * Declares a single parameterless hook, OnDeserialized, for types to implement.
 */
namespace alviRa.winML
{
    public interface IDeserializationEvent
    {
        void OnDeserialized();
    }
}
