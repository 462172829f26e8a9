/*
 * Registers one factory with Runtime for each resource path. The font factory returns a Font
 * directly, while every other factory hands a view builder to Runtime.Prefab. Each view builder
 * makes a named root and adds the view's controller component to it. It then creates a Canvas and
 * Panel under that root and adds labels, inputs and buttons, storing some in the controller's
 * fields and wiring the buttons to the controller's methods. The controller must exist before its
 * buttons are made, because their listeners are its own methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The Resources the code loads by path: the two loading screens, the menu font, and the views
    /// of the popups (parent gate, review, alert, push permission). Popup panels start hidden.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            // Both loading screens share one layout built by LoadingView; only the LoadingScreen
            // subclass added to the root differs.
            Runtime.RegisterResource("Prefabs/LoadingScreen", () => Runtime.Prefab(() => LoadingView<SceneLoadingScreen>("LoadingScreen")));
            Runtime.RegisterResource("Prefabs/AsyncProcessLoadingScreen", () => Runtime.Prefab(() => LoadingView<AsyncProcessLoadingScreen>("AsyncProcessLoadingScreen")));
            // The font is the only resource not wrapped in Runtime.Prefab.
            Runtime.RegisterResource("Fonts/Kelson Sans Regular", () => new Font("Kelson Sans Regular"));
            Runtime.RegisterResource("Prefabs/ParentGate", () => Runtime.Prefab(ParentGateView));
            Runtime.RegisterResource("Prefabs/ReviewPopup", () => Runtime.Prefab(ReviewPopupView));
            Runtime.RegisterResource("Prefabs/AlertDialog", () => Runtime.Prefab(AlertDialogView));
            Runtime.RegisterResource("Prefabs/PushNotificationsPermissionsPopup", () => Runtime.Prefab(PushPopupView));
        }

        // LoadingScreen.Animate keeps one of the first three pins and turns the wheel.
        static GameObject LoadingView<T>(string name) where T : LoadingScreen
        {
            GameObject root = Scenes.Obj(name);
            // T goes on the root, above the Canvas, so the loading component and the visuals it
            // drives sit in one tree.
            root.AddComponent<T>();
            GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", root));
            Scenes.LocalizedLabel("Label", panel, "loading");
            GameObject pins = Scenes.Obj("Pins", panel);
            // i runs 1 to 3, giving Pin1, Pin2 and Pin3 in that order, each with an Image.
            for (int i = 1; i <= 3; i++) Scenes.Obj("Pin" + i, pins).AddComponent<Image>();
            Scenes.Obj("RotatingWheel", panel).AddComponent<Image>();
            return root;
        }

        static GameObject ParentGateView()
        {
            GameObject root = Scenes.Obj("ParentGate");
            ParentGateManager gate = root.AddComponent<ParentGateManager>();
            // Panel returns the panel already inactive, so the gate starts hidden; the manager's
            // panel field is set before any child is created under it.
            gate.panel = Panel(root);
            Scenes.LocalizedLabel("Title", gate.panel, "parentGateTitle");
            // The question label starts empty; the manager holds it in questionText and the input
            // in answerInput.
            gate.questionText = Scenes.Label("Question", gate.panel, "");
            gate.answerInput = Scenes.Input("AnswerInput", gate.panel);
            Scenes.Button("SubmitButton", gate.panel, gate.SubmitButtonCallback);
            // Close is wired directly, while Submit goes through SubmitButtonCallback.
            Scenes.Button("CloseButton", gate.panel, gate.Close);
            return root;
        }

        static GameObject ReviewPopupView()
        {
            GameObject root = Scenes.Obj("ReviewPopup");
            ReviewPopupManager popup = root.AddComponent<ReviewPopupManager>();
            // Same hidden-panel pattern as the parent gate.
            popup.panel = Panel(root);
            Scenes.LocalizedLabel("Message", popup.panel, "reviewPopupMessage");
            Scenes.Button("RateButton", popup.panel, popup.RateButtonCallback);
            Scenes.Button("CloseButton", popup.panel, popup.CloseButtonCallback);
            return root;
        }

        static GameObject AlertDialogView()
        {
            GameObject root = Scenes.Obj("AlertDialog");
            AlertDialog dialog = root.AddComponent<AlertDialog>();
            // Unlike the gate and review popup, this panel is built inline rather than through
            // Panel, so it is active as soon as it is built; the push popup below does the same.
            GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", root));
            // The message label starts empty and is reachable only through the dialog's
            // messageText field.
            dialog.messageText = Scenes.Label("Message", panel, "");
            Scenes.Button("OkButton", panel, dialog.OkButtonCallback);
            return root;
        }

        static GameObject PushPopupView()
        {
            GameObject root = Scenes.Obj("PushNotificationsPermissionsPopup");
            PushNotificationsPermissionsPopup popup = root.AddComponent<PushNotificationsPermissionsPopup>();
            GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", root));
            Scenes.LocalizedLabel("Message", panel, "pushPermissionMessage");
            Scenes.Button("AcceptButton", panel, popup.AcceptButtonCallback);
            Scenes.Button("LaterButton", panel, popup.LaterButtonCallback);
            return root;
        }

        /// <summary>
        /// Only the panel is deactivated; the root and its controller component stay active while
        /// the content is hidden.
        /// </summary>
        static GameObject Panel(GameObject root)
        {
            GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", root));
            panel.SetActive(false);
            return panel;
        }
    }
}
