namespace Road.Core;

/// <summary>
/// Asset ids (as text) of the prefabs of characters and things that cutscenes find in a world by the prefab they were
/// made from, or spawn from it.
/// </summary>
public static class RoadNpcIds
{
    public const string Fang = "81b75b9d-f22e-469b-bffc-7866f70b2ac3";
    public const string FangLabDoor = "78b4caf4-aa92-46d1-b28c-5296290e55f5";
    public const string Vara = "48d1f0b3-7992-47aa-aacf-e9b32551f730";
    public const string Banger = "81414f63-5e9a-47a2-a03e-7d508e6d8726";
    public const string Finnegan = "695e9d7b-f29e-4a78-ac5d-55a63a883870";
    public const string Coop = "b56bb007-38dd-4aba-8fc5-2af16c1b8507";
    public const string HomeBoy = "964c870a-4bd1-4936-97e7-f4ca909ba453";
    public const string Olio = "3ff51102-04d9-4190-b8d3-3f3ca692486b";
}
