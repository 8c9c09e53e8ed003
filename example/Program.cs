// The host: sets the folders and the screen, registers the scenes, starts the game and runs its frames.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
