/*
 * Defines the kinds of parsed data and their abstract base. CreateDataByType maps a DataType to a
 * new, empty instance of the matching class. Subclasses override SetValueByText to take a value
 * from text and GetSubData to yield nested data; the base rejects text and yields nothing.
 */
using System.Collections.Generic;

namespace alviRa.winML
{
    public enum DataType 
    {
        Object,
        Nullable,
        Enum,
        List,
        Dictionary,
        String,
        Int,
        Long,
        Float,
        Double,
        Bool,
        Reference,
        GenericArgument,
        Custom,
    }

    public abstract class WinMLData
    {
        public abstract DataType type { get; }

        public static WinMLData CreateDataByType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Int:
                    return new IntData();
                case DataType.Bool:
                    return new BoolData();
                case DataType.Long:
                    return new LongData();
                case DataType.List:
                    return new ListData();
                case DataType.Float:
                    return new FloatData();
                case DataType.Custom:
                    return new CustomData();
                case DataType.String:
                    return new StringData();
                case DataType.Double:
                    return new DoubleData();
                case DataType.Object:
                    return new ObjectData();
                case DataType.Reference:
                    return new ReferenceData();
                case DataType.Dictionary:
                    return new DictionaryData();
                case DataType.GenericArgument:
                    return new GenericArgumentData();
                // Nullable, Enum and any value outside the enum have no case and reach this throw.
                default:
                    throw new System.NotImplementedException();
            }
        }
        /// <summary>
        /// Throws NotSupportedException unless a subclass overrides it, so only those subclasses
        /// accept text values.
        /// </summary>
        public virtual void SetValueByText(string text) => throw new System.NotSupportedException();
        public virtual IEnumerable<WinMLData> GetSubData() { yield break; }
    }
}
