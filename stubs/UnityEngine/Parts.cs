// Stand-in for the Unity engine: the parts that the scripts use. They render and play nothing:
// a sound that starts and a particle burst print a line through EngineHost.
namespace UnityEngine
{
	public class Camera : Component
	{
		public float orthographicSize = 5;

		// The first camera in the scene.
		public static Camera main => EngineHost.FindFirst<Camera>();
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Material : Object { }

	// A blank placeholder with a name.
	public class Texture2D : Object { }

	public class AudioClip : Object { }

	public class TextAsset : Object
	{
		public TextAsset (string theText) { text = theText; }

		public string text { get; }
	}

	public class AudioSource : Component
	{
		public float volume = 1;
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
			EngineHost.Log("sound " + clip.name + " volume " + volume.ToString("0.00"));
		}

		public void Stop () => isPlaying = false;

		public void PlayOneShot (AudioClip theClip, float theVolume) => EngineHost.Log("sound " + theClip.name + " volume " + theVolume.ToString("0.00"));
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1;
	}

	public class ParticleSystem : Component
	{
		private Color itsStartColor = new Color(1, 1, 1, 1);

		public MainModule main => new MainModule(this);

		public void Emit (int theCount) => EngineHost.Log("fragments " + theCount + " at " + transform.position + " " + itsStartColor);

		// Writes through to its system.
		public struct MainModule
		{
			private readonly ParticleSystem itsSystem;

			internal MainModule (ParticleSystem theSystem) { itsSystem = theSystem; }

			public Color startColor
			{
				get => itsSystem.itsStartColor;
				set => itsSystem.itsStartColor = value;
			}
		}
	}
}
