// Stands in for the GPU skinning plug-in's player behaviour: Player.Play(clip) plays the named clip on the object's Animator
// when it has one.
using UnityEngine;

public class GPUSkinningPlayerMono : MonoBehaviour
{
    GPUSkinningPlayer player;

    public GPUSkinningPlayer Player => player ?? (player = new GPUSkinningPlayer(this));
}

public class GPUSkinningPlayer
{
    readonly GPUSkinningPlayerMono mono;

    public GPUSkinningPlayer(GPUSkinningPlayerMono mono) { this.mono = mono; }

    public void Play(string clipName)
    {
        var animator = mono.GetComponent<Animator>();
        if (animator != null) animator.Play(clipName);
    }
}
