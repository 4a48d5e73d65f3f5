/*
 * Drives the login and logout panels through a static instance set in Awake, and both panels start
 * hidden. Login passes the fields to User.current and shows the username's first character. Logout
 * switches to guest with the initial G. Both hide the panels, clear the fields and toggle the
 * login button.
 */
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;

public class OpenCloseLogin : MonoBehaviour
{
    public GameObject loginPanel;
    public GameObject logoutPanel;
    public GameObject profileStatusPanel;
    bool isStatusActive;
    public InputField usernameField;
    public InputField passwordField;
    public Text usernameTxt;
    public Text userInitial;
    public GameObject loginBtn;
    public static OpenCloseLogin I;

    void Awake()
    {
        I = this;
    }

    void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    void Start()
    {
        loginPanel.SetActive(false);
        logoutPanel.SetActive(false);
    }

    public void Login()
    {
        User.current.Login(usernameField.text, passwordField.text);
        loginPanel.SetActive(false);
        logoutPanel.SetActive(false);
        usernameField.text = string.Empty;
        passwordField.text = string.Empty;
        // Reads the username right after Login returns; an empty username throws at index 0.
        userInitial.text = User.current.username[0].ToString();
        loginBtn.SetActive(false);
    }

    public void Logout()
    {
        User.current.LoginAsGuest();
        loginPanel.SetActive(false);
        logoutPanel.SetActive(false);
        usernameField.text = string.Empty;
        passwordField.text = string.Empty;
        userInitial.text = "G";
        loginBtn.SetActive(true);
    }

    /// <summary>
    /// Only calls StudioVersionPanel.I.ShowPanel; the login panels are not touched.
    /// </summary>
    public void ShowHide()
    {
        StudioVersionPanel.I.ShowPanel();
    }
}
