/*
 * Asset describing one piece of in-game software: its localized file name, icon sprite, window
 * rectangle, the Software value and a list of SituationComponent resources.
 */
using Bang.Components;
using Bang.Interactions;
using System.Collections.Immutable;
using Microsoft.Xna.Framework.Input;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using System.Numerics;
using Murder.Utilities;
using Road.Core;

namespace Road.Assets
{
    public class SoftwareAsset : GameAsset
    {
        public override char Icon => '\uF5FC';
        public override string EditorFolder => "#" + Icon + "Software";

        /// <summary>
        /// LocalizedFileName, SoftwareIcon and Software have no initializers, so they start at
        /// their type defaults unless set.
        /// </summary>
        public readonly LocalizedString LocalizedFileName;
        public readonly AssetRef<SpriteAsset> SoftwareIcon; 

        [Tooltip("16 px will be used for header and border")]
        public readonly Rectangle WindowSize = new(10, 10, 100, 80);

        public readonly Software Software;

        public readonly ImmutableArray<SituationComponent> Resources = ImmutableArray<SituationComponent>.Empty;
    }
}
