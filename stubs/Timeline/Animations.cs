// Stand-in for UnityEngine.Animations.AnimationPlayableOutput (Unity core), written for this project.
// Only BgFadeOutTrack uses it, to cross-fade a character timeline (visual). The stand-in graph has no animation
// outputs (PlayableGraph.GetOutputByType gives an invalid one), so these members only keep what they are given.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationPlayableOutput
    {
        bool m_Valid;
        Animator m_Target;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            return new AnimationPlayableOutput { m_Valid = graph.IsValid(), m_Target = target };
        }

        public static explicit operator AnimationPlayableOutput(PlayableOutput output) => default;

        public bool IsOutputValid() => m_Valid;

        public Animator GetTarget() => m_Target;

        public void SetTarget(Animator value) => m_Target = value;

        public Playable GetSourcePlayable() => Playable.Null;

        public int GetSourceOutputPort() => 0;

        public void SetSourcePlayable(Playable value)
        {
        }

        public void SetSourcePlayable(Playable value, int port)
        {
        }

        public void SetSourceInputPort(int index)
        {
        }

        public void SetWeight(float value)
        {
        }
    }
}
