using Murder.Assets.Localization;
using System.Collections.Immutable;

namespace Road.Core;

public static partial class RoadLanguages
{
    /// <summary>
    /// The languages the options menu cycles through, in this order.
    /// </summary>
    public static readonly ImmutableArray<LanguageId> AvailableLanguages =
        [LanguageId.English, LanguageId.EnIn, LanguageId.es, LanguageId.Japanese, LanguageId.pt_BR];
}
