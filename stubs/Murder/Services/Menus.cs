// Stand-in for the engine's menu types (MenuInfo, GenericMenuInfo<T>, MenuOption, MenuSounds),
// written from this game's calls. Navigation is real: moving skips options that are not enabled.
using Murder.Core;
using Murder.Core.Sounds;
using Murder.Services;

namespace Murder.Core.Sounds
{
    public struct MenuSounds
    {
        public SoundEventId SelectionChange;
        public SoundEventId MenuSubmit;
        public SoundEventId MenuCancel;
        public SoundEventId TabSwitchChange;

        /// <summary>Plays the selection-change sound.</summary>
        public readonly void Play() => SoundServices.Play(SelectionChange);
    }
}

namespace Murder.Core.Input
{
    public readonly struct MenuOption
    {
        public readonly string Text = string.Empty;
        public readonly bool Selectable = true;
        public bool SoundOnClick { get; init; } = true;
        /// <summary>Whether choosing the option does anything; it follows <see cref="Selectable"/> unless set.</summary>
        public bool Enabled { get; init; } = true;

        public MenuOption() { }
        public MenuOption(bool selectable) => Enabled = Selectable = selectable;
        public MenuOption(string text) => Text = text;
        public MenuOption(string text, bool selectable)
        {
            Text = text;
            Enabled = Selectable = selectable;
        }
    }

    /// <summary>Selection state of a menu whose options are of type <typeparamref name="T"/>.</summary>
    public struct GenericMenuInfo<T>
    {
        public T[] Options;
        public MenuSounds Sounds;

        public int Selection { get; private set; }
        public int PreviousSelection { get; private set; }
        public float LastMoved { get; private set; }
        public float LastPressed { get; private set; }
        public bool Canceled;
        public bool IsSelectable = true;
        public bool Disabled;
        public int Scroll;
        public float SmoothScroll;
        public int VisibleItems = 999;
        public int VisibleStart;
        public int CapacityToShowUi;
        public bool ForceSelectedCard;
        public int HorizontalPadding;
        public bool IsVertical = true;
        public int OverflowX;
        public int OverflowY;

        public GenericMenuInfo(T[] options)
        {
            Options = options;
        }

        public int Index { readonly get => Selection; set => Select(value); }
        public readonly int Length => Options?.Length ?? 0;
        public readonly bool HasOptions => Length > 0;
        public readonly T? Selected => Selection >= 0 && Selection < Length ? Options[Selection] : default;

        public readonly bool IsOnIndex(int index) => Selection == index;

        public void Select(int index) => Select(index, Game.NowUnscaled);

        public void Select(int index, float now)
        {
            Canceled = false;
            if (index != Selection)
            {
                PreviousSelection = Selection;
                LastMoved = now;
            }
            Selection = Length == 0 ? 0 : System.Math.Clamp(index, 0, Length - 1);
            ClampScroll();
        }

        public void Press(float now) => LastPressed = now;
        public void Cancel() => Canceled = true;

        public void MoveY(int direction) => Select(Selection + direction);
        public void MoveX(int direction) => Select(Selection + direction);
        public void Clamp() => Select(Selection);
        public void SetSelectable(bool selectable) => IsSelectable = selectable;
        public void Disable(bool value = true) => Disabled = value;

        public readonly void PlaySfx(bool submit = true) => SoundServices.Play(submit ? Sounds.MenuSubmit : Sounds.SelectionChange);

        private void ClampScroll()
        {
            if (VisibleItems <= 0) return;
            if (Selection < Scroll) Scroll = Selection;
            else if (Selection >= Scroll + VisibleItems) Scroll = Selection - VisibleItems + 1;
            Scroll = System.Math.Clamp(Scroll, 0, System.Math.Max(0, Length - VisibleItems));
        }
    }

    /// <summary>Selection state of a menu of <see cref="MenuOption"/>.</summary>
    public struct MenuInfo
    {
        public MenuOption[] Options = [];
        public MenuSounds Sounds;
        public Portrait[] Icons = [];

        public int Selection { get; private set; }
        public int PreviousSelection { get; private set; }
        public float LastMoved { get; set; }
        public float LastMovedSucessfully { get; private set; }
        public float LastPressed { get; private set; }

        /// <summary>How many times the current selection was pressed since the selection last moved.</summary>
        public int AttemptedPressCurrentSelection { get; private set; }
        public bool Canceled;
        public bool IsSelectable = true;
        public bool Disabled;
        public bool AcceptPressInputFeedback = true;
        public int CapacityToShowUi;
        public int Scroll;
        public float SmoothScroll;
        public int VisibleItems = 999;
        public int HorizontalPadding;
        public bool IsVertical = true;
        public int OverflowX;
        public int OverflowY;

        public MenuInfo() { }

        public MenuInfo(MenuOption[] options, int selection = 0)
        {
            Options = options;
            Selection = System.Math.Clamp(selection, 0, System.Math.Max(0, options.Length - 1));
        }

        public MenuInfo(IEnumerable<MenuOption> options, int selection = 0) : this(options.ToArray(), selection) { }

        public MenuInfo(params string[] options) : this(options.Select(o => new MenuOption(o)).ToArray()) { }

