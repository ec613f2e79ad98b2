using Murder.Assets.Localization;
using System;

namespace Road.Core;

public static partial class RoadLanguages
{
	/// <summary>
	/// Gets the next available language, moving by <paramref name="direction"/> and wrapping around the array.
	/// </summary>
	public static LanguageId GetNextAvailableLanguageIndex(int direction)
	{
		// When the current language is not in the list, IndexOf gives -1, so the search starts
		// just before the first entry.
		int lastIndex = AvailableLanguages.IndexOf(RoadGame.Preferences.Language) + direction;
		// Steps past either end wrap to the opposite end: with three languages, index 2 plus 1
		// gives 0.
		if (lastIndex < 0)
		{
			lastIndex = AvailableLanguages.Length - 1;
		}
		else if (lastIndex >= AvailableLanguages.Length)
		{
			lastIndex = 0;
		}

		return AvailableLanguages[lastIndex];
	}
}
