namespace FENLEVIA.Sdb
{
    /// <summary>
    /// Keys that name the per-skin colour settings: particle and trail.
    /// </summary>
    public enum CharSkinKeys
    {
        ParticleColor,
        TrailColor
    }
}
