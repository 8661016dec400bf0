/*
 * Turns an object into format text through an Analyzer and can write that text to a file.
 * GetSerializableDataInfo chooses the members. Instance fields are kept unless they are private
 * without WinMLSerializable, are marked WinMLNonSerializable, or have a type whose direct base is
 * MulticastDelegate. Public instance properties are kept only when they are marked
 * WinMLSerializable and are not delegate-typed. Each entry records the owning object.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Reflection;
using System;
using alviRa.winML.Exceptions;

namespace alviRa.winML
{
    public class WinMLSerializer
    {
        public const string defaultExtension = "txt";

        private readonly Analyzer analyzer = new Analyzer();

        /// <summary>
        /// True only while AnalyzeObject runs; a second Serialize call on the same instance during
        /// that time throws.
        /// </summary>
        private bool serializing = false;

        public static void GetSerializableDataInfo(object serializerObject, List<SerializableDataInfo> result)
        {
            // The list is cleared first, so one list can be reused across objects without
            // leftovers.
            result.Clear();
            var serializerObjectType = serializerObject.GetType();
            var fields = Analyzer.GetInstanceFields(serializerObjectType);
            foreach (var field in fields)
            {
                if (field.IsPrivate && field.GetCustomAttribute<WinMLSerializableAttribute>() == null)
                {
                    continue;
                }
                // Tested after the private check, so WinMLNonSerializable excludes a field even
                // when it also carries WinMLSerializable.
                if (field.GetCustomAttribute<WinMLNonSerializableAttribute>() != null)
                {
                    continue;
                }
                // Only the direct base type is compared, which matches delegate and event-handler
                // types declared in C#.
                if (field.FieldType.BaseType == TypeCache.multicastDelegateType)
                {
                    continue;
                }
                result.Add(new SerializableFieldInfo(field) { dataObject = serializerObject });
            }
            var properties = serializerObjectType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var property in properties)
            {
                if (property.GetCustomAttribute<WinMLSerializableAttribute>() == null)
                {
                    continue;
                }
                if (property.PropertyType.BaseType == TypeCache.multicastDelegateType)
                {
                    continue;
                }
                result.Add(new SerializablePropertyInfo(property) { dataObject = serializerObject });
            }
        }
        public static List<SerializableDataInfo> GetSerializableDataInfo(object serializerObject)
        {
            var result = new List<SerializableDataInfo>();
            GetSerializableDataInfo(serializerObject, result);
            return result;
        }

        /// <summary>
        /// The typed function is wrapped in an object-taking lambda registered for typeof(T); the
        /// cast to T happens when the lambda is called.
        /// </summary>
        public void AddSerializationFunction<T>(System.Func<T, string> serializationFunction) => analyzer.AddCustomAnalyticalFunction(typeof(T), value => serializationFunction((T)value));

        public string Serialize(object serializerObject)
        {
            if (serializing)
            {
                throw new MultithreadingNotSupportedException("[WinMLSerializer.Serialize] 正在序列化中, 不能重复调用!");
            }
            serializing = true;
            // Cleared in finally, so an object that AnalyzeObject cannot handle does not leave the
            // instance locked.
            try
            {
                return analyzer.AnalyzeObject(serializerObject);
            }
            finally
            {
                serializing = false;
            }
        }
        public void Serialize(object serializerObject, string savePath) => WriteToFile(Serialize(serializerObject), savePath);
        /// <summary>
        /// Appends a literal .txt here, while the async counterpart passes defaultExtension, which
        /// holds the same text.
        /// </summary>
        public void Serialize(object serializerObject, string saveDirectory, string fileName) => Serialize(serializerObject, Path.Combine(saveDirectory, fileName + ".txt"));
        public void Serialize(object serializerObject, string saveDirectory, string fileName, string extension) => Serialize(serializerObject, Path.Combine(saveDirectory, fileName + "." + extension));
        /// <summary>
        /// Writes the data's own ToString text, skipping the analyzer and the serializing flag.
        /// </summary>
        public void Serialize(WinMLData winMLData, string savePath) => WriteToFile(winMLData.ToString(), savePath);

        public async Task<string> SerializeAsync(object serializerObject) => await Task.Run(() => Serialize(serializerObject));
        public async Task SerializeAsync(object serializerObject, string savePath) => await Task.Run(() => Serialize(serializerObject, savePath));
        public async Task SerializeAsync(WinMLData winMLData, string savePath) => await Task.Run(() => Serialize(winMLData, savePath));
        public async Task SerializeAsync(object serializerObject, string saveDirectory, string fileName) => await SerializeAsync(serializerObject, saveDirectory, fileName, defaultExtension);
        public async Task SerializeAsync(object serializerObject, string saveDirectory, string fileName, string extension) => await Task.Run(() => Serialize(serializerObject, saveDirectory, fileName, extension));

        private void WriteToFile(string text, string savePath)
        {
            if (string.IsNullOrEmpty(savePath))
            {
                throw new Exception("WinMLSerializer.WriteToFile: savePath 无效!");
            }
            var directoryName = Path.GetDirectoryName(savePath);
            // A bare file name has no directory part, so nothing is created and the path resolves
            // against the current directory.
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            // FileMode.Create truncates an existing file, and the using declaration disposes the
            // writer at the end of the method, which flushes the text.
            using var streamWriter = new StreamWriter(File.Open(savePath, FileMode.Create));
            streamWriter.Write(text);
        }
    }
}
