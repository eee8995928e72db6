// Host-only part of the engine stand-in: the animation events that Unity's clips would hold.
using UnityEngine;

namespace StandIn
{
    public static partial class EngineHost
    {
        /// <summary>When the trigger or state <paramref name="triggerOrState"/> is set or played on <paramref name="animator"/>, the methods are sent to its GameObject on the next frame. Int conditions may follow the name, as the transition to the clip has them: "Death DeathType=4".</summary>
        public static void AddAnimationEvent(Animator animator, string triggerOrState, params string[] methods)
        {
            animator.m_Events.Add(new Animator.EventEntry { key = triggerOrState, methods = methods });
        }

        /// <summary>The state that <paramref name="animator"/> plays whenever it is enabled, as a controller's default state does.</summary>
        public static void SetDefaultState(Animator animator, string state)
        {
            animator.m_DefaultState = state;
        }
    }
}
