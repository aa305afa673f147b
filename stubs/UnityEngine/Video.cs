// Stand-in for the Unity engine's video player (not Unity's code), written for this project: it
// keeps its url and target texture; nothing is decoded or played.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        [SerializeField] string m_Url = "";
        [SerializeField] RenderTexture m_TargetTexture;
        public string url { get { return m_Url; } set { m_Url = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        /// <summary>Nothing is decoded: playing is a state.</summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
