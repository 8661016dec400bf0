/*
 * Wraps one WinMLDeserializer and one WinMLSerializer in public classes that pass every call on
 * unchanged to the wrapped instance. Each constructor first registers the Unity conversions from
 * WinMLForUnity on its own instance, so the Rect, Vector2Int and AnimationCurve functions are in
 * place before any other call. Custom functions added later are registered on that same instance.
 */
using System;
using System.Threading.Tasks;
using alviRa.winML;

namespace alviRa.Unity.Serialization
{
    public class Deserializer
    {
        /// <summary>
        /// A new instance is made for each Deserializer, and both the constructor and
        /// AddCustomDeserializationFunction register their functions on it.
        /// </summary>
        private readonly WinMLDeserializer winMLDeserializer = new WinMLDeserializer();

        public Deserializer()
        {
            // Runs before any Deserialize call can reach the instance, so Rect, Vector2Int and
            // AnimationCurve text can be read from the start.
            WinMLForUnity.AddToDeserializer(winMLDeserializer);
        }

        public T Deserialize<T>(string text)
        {
            return winMLDeserializer.Deserialize<T>(text);
        }
        public T DeserializeFromFile<T>(string filePath)
        {
            return winMLDeserializer.DeserializeFromFile<T>(filePath);
        }

        public async Task<T> DeserializeAsync<T>(string text)
        {
            return await winMLDeserializer.DeserializeAsync<T>(text);
        }

        public async Task<T> DeserializeFromFileAsync<T>(string filePath)
        {
            return await winMLDeserializer.DeserializeFromFileAsync<T>(filePath);
        }

        /// <summary>
        /// Passes the delegate on unchanged; what happens when T already has a function, such as
        /// one of the Unity types, is decided by WinMLDeserializer.
        /// </summary>
        public void AddCustomDeserializationFunction<T>(Func<string, T> deserializationFunction)
        {
            winMLDeserializer.AddDeserializationFunction(deserializationFunction);
        }
    }

    public class Serializer
    {
        /// <summary>
        /// A new instance is made for each Serializer, and it receives both the Unity conversions
        /// and any custom functions.
        /// </summary>
        private readonly WinMLSerializer winMLSerializer = new WinMLSerializer();

        public Serializer()
        {
            WinMLForUnity.AddToSerializer(winMLSerializer);
        }

        public string Serialize(object data)
        {
            return winMLSerializer.Serialize(data);
        }

        public void Serialize(object data, string filePath)
        {
            winMLSerializer.Serialize(data, filePath);
        }

        /// <summary>
        /// Directory, name and extension are passed on separately; WinMLSerializer decides how they
        /// form the file path.
        /// </summary>
        public void Serialize(object data, string saveDirectory, string fileName, string extension)
        {
            winMLSerializer.Serialize(data, saveDirectory, fileName, extension);
        }

        public Task<string> SerializeAsync(object data)
        {
            return winMLSerializer.SerializeAsync(data);
        }

        public Task SerializeAsync(object data, string filePath)
        {
            return winMLSerializer.SerializeAsync(data, filePath);
        }

        public Task SerializeAsync(object data, string saveDirectory, string fileName, string extension)
        {
            return winMLSerializer.SerializeAsync(data, saveDirectory, fileName, extension);
        }

        /// <summary>
        /// Passes the delegate on unchanged; what happens when T already has a function is decided
        /// by WinMLSerializer.
        /// </summary>
        public void AddCustomSerializationFunction<T>(Func<T, string> serializationFunction)
        {
            winMLSerializer.AddSerializationFunction(serializationFunction);
        }
    }
}
