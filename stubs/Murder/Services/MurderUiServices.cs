// Stand-in for the engine's UI box settings (Murder.Services.MurderUiServices), written from this game's calls.
using Murder.Core.Graphics;
using Murder.Core.Input;

namespace Murder.Services;

public static class MurderUiServices
{
    /// <summary>How a centered message box looks.</summary>
    public struct BoxUiInfo
    {
        public Guid NineSliceGuid;
        public Color? BackgroundFadeColor;
        public Color TextColor;
        public Color BorderColor;
        public float BoxFade = 1;
        public float TextFade = 1;
        public int Width = 200;
        public int ExtraHeight;

        public BoxUiInfo() { }

        /// <summary>White faded by <see cref="BoxFade"/>.</summary>
        public readonly Color WhiteFadeColor => Color.White * BoxFade;
    }

    /// <summary>The buttons under a message box.</summary>
    public struct ButtonInfo
    {
        public Guid Sprite;
        public IList<string> ButtonsText = [];
        public bool IsButtonValid;
        public Color ButtonTextColor;
        public Color ButtonBorderColor;
        public MenuInfo? MenuInfo;

        public ButtonInfo() { }
    }
}
