// Host-only part of the engine stand-in: the animation events that Unity's clips would hold.
using UnityEngine;

namespace StandIn
{
    public static partial class EngineHost
    {
        /// <summary>When the trigger or state <paramref name="triggerOrState"/> is set or played on <paramref name="animator"/>, the methods are sent to its GameObject on the next frame.</summary>
        public static void AddAnimationEvent(Animator animator, string triggerOrState, params string[] methods)
        {
            animator.m_Events.Add(new Animator.EventEntry { key = triggerOrState, methods = methods });
        }
    }
}
