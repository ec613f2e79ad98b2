/*
 * Holds one shared set of JSON serializer options, created once at class initialization.
 */
using System.Text.Json;
using Murder.Serialization;
#nullable disable

namespace Murder.Serialization
{
    public static partial class NeverwaySerializerOptionsExtensions
    {
        /// <summary>
        /// Static and readonly, so every caller shares this same options instance.
        /// </summary>
        public static readonly JsonSerializerOptions Options = JsonSerializerOptionsFactory();
    }
}
