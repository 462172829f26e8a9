using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes of the build, in build order, and small helpers the scene builders share to make
    /// the objects a scene file would hold (a RectTransform each, UI components with their texts).
    /// </summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            SplashScene.Register();
            MenuScene.Register();
            HiddenPicturesScene.Register();
            WinScreenScene.Register();
            DailyChallengesScene.Register();
            SecretRoomScene.Register();
            SettingsScene.Register();
            ParentPageScene.Register();
            ForceUpdateScene.Register();
            EmptyScenes.Register();
            Prefabs.Register();
        }

        public static GameObject Obj(string name, GameObject parent = null)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static Text Label(string name, GameObject parent, string text)
        {
            Text label = Obj(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A label whose text is a key of the localization file, translated by LocalizableLabel when it wakes.</summary>
        public static Text LocalizedLabel(string name, GameObject parent, string key)
        {
            Text label = Label(name, parent, key);
            label.gameObject.AddComponent<LocalizableLabel>();
            return label;
        }

        public static Button Button(string name, GameObject parent, UnityAction onClick)
        {
            Button button = Obj(name, parent).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        public static Toggle Toggle(string name, GameObject parent, UnityAction<bool> onValueChanged = null)
        {
            Toggle toggle = Obj(name, parent).AddComponent<Toggle>();
            if (onValueChanged != null) toggle.onValueChanged.AddListener(onValueChanged);
            return toggle;
        }

        public static InputField Input(string name, GameObject parent)
        {
            return Obj(name, parent).AddComponent<InputField>();
        }
    }
}
