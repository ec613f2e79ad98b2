/*
 * Stores editor notes per item and per crafting recipe and serves them by Guid. The two serialized
 * arrays hold the data; lookups go through two dictionaries built together, lazily, on the first
 * query. The fetch methods append a fresh entry to both the array and its dictionary when none
 * exists. OnModified drops both dictionaries so the next query rebuilds them from the arrays.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Services;
using Road.Assets;
using Road.Assets.Inventory;
using Bang;
using Murder.Core.Graphics;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Road.Editor;

public class ItemNotes
{
    [GameAssetId<ItemAsset>]
    public readonly Guid Item = Guid.Empty;
    [Murder.Attributes.Multiline]
    public readonly ImmutableArray<string> CanBeFoundAt = ImmutableArray<string>.Empty;

    public ItemNotes() { }
    public ItemNotes(Guid item) { Item = item; }
}
public class RecipeNotes
{
    [GameAssetId<CraftingRecipeAsset>]
    public readonly Guid Recipe;
    [Murder.Attributes.Multiline]
    public readonly string? Notes;
    public RecipeNotes() { Recipe = Guid.Empty; }
    public RecipeNotes(Guid recipe) { Recipe = recipe; }
}

/// <summary>
/// Editor notes for items and crafting recipes.
/// </summary>
[HideInEditor]
public class ItemNotesTrackerAsset : GameAsset
{
    /// <summary>
    /// Null until the first lookup and after any modification; BuildCache fills this and
    /// _recipesCache in the same call.
    /// </summary>
    private Dictionary<Guid, ItemNotes>? _notesCache;
    private Dictionary<Guid, RecipeNotes>? _recipesCache;

    public override string EditorFolder => "_Hidden";

    [Serialize]
    public ImmutableArray<ItemNotes> Notes { get; private set; } = ImmutableArray<ItemNotes>.Empty;
    [Serialize]
    public ImmutableArray<RecipeNotes> RecipeNotes { get; private set; } = ImmutableArray<RecipeNotes>.Empty;

    public ItemNotesTrackerAsset() { }

    /// <summary>
    /// Fetch the notes for the given item. If it doesn't exist, create automatically.
    /// </summary>
    public ItemNotes FetchNotesFor(Guid guid)
    {
        // This call also guarantees _notesCache is built, which the dictionary insert below relies
        // on.
        var notes = TryFetchNotesFor(guid);
        if (notes is null)
        {
            notes = new ItemNotes(guid);
            // Appending to the array keeps the new entry in the serialized data; the dictionary
            // insert makes it visible to later lookups without a rebuild.
            Notes = Notes.Add(notes);
            _notesCache[guid] = notes;
        }
        return notes;
    }

    /// <summary>
    /// Fetch the notes for the given recipe. If it doesn't exist, create automatically.
    /// </summary>
    public RecipeNotes FetchRecipeNotesFor(Guid guid)
    {
        var notes = TryFetchRecipeNotesFor(guid);
        if (notes is null)
        {
            notes = new RecipeNotes(guid);
            RecipeNotes = RecipeNotes.Add(notes);
            _recipesCache[guid] = notes;
        }
        return notes;
    }

    /// <summary>
    /// Try fetch the notes for the given item, or null if it doesn't exist.
    /// </summary>
    [MemberNotNull(nameof(_notesCache))]
    public ItemNotes? TryFetchNotesFor(Guid guid)
    {
        if (_notesCache is null) BuildCache();

        if (!_notesCache.TryGetValue(guid, out var notes)) { return null; }

        return notes!;
    }
    [MemberNotNull(nameof(_recipesCache))]
    public RecipeNotes? TryFetchRecipeNotesFor(Guid guid)
    {
        // Building here rebuilds the item dictionary as well, since BuildCache replaces both.
        if (_recipesCache is null) BuildCache();
        if (!_recipesCache.TryGetValue(guid, out var notes)) { return null; }

        return notes!;
    }
    [MemberNotNull(nameof(_notesCache))]
    [MemberNotNull(nameof(_recipesCache))]
    private void BuildCache()
    {
        _notesCache = new();
        _recipesCache = new();
        // If two entries share an id, the later one wins in the dictionary.
        foreach (var notes in Notes)
        {
            _notesCache[notes.Item] = notes;
        }
        foreach (var notes in RecipeNotes)
        {
            _recipesCache[notes.Recipe] = notes;
        }
    }

    /// <summary>
    /// Both dictionaries are discarded and rebuilt from the arrays on the next lookup.
    /// </summary>
    protected override void OnModified()
    {
        base.OnModified();
        _notesCache = null;
        _recipesCache = null;
    }
}
