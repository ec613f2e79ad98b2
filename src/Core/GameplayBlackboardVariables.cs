/*
 * Integer codes for two blackboard variables: story progression runs 0 to 3 and Fiona's clothes 0
 * to 4. The clothes codes match the PlayerClothes ordinals, Pajamas 0 through Bloodied 4, and not
 * those of PlayerClothesStatus.
 */
namespace Road.Core;

public static class GameplayBlackboardVariables
{
    public const int StoryProgression_Apartment = 0;
    public const int StoryProgression_WentToIsland = 1;
    public const int StoryProgression_DiedInIsland = 2;
    public const int StoryProgression_InsideNeverway = 3;

    public const int FionaClothes_Pajamas = 0;
    public const int FionaClothes_Hoodie = 1;
    public const int FionaClothes_City = 2;
    public const int FionaClothes_Virtual = 3;
    public const int FionaClothes_Bloodied = 4;
}
