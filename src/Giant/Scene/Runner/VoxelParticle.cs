/*
 * Wraps a ParticleSystem, taken from the same object when none is assigned. Playing also turns
 * emission on, and stopping turns emission off and clears particles already emitted.
 */
using UnityEngine;

namespace Giant.Scene.Runner
{
public class VoxelParticle : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem _particle;

	// Use this for initialization
	void Awake () 
    {
		if( _particle == null )
        {
			_particle = GetComponent<ParticleSystem>();
		}
	}

    public bool IsPlaying
    {
        get { return _particle.isPlaying; }
    }


    public void Play()
    {
        var emission = _particle.emission;
        emission.enabled = true;

        _particle.Play();
    }

    public void Stop()
    {
        var emission = _particle.emission;
        emission.enabled = false;

        _particle.Stop();
        _particle.Clear();
    }
}
}
