/*
 * Forwards the two input fields to User.current for login, and switches User.current to guest on
 * logout.
 */
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;

public class LoginPanel : MonoBehaviour {

	public InputField usernameTxt;
	public InputField passwordTxt;

	public void Login()
	{
		User.current.Login(usernameTxt.text, passwordTxt.text);
	}

	public void Logout()
	{
		User.current.LoginAsGuest();
	}

}
