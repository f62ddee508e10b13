// Stand-in for Unity's AudioClip, AudioSource and AudioListener (host engine); not Unity's code.
// Nothing is heard: a source holds its settings, and Play records that its clip is playing.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		float m_SpatialBlend;

		/// <summary>Setting another clip stops the one playing.</summary>
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; isPlaying = false; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }

		/// <summary>True once Play has started the clip (clips have no length here, so it plays on).</summary>
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (isActiveAndEnabled && m_Clip != null) isPlaying = true;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
