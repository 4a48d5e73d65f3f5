/*
 * Writes an object's fields as a line-based text format and reads it back. Each object is wrapped
 * in `object`/`endobject` lines, its first inner line is `Fullname:` with the assembly-qualified
 * type name, and each field becomes a `field:`, `array:`/`endarray`, `list:`/`endlist` or
 * `struct:`/`endstruct` block. `FromJSon` splits the text into lines and walks them with a
 * recursive reader. Each call returns the index of its `endobject` line so the caller resumes
 * after it. `CheckObjectType` rejects nested objects whose stored type is unknown or not
 * assignable to the field, list or array that would receive them.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public static class StudioJsonUtility {

        public static string ToAssemblyString( Filter filter) {
            // Ignored names apply only to the filter's own fields, because the recursive calls in
            // `ToJson` pass no ignore set.
            return ToJson( filter, new HashSet<string>(new string[] { "curves", "keys" } ));
        }
         
        /// <summary>
        /// A null object returns an empty string. A primitive or string becomes a single
        /// `simplefield:&lt;type&gt;:&lt;value&gt;` line. Anything else becomes a block of lines.
        /// For example, `float x = 1.5` plus `int[] a = {2, 3}` gives `object`, `Fullname:…`,
        /// `field:x:1.5`, `array:a:2`, two `simplefield:` lines, `endarray`, `endobject`.
        /// </summary>
        public static string ToJson(object obj, HashSet<string> fieldsToIgnore = null) {
            StringBuilder stringBuilder = new StringBuilder();
                                                               
            if ( obj == null) {
                return string.Empty;
            }

            // Private fields are fetched too, but below they are written only if they carry
            // `StudioSerializable`.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );

            if (obj.GetType().IsPrimitive || obj.GetType() == typeof(string)) {
                // Invariant culture keeps decimal points stable, so `1.5` never becomes `1,5`.
                // `FromJSon` parses values with the same culture.
                return "simplefield:" + obj.GetType().AssemblyQualifiedName + ":" + Convert.ToString(obj, CultureInfo.InvariantCulture) + "\n";
            }

            stringBuilder.Append("object\n");
            stringBuilder.Append("Fullname:").Append(obj.GetType().AssemblyQualifiedName).Append("\n");


            foreach ( FieldInfo field in fields) {

                if ( fieldsToIgnore != null &&  fieldsToIgnore.Contains(field.Name)) {
                    continue;
                }

                bool bMember = field.IsPublic || field.GetCustomAttributes(typeof(StudioSerializable), true).Length > 0;
               
                if (bMember) {

                    // Null fields write nothing, so when read back they keep whatever value the
                    // new instance's constructor gives them.
                    if ( field.GetValue(obj) == null) {
                        continue;
                    }

                    if (field.FieldType.IsArray || typeof(IList).IsAssignableFrom(field.FieldType)) {
                        if (field.FieldType.IsArray) {
                            IEnumerable enumerable = field.GetValue(obj) as IEnumerable;
                            int counter = 0;
                            // The element count is written on the `array:` line because the reader
                            // must size the array before filling it. Lists need no count.
                            foreach ( var item in enumerable ) {
                                counter++;
                            }
                            stringBuilder.Append("array:").Append(field.Name).Append(":").Append(counter ).Append("\n");
                        }else {
                            stringBuilder.Append("list:").Append(field.Name).Append("\n"); 
                        }
                        foreach (var item in (IEnumerable)field.GetValue(obj)) {
                            stringBuilder.Append(ToJson(item));
                        }
                        if ( field.FieldType.IsArray) {
                            stringBuilder.Append("endarray\n");
                        }else {
                            stringBuilder.Append("endlist\n");
                        }
                    } else if (field.FieldType.IsValueType && !field.FieldType.IsEnum && !field.FieldType.IsPrimitive) {
                        stringBuilder.Append("struct:").Append(field.Name).Append("\n");
                        stringBuilder.Append(ToJson(field.GetValue(obj)));
                        stringBuilder.Append("endstruct\n");
                    } else if ( field.FieldType.IsPrimitive || field.FieldType == typeof(string) || field.FieldType.IsEnum) {
                        stringBuilder.Append("field:").Append(field.Name).Append(":").Append(Convert.ToString(field.GetValue(obj), CultureInfo.InvariantCulture)).Append("\n");
                    }else if (field.FieldType.IsClass) {
                        stringBuilder.Append("struct:").Append(field.Name).Append("\n");
                        stringBuilder.Append(ToJson(field.GetValue(obj)));
                        stringBuilder.Append("endstruct\n");
                    }
                }
            }
            stringBuilder.Append("endobject\n");
            return stringBuilder.ToString();
        }


        public static T FromJSon<T>( string json) {
            string[] lines = json.Split('\n');
            object obj = null;
            CheckObjectType(lines, 1, typeof(T));
            FromJSon(lines, 1, true, out obj);
            return (T)obj;
        }

        /// <summary>
        /// `i` must point at a `Fullname:` line, which creates `result`; that line is honoured only
        /// at `j == i`. The current array, list or struct field decides where the next
        /// `simplefield` or `object` goes. The return value is the index of this object's
        /// `endobject`, or `lines.Length` if none is found.
        /// </summary>
        static int FromJSon(string[] lines, int i , bool master, out object result) {
            result = null;
            IList currentList = null;
            Array currentArray = null;
            FieldInfo currentFieldIfStruct = null;
            int arrayIndexCounter = 0;
            FieldInfo currentArrayField = null;
            for (int j = i; j < lines.Length; j++) {
                if ( lines[j].EndsWith( "\r")) {
                    // Strips a trailing carriage return in place, so text with Windows line
                    // endings matches the prefixes and values.
                    lines[j] = lines[j].Substring(0, lines[j].Length - 1);
                }
                Debug.Log(j +"/" + lines.Length + " -- " + lines[j]);
                // Split into at most three parts, so a value containing a colon stays whole in the
                // last one; the Fullname lines are not read through this split.
                string[] splitLine = lines[j].Split(new[] { ':' }, 3);
                if ( lines[j].StartsWith( "array:")  ) {
                    arrayIndexCounter = 0;
                    FieldInfo field = result.GetType().GetField(splitLine[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                    int count = int.Parse(splitLine[2]);
                    // The array is created at the written count and filled in order through
                    // `arrayIndexCounter`, which resets on each `array:` line.
                    currentArray = field != null ? Array.CreateInstance(field.FieldType.GetElementType(), count) : null;
                    
                    // A missing field leaves no array to fill, so its elements are skipped.
                    if (field != null) {
                        field.SetValue(result, currentArray);
                    }
                    currentArrayField = field;
                } else if (lines[j].StartsWith("endarray")) {
                    currentArray = null;                    
                } else if (lines[j].StartsWith("list:")) {
                    FieldInfo field = result.GetType().GetField(splitLine[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                    // The list comes from `Activator.CreateInstance` on the field's declared type,
                    // so that type needs a public parameterless constructor.
                    currentList = field != null ? (IList) Activator.CreateInstance(field.FieldType) : null;
                    if (field != null) {
                        field.SetValue(result, currentList);
                    }
                } else if (lines[j].StartsWith("endlist")) {
                    currentList = null;
                } else if (lines[j].StartsWith("struct:")) {
                    // A missing field leaves this null, so a nested object inside the block has no
                    // target and is skipped.
                    currentFieldIfStruct = result.GetType().GetField(splitLine[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                } else if ( lines[j].StartsWith("endstruct")) {
                    currentFieldIfStruct = null;
                } else if ( lines[j].StartsWith( "field:")) {
                    // A value that fails to parse is logged and that field keeps its current
                    // value. Reading carries on with the next line.
                    try {
                        FieldInfo field = result.GetType().GetField(splitLine[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                        if (field != null) {
                            field.SetValue(result, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, splitLine[2]) : Convert.ChangeType(splitLine[2], field.FieldType, CultureInfo.InvariantCulture));
                        }                        
                    }catch (Exception e ) {
                        Debug.LogError("Failed to parse: " + lines[j] + "\n" + e.Message + "\n" + e.StackTrace);
                    }
                }else if ( lines[j].StartsWith("simplefield:")) {
                    try {
                        Type type = Type.GetType(splitLine[1]);
                        // Only primitive and string types are converted here. Any other stored
                        // type name throws and is logged like a parse failure.
                        if (type == null || !(type.IsPrimitive || type == typeof(string))) {
                            throw new InvalidOperationException("Unexpected simple field type: " + splitLine[1]);
                        }
                        System.Object outObject = Convert.ChangeType(splitLine[2], type, CultureInfo.InvariantCulture);                                                                           
                        if (currentList != null) {
                            currentList.Add(outObject);
                        }else if ( currentArray != null) {
                            currentArray.SetValue(outObject, arrayIndexCounter);
                            arrayIndexCounter++;
                        }
                    }catch (Exception e ) {
                        Debug.LogError("Failed to parse: " + lines[j]+ "\n"+ e.Message+ "\n" + e.StackTrace);
                    }
                }else if ( lines[j].StartsWith( "object")) {
                    object objectResult = null;
                    Type expectedType = null;
                    // The target is chosen in a fixed order: an open list first, then an open
                    // array, then a struct field.
                    if (currentList != null) {
                        Type listType = currentList.GetType();
                        expectedType = listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
                    } else if (currentArray != null) {
                        expectedType = currentArray.GetType().GetElementType();
                    } else if (currentFieldIfStruct != null) {
                        expectedType = currentFieldIfStruct.FieldType;
                    }
                    if (expectedType == null) {
                        // With nowhere to put it, the whole nested block is stepped over.
                        // `continue` then moves past its `endobject`.
                        j = SkipObject(lines, j);
                        continue;
                    }
                    CheckObjectType(lines, j + 1, expectedType);
                     // The nested call starts on the `Fullname:` line and returns the index of its
                     // own `endobject`. The loop's `j++` then resumes after it.
                     j = FromJSon(lines, j + 1, false, out objectResult);
                    
                    if (currentList != null) {
                        currentList.Add(objectResult);
                    } else  if ( currentArray != null) {
                        
                        currentArray.SetValue(objectResult, arrayIndexCounter);
                        arrayIndexCounter++;
                                             
                    } else if (currentFieldIfStruct != null) {
                        // For struct-typed fields this assigns the fully read value in one step.
                        currentFieldIfStruct.SetValue(result, objectResult);
                    }
                } else if (j == i && lines[j].StartsWith("Fullname:")) {
                    string fullname = lines[j].Substring("Fullname:".Length);
                    Type type = Type.GetType(fullname);
                    result = Activator.CreateInstance(type);  
                }else if (lines[j].StartsWith("endobject")) {
                    return j;
                }
                
            }

            return lines.Length;
        }

        /// <summary>
        /// Does nothing when the index is past the end or the line is not a `Fullname:` line. A
        /// derived type passes when a base type is expected.
        /// </summary>
        static void CheckObjectType(string[] lines, int index, Type expectedType) {
            if (index >= lines.Length) {
                return;
            }
            string line = lines[index].TrimEnd('\r');
            if (line.StartsWith("Fullname:")) {
                string fullname = line.Substring("Fullname:".Length);
                Type type = Type.GetType(fullname);
                if (type == null || !expectedType.IsAssignableFrom(type)) {
                    throw new InvalidOperationException("Unexpected object type: " + fullname);
                }
            }
        }

        /// <summary>
        /// `j` is an `object` line, counted as depth 1. Nested `object` lines add one and each
        /// `endobject` removes one, so the returned index is the matching `endobject`. If it is
        /// never found, `lines.Length` is returned.
        /// </summary>
        static int SkipObject(string[] lines, int j) {
            int depth = 1;
            for (j = j + 1; j < lines.Length; j++) {
                if (lines[j].StartsWith("object")) {
                    depth++;
                } else if (lines[j].StartsWith("endobject")) {
                    depth--;
                    if (depth == 0) {
                        return j;
                    }
                }
            }
            return lines.Length;
        }
    }
}
