// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.EventSystems: scene loads are
// handed to UnityStandIn.Engine, which builds the scene the host registered at the end of the
// frame; pointer events are delivered by the host through Engine.PointerDown/PointerUp.
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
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
