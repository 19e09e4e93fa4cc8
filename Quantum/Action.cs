/*
 * Base asset type whose subclasses supply two hooks, BeginActing and Act, each given the frame and
 * a character pointer.
 */
namespace Quantum
{
    using Photon.Deterministic;

    /// <summary>
    /// An AI asset
    /// </summary>
    [System.Serializable]
    public abstract class Action : AssetObject
    {
        public abstract unsafe void BeginActing(Frame f, Character* character);
        public abstract unsafe void Act(Frame f, Character* character);
    }
}
