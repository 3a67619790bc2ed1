/*
 * Selects between the picking pass and the normal scene pass.
 */
namespace SaveUs
{
    public enum RenderMode
    { 
        Picking,
        Scene
    }
}
