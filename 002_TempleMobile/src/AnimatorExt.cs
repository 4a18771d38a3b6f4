using UnityEngine;

namespace Temple
{
    public static class AnimatorExt
    {
        /// <summary>
        /// True once the layer's current state is the one with that full path hash and has played to its end.
        /// </summary>
        public static bool HasStateEnded(this Animator animator, int fullPathHash, int layer)
        {
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(layer);
            return state.fullPathHash == fullPathHash && state.normalizedTime >= 1f;
        }
    }
}
