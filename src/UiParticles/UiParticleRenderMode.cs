/*
 * Chooses between plain and stretched billboard rendering for UI particles.
 */
namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard,
        StreachedBillboard
    }
}
