/// <summary>
/// Camera modes of CamController.
/// </summary>
public enum Cam
{
    Intro, Follow, Outro
}
