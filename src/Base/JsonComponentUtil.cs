using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using QuariBex.Common;

namespace QuariBex.Base
{
    /// <summary>
    /// A static methods class to help us with JSON serialization
    /// </summary>
    public abstract class JsonComponentUtil
    {
        /// <summary>
        /// Populate a new object from a JSON stream
        /// </summary>
        /// <typeparam name="T">The type of object to return</typeparam>
        /// <param name="strJson">The JSON stream to load the object from</param>
        /// <param name="parent">A parent to assign with the new object</param>
        /// <returns>A new object of the specified type</returns>
        public static T LoadFromJson<T>(string strJson, object parent = null)
        {
            // The stream starts at its first byte so ReadObject sees the whole text.
            var stream = new CloudStringStream { StringData = strJson, Position = 0 };
            var serializer = new DataContractJsonSerializer(typeof(T));
            var anObject = (T)serializer.ReadObject(stream);
            // The parent is assigned before Initialize runs, so Initialize can walk the parent
            // chain.
            if (anObject is IParent)
            {
                ((IParent)anObject).Parent = parent;
            }
            if (anObject is IInitialize)
            {
                ((IInitialize)anObject).Initialize();
            }
            return anObject;
        }

        /// <include file="Docs/docs.xml" path="docs/example[@name='JsonComponentUtil.LoadFromJson']/declcode/*"/>
        /// <include file="Docs/docs.xml" path="docs/example[@name='JsonComponentUtil.LoadFromJson']/example/*"/>
        public static T LoadFromXml<T>(string strXml, object parent = null)
        {
            var stream = new CloudStringStream { StringData = strXml, Position = 0 };
            var serializer = new DataContractSerializer(typeof(T));
            var anObject = (T)serializer.ReadObject(stream);
            if (anObject is IParent)
            {
                ((IParent)anObject).Parent = parent;
            }
            if (anObject is IInitialize)
            {
                ((IInitialize)anObject).Initialize();
            }
            return anObject;
        }

        #region SerializeToJson overloads

        /// <summary>
        /// Populate a new object to a JSON strean
        /// </summary>
        /// <typeparam name="T">The type of object to return</typeparam>
        /// <param name="anObject">The object to use to populate the JSON data</param>
        /// <param name="fRemoveNullObject">Indicates if to remove null data from output</param>
        /// <param name="fEscapeNonASCII">Indicates if to escape non-ascii characters</param>
        /// <returns>A JSON representation of the object</returns>
        public static string GetJsonFrom<T>(object anObject, bool fRemoveNullObject = true, bool fEscapeNonASCII = false) where T : class
        {
            return GetJsonFrom(anObject, typeof(T), fRemoveNullObject, fEscapeNonASCII);
        }

        /// <summary>
        /// The same, serialized as the object's own type.
        /// </summary>
        public static string GetJsonFrom(object anObject, bool fRemoveNullObject = true, bool fEscapeNonASCII = false)
        {
            return GetJsonFrom(anObject, anObject.GetType(), fRemoveNullObject, fEscapeNonASCII);
        }

        private static string GetJsonFrom(object anObject, Type type, bool fRemoveNullObject, bool fEscapeNonASCII)
        {
            var tempStream = new CloudStringStream();
            var serializer = new DataContractJsonSerializer(type);
            // WriteObject leaves Position at the end. StringData reads the whole buffer anyway, so
            // no rewind is needed.
            serializer.WriteObject(tempStream, anObject);
            string strJson = fRemoveNullObject
                ? tempStream.StringData.RemoveJsonNulls()
                : tempStream.StringData;

            return fEscapeNonASCII ? EncodeNonAsciiCharacters(strJson) : strJson;
        }

        #endregion

        /// <summary>
        /// Get a list of DataMembers from a type given the depth for recursive call evaluation
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to get the members list</param>
        /// <param name="nLevel">Maximum recursion level</param>
        /// <returns>A  of names structuring the DataMember stucture with their types</returns>
        public static DataContractList GetDataContractMembersLists(Type type, int nLevel)
        {
            int nCurrentLevel = 0;
            return GetDataContractMembersLists(type, nLevel, ref nCurrentLevel);
        }

        private static DataContractList GetDataContractMembersLists(Type type, int nLevel, ref int nCurrentLevel)
        {
            var resultList =
                new DataContractList();
            // A type whose base is generic, such as a subclass of List<X>, is described by its
            // first type argument, X. This step does not count toward the depth.
            if (type.BaseType != null && type.BaseType.GetGenericArguments().Length != 0)
            {
                return GetDataContractMembersLists(type.BaseType.GetGenericArguments()[0], nLevel, ref nCurrentLevel);
            }
            // nCurrentLevel is the current depth. Past nLevel the member's value is null; with
            // nLevel 1, nested object members come back null.
            nCurrentLevel++;
            if (nCurrentLevel > nLevel)
            {
                nCurrentLevel--;
                return null;
            }
            // Non-public properties count as well, as long as they carry [DataMember].
            foreach (var item in
                type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Where(
                    x => Attribute.IsDefined(x, typeof(DataMemberAttribute))).Select(
                    x => new
                             {
                                 Name = x.Name,
                                 PropertyType = x.PropertyType,
                                 Attributes = x.GetCustomAttributes(typeof(DataMemberAttribute), true)
                             }))
            {
                if (item.PropertyType.BaseType != null && item.PropertyType.BaseType.GetGenericArguments().Length != 0)
                {
                    Type[] aTypeGenericArguments = item.PropertyType.BaseType.GetGenericArguments();
                    // The key is the DataMember Name, or the property name for a [DataMember]
                    // without one.
                    resultList[((DataMemberAttribute[])item.Attributes)[0].Name ?? item.Name] = GetDataContractMembersLists(aTypeGenericArguments[0], nLevel, ref nCurrentLevel);
                }
                else if ((!item.PropertyType.IsPrimitive) && (item.PropertyType != typeof(string)))
                {
                    // Anything that is not primitive and not string is recursed into, including
                    // decimal, DateTime and enums.
                    resultList[((DataMemberAttribute[])item.Attributes)[0].Name ?? item.Name] = GetDataContractMembersLists(item.PropertyType, nLevel, ref nCurrentLevel);
                }
                else
                {
                    // Leaves hold the short CLR type name, e.g. "Int32" or "String".
                    resultList[((DataMemberAttribute[])item.Attributes)[0].Name ?? item.Name] = item.PropertyType.Name;
                }
            }

            // Stepping back restores the depth for the caller's next sibling member.
            nCurrentLevel--;
            return resultList;
        }

        /// <summary>
        /// Encode non-ASCII characters as Unicode code points
        /// </summary>
        /// <param name="strValue">The text to encode</param>
        /// <returns>A translated string that contains no non-ASCII characters</returns>
        public static string EncodeNonAsciiCharacters(string strValue)
        {
            var stringBuilder = new System.Text.StringBuilder();
            foreach (char c in strValue)
            {
                if (c > 127)
                {
                    // This character is too big for ASCII
                    string encodedValue = @"\u" + ((int)c).ToString("x4");
                    stringBuilder.Append(encodedValue);
                }
                else
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
