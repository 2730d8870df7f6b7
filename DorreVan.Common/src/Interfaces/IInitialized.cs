namespace DorreVan.Common.Interfaces
{
    /// <summary>The program's features, as usage records name them.</summary>
    public enum FeatureName
    {
        Shop
    }

    /// <summary>A part that tells whether it has finished starting, and which feature it is.</summary>
    public interface IInitialized
    {
        bool IsFullyInitialized { get; }
        string Feature { get; }
        string PillarName { get; }
        string SubFeature { get; }
    }
}
