/*
 * Rebuilds .NET objects from a parsed WinMLData tree, given the type the caller expects. Deanalyze
 * wraps Analyze and clears the id-to-instance table when it finishes. Analyze dispatches in a
 * fixed order: null data, an object target (the data's own type decides), exact predefined types,
 * enum, custom, nullable and reference data, rejected arrays, generic lists and dictionaries,
 * generic objects, then plain objects. Every list, dictionary, reference object and reference
 * custom value is registered under its written id before it is filled. Later Reference data can
 * then return the same instance, which restores shared references and cycles. Type names are
 * resolved through a per-instance cache and a static, growing list of loaded assemblies.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace alviRa.winML{
    public class Deanalyzer{
        /// <summary>
        /// 当前应用程序域下的所有程序集
        /// </summary>
        private static readonly List<Assembly> assemblyList;

        /// <summary>
        /// 类型缓存字典
        /// </summary>
        private readonly Dictionary<string, Type> typeDictionary = new Dictionary<string, Type>(7);
        /// <summary>
        /// 对象缓存字典
        /// </summary>
        private readonly Dictionary<int, object> objectDictionary = new Dictionary<int, object>();
        /// <summary>
        /// 自定义解析方法
        /// </summary>
        private readonly Dictionary<string, Func<string, object>> customDeserializationDictionary =
            new Dictionary<string, Func<string, object>>();
        
        /// <summary>
        /// 预定义解析方法
        /// </summary>
        private static readonly Dictionary<Type, Func<WinMLData, object>> predefineDeserializationDictionary =
            new Dictionary<Type, Func<WinMLData, object>>(7);

        /// <summary>
        /// 是否反序列化过程中
        /// </summary>
        public bool deanalyzing{ get; private set; }
        
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static Deanalyzer(){
            // 获取当前应用程序域下的所有程序集
            assemblyList = AppDomain.CurrentDomain.GetAssemblies().ToList();
            // 程序集可能在任意线程加载, 包括查找类型时, 因此加锁添加, 查找时遍历副本
            AppDomain.CurrentDomain.AssemblyLoad +=
                (_, assemblyLoadEventArgs) => { 
                    // The load event can fire on any thread, so additions take the lock.
                    // GetTypeFromAppDomain takes the same lock only to copy the list.
                    lock (assemblyList) assemblyList.Add(assemblyLoadEventArgs.LoadedAssembly);
                };
            
            // 基本值类型解析方法
            predefineDeserializationDictionary.Add(TypeCache.intType, IntAnalyticFunction);
            predefineDeserializationDictionary.Add(TypeCache.longType, LongAnalyticFunction);
            predefineDeserializationDictionary.Add(TypeCache.boolType, BoolAnalyticFunction);
            predefineDeserializationDictionary.Add(TypeCache.floatType, FloatAnalyticFunction);
            predefineDeserializationDictionary.Add(TypeCache.doubleType, DoubleAnalyticFunction);
            predefineDeserializationDictionary.Add(TypeCache.stringType, StringAnalyticFunction);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Deanalyzer(){
            // Pre-seeding the six base type names means FindType never has to search assemblies
            // for them.
            typeDictionary.Add("System.Int32", TypeCache.intType);
            typeDictionary.Add("System.Int64", TypeCache.longType);
            typeDictionary.Add("System.Single", TypeCache.floatType);
            typeDictionary.Add("System.Boolean", TypeCache.boolType);
            typeDictionary.Add("System.Double", TypeCache.doubleType);
            typeDictionary.Add("System.String", TypeCache.stringType);
        }
        
        /// <summary>
        /// 反解析
        /// </summary>
        /// <param name="winMLdata"></param>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public object Deanalyze(WinMLData winMLdata, Type objectType){
            // deanalyzing stays true for the whole call, including nested Analyze calls.
            deanalyzing = true;
            
            try{
                return Analyze(winMLdata, objectType);
            }
            finally{
                // Runs on both success and exception, so ids from one call never resolve in the
                // next.
                objectDictionary.Clear();
                deanalyzing = false;
            }
        }
        /// <summary>
        /// 添加反序列化方法
        /// </summary>
        /// <param name="deserializationFunction"></param>
        public void AddDeserializationFunction<T>(Func<string, T> deserializationFunction){
            string typeName = typeof(T).FullName;
            // Wraps the typed function so it can be stored as Func<string, object>; a struct
            // result is boxed. A duplicate type name throws.
            if (!customDeserializationDictionary.TryAdd(typeName, text => deserializationFunction(text))){
                throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(AddDeserializationFunction)}: " +
                    $"解析类型 {typeName} 已有一个解析方法, 不能重复添加!");
            }
        }

        #region Predefined Function
        /// <summary>
        /// int解析方法
        /// </summary>
        private static object IntAnalyticFunction(WinMLData winMLData){
            // int accepts only IntData; no conversion from other data types.
            if (winMLData is IntData intData){
                return intData.value;
            }
            throw new WinMLDataTypeException(
                $"实际类型是 int, 但winML中记录的类型是 {winMLData.type}");
        }

        /// <summary>
        /// long解析方法
        /// </summary>
        private static object LongAnalyticFunction(WinMLData winMLData){
            
            // 针对值隐式转换的解析实现
            if (winMLData is LongData longData){
                return longData.value;
            }

            // Besides LongData, any data implementing IImplicitConversionToLong is accepted
            // through its longValue.
            if (winMLData is IImplicitConversionToLong convertibleData){
                return convertibleData.longValue;
            }
            
            throw new WinMLDataTypeException(
                $"实际类型是 long, 但winML中记录的类型是 {winMLData.type}");
        }

        /// <summary>
        /// bool解析方法
        /// </summary>
        private static object BoolAnalyticFunction(WinMLData winMLData){
            if (winMLData is BoolData boolData){
                return boolData.value;
            }
            
            throw new WinMLDataTypeException(
                $"实际类型是 bool, 但winML中记录的类型是 {winMLData.type}");
        }

        /// <summary>
        /// float解析方法
        /// </summary>
        private static object FloatAnalyticFunction(WinMLData winMLData){
            // 针对值隐式转换的解析实现
            if (winMLData is FloatData floatData){
                return floatData.value;
            }

            // Besides FloatData, data implementing IImplicitConversionToFloat is accepted.
            if (winMLData is IImplicitConversionToFloat convertibleData){
                return convertibleData.floatValue;
            }
            
            throw new WinMLDataTypeException(
                $"实际类型是 float, 但winML中记录的类型是 {winMLData.type}");
        }

        /// <summary>
        /// double解析方法
        /// </summary>
        private static object DoubleAnalyticFunction(WinMLData winMLData){
            // 针对值隐式转换的解析实现
            if (winMLData is DoubleData doubleData){
                return doubleData.value;
            }

            // Besides DoubleData, data implementing IImplicitConversionToDouble is accepted.
            if (winMLData is IImplicitConversionToDouble convertibleData){
                return convertibleData.doubleValue;
            }
            
            throw new WinMLDataTypeException(
                $"实际类型是 double, 但winML中记录的类型是 {winMLData.type}");
        }

        /// <summary>
        /// string解析方法
        /// </summary>
        private static object StringAnalyticFunction(WinMLData winMLData){
            // string accepts only StringData.
            if (winMLData is StringData stringData){
                return stringData.value;
            }

            throw new WinMLDataTypeException(
                $"实际类型是 string, 但winML中记录的类型是 {winMLData.type}");
        }
        #endregion

        #region Utility
        /// <summary>
        /// 从类型及其基类中查找实例字段 (基类的私有字段不会由派生类型返回)
        /// </summary>
        private static FieldInfo GetInstanceField(Type type, string name){
            // Searches from the most derived type upward, so a derived field hides a base field of
            // the same name. Returns null when no type in the chain declares the name.
            for (; type != null; type = type.BaseType){
                var fieldInfo = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (fieldInfo != null)
                    return fieldInfo;
            }
            return null;
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        private static object CreateObject(Type objectType, out bool constructed){
            // GetConstructor with EmptyTypes finds only a public parameterless constructor.
            // Without one, GetUninitializedObject runs no constructor and leaves every field at
            // its default; constructed then tells the filler there are no prebuilt member
            // instances to reuse.
            constructed = objectType.GetConstructor(Type.EmptyTypes) != null;
            if (!constructed)
                return FormatterServices.GetUninitializedObject(objectType);
            
            return Activator.CreateInstance(objectType);
        }
        #endregion
        
        #region Analyze Process
        /// <summary>
        /// 解析数据
        /// </summary>
        private object Analyze(WinMLData winMLData, Type objectType){
            // 若实例默认为null, 则直接返回null
            // 此处逻辑实现为设计要求(WinML需要以值null为中断)
            if (winMLData is INullable {isNull:true})
                return null;
            
            // 调用后处理接口实现
            object PostProcess(object result){
                // Called on every value Analyze returns, so IDeserializationEvent.OnDeserialized
                // runs after the instance has been filled.
                if (result is IDeserializationEvent deserializationCallback){
                    deserializationCallback.OnDeserialized();
                }
                return result;
            }
            
            // 轻度特化: winML解析方法必定是object类型
            if (objectType == TypeCache.objectType){
                // With an object target there is no declared type to go by, so
                // ObjectAnalyticFunction builds the type from names recorded in the data.
                return PostProcess(ObjectAnalyticFunction(winMLData));
            }
            // 中特化: 枚举、值类型、容器解析
            var dataType = winMLData.type;

            // Checked before the data type, so a long member can take any data that converts to
            // long.
            if (predefineDeserializationDictionary.TryGetValue(objectType, out var predefineDeserializeFunction)){
                return PostProcess(predefineDeserializeFunction(winMLData));
            }
            
            // These four data kinds decide the result on their own, whatever type is expected.
            switch (dataType){
                case DataType.Enum:
                    return PostProcess(CreateEnum(winMLData));
                case DataType.Custom:
                    return PostProcess(CustomAnalyticFunction(winMLData as CustomData));
                case DataType.Nullable:
                    return PostProcess(NullableAnalyticFunction(winMLData as NullableData));
                case DataType.Reference:
                    return PostProcess(ReferenceAnalyticFunction(winMLData as ReferenceData));
            }

            // 专用解析
            if (objectType.IsArray){
                throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(Analyze)}:"+
                    $" 不支持数组, 请改用List<T>");
            }

            if (objectType.IsGenericType){
                // Anything generic that implements IList, including List<T> subclasses, is created
                // with the declared type itself.
                if (TypeCache.ilistType.IsAssignableFrom(objectType)){
                    return PostProcess(CreateList(winMLData as ListData, objectType));
                }
                
                if (TypeCache.idictionaryType.IsAssignableFrom(objectType)){
                    return PostProcess(CreateDictionary(winMLData as DictionaryData, objectType));
                }

                // Generic targets that are not collections need object data. Any other data kind
                // yields null instead of an exception.
                if (dataType != DataType.Object) return null;
                return PostProcess(AnalyzeGenericObject(winMLData as ObjectData, objectType));
            }
            
            // 最后判断
            if (dataType != DataType.Object) return null;
            return PostProcess(AnalyzeObject(winMLData as ObjectData, objectType));
        }
        
        /// <summary>
        /// 解析WinMLObject
        /// </summary>
        private object AnalyzeObject(ObjectData objectData, Type objectType){
            // Handles polymorphism. Example: a field declared as Animal whose data records Dog
            // resolves Dog and builds a Dog, after checking that Dog is assignable to Animal.
            string typeName = objectData.qualifiedName;
            if (objectType.FullName != typeName){
                if (!typeDictionary.TryGetValue(typeName, out var type)){
                    // The declared type's own assembly is searched first and a hit is cached.
                    // Otherwise the whole app domain is searched, which either caches the result
                    // or throws.
                    type = objectType.Assembly.GetType(typeName);
                    if (type != null)
                        typeDictionary.Add(typeName, type);
                    else type = GetTypeFromAppDomain(typeName);
                }

                // Throws when the recorded type is not the declared type or one of its subtypes.
                if (!objectType.IsAssignableFrom(type)){
                    throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(AnalyzeObject)}: " +
                        $"winML序列化的类型为 {typeName}, 但实际类型为 {objectType.FullName}");
                }

                objectType = type;
            }
            
            object obj = CreateObject(objectType, out bool constructed);
            AnalyzeDataIntoInstance(objectData, obj, objectType, constructed);
            return obj;
        }
        
        /// <summary>
        /// 解析泛型WinMLObject
        /// </summary>
        private object AnalyzeGenericObject(ObjectData objectData, Type closeType){
            // closeType must generic type definition
            object obj = CreateObject(closeType, out bool constructed);
            // closeType is already a closed generic type, so no name lookup or assignability check
            // happens here.
            AnalyzeDataIntoInstance(objectData, obj, closeType, constructed);
            return obj;
        }
        
        /// <summary>
        /// 获取类型
        /// </summary>
        private Type FindType(string typeQualifiedName){
            // Cache first; a miss searches every loaded assembly and throws if the name is not
            // found.
            if (!typeDictionary.TryGetValue(typeQualifiedName, out var value))
                return GetTypeFromAppDomain(typeQualifiedName);
            
            return value;
        }
        
        /// <summary>
        /// 从当前应用程序域下获取类型
        /// </summary>
        private Type GetTypeFromAppDomain(string typeQualifiedName){
            Assembly[] assemblies;
            // The list is copied under the lock so that assemblies loading during the search
            // cannot change it mid-loop.
            lock (assemblyList) assemblies = assemblyList.ToArray();
            foreach (var assembly in assemblies){
                Type type = assembly.GetType(typeQualifiedName);
                if (type != null){
                    // The first assembly that defines the name wins, and later lookups for that
                    // name skip the search.
                    typeDictionary.Add(typeQualifiedName, type);
                    return type;
                }
            }
            
            throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(GetTypeFromAppDomain)}: " +
                $"无法在当前应用程序域下找到类型 {typeQualifiedName}");
        }
        
        /// <summary>
        /// 构造泛型类型
        /// </summary>
        /// <returns></returns>
        private Type MakeGenericType(Type openType,IGeneric generic){
            // Recurses through the argument tree. Example: data for List`1 with one argument
            // System.Int32 resolves int from the cache and returns List<int>. Non-generic data
            // returns openType unchanged.
            if (generic.isGenericType){
                var typeArguments = new Type[generic.genericArgumentCount];
                
                int i = 0;
                foreach (var genericArgument in generic.genericArguments){
                    typeArguments[i] = MakeGenericType(FindType(genericArgument.qualifiedName),genericArgument);
                    ++i;
                }
                return openType.MakeGenericType(typeArguments);
            }
            return openType;
        }
        
        /// <summary>
        /// 填充列表
        /// </summary>
        private void FillDataIntoList(ListData listData, IList list, Type listType){
            // isNone data leaves the list empty.
            if (listData.isNone)
                return;
            
            // The element type is the first generic argument of the collection type, so each
            // element is analyzed against T.
            var elementType = listType.GenericTypeArguments[0];
            foreach (var data in listData){
                list.Add(Analyze(data, elementType));
            }
        }
        /// <summary>
        /// 填充字典
        /// </summary>
        private void FillDataIntoDictionary(DictionaryData dictionaryData, IDictionary dictionary, Type dictionaryType){
            if (dictionaryData.isNone)
                return;
            
            var typeArguments = dictionaryType.GetGenericArguments();
            foreach (var pair in dictionaryData.dataDictionary){
                // Each key and value is analyzed against TKey and TValue. IDictionary.Add throws
                // on a duplicate key.
                dictionary.Add(Analyze(pair.Key, typeArguments[0]),
                    Analyze(pair.Value, typeArguments[1]));
            }
        }
        /// <summary>
        /// 填充空对象
        /// </summary>
        private void AnalyzeDataIntoInstance(ObjectData objectData, object obj, Type objType, bool constructed){
            // 若objType不为值类型, 将实例加入Hash表中
            if (!objType.IsValueType){
                // Reference instances are registered before their members are filled, so a member
                // that refers back resolves to this instance. Structs are skipped because each
                // boxing is a separate copy.
                objectDictionary.Add(objectData.referenceID, obj);
            }
            if (objectData.isNone)
                return;

            // 引用类型快速填充实例通用函数
            void FastFillReferenceObject(WinMLData winMLData, object reference){
                // Fills an instance the constructor already created instead of replacing it. It
                // uses the instance's own runtime type, not the type recorded in the data.
                switch (winMLData.type){
                    case DataType.List:
                        var list = reference as IList;
                        objectDictionary.Add((winMLData as ListData).referenceID, list);
                        // Clearing drops anything the constructor added, so the result holds only
                        // the deserialized elements.
                        list.Clear();
                        FillDataIntoList(winMLData as ListData, list, reference.GetType());
                        break;
                    case DataType.Object:
                        // Object data recurses with constructed set to true, which also registers
                        // the object's id.
                        AnalyzeDataIntoInstance(winMLData as ObjectData, reference, reference.GetType(), true);
                        break;
                    case DataType.Dictionary:
                        var dictionary = reference as IDictionary;
                        objectDictionary.Add((winMLData as DictionaryData).referenceID, dictionary);
                        dictionary.Clear();
                        FillDataIntoDictionary(winMLData as DictionaryData, dictionary, reference.GetType());
                        break;
                    default:
                        throw new Exception($"意料之外的类型: {winMLData.type}");
                }

                // Reused instances never pass through Analyze, so OnDeserialized is raised here
                // instead of in PostProcess.
                if (reference is IDeserializationEvent deserializationCallback){
                    deserializationCallback.OnDeserialized();
                }
            }
            
            // A constructed object may hold member instances made by its constructor; those are
            // refilled in place where possible.
            if (constructed){ // constructed object
                foreach (var pair in objectData){
                    var value = pair.Value;
                    var fieldInfo = GetInstanceField(objType, pair.Key);
                    
                    // if field name equals
                    if (fieldInfo != null){
                        // 针对引用类型的优化
                        if (value.type == DataType.List || value.type == DataType.Dictionary ||
                            (value.type == DataType.Object && (value as ReferenceObjectData).referenceID != -1)){
                            
                            // Reached only for lists, dictionaries and objects with a real id;
                            // struct objects use -1 and take the plain Analyze path. A null marker
                            // sets the member to null.
                            if ((value as INullable).isNull){
                                fieldInfo.SetValue(obj, null);
                            } else{
                                object existingValue = fieldInfo.GetValue(obj);
                                // An existing instance is refilled in place. An empty member gets
                                // a newly created value from Analyze.
                                if (existingValue != null){
                                    // 若引用不为空, 优化引用实例填充操作
                                    FastFillReferenceObject(value, existingValue);
                                } else{
                                    fieldInfo.SetValue(obj, Analyze(value, fieldInfo.FieldType));
                                }
                            }
                        } else{
                            fieldInfo.SetValue(obj, Analyze(value, fieldInfo.FieldType));
                        }
                    } else{ // else field name find property name
                        // Keys that match no field are tried as public instance properties. Keys
                        // matching neither are ignored.
                        var propertyInfo = objType.GetProperty(
                            pair.Key, BindingFlags.Public | BindingFlags.Instance);
                        if (propertyInfo != null){
                            // 针对引用类型的优化
                            if (value.type == DataType.List || value.type == DataType.Dictionary ||
                                (value.type == DataType.Object && (value as ReferenceObjectData).referenceID != -1)){
                                // Same reuse rules as for fields, applied through the property's
                                // getter and setter.
                                if ((value as INullable).isNull){
                                    propertyInfo.SetValue(obj, null);
                                } else{
                                    object existingValue = propertyInfo.GetValue(obj);
                                    if (existingValue != null){
                                        // 若引用不为空, 优化引用实例填充操作
                                        FastFillReferenceObject(value, existingValue);
                                    } else{
                                        propertyInfo.SetValue(obj, Analyze(value, propertyInfo.PropertyType));
                                    }
                                }
                            } else{
                                propertyInfo.SetValue(obj, Analyze(value, propertyInfo.PropertyType));
                            }
                        }
                    }
                }
            } else{ // unconstructed object
                // Uninitialized objects have no prebuilt members, so every value is created
                // through Analyze and assigned.
                foreach (var pair in objectData){
                    var fieldInfo = GetInstanceField(objType, pair.Key);

                    // if field name equals
                    if (fieldInfo != null){
                        fieldInfo.SetValue(obj, Analyze(pair.Value, fieldInfo.FieldType));
                    } else{ // else field name find property name
                        var propertyInfo = objType.GetProperty(
                            pair.Key, BindingFlags.Public | BindingFlags.Instance);
                        // When no property exists, ?. skips the whole call, including the Analyze
                        // argument, so that value is never built.
                        propertyInfo?.SetValue(obj, Analyze(pair.Value, propertyInfo.PropertyType));
                    }
                }
            }
        }

        /// <summary>
        /// 创建Enum
        /// </summary>
        private object CreateEnum(WinMLData winMLData){
            // Throws a WinMLDataTypeException when the data is not EnumData.
            if (!(winMLData is EnumData enumData))
                throw new WinMLDataTypeException(
                    $"实际类型是 Enum, 但winML中记录的类型是 {winMLData.type}");
            
            // Enum.TryParse accepts names, numeric strings and comma-separated flag names, which
            // covers what Enum.ToString writes on the other side.
            if (!Enum.TryParse(FindType(enumData.qualifiedName),
                enumData.value, out var enumObject)){
                throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(CreateEnum)}: " +
                    $"无法从枚举 {enumData.qualifiedName} 中找到值 {enumData.value}");
            }
            return enumObject;
        }
        
        /// <summary>
        /// 创建列表
        /// </summary>
        private object CreateList(ListData listData, Type listType){
            // The list is registered before its elements are filled, so an element that refers
            // back to it resolves to this same list.
            var list = (IList) Activator.CreateInstance(listType);
            objectDictionary.Add(listData.referenceID, list);
            FillDataIntoList(listData, list, listType);
            return list;
        }
        /// <summary>
        /// 创建字典
        /// </summary>
        private object CreateDictionary(DictionaryData dictionaryData, Type dictionaryType){
            var dictionary = (IDictionary) Activator.CreateInstance(dictionaryType);
            objectDictionary.Add(dictionaryData.referenceID, dictionary);
            FillDataIntoDictionary(dictionaryData, dictionary, dictionaryType);
            return dictionary;
        }

        /// <summary>
        /// 对象分析方法 (重载对象解析方法)
        /// </summary>
        /// <param name="winMLData"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private object ObjectAnalyticFunction(WinMLData winMLData){
            
            // 特殊解析
            switch (winMLData.type){
                // Object data picks its own type: generic names are closed with their recorded
                // arguments, and plain names resolve through AnalyzeObject against object.
                case DataType.Object:
                    var objectData = winMLData as ObjectData;
                    if (objectData.isGenericType){
                        var closeType = MakeGenericType(FindType(objectData.qualifiedName), objectData);
                        return AnalyzeGenericObject(objectData, closeType);
                    }
                    return AnalyzeObject(objectData, TypeCache.objectType);
                case DataType.List:
                    var listData = winMLData as ListData;
                    // An empty name means a plain List<T> was written without a type name, so the
                    // open List<T> is used. A non-empty name is a List<T> subclass found by name.
                    var listTypeDefinition = listData.qualifiedName == string.Empty ? TypeCache.listOpenType : FindType(listData.qualifiedName);
                    return CreateList(listData, MakeGenericType(listTypeDefinition,listData));
                case DataType.Dictionary:
                    var dictionaryData = winMLData as DictionaryData;
                    // Same rule as lists: an empty name selects the open Dictionary<TKey,TValue>.
                    var dictionaryTypeDefinition = dictionaryData.qualifiedName == string.Empty ? TypeCache.dictionaryOpenType : FindType(dictionaryData.qualifiedName);
                    return CreateDictionary(dictionaryData, MakeGenericType(dictionaryTypeDefinition,dictionaryData));
            }
            
            // 其它解析类型
            switch (winMLData.type){
                // The remaining data kinds map one-to-one onto their converters. Any kind not
                // listed throws.
                case DataType.Enum:
                    // winML data type is Enum, it MUST be EnumData
                    return CreateEnum(winMLData);
                case DataType.Int:
                    return IntAnalyticFunction(winMLData);
                case DataType.Long:
                    return LongAnalyticFunction(winMLData);
                case DataType.Bool:
                    return BoolAnalyticFunction(winMLData);
                case DataType.Float:
                    return FloatAnalyticFunction(winMLData);
                case DataType.Double:
                    return DoubleAnalyticFunction(winMLData);
                case DataType.String:
                    // winML data type is String, it MUST be StringData
                    return StringAnalyticFunction(winMLData);
                case DataType.Custom:
                    // winML data type is Custom, it MUST be CustomData
                    return CustomAnalyticFunction(winMLData as CustomData);
                case DataType.Nullable:
                    // winML data type is Nullable, it MUST be NullableData
                    return NullableAnalyticFunction(winMLData as NullableData);
                case DataType.Reference:
                    return ReferenceAnalyticFunction(winMLData as ReferenceData);
                default:
                    throw new Exception($"不可达分支异常");
            }
        }

        /// <summary>
        /// CustomData解析方法
        /// </summary>
        private object CustomAnalyticFunction(CustomData customData){
            // Looked up by the recorded type name. A missing function throws instead of returning
            // null.
            if (customDeserializationDictionary.TryGetValue(customData.qualifiedName, out var customAnalyticFunction)){
                var instance = customAnalyticFunction(customData.dataText);
                // -1 marks a custom struct, which is never registered; reference custom values are
                // registered after the function returns.
                if (customData.referenceID != -1){
                    objectDictionary.Add(customData.referenceID, instance);
                }
                return instance;
            }
            
            throw new Exception($"{nameof(WinMLDeserializer)}.{nameof(CustomAnalyticFunction)}: " +
                $"类型 {customData.qualifiedName} 是一个自定义类型, 但没有对应的反序列化方法");
        }

        /// <summary>
        /// NullableData解析方法
        /// </summary>
        private object NullableAnalyticFunction(NullableData nullableData){
            // The inner value is analyzed against object, so its own recorded data type decides
            // the result. The boxed value or null can then be assigned to a Nullable<T> member.
            return Analyze(nullableData.value, TypeCache.objectType);
        }

        /// <summary>
        /// 引用实例解析
        /// </summary>
        private object ReferenceAnalyticFunction(ReferenceData referenceData){
            // An id that was never registered yields null instead of an exception.
            objectDictionary.TryGetValue(referenceData.referenceID, out var result);
            return result;
        }
        #endregion
    }
}
