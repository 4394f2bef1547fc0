/*
 * Json.NET helpers: a contract resolver that drops chosen properties of one type, a converter for
 * the backend's dates, and the generic { "keys": ... } request body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalriTix.Core
{
    /// <summary>
    /// Serializes T without the properties named by the given expressions.
    /// </summary>
    public class DynamicContractResolver<T> : DefaultContractResolver
    {
        readonly List<string> ignoredMembers;

        public DynamicContractResolver(Expression<Func<T, object>>[] ignoredProperties)
        {
            ignoredMembers = ignoredProperties.Select(MemberName).ToList();
        }

        static string MemberName(Expression<Func<T, object>> property)
        {
            // A value-type property is boxed to object, so its lambda body is a Convert node that
            // wraps the member access. x => x.isPublic needs unwrapping, while x => x.name does
            // not. Anything other than a plain member access fails the cast.
            Expression body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);
            // A member is dropped when it is declared on T or one of T's base types and its name
            // is in the list. Same-named properties of other types are kept.
            if (member.DeclaringType.IsAssignableFrom(typeof(T)) && ignoredMembers.Contains(member.Name))
            {
                jsonProperty.Ignored = true;
            }
            return jsonProperty;
        }
    }

    /// <summary>
    /// Reads the backend's date strings into DateTime? (empty is null) and writes them back as ISO dates.
    /// </summary>
    public class JsonDatetimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Null, empty or whitespace-only text reads as null.
            if (reader.Value == null || reader.Value is string text && string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // The reader may already have parsed the string into a DateTime, in which case it is
            // returned as is. Any other value is parsed as invariant-culture text.
            if (reader.Value is DateTime date)
            {
                return date;
            }
            return DateTime.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value is written to the second, with no fraction and no offset or zone marker.
            writer.WriteValue(((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// The body of the location code batch calls: { "keys": [...] }.
    /// </summary>
    public class KeysBody<T>
    {
        public T keys { get; set; }

        public KeysBody(T keys)
        {
            this.keys = keys;
        }
    }
}
