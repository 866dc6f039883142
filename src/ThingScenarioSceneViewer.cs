/// <summary>
/// The scene itself: the terrain and the static viewpoints.
/// </summary>
public class ThingScenarioSceneViewer : Thing
{
}
