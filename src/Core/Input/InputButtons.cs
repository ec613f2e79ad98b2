using Murder.Core.Input;

namespace Road.Core.Input;

/// <summary>
/// I'm leaving this by the book (with constants).
/// </summary>
public class InputButtons : MurderInputButtons
{
   /// <summary>
   /// Codes are shared with the base button constants; gaps are left for them, so new values must
   /// avoid numbers already used there.
   /// </summary>
   public const int Pick = 0;
   public const int Interact = 1;

    /// <summary>
    /// Used and pull items from the hud
    /// </summary>
   public const int UseItem = 2;

   public const int Dash = 7;
   public const int Skip = 8;

   public const int Sit = 10;

   /// <summary>
   /// Attack with sword in a situation like the item fight
   /// </summary>
   public const int Attack = 11;

   public const int SubmitWithEnter = 12;

   public const int EquipItem = 13;

    /// <summary>
    /// Sends debug message to the cosmic cat server
    /// </summary>
   public const int SendDebug = 14;

   public const int LeftFlipper = 15;
   public const int RightFlipper = 16;

   /// <summary>
   /// Bound from the player's controls, like Interact or Dash.
   /// </summary>
   public const int LookAt = 19;
   public const int Interface = 20;
   public const int UI_World = 21;
   public const int UI_Map = 22;
}
