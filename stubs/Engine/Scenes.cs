// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.EventSystems: scene loads are
// handed to UnityStandIn.Engine, which builds the scene the host registered at the end of the
// frame and raises sceneLoaded once its objects are awake; pointer events are delivered by the
// host through Engine.PointerDown/PointerUp.
using UnityStandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.ActiveSceneIndex, name = Engine.ActiveSceneName }; }

        /// <summary>Raised after a scene's objects have had Awake and OnEnable, before their Start.</summary>
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded()
        {
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ResetStandIn() { sceneLoaded = null; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}
