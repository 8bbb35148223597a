using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the objects of scene 0 that the game's code looks up, as the Unity scene holds them:
    /// the event system, the DataLoader object and the loading screen MainGui with the children
    /// its Awake and OnStart find by name.
    /// </summary>
    public static class Scene0
    {
        public static void Build()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var gui = new GameObject("MainGui");
            gui.SetActive(false);
            AddChild<Canvas>(gui.transform, "BaseCanvas");
            AddChild<Canvas>(gui.transform, "TopCanvas");
            AddChild<Image>(gui.transform, "bundle");
            AddChild<Text>(gui.transform, "txt_bundle");
            AddChild<Text>(gui.transform, "txt_loading");
            AddChild<Slider>(gui.transform, "slider");
            AddChild<Image>(gui.transform, "blick");
            gui.AddComponent<AudioSource>();
            gui.AddComponent<MainGui>();

            new GameObject("DataLoader").AddComponent<DataLoader>();
            gui.SetActive(true);
        }

        private static T AddChild<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
