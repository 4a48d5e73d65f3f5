/*
 * Builds the studio's whole UI under the studio object: one Canvas, kept inactive while the
 * notification managers, tooltip, header, login and logout panels, confirm panel and first-run
 * settings panel are created and wired, then each area's builder adds its panels and the canvas is
 * switched on last. An ActorTPoser with a hidden zero-marker template is built beside the canvas
 * and woken at once. Ui<T> is the common step: a named RectTransform child carrying one component.
 * Shared<V> lets separate builders reach the same named ScriptableObject. PersistentCall and Call
 * give template buttons click handlers that survive copying.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Data.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The scene's panels: one Canvas with the notifications, panels, tooltips and the actor's tools. The
    /// canvas is filled while inactive and then woken, so each Awake sees its fields as the scene gives them.
    /// ActorTPoser (ActorsManager.I) and the settings panels
    /// (SolutionSettingsManager) find the core's objects at run time; the first-run local settings
    /// panel chooses the studio's country and city.
    /// </summary>
    public static partial class StudioStart
    {
        static void CreatePanels(GameObject studio)
        {
            var canvasGo = new GameObject("Canvas", typeof(RectTransform));
            canvasGo.transform.SetParent(studio.transform, false);
            // Deactivated before any component is added, so no Awake below the canvas runs until
            // the final SetActive(true); switching it on earlier would wake panels whose fields
            // are still unset.
            canvasGo.SetActive(false);
            var canvas = canvasGo.AddComponent<Canvas>();
            var ui = canvasGo.transform;
            var hider = canvasGo.AddComponent<UIHider>();
            // The UIHider switches this Canvas component, not the whole object, when F12 is
            // pressed.
            hider.component = canvas;
            hider.toggleKC = KeyCode.F12;
            canvasGo.AddComponent<PanelManager>();

            // The RecorderPanel is nested one level down, under its own Timeline rect.
            Ui<RecorderPanel>(Ui<RectTransform>(ui, "Timeline"), "RecorderPanel");
            var notifications = Ui<NotificationManager>(ui, "Notifications");
            notifications.container = Ui<RectTransform>(notifications.transform, "Container");
            // Both managers get their own template built by NotificationTemplate, so the two never
            // share a Notification object.
            notifications.notificationTemplate = NotificationTemplate(notifications.transform);
            var notificationsLeft = Ui<NotificationManagerLeft>(ui, "NotificationsLeft");
            notificationsLeft.container = Ui<RectTransform>(notificationsLeft.transform, "Container");
            notificationsLeft.notificationTemplate = NotificationTemplate(notificationsLeft.transform);

            var singleTip = Ui<SingleTip>(ui, "SingleTip");
            singleTip.tipText = Ui<Text>(singleTip.transform, "Text");
            singleTip.gameObject.AddComponent<ContentSizeFitter>();
            singleTip.tipText.gameObject.AddComponent<ContentSizeFitter>();
            singleTip.Triangle = Ui<Image>(singleTip.transform, "Triangle").gameObject;

            var header = Ui<HeaderPanel>(ui, "Header");
            var apose = Ui<Button>(header.transform, "BtnApose");
            apose.gameObject.AddComponent<BtnApose>();
            apose.gameObject.AddComponent<Tooltip>().tip = "A-pose calibration";
            var loginBtn = Ui<Button>(header.transform, "LoginBtn");
            Ui<Text>(loginBtn.transform, "Text").text = "Log in";
            loginBtn.gameObject.AddComponent<Tooltip>().tip = "Log in";
            var userBtn = Ui<Button>(header.transform, "UserBtn");
            var custom = userBtn.gameObject.AddComponent<CustomTip>();
            // The tip is a child Text object of the user button, stored as a GameObject; its text
            // is read back through GetComponent on the next line.
            custom.tip = Ui<Text>(userBtn.transform, "Tip").gameObject;
            custom.tip.GetComponent<Text>().text = "Log out";

            var login = Ui<OpenCloseLogin>(ui, "Login");
            login.loginBtn = loginBtn.gameObject;
            login.userInitial = Ui<Text>(userBtn.transform, "Initial");
            login.usernameTxt = Ui<Text>(userBtn.transform, "Username");
            login.profileStatusPanel = userBtn.gameObject;
            var loginPanel = Ui<LoginPanel>(login.transform, "LoginPanel");
            login.loginPanel = loginPanel.gameObject;
            // Chained assignment: OpenCloseLogin and LoginPanel hold the same InputField instance,
            // and the password field below is shared the same way.
            login.usernameField = loginPanel.usernameTxt = Ui<InputField>(loginPanel.transform, "Username");
            login.passwordField = loginPanel.passwordTxt = Ui<InputField>(loginPanel.transform, "Password");
            var loginOk = Ui<Button>(loginPanel.transform, "Login");
            loginOk.onClick.AddListener(login.Login);
            var navigator = loginPanel.gameObject.AddComponent<PanelNavigator>();
            // GetComponentsInChildren(true) includes inactive objects but only those that exist
            // now, so this must follow the fields and the Login button; selectables added to the
            // panel later are not in the list.
            navigator.selectables = loginPanel.GetComponentsInChildren<Selectable>(true);
            navigator.selectOnEnable = true;
            var logoutPanel = Ui<RectTransform>(login.transform, "LogoutPanel");
            login.logoutPanel = logoutPanel.gameObject;
            Ui<Button>(logoutPanel, "Logout").onClick.AddListener(login.Logout);
            // The lambdas read login.loginPanel and login.logoutPanel at click time, so they open
            // whatever those fields hold then.
            loginBtn.onClick.AddListener(() => login.loginPanel.SetActive(true));
            userBtn.onClick.AddListener(() => login.logoutPanel.SetActive(true));

            var confirm = Ui<ConfirmPanel>(ui, "ConfirmPanel");
            confirm.apply = Ui<Button>(confirm.transform, "Apply");
            confirm.close = Ui<Button>(confirm.transform, "Close");
            confirm.cancel = Ui<Button>(confirm.transform, "Cancel");
            confirm.apply.onClick.AddListener(confirm.ApplyButtonPressed);
            confirm.close.onClick.AddListener(confirm.CloseButtonPressed);
            // Cancel only hides the panel with true, while Close goes through CloseButtonPressed.
            confirm.cancel.onClick.AddListener(() => confirm.HidePanel(true));
            // With its own active flag off, the confirm panel stays hidden when the canvas wakes,
            // and its Awake waits until it is first shown.
            confirm.gameObject.SetActive(false);

            var firstTime = Ui<FirstTimeLocalSettingsPanel>(ui, "FirstTimeLocalSettingsPanel");
            Ui<Button>(firstTime.transform, "Ok").onClick.AddListener(firstTime.Ok);
            // The studio's country and city; the cities follow the chosen country.
            var country = Choice(firstTime.transform, "Country").gameObject.AddComponent<DropdownDataSetting>();
            (country.data, country.setting) = (DataSourceManager.I.sources.countries, SolutionSettingsManager.Setting.studio_country);
            var city = Choice(firstTime.transform, "City").gameObject.AddComponent<DropdownDataSetting>();
            (city.data, city.setting) = (DataSourceManager.I.sources.cities, SolutionSettingsManager.Setting.studio_city);

            var poser = new GameObject("ActorTPoser");
            poser.transform.SetParent(studio.transform, false);
            poser.SetActive(false);
            poser.AddComponent<ActorTPoser>()._marker = ZeroMarkerTemplate(poser.transform);
            poser.SetActive(true);

            // The area builders run while the canvas is still inactive; CreateProjectPanels looks
            // up the "Header" object made above, so the header must exist before this call.
            CreateTakePanels(ui);
            CreateFilterPanels(ui);
            CreateProjectPanels(ui);
            CreateActorPanels(ui);
            CreateWidgets(ui);
            CreateHubPanels(ui);
            canvasGo.SetActive(true);
        }

        // Each area's panels, in its own StudioStart.*.cs file.
        static partial void CreateTakePanels(Transform ui);
        /// <summary>
        /// A partial method that no part of the class gives a body makes its call do nothing, so an
        /// area file can be left out without breaking CreatePanels.
        /// </summary>
        static partial void CreateFilterPanels(Transform ui);
        static partial void CreateProjectPanels(Transform ui);
        static partial void CreateActorPanels(Transform ui);
        static partial void CreateWidgets(Transform ui);
        static partial void CreateHubPanels(Transform ui);

        // A child with a RectTransform and the component, in one line.
        static T Ui<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // For T = RectTransform this returns the RectTransform the constructor already made;
            // for any other component a new one is added.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        // The core's asset of that name if it made one, else a new one (made once).
        static V Shared<V>(string name) where V : ScriptableObject
        {
            // FindObjectsOfTypeAll lists every loaded object of the type, assets and
            // CreateInstance results alike, so a second call with the same name returns the
            // instance an earlier call created; with several matches the last one is taken.
            var found = Resources.FindObjectsOfTypeAll<V>().LastOrDefault(v => v.name == name);
            // Unity's bool conversion is false both for null and for a destroyed object, so a
            // destroyed match is replaced by a new instance.
            if (found) return found;
            found = ScriptableObject.CreateInstance<V>();
            found.name = name;
            return found;
        }

        // A button wired to its own prefab's method: a scene's persistent call, copied with the prefab.
        class PersistentCall : MonoBehaviour
        {
            public Component target;
            public string method;
            /// <summary>
            /// The listener is added at run time in Awake because run-time listeners are not copied
            /// by Instantiate; target and method are serialized fields, so each copy wires its own
            /// Button. SendMessage reaches the method by name on every component of target's
            /// GameObject. A Button must already be on the object, or GetComponent returns null and
            /// Awake throws.
            /// </summary>
            void Awake() { GetComponent<Button>().onClick.AddListener(() => target.SendMessage(method)); }
        }

        /// <summary>
        /// When target lies inside a template, Instantiate remaps the copy's target to the copied
        /// component, so each copy calls its own object.
        /// </summary>
        static Button Call(Transform parent, string name, Component target, string method)
        {
            var button = Ui<Button>(parent, name);
            var call = button.gameObject.AddComponent<PersistentCall>();
            call.target = target;
            call.method = method;
            return button;
        }

        // A button of the scene's generic call of T's method.
        static ButtonGeneric Generic<T>(Button button, string method)
        {
            var generic = button.gameObject.AddComponent<ButtonGeneric>();
            // Only the full name of T and the method name are stored as strings; T itself is not
            // kept, and nothing is resolved here.
            generic.action = new GenericAction { component = typeof(T).FullName, method = method };
            return generic;
        }

        static Notification NotificationTemplate(Transform parent)
        {
            // The template is built as a child of the manager it is given to.
            var n = Ui<Notification>(parent, "NotificationTemplate");
            n.bgImg = n.gameObject.AddComponent<Image>();
            n.group = n.gameObject.AddComponent<CanvasGroup>();
            n.notifText = Ui<Text>(n.transform, "Text");
            n.underline = Ui<Image>(n.transform, "Underline");
            var fit = n.underline.gameObject.AddComponent<NotificationAdjustSize>();   // the underline reaches the text's end
            (fit.driver, fit.extraWidth) = (n.notifText.rectTransform, 10);
            n.loadingIndicatorContainer = Ui<RectTransform>(n.transform, "Loading").gameObject;
            n.loader = Ui<Image>(n.loadingIndicatorContainer.transform, "Loader");
            n.imgIndicatorContainer = Ui<RectTransform>(n.transform, "Image").gameObject;
            n.img = Ui<Image>(n.imgIndicatorContainer.transform, "Img");
            n.buttonsContainer = Ui<RectTransform>(n.transform, "Buttons").gameObject;
            // Yes and No go through Call, so each copied notification calls YesClicked or
            // NoClicked on itself rather than on the template.
            Call(n.buttonsContainer.transform, "Yes", n, "YesClicked");
            Call(n.buttonsContainer.transform, "No", n, "NoClicked");
            return n;
        }

        static ZeroMarker ZeroMarkerTemplate(Transform parent)
        {
            // A plain GameObject without a RectTransform, because the marker lives in the 3D scene
            // and not on the canvas.
            var go = new GameObject("ZeroMarker");
            go.transform.SetParent(parent, false);
            var marker = go.AddComponent<ZeroMarker>();
            marker.circle = Child<MeshRenderer>(go.transform, "Circle");
            marker.arrow = Child<MeshRenderer>(go.transform, "Arrow");
            // The template is left inactive so that only its copies are shown.
            go.SetActive(false);
            return marker;
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            // Unlike Ui<T>, no RectTransform is made; used for the scene objects: the marker
            // meshes and the profile camera.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
