/// <summary>
/// The screen of a chapter's opening cutscene: its CutSceneController (on the cutscene camera, a
/// child) plays while the screen is shown and then starts the level.
/// </summary>
public class CutsceneScreen : ScreenBase
{
}
