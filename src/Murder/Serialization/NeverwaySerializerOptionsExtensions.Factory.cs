/*
 * Builds the System.Text.Json options used for serialization, with a resolver modifier that
 * adjusts each object contract. For an interface or abstract class, it registers each concrete,
 * non-generic implementation found in the loaded assemblies as a derived type named by its full
 * name. It gives init-only fields a reflection setter. It also adds non-public fields, and
 * properties with a non-public setter, that carry an attribute named SerializeAttribute, walking
 * up through the base types.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Murder.Serialization
{
    public static partial class NeverwaySerializerOptionsExtensions
    {
        /// <summary>
        /// Covers instance members of any visibility. Each use adds DeclaredOnly so every class
        /// level is read once.
        /// </summary>
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Fields are written and read, readonly ones included, and so are non-public fields marked
        /// [Serialize]; read-only properties are skipped. Values held as an interface or abstract
        /// class carry their type name in "$type".
        /// </summary>
        private static JsonSerializerOptions JsonSerializerOptionsFactory()
        {
            return new JsonSerializerOptions()
            {
                IncludeFields = true,
                IgnoreReadOnlyFields = false,
                IgnoreReadOnlyProperties = true,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver() { Modifiers = { IncludeSerializedFields } }
            };
        }

        private static void IncludeSerializedFields(JsonTypeInfo typeInfo)
        {
            // Collections, dictionaries and primitive values pass through untouched; only object
            // contracts are changed.
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            // A type with no concrete implementation keeps plain handling. ImplementationsOf scans
            // the assemblies again in the loop below.
            if ((typeInfo.Type.IsInterface || typeInfo.Type.IsAbstract) && ImplementationsOf(typeInfo.Type).Any())
            {
                // A runtime type missing from the list is written as its nearest listed ancestor
                // instead of failing.
                typeInfo.PolymorphismOptions = new JsonPolymorphismOptions() { UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor };
                foreach (Type derived in ImplementationsOf(typeInfo.Type))
                {
                    // The discriminator is the full type name. An IInteraction holding
                    // SellItemsInteraction is written with "$type":
                    // "Road.Interactions.SellItemsInteraction".
                    typeInfo.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(derived, derived.FullName!));
                }
            }

            foreach (JsonPropertyInfo property in typeInfo.Properties)
            {
                // Readonly fields are listed without a setter; FieldInfo.SetValue lets
                // deserialization fill them anyway.
                if (property.Set is null && property.AttributeProvider is FieldInfo { IsInitOnly: true } field)
                {
                    property.Set = field.SetValue;
                }
            }

            for (Type? type = typeInfo.Type; type is not null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(InstanceFields | BindingFlags.DeclaredOnly))
                {
                    // The attribute is matched by its type name, so an attribute called
                    // SerializeAttribute from any namespace counts.
                    if (field.IsPublic || !field.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeAttribute"))
                    {
                        continue;
                    }

                    // The JSON name is the field name as declared, such as "_chest" in
                    // SellItemsInteraction.
                    JsonPropertyInfo property = typeInfo.CreateJsonPropertyInfo(field.FieldType, field.Name);
                    property.Get = field.GetValue;
                    property.Set = field.SetValue;
                    typeInfo.Properties.Add(property);
                }

                // [Serialize] properties with a private setter are written too, in place of the
                // read-only entry the defaults would skip.
                foreach (PropertyInfo p in type.GetProperties(InstanceFields | BindingFlags.DeclaredOnly))
                {
                    if (p.SetMethod is null || p.SetMethod.IsPublic || !p.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeAttribute"))
                    {
                        continue;
                    }

                    // Removing the default entry first keeps two properties with the same name out
                    // of the contract.
                    if (typeInfo.Properties.FirstOrDefault(x => x.Name == p.Name) is { } existing)
                    {
                        typeInfo.Properties.Remove(existing);
                    }

                    JsonPropertyInfo property = typeInfo.CreateJsonPropertyInfo(p.PropertyType, p.Name);
                    property.Get = p.GetValue;
                    property.Set = p.SetValue;
                    typeInfo.Properties.Add(property);
                }
            }
        }

        /// <summary>
        /// Only non-dynamic assemblies are scanned. When an assembly loads only partly, the types
        /// that did load are used and OfType drops the null entries.
        /// </summary>
        private static IEnumerable<Type> ImplementationsOf(Type baseType) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); } })
                .Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && baseType.IsAssignableFrom(t));
    }
}
