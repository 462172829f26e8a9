/*
 * Registers the SecretRoom scene with Runtime. Its builder creates SecretRoomManager first and
 * gives it the password constant. It then builds the password panel and a SecretOptions group
 * whose buttons and some toggles call the manager's methods. The text inputs and the RacersLock,
 * SuperChallengesLock and UseTestBundlesControl toggles get no listener and no field here, so
 * their object names are their only link to the manager.
 */
using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Scenes/SecretRoom": the debug options that SecretRoomManager finds by name, behind the
    /// password the scene sets (secretPassword).
    /// </summary>
    public static class SecretRoomScene
    {
        public const string Password = "garvetra";

        public static void Register()
        {
            Runtime.RegisterScene("Scenes/SecretRoom", () =>
            {
                SecretRoomManager manager = Scenes.Obj("SecretRoomManager").AddComponent<SecretRoomManager>();
                // Set before any button exists, so the value is already in place when
                // OnPasswordInputCallback can first be clicked.
                manager.secretPassword = Password;

                GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas"));
                // No field or listener is attached; the typed password is tied to the manager only
                // through the object name InputPassword.
                Scenes.Input("InputPassword", panel);
                Scenes.Button("ButtonInputPassword", panel, manager.OnPasswordInputCallback);
                Scenes.Button("Back", panel, manager.OnBackButtonCallback);

                GameObject options = Scenes.Obj("SecretOptions", panel);
                Scenes.Input("InputUser", options);
                Scenes.Button("ButtonInputUser", options, manager.OnUserInputButtonCallback);
                Scenes.Toggle("RacersLock", options);
                Scenes.Toggle("SuperChallengesLock", options);
                // The isOn value is discarded: each time Scenes.Toggle invokes the lambda, the
                // handler runs with no argument, whether the toggle turned on or off.
                Scenes.Toggle("AllWeeksLock", options, isOn => manager.OnShowAllWeeksSelect());
                Scenes.Toggle("DeliveryWeekButton", options, isOn => manager.OnDeliveryDaySelect());
                Scenes.Input("DeliveryWeekInput", options);
                Scenes.Toggle("ForceCohortButton", options, isOn => manager.OnForceCohortSelect());
                Scenes.Input("ForceCohortSelector", options);
                // Wired as a button, not a toggle, so it runs once per click with no state passed.
                Scenes.Button("ResetAndForceCohortButton", options, manager.ResetAndForceCohort);
                Scenes.Toggle("UseTestBundlesControl", options);
                Scenes.Button("ResetPlayerPrefsButton", options, manager.OnResetPlayerPrefsButtonCallback);
                Scenes.Button("DeleteBundlesButton", options, manager.OnDeleteBundlesButtonCallback);
                Scenes.Button("ForceQuitButton", options, manager.OnForceQuitButtonCallback);
            });
        }
    }
}
