/*
 * Turns an object graph into one WinML text string in a single pass over a shared StringBuilder.
 * AnalyzeObject resets the builder, the reference table and the id counter, then hands the root to
 * RecursiveAnalyze. RecursiveAnalyze picks a writer in a fixed order: instances already written,
 * the six base types, enums, custom functions, rejected primitives, structs, lists, dictionaries,
 * other generic classes, arrays (rejected), then plain classes. Each reference instance is
 * registered with the next id before its contents are written. A later visit to that instance
 * writes only "id*", which keeps shared references and cycles from repeating.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Reflection;

namespace alviRa.winML{
    internal class Analyzer{
        /// <summary>
        /// Only the starting capacity of the builder; it grows as needed and is reused across
        /// calls.
        /// </summary>
        private const int defaultStringTextLength = 128;
        /// <summary>
        /// Ids are handed out from 0 in the order instances are registered. Each call to
        /// AnalyzeObject starts again at 0.
        /// </summary>
        private int currentObjectID;
        private readonly StringBuilder stringBuilder = new StringBuilder(defaultStringTextLength);
        /// <summary>
        /// Maps every registered reference instance to its id. The identity comparer keeps two
        /// distinct instances apart even when they compare equal.
        /// </summary>
        private readonly Dictionary<object, int> objectDictionary = new Dictionary<object, int>(new ReferenceComparer());

        /// <summary>
        /// Looked up by exact runtime Type before any other rule, so only these exact types use the
        /// WinMLData writers.
        /// </summary>
        private readonly Dictionary<Type, Func<object, string>> baseAnalyticalDictionary = 
            new Dictionary<Type, Func<object, string>>(7);
        /// <summary>
        /// Keyed by the type's FullName. Lookup happens only after the base-type and enum checks.
        /// </summary>
        private readonly Dictionary<string, Func<object, string>> customAnalyticalDictionary = new Dictionary<string, Func<object, string>>();
        
        /// <summary>
        /// 分析器构造函数
        /// </summary>
        public Analyzer(){
            // Registers writers for int, bool, long, float, double and string.
            baseAnalyticalDictionary.Add(TypeCache.intType, IntData.ToString);
            baseAnalyticalDictionary.Add(TypeCache.boolType, BoolData.ToString);
            baseAnalyticalDictionary.Add(TypeCache.longType, LongData.ToString);
            baseAnalyticalDictionary.Add(TypeCache.floatType, FloatData.ToString);
            baseAnalyticalDictionary.Add(TypeCache.doubleType, DoubleData.ToString);
            baseAnalyticalDictionary.Add(TypeCache.stringType, StringData.ToString);
        }
        
        /// <summary>
        /// 添加自定义分析方法
        /// </summary>
        public void AddCustomAnalyticalFunction(Type type, Func<object, string> function){
            // TryAdd fails on a FullName that is already present, so each type name can have at
            // most one custom writer.
            if (!customAnalyticalDictionary.TryAdd(type.FullName, function))
                throw new Exception($"{nameof(WinMLSerializer)}.{nameof(AddCustomAnalyticalFunction)}: " +
                    $"解析类型 {type.FullName} 已有一个解析方法, 不能重复添加!");
        }

        /// <summary>
        /// 分析对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string AnalyzeObject(object obj){
            // Resetting here gives each serialization its own ids. References from an earlier call
            // cannot leak into this output.
            currentObjectID = 0;
            stringBuilder.Length = 0;
            objectDictionary.Clear();

            // The root must not be null, because GetType is called on it directly.
            RecursiveAnalyze(obj, obj.GetType());
            
            return stringBuilder.ToString();
        }
        

        #region 分析对象的核心过程
        
        /// <summary>
        /// 递归分析对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objType"></param>
        private void RecursiveAnalyze(object obj, Type objType){
            // Only instances registered by the list, dictionary, custom and reference-object
            // writers can match here. Boxed structs are never registered, and null skips the
            // lookup.
            if (obj != null && objectDictionary.TryGetValue(obj, out var referenceID)){
                stringBuilder.Append(referenceID);
                stringBuilder.Append('*');
                return;
            }

            // 先调用基本数据解析方法
            if (baseAnalyticalDictionary.TryGetValue(objType, out var analyticalFunction)){
                stringBuilder.Append(analyticalFunction(obj));
                return;
            }

            // 再调用枚举数据解析方法
            if (objType.IsEnum){
                AnalyzeEnum(obj, objType);
                return;
            }

            // 再调用自定义数据解析方法
            if (customAnalyticalDictionary.ContainsKey(objType.FullName)){
                AnalyzeCustomObject(obj, objType);
                return;
            }

            // byte, short, char, decimal 等没有winML数据的基本类型, 按结构体分析会丢失其值
            if (objType.IsPrimitive || objType == typeof(decimal)){
                throw new Exception($"{nameof(WinMLSerializer)}.{nameof(RecursiveAnalyze)}: " +
                    $"不支持类型 {objType.FullName}");
            }

            // 再调用实例解析方法
            if (objType.IsValueType){
                // A generic struct writes its open type name plus its arguments; a plain struct
                // writes only its FullName. Neither is registered.
                if (objType.IsGenericType){
                    AnalyzeGenericValueObject(obj, objType);
                    return;
                }

                AnalyzeValueObject(obj, objType);
                return;
            }

            // 针对容器数据的解析
            if (objType.IsGenericType){
                // A closed List<int> and List<string> share the same open definition, so this
                // comparison catches every exact List<T>.
                var genericTypeDefinition = objType.GetGenericTypeDefinition();
                // 针对List<T>序列化, 效率优化
                if (genericTypeDefinition == TypeCache.listOpenType){
                    // Passing false omits the type name and writes only the argument list, for
                    // example "<System.Int32>&0[...]".
                    AnalyzeList(obj, objType, false);
                    return;
                }

                // 针对Dictionary<TKey,TValue>序列化, 效率优化
                if (genericTypeDefinition == TypeCache.dictionaryOpenType){
                    AnalyzeDictionary(obj, objType, false);
                    return;
                }
                
                // 针对用户继承List<T>或Dictionary<TKey,TValue>的处理
                // 因List<T>和Dictionary<TKey,TValue>中已有转为WinML格式的结果, 在此处为List和Dictionary类型赋予类名
                bool isIList = false;
                bool isIDictionary = false;
                bool isIListGeneric = false;
                bool isIDictionaryGeneric = false;
                
                // Flags both the non-generic and the generic list and dictionary interfaces. A
                // collection must have both to be written as a named list or dictionary.
                var interfaces = objType.GetInterfaces();
                foreach (var interfaceType in interfaces){
                    isIList |= interfaceType == TypeCache.ilistType;
                    isIDictionary |= interfaceType == TypeCache.idictionaryType;

                    if (interfaceType.IsGenericType){
                        genericTypeDefinition = interfaceType.GetGenericTypeDefinition();
                        isIListGeneric |=  genericTypeDefinition == TypeCache.ilistGenericOpenType;
                        isIDictionaryGeneric |= genericTypeDefinition == TypeCache.idictionaryGenericOpenType;
                    }
                }

                // Only generic types reach this branch. A non-generic subclass such as class Names
                // : List<string> falls through to AnalyzeReferenceObject and is written as a plain
                // object.
                if (isIList && isIListGeneric){
                    AnalyzeList(obj, objType, true);
                    return;
                }
                
                if (isIDictionary && isIDictionaryGeneric){
                    AnalyzeDictionary(obj, objType, true);
                    return;
                }

                // Any other generic class is written as an object, with its open type name and its
                // generic arguments.
                AnalyzeGenericReferenceObject(obj, objType);
                return;
            }

            // 与反序列化一致, 不支持数组 (按对象分析会丢失其元素)
            if (obj != null && objType.IsArray){
                throw new Exception($"{nameof(WinMLSerializer)}.{nameof(RecursiveAnalyze)}: " +
                    $"不支持数组, 请改用List<T>");
            }

            // 再调用实例解析方法
            AnalyzeReferenceObject(obj, objType);
            return;
        }
        
        /// <summary>
        /// 写入泛型类型
        /// </summary>
        private void WriteGenericType(Type objectType){
            // generic
            stringBuilder.Append(objectType.GetGenericTypeDefinition().FullName);
            // Example: Dictionary<string, List<int>> is written as
            // "System.Collections.Generic.Dictionary`2<System.String,System.Collections.Generic.List`1<System.Int32>>".
            WriteGenericTypeWithoutTypeName(objectType);
        }

        /// <summary>
        /// 写入泛型类型
        /// </summary>
        private void WriteGenericTypeWithoutTypeName(Type objectType){
            // generic
            stringBuilder.Append('<');
            var types = objectType.GetGenericArguments();
            
            // A generic argument that is itself generic recurses through WriteGenericType, so
            // nesting of any depth is spelled out.
            foreach (var type in types){
                // 针对泛型进行优化
                if (!type.IsGenericType){
                    stringBuilder.Append(type.FullName);
                } else{
                    WriteGenericType(type);
                }

                stringBuilder.Append(',');
            }

            // Removes the last comma. Every caller passes a generic type, which always has at
            // least one argument, so a comma is always present.
            --stringBuilder.Length;
            stringBuilder.Append('>');
        }


        /// <summary>
        /// 分析枚举类型
        /// </summary>
        private void AnalyzeEnum(object obj, Type objType){
            // Written as "FullName&Name". Enum.ToString gives a name, a number for undefined
            // values, or "A, B" for flag combinations.
            stringBuilder.Append(objType.FullName);
            stringBuilder.Append('&');
            stringBuilder.Append(obj.ToString());
        }

        /// <summary>
        /// 分析列表
        /// </summary>
        private void AnalyzeList(object obj, Type objType, bool isCustomList){
            // A named list, a generic subclass of List<T>, writes its open type name first; a
            // plain List<T> writes only "<args>".
            if (isCustomList){
                WriteGenericType(objType);
            } else{
                WriteGenericTypeWithoutTypeName(objType);
            }

            stringBuilder.Append('&');

            // A null list writes "&null[]". It gets no id and nothing is registered.
            if (obj == null){
                stringBuilder.Append("null");
                stringBuilder.Append('[');
                stringBuilder.Append(']');
                return;
            }
            
            // Exact List<T> always implements IList, and custom lists reach here only after the
            // IList check.
            var list = obj as IList;

            // Registering before the elements means an element that points back to this list is
            // written as "id*" instead of recursing forever.
            objectDictionary.Add(obj, currentObjectID);
            stringBuilder.Append(currentObjectID++);
            stringBuilder.Append('[');

            if (list.Count > 0){
                foreach (var element in list){
                    // A null element is written as the literal null, because it has no runtime
                    // type to dispatch on.
                    if (element == null){
                        stringBuilder.Append("null");
                        stringBuilder.Append(',');
                        continue;
                    }
                    RecursiveAnalyze(element, element.GetType());
                    stringBuilder.Append(',');
                }
                
                // Remove end ','
                --stringBuilder.Length;
            }
            
            stringBuilder.Append(']');
        }
        
        /// <summary>
        /// 分析对象
        /// </summary>
        private void AnalyzeObject(object obj, Type objType){
            // WinMLSerializableObject需反射获取变量与属性
            stringBuilder.Append('{');
            
            // This count and propertyCount together decide whether a trailing comma exists to
            // remove.
            int fixedMemberCount = 0;
            // 获取变量
            var fieldInfos = GetInstanceFields(objType);
            // Fields come from the type and all its base types. Non-private fields are written by
            // default; private ones need WinMLSerializable. WinMLNonSerializable excludes a field
            // in either case.
            for (int i = 0; i < fieldInfos.Count; i++){
                var fieldInfo = fieldInfos[i];
                
                // 分析默认可分析字段
                if (fieldInfo.IsPrivate && fieldInfo.GetCustomAttribute<WinMLSerializableAttribute>() == null)
                    continue;
                // 不分析有WinMLNonSerializableAttribute标签的变量
                if (fieldInfo.GetCustomAttribute<WinMLNonSerializableAttribute>() != null)
                    continue;
                
                // 排除委托变量
                var memberType = fieldInfo.FieldType;
                // Skips a field whose type derives directly from MulticastDelegate, such as Action
                // or a declared delegate type.
                if (memberType.BaseType == TypeCache.multicastDelegateType){
                    continue;
                }
                
                ++fixedMemberCount;
                stringBuilder.Append(fieldInfo.Name);
                stringBuilder.Append('=');

                // 由于数值类型不能为null, 而装箱会导致类型信息丢失, 在此处对nullable数值类型做特化处理
                var fieldValue = fieldInfo.GetValue(obj);
                // Boxing a Nullable<T> yields either the underlying value or null. The '?' marker
                // keeps the fact that the member was nullable; an int? field holding 5 is written
                // "?" followed by the int text.
                if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == TypeCache.nullableOpenType){
                    stringBuilder.Append('?');
                    if (fieldValue == null){
                        stringBuilder.Append("null");
                    } else{
                        RecursiveAnalyze(fieldValue, fieldValue.GetType());
                    }
                } else{
                    // A null value falls back to the declared type. A null List<int> field
                    // therefore becomes "<System.Int32>&null[]", and a null string goes to the
                    // string writer.
                    RecursiveAnalyze(fieldValue, fieldValue == null ? memberType : fieldValue.GetType());
                }

                stringBuilder.Append(',');
            }

            // 获取属性
            var propertyInfos = 
                objType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // Properties are written only when they are public instance members with
            // WinMLSerializable and a setter.
            int propertyCount = 0;
            for (int i = 0; i < propertyInfos.Length; i++){
                var propertyInfo = propertyInfos[i];

                // 不是标签属性不予解析
                if (propertyInfo.GetCustomAttribute<WinMLSerializableAttribute>() == null)
                    continue;
                // 没有set方法的属性不予解析
                if (propertyInfo.SetMethod == null)
                    continue;
                
                // 排除委托变量
                var memberType = propertyInfo.PropertyType;
                if (memberType.BaseType == TypeCache.multicastDelegateType){
                    continue;
                }
                
                ++propertyCount;
                stringBuilder.Append(propertyInfo.Name);
                stringBuilder.Append('=');

                var propertyValue = propertyInfo.GetValue(obj);
                                    
                // Same rule as for fields: a runtime type when the value exists, the declared type
                // when it is null. Properties get no '?' marker.
                RecursiveAnalyze(propertyValue, propertyValue == null ? memberType : propertyValue.GetType());
                stringBuilder.Append(',');
            }

            // Remove ',' at end
            if (fixedMemberCount + propertyCount > 0)
                --stringBuilder.Length;
                
            // With no written members the trailing comma was never added, so an empty object comes
            // out as "{}".
            stringBuilder.Append('}');
        }
        
        /// <summary>
        /// 分析字典
        /// </summary>
        private void AnalyzeDictionary(object obj, Type objType, bool isCustomDictionary){
            // Same naming rule as lists: subclasses carry their open type name, a plain
            // Dictionary<TKey,TValue> writes only "<args>".
            if (isCustomDictionary){
                WriteGenericType(objType);
            } else{
                WriteGenericTypeWithoutTypeName(objType);
            }

            stringBuilder.Append('&');
            
            // A null dictionary writes "&null()" with no id.
            if (obj == null){
                stringBuilder.Append("null");
                stringBuilder.Append('(');
                stringBuilder.Append(')');
                return;
            }

            var dictionary = obj as IDictionary;
            
            // Registered before its entries, so an entry value that refers back to this dictionary
            // becomes "id*".
            objectDictionary.Add(obj, currentObjectID);
            stringBuilder.Append(currentObjectID++);
            stringBuilder.Append('(');

            if (dictionary.Count > 0){
                foreach (DictionaryEntry pair in dictionary){
                    object key = pair.Key;
                    // Keys go through RecursiveAnalyze with their runtime type; Dictionary keys
                    // are never null, so GetType is called directly.
                    RecursiveAnalyze(key, key.GetType());
                    stringBuilder.Append(':');
                    object value = pair.Value;
                    // Null values are written as the literal null, as list elements are.
                    if (value == null){
                        stringBuilder.Append("null");
                    } else{
                        RecursiveAnalyze(value, value.GetType());
                    }

                    stringBuilder.Append(',');
                }
            
                // Remove end ','
                --stringBuilder.Length;
            }
            
            stringBuilder.Append(')');
        }

        /// <summary>
        /// 分析用户自定义类型
        /// 支持自定义String类型
        /// </summary>
        private void AnalyzeCustomObject(object obj, Type objType){
            // append type name
            stringBuilder.Append(objType.FullName);
            stringBuilder.Append('&');
            
            // A null custom reference is written "FullName&null^^" and gets no id.
            if (obj == null){
                stringBuilder.Append("null");
                stringBuilder.Append('^');
                stringBuilder.Append('^');
                return;
            }

            // Custom structs are written with id -1 and not registered, because every boxing
            // produces a separate instance that could never match again.
            if (objType.IsValueType){
                stringBuilder.Append(-1);
            } else{
                objectDictionary.Add(obj, currentObjectID);
                stringBuilder.Append(currentObjectID++);
            }

            stringBuilder.Append('^');
            // The custom writer's text goes between the two '^' markers exactly as returned.
            stringBuilder.Append(customAnalyticalDictionary[objType.FullName].Invoke(obj));
            stringBuilder.Append('^');
        }
        #endregion

        #region 分析实例对象的核心过程
        
        /// <summary>
        /// 分析值类型对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objType"></param>
        private void AnalyzeValueObject(object obj, Type objType){
            // append type name
            stringBuilder.Append(objType.FullName);
            // Output is "FullName&-1{...}".
            AnalyzeValueObjectCore(obj, objType);
        }

        /// <summary>
        /// 分析引用类型对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objType"></param>
        private void AnalyzeReferenceObject(object obj, Type objType){
            // append type name
            stringBuilder.Append(objType.FullName);
            // Output is "FullName&id{...}", or "FullName&null{}" when the value is null.
            AnalyzeReferenceObjectCore(obj, objType);
        }

        /// <summary>
        /// 分析泛型值类型对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objType"></param>
        private void AnalyzeGenericValueObject(object obj, Type objType){
            // generic
            WriteGenericType(objType);
            // Like AnalyzeValueObject, except the type is written as open name plus arguments.
            AnalyzeValueObjectCore(obj, objType);
        }

        /// <summary>
        /// 分析泛型引用类型对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objType"></param>
        private void AnalyzeGenericReferenceObject(object obj, Type objType){
            // generic
            WriteGenericType(objType);
            // Like AnalyzeReferenceObject, except the type is written as open name plus arguments.
            AnalyzeReferenceObjectCore(obj, objType);
        }
        
        /// <summary>
        /// 值类型解析核心, value type ref id is -1
        /// </summary>
        private void AnalyzeValueObjectCore(object obj, Type objType){
            // append '&'
            stringBuilder.Append('&');
            // -1 marks a struct. Structs are never registered, so no "id*" can refer to one.
            stringBuilder.Append(-1);
            AnalyzeObject(obj, objType);
        }
        
        /// <summary>
        /// 引用类型解析核心
        /// </summary>
        private void AnalyzeReferenceObjectCore(object obj, Type objType){
            // 处理特殊情况, 未能正确创建或标记为不可序列化的实例将直接置为null
            // append '&'
            stringBuilder.Append('&');
            // A null reference object keeps its type name but has no id and an empty body.
            if (obj == null){
                stringBuilder.Append("null");
                stringBuilder.Append('{');
                stringBuilder.Append('}');
                return;
            }
            
            // Registering before the members lets a member that refers back to this object be
            // written as "id*".
            objectDictionary.Add(obj, currentObjectID);
            stringBuilder.Append(currentObjectID++);
            AnalyzeObject(obj, objType);
        }
        #endregion

        /// <summary>
        /// 获取类型及其所有基类中声明的实例字段 (基类的私有字段不会由派生类型返回)
        /// </summary>
        internal static List<FieldInfo> GetInstanceFields(Type type){
            // Each type adds only its own declared fields, so private fields of base classes are
            // included as well. For class B : A, B's fields come first, then A's.
            var fieldInfos = new List<FieldInfo>();
            for (; type != null; type = type.BaseType){
                fieldInfos.AddRange(type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
            }
            return fieldInfos;
        }

        /// <summary>
        /// 按实例而不是按Equals比较, 值相等的两个实例 (如record) 仍是两个对象
        /// </summary>
        private class ReferenceComparer : IEqualityComparer<object>{
            /// <summary>
            /// Equality is object identity, so two equal records or structs-turned-objects still
            /// count as two instances.
            /// </summary>
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            /// <summary>
            /// RuntimeHelpers.GetHashCode returns the identity hash and ignores any GetHashCode
            /// override, which keeps it consistent with ReferenceEquals.
            /// </summary>
            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
