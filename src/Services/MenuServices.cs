/*
 * Builds MenuInfo or GenericMenuInfo from option lists, arrays, enumerables or a bare length.
 * Every overload sets Sounds to the UI sound database's BaseMenu, so all menus made here share the
 * same sounds. Each call resolves the library and sound database again.
 */
using Murder.Core.Input;
using Murder.Services;

namespace Road.Services;

static class MenuServices
{
    public static MenuInfo CreateMenuInfo(List<MenuOption> options)
    {
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    public static MenuInfo CreateMenuInfo(IList<string> options)
    {
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    public static MenuInfo CreateMenuInfo(params string[] options)
    {
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// Only this overload and its MenuOption twin set VisibleItems. The others leave MenuInfo's own
    /// default.
    /// </summary>
    public static MenuInfo CreateMenuInfo(IEnumerable<string> options, int visibleItems)
    {
        return new MenuInfo(options)
        {
            VisibleItems = visibleItems,
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }


    public static MenuInfo CreateMenuInfo(params MenuOption[] options)
    {
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    public static MenuInfo CreateMenuInfo(IEnumerable<MenuOption> options, int visibleItems)
    {
        return new MenuInfo(options)
        {
            VisibleItems = visibleItems,
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// Creates a menu sized by count alone, with no option texts given.
    /// </summary>
    public static MenuInfo CreateMenuInfo(int length)
    {
        return new MenuInfo(length)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// The generic version keeps typed option values rather than strings.
    /// </summary>
    public static GenericMenuInfo<T> CreateMenuInfo<T>(T[] options) where T : notnull
    {
        return new GenericMenuInfo<T>(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }
}
