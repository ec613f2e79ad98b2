namespace Road.Core;

//Please add new animations to the end of the list.
//Used animation IDs should be kept forever, saves depend on this.
public enum PlayerAnimation
{
    /// <summary>
    /// Values are explicit and stored in saves; never change or reuse a number, append only.
    /// </summary>
    Idle = 0,
    Sit = 1,
    Pickup = 2,
    Crawl = 3,
    Attack = 4,
    Defend = 5,
    Death = 6,
    Drink = 7,
    Carry = 8,
    Fall = 9,
    Jump = 10,
    Vomit = 11,
    Eat = 12,
    Mindworm = 13,
    KillYourself = 14,
    Slide = 15,
    FallSide = 16,
    NoLegs = 17,
    Hook = 18,
    AgainstWind = 19,
    Lean = 20,
    Tired = 21,
    Process = 22,
    LookDown = 23,
    Awkward = 24,
    Land = 25,
    Apologize = 26,
    PullPipe = 27,
    Backpack = 28,
    BreakLegs = 29,
    Clash = 30,
    LookDownAwkward = 31,
    LookDownAndGestureAwkward = 32,
    Heal = 33,
    Stumble = 34,

    Defrag = 35,
    VomitWhileDefrag = 36,
    Curl = 37,

    LookBack = 38,
    Nod = 39,
    PeekBack = 40,
    LookSword = 41,

    DeathWithN17 = 42,
    ClimbLadder = 43,
    
    Facepalm = 44,
    
    Paint = 45,

    Scooter = 46,
    Write = 47,
    ThrowItem = 48,
    Umbrella = 49,
    JumpOnLedge = 50,
    
    /// <summary>
    /// Used by the shield <see cref="Road.Assets.PlayerClothesStatus.City"/>
    /// </summary>
    Shield = 51,

    AttackStick = 52,
    Planting = 53,
    /// <summary>
    /// The next animation should take 55.
    /// </summary>
    FightLakkan = 54,
}
