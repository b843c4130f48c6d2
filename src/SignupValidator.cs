/*
 * Enables the sign-up button only when every signup field passes its InputValidator check and the
 * terms checkbox is on. Start disables the button. Each ValidateSignup call recomputes all five
 * flags and sets the button state from them.
 */
using UnityEngine;
using NorviRen.FollowDORLATRA.Networking;

public class SignupValidator : MonoBehaviour
{
    [SerializeField]
    private Sprite error;
    [SerializeField]
    private Sprite ok;

    [SerializeField]
    private MenuUI menuUI;

    bool validUser = false;
    bool validEmail = false;
    bool validPass = false;
    bool validLastName = false;
    bool validFirstName = false;

    void Start ()
    {
        // The button stays disabled until a ValidateSignup call finds every field valid.
        menuUI.btnSignUp.interactable = false;

    }

    public void ValidateSignup ()
    {
         // All five checks are assigned before the condition, so each one runs on every call, even
         // when an earlier field fails.
         validUser = InputValidator.ValidateEmpty(menuUI.inputUserSignup, ok, error,6);
         validLastName = InputValidator.ValidateEmpty(menuUI.inputLastName, ok, error,2);
         validFirstName = InputValidator.ValidateEmpty(menuUI.inputFirstName, ok, error,2);
         validEmail = InputValidator.ValidateEmail(menuUI.inputEmailSignup, ok, error);
         validPass = InputValidator.ValidatePassword(menuUI.inputPassSignup, ok, error);

        // The terms checkbox is read only here, so toggling it changes the button only when
        // ValidateSignup runs again.
        if(validUser && validEmail && validPass && menuUI.checkTerms.isOn && validLastName && validFirstName)
            menuUI.btnSignUp.interactable = true;
        else
            menuUI.btnSignUp.interactable = false;
    }
}
