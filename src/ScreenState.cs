/*
 * Lifecycle stages of a screen: sliding in, fully shown, sliding out and not shown.
 */
namespace SaveUs
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
