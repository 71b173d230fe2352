/*
 * Adds a Type check that also accepts the base type itself.
 */
namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions
    {
        public static bool IsSameOrSubclassOf(this System.Type t, System.Type tBase)
        {
            return t.IsSubclassOf(tBase) || t == tBase;
        }
    }
}
