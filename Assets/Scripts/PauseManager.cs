/// <summary>
/// Whether the game is paused; player behaviours ignore input while it is.
/// </summary>
public class PauseManager
{
    private static PauseManager mInstance;

    public static PauseManager Instance
    {
        get { return mInstance ?? (mInstance = new PauseManager()); }
    }

    private bool mIsGamePaused;

    public bool IsGamePaused()
    {
        return mIsGamePaused;
    }

    public void PauseGame()
    {
        mIsGamePaused = true;
    }

    public void ResumeGame()
    {
        mIsGamePaused = false;
    }
}
