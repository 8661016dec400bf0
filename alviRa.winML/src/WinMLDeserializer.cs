/*
 * Deserializes text in two stages: a Parser turns the string into a WinMLData tree, then a
 * Deanalyzer maps that tree onto a requested .NET type. Each instance owns one of each, and
 * overlapping calls on the same instance throw MultithreadingNotSupportedException. File overloads
 * read the whole file first; async overloads run the synchronous path through Task.Run.
 */
using alviRa.winML.Exceptions;

namespace alviRa.winML
{
    public class WinMLDeserializer
    {
        private readonly Parser parser = new Parser();
        private readonly Deanalyzer deanalyzer = new Deanalyzer();

        /// <summary>
        /// Set for the length of one parse; the finally block clears it even when parsing throws.
        /// </summary>
        private bool multithreadFlag = false;

        public T Deserialize<T>(string winMLString) => (T)Deserialize(winMLString, typeof(T));
        public T DeserializeFromFile<T>(string winMLFilePath) => Deserialize<T>(System.IO.File.ReadAllText(winMLFilePath));
        public System.Threading.Tasks.Task<T> DeserializeAsync<T>(string winMLString) => System.Threading.Tasks.Task.Run(new System.Func<T>(() => Deserialize<T>(winMLString)));
        /// <summary>
        /// ReadAllText runs on the calling thread; only the deserialization moves into the task.
        /// </summary>
        public System.Threading.Tasks.Task<T> DeserializeFromFileAsync<T>(string winMLFilePath) => DeserializeAsync<T>(System.IO.File.ReadAllText(winMLFilePath));
        public System.Threading.Tasks.Task<object> DeserializeAsync(string winMLString, System.Type type) => System.Threading.Tasks.Task.Run(new System.Func<object>(() => Deserialize(winMLString, type)));

        public WinMLData Deserialize(string winMLString)
        {
            if (multithreadFlag)
            {
                throw new MultithreadingNotSupportedException("[WinMLDeserializer.Deserialize] 正在反序列化中, 不能重复调用!");
            }
            multithreadFlag = true;
            try
            {
                return parser.ParseData(winMLString);
            }
            finally
            {
                multithreadFlag = false;
            }
        }

        public object Deserialize(string winMLString, System.Type type)
        {
            // Checked before parsing, so a conflicting typed call fails at once instead of after a
            // full parse.
            if (deanalyzer.deanalyzing)
            {
                throw new MultithreadingNotSupportedException("WinMLDeserializer.Deserialize: 正在反序列化中, 不能重复调用!");
            }
            return deanalyzer.Deanalyze(Deserialize(winMLString), type);
        }

        public WinMLData DeserializeFromFile(string winMLFilePath) => Deserialize(System.IO.File.ReadAllText(winMLFilePath));

        public void AddDeserializationFunction<T>(System.Func<string, T> deserializationFunction) => deanalyzer.AddDeserializationFunction(deserializationFunction);
    }
}