        public MenuInfo(IEnumerable<string> options) : this(options.Select(o => new MenuOption(o)).ToArray()) { }

        public MenuInfo(int length, int selection = 0) : this(Enumerable.Range(0, length).Select(_ => new MenuOption(true)).ToArray(), selection) { }

        public int Index { readonly get => Selection; set => Select(value); }
        public readonly int Length => Options.Length;
        public readonly bool HasOptions => Options.Length > 0;
        public readonly bool HasAvailableOptions => Options.Any(o => o.Enabled);
        public readonly int LargestOptionText => Options.Length == 0 ? 0 : Options.Max(o => o.Text.Length);

        public readonly string GetSelectedOptionText() => Selection >= 0 && Selection < Length ? Options[Selection].Text : string.Empty;

        public readonly bool IsEnabled(int index) => index >= 0 && index < Length && Options[index].Enabled;

        /// <summary>
        /// The first enabled option at <paramref name="direction"/> from the selection or further on in
        /// that direction (forward when 0), or -1 when there is none. The scan moves one option at a
        /// time; <paramref name="step"/> is accepted for the grid menus that pass it and not used.
        /// </summary>
        public readonly int NextAvailableOption(int direction, int step)
        {
            int sign = direction < 0 ? -1 : 1;
            for (int i = Selection + direction; i >= 0 && i < Length; i += sign)
            {
                if (Options[i].Enabled) return i;
            }

            return -1;
        }

        /// <summary>The first enabled option from the selection on, or -1 when there is none.</summary>
        public readonly int NextAvailableOption() => NextAvailableOption(0, 1);

        /// <summary>The enabled option nearest <paramref name="index"/> going <paramref name="direction"/>, wrapping around; <paramref name="index"/> when none is enabled.</summary>
        private readonly int WrapToEnabled(int index, int direction)
        {
            if (Length == 0) return 0;
            int step = direction >= 0 ? 1 : -1;
            int start = ((index % Length) + Length) % Length;
            for (int i = 0; i < Length; i++)
            {
                int candidate = ((start + step * i) % Length + Length) % Length;
                if (Options[candidate].Enabled) return candidate;
            }
            return start;
        }

        public void Select(int index) => Select(index, Game.NowUnscaled);

        public void Select(int index, float now, bool sound = false)
        {
            Canceled = false;
            int target = Length == 0 ? 0 : System.Math.Clamp(index, 0, Length - 1);
            if (target != Selection)
            {
                PreviousSelection = Selection;
                LastMovedSucessfully = now;
                AttemptedPressCurrentSelection = 0;
                if (sound) SoundServices.Play(Sounds.SelectionChange);
            }
            LastMoved = now;
            Selection = target;
            ClampScroll();
        }

        /// <summary>Index of the next enabled option after the selection, wrapping around.</summary>
        public readonly int Next() => WrapToEnabled(Selection + 1, 1);

        /// <summary>Index of the enabled option before the selection, wrapping around.</summary>
        public readonly int Previous() => WrapToEnabled(Selection - 1, -1);

        /// <summary>Moves to the next enabled option in <paramref name="direction"/>, wrapping around.</summary>
        public void MoveY(int direction) => Select(WrapToEnabled(Selection + direction, direction), Game.NowUnscaled, sound: true);
        public void MoveX(int direction) => MoveY(direction);

        public void Press(float now)
        {
            LastPressed = now;
            AttemptedPressCurrentSelection++;
        }

        public void Cancel() => Canceled = true;

        /// <summary>Back to the first option, with nothing pressed or canceled.</summary>
        public void Reset()
        {
            Selection = PreviousSelection = Scroll = AttemptedPressCurrentSelection = 0;
            SmoothScroll = 0;
            Canceled = false;
        }

        public void Clamp() => Select(Selection);

        public void Resize(int length)
        {
            MenuOption[] options = new MenuOption[length];
            for (int i = 0; i < length; i++)
            {
                options[i] = i < Options.Length ? Options[i] : new MenuOption(true);
            }
            Options = options;
            Clamp();
        }

        public void SetSelectable(bool selectable) => IsSelectable = selectable;
        public void Disable(bool value = true) => Disabled = value;

        /// <summary>Turns the option at <paramref name="index"/> off.</summary>
        public void SetDisabled(int index)
        {
            if (index < 0 || index >= Length) return;
            Options[index] = new MenuOption(Options[index].Text, false) { SoundOnClick = Options[index].SoundOnClick };
        }

        public void SelectFirstEnabledOption(bool clampToLast = false)
        {
            if (HasAvailableOptions) Select(WrapToEnabled(clampToLast ? Selection : 0, 1));
        }

        public readonly void PlaySfx(bool submit = true) => SoundServices.Play(submit ? Sounds.MenuSubmit : Sounds.SelectionChange);

        private void ClampScroll()
        {
            if (VisibleItems <= 0) return;
            if (Selection < Scroll) Scroll = Selection;
            else if (Selection >= Scroll + VisibleItems) Scroll = Selection - VisibleItems + 1;
            Scroll = System.Math.Clamp(Scroll, 0, System.Math.Max(0, Length - VisibleItems));
        }
    }
}
