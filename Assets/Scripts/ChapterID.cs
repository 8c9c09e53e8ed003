/// <summary>
/// Chapter numbers as the profile and config tables use them (1-based): 1 the bonus chapter,
/// 2 the tutorial, 3 to 7 the story chapters.
/// </summary>
public enum ChapterID
{
    MinimunValue = 1, Tutorial, Chapter1, Chapter2, Chapter3, Chapter4, Count
}
