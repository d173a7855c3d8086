namespace DSolitaire
{
    /// <summary>
    /// Transition phases of a screen.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
    /// <summary>
    /// Represents the possible movements of a cell over the board.
    /// </summary>
    enum Direction {
        /// <summary>
        /// Moving to the left     ←
        /// </summary>
        Left,
        /// <summary>
        /// Moving to the right    →
        /// </summary>
        Right,
        /// <summary>
        /// Moving Downwards       ↓
        /// </summary>
        Down,
        /// <summary>
        /// Moving Upwards         ↑
        /// </summary>
        Up
    }
}
