using Murder;
using Road.Assets;

namespace Road.Systems.Ui;

public partial class DialogueUiSystem
{
    /// <summary>
    /// Takes the text box and font of <paramref name="speaker"/>'s asset, where it has its own;
    /// otherwise the text box goes back to the skin's default and the font stays as given.
    /// </summary>
    private static void UpdateTextboxAndFont(Guid speaker, ref Guid? textBox, ref int font)
    {
        RoadSpeakerAsset? asset = Game.Data.TryGetAsset<RoadSpeakerAsset>(speaker);

        textBox = asset?.CustomTextBox;
        if (asset?.CustomFont is int customFont)
        {
            font = customFont;
        }
    }
}
