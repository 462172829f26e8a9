/*
 * Swipe directions: none, four straight ones and four diagonal ones.
 */
namespace GalraNix
{
    public enum Swipe
    {
        None,
        Up,
        Down,
        Left,
        Right,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }
}
