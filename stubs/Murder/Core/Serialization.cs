// Stand-in for the engine's reading of game data with the game's serializer options (Murder.Serialization), written
// from this game's calls: the game's options, plus what its asset files hold that they can't read alone.
using System.Collections.Immutable;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Bang;

namespace Murder.Serialization
{
    internal static class GameDataSerialization
    {
        /// <summary>
        /// <paramref name="options"/>, plus: a <see cref="Type"/> is its full name, an enum value its name, and the
        /// closed generic components that <paramref name="lookup"/> lists (state machines, interactions) are kinds of
        /// the interfaces they implement, named in "$type" as C# writes them, e.g.
        /// <c>Bang.StateMachines.StateMachineComponent&lt;Road.StateMachines.MainMenu&gt;</c>.
        /// </summary>
        public static JsonSerializerOptions WithGameData(JsonSerializerOptions options, ComponentsLookup? lookup)
        {
            Type[] generics = lookup?.ComponentsIndex.Keys.Where(t => t.IsGenericType && !t.ContainsGenericParameters).ToArray() ?? [];
            JsonSerializerOptions result = new(options)
            {
                TypeInfoResolver = (options.TypeInfoResolver ?? new DefaultJsonTypeInfoResolver()).WithAddedModifier(info => AddGameData(info, generics))
            };
            result.Converters.Add(new TypeNameConverter());
            result.Converters.Add(new JsonStringEnumConverter());
            return result;
        }

        private static void AddGameData(JsonTypeInfo info, Type[] generics)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            if (generics.Contains(info.Type))
            {
                // What the component holds (an interaction in a private field) is its data too: "_interaction" is "Interaction".
                foreach (FieldInfo field in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    string name = char.ToUpperInvariant(field.Name.TrimStart('_')[0]) + field.Name.TrimStart('_')[1..];
                    if (info.Properties.Any(p => p.Name == name)) continue;
                    JsonPropertyInfo property = info.CreateJsonPropertyInfo(field.FieldType, name);
                    property.Get = field.GetValue;
                    property.Set = field.SetValue;
                    info.Properties.Add(property);
                }
            }
            // A default ImmutableArray (a list the data left out) is left out again: it has no items to write.
            foreach (JsonPropertyInfo p in info.Properties.Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ImmutableArray<>)))
                p.ShouldSerialize = (_, value) => !value!.Equals(Activator.CreateInstance(p.PropertyType));
            if (!(info.Type.IsInterface || info.Type.IsAbstract)) return;
            foreach (Type t in generics)
            {
                if (!info.Type.IsAssignableFrom(t)) continue;
                info.PolymorphismOptions ??= new JsonPolymorphismOptions { UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor };
                info.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(t, Name(t)));
            }
        }

        /// <summary>The name of <paramref name="t"/> as C# writes it: <c>A.B&lt;C.D&gt;</c>.</summary>
        public static string Name(Type t) => !t.IsGenericType ? t.FullName! :
            $"{t.GetGenericTypeDefinition().FullName![..t.GetGenericTypeDefinition().FullName!.IndexOf('`')]}<{string.Join(",", t.GetGenericArguments().Select(Name))}>";
    }

    /// <summary>Reads and writes a <see cref="Type"/> as its full name, found among the loaded assemblies.</summary>
    internal class TypeNameConverter : JsonConverter<Type>
    {
        public override Type? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string name = reader.GetString() ?? string.Empty;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t is not null)
                ?? throw new JsonException($"No type named {name}.");
        }

        public override void Write(Utf8JsonWriter writer, Type value, JsonSerializerOptions options) => writer.WriteStringValue(value.FullName);
    }
}
