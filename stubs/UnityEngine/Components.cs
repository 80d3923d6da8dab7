// Stand-in for UnityEngine's built-in components: Camera (orthographic), Renderer and
// SpriteRenderer, Animator with its state machine behaviours, AudioSource, ParticleSystem and
// Graphics. Nothing is rendered or heard; each records what it was told.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>Screen pixels to world units; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unit = orthographicSize * 2 / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
        }

        /// <summary>Renders one frame by hand: the image effects on this camera get their
        /// OnRenderImage call.</summary>
        public void Render()
        {
            foreach (var effect in GetComponents<MonoBehaviour>().Where(m => m.enabled))
            {
                EngineHost.InvokeRender(effect, new RenderTexture(), new RenderTexture());
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Plays states by name; the host adds the controller's state machine behaviours with
    /// AddBehaviour, and each gets OnStateEnter when a state is played.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        internal string state = "";
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal readonly List<string> triggers = new List<string>();
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public void AddBehaviour(StateMachineBehaviour behaviour) => behaviours.Add(behaviour);

        public void Play(string stateName, int layer = -1)
        {
            state = stateName;
            foreach (var b in behaviours.ToList()) b.OnStateEnter(this, new AnimatorStateInfo { state = stateName }, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
        public IReadOnlyList<string> Triggers => triggers;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        /// <summary>The clips given to PlayOneShot, oldest first.</summary>
        public IReadOnlyList<AudioClip> OneShots => oneShots;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip shot) => oneShots.Add(shot);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class Graphics
    {
        internal static readonly List<Material> blits = new List<Material>();
        /// <summary>The materials of each Blit, oldest first.</summary>
        public static IReadOnlyList<Material> Blits => blits;
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) => blits.Add(mat);
    }
}
