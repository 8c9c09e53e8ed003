/// <summary>
/// Eight directions relative to the player. BHVRebound casts 0..7 onto the first eight in this
/// order (up, right, down, left, then the diagonals), so None must stay last.
/// </summary>
public enum OctogonalDirection
{
    Top, Right, Bottom, Left, TopLeft, TopRight, BottomLeft, BottomRight, None
}
