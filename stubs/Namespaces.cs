// Stand-in for DOTween (DG.Tweening) and the Stores namespace: placeholder types only, so the
// game's `using DG.Tweening;` and `using Stores;` compile (the game uses nothing from them).

namespace DG.Tweening
{
    public static class DOTween
    {
    }
}

namespace Stores
{
    public static class StoreNamespace
    {
    }
}
