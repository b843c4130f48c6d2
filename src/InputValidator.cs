/*
 * Validators for UI input fields: each sets the sprite of the field's child Image named Status to
 * the ok or error sprite and returns the result.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class InputValidator
{
    public static bool ValidateEmpty(InputField field, Sprite ok, Sprite error, int minLength)
    {
        // Whitespace is trimmed first, so " ab " with minLength 3 fails.
        return SetStatus(field, ok, error, field.text.Trim().Length >= minLength);
    }

    public static bool ValidateEmail(InputField field, Sprite ok, Sprite error)
    {
        return SetStatus(field, ok, error, ValidateEmailRegex(field.text));
    }

    public static bool ValidatePassword(InputField field, Sprite ok, Sprite error)
    {
        // Counts the raw length, spaces included, and needs at least six characters.
        return SetStatus(field, ok, error, field.text.Length >= 6);
    }

    public static bool ValidateEmailRegex(string text)
    {
        return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    static bool SetStatus(InputField field, Sprite ok, Sprite error, bool valid)
    {
        field.transform.Find("Status").GetComponent<Image>().sprite = valid ? ok : error;
        return valid;
    }
}
